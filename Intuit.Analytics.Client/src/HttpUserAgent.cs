using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// This class defines the HTTP User Agent string in a common place so that libraries and applications do not
    /// have to implement this individually.  It is used singlethreaded, so there is no locking which must be
    /// done in response to class use.
    /// </summary>
    class HttpUserAgent
    {
        //https://en.wikipedia.org/wiki/User_agent
        //https://developer.mozilla.org/en-US/docs/Web/HTTP/Headers/User-Agent/Firefox#Anatomy_of_a_User_Agent_string

        private HttpUserAgent()
        {
            // Built once in the static singleton; later changes to process or OS details are not
            // reflected.
            Text = GenerateUserAgentText();
        }

        public static HttpUserAgent Instance { get { return sHttpUserAgent; } }

        private static readonly HttpUserAgent sHttpUserAgent = new HttpUserAgent();

        public string Text { get; private set; }

        private static string GenerateUserAgentText()
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = currentAssembly.GetName();
            Process mainProcess = Process.GetCurrentProcess();

            string productNameWithoutSpaces = Regex.Replace(assemblyName.Name, @"\s+", "");
            // Whitespace is removed so each product token keeps the name/version form, with single
            // spaces only between tokens.
            string mainModuleWithoutSpaces = Regex.Replace(mainProcess.MainModule.ModuleName, @"\s+", "");
            // Reading WindowsDisplayName may run WMI queries during type initialization.
            string windowsDisplayNameWithoutSpaces = Regex.Replace(EnvironmentInfo.Instance.WindowsDisplayName, @"\s+", "");

            // The format conforms to the spec here: http://developer.android.com/tools/help/adb.html under Querying Device State
            //   (Ex: ro.product.model=Nexus+7	string	To protect from shell interpretation, replace spaces with %20.)
            var result =
                productNameWithoutSpaces + "/" + currentAssembly.GetName().Version + // Intuit.Analytics.Client/1.0.0
                " " +
                       mainModuleWithoutSpaces + "/" + mainProcess.MainModule.FileVersionInfo.FileVersion + // Testing.exe/9.6.5539.23933
                " " +
                 ".Net/" + Environment.Version + // .Net/4.0.30319.35017
                " " +
                 windowsDisplayNameWithoutSpaces + "/" + Environment.OSVersion.Version +  // Windows8.1Pro/6.3.9600.0
                    " (" + Environment.OSVersion.VersionString.Replace(Environment.OSVersion.Version.ToString(), "").Trim() + ")";  // Service pack 0
            // The parenthesized part is VersionString with the numeric version removed, for
            // example the service pack text.
            return result;
        }
    }
}
