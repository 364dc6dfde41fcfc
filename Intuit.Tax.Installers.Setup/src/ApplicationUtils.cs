/*
 * Static helpers for the setup program. Switch tests read CommandLineArgs on each call and skip
 * element 0, the program path. Paths resolve from the switches, the entry assembly and the temp
 * folder. Process launches, silent MSI removal and permission failures are logged through
 * WriteLiteLog, and changePermission turns any exception of a permission change into a logged
 * false. s_verboseLogging keeps the last parsed MSILOGLEVEL between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using Intuit.Dalvevik.Esd.Core.Specific.Installation;
using Intuit.Dalvevik.Wte.Common;
using Microsoft.Win32;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// Switches, paths, logging and system helpers of the installer.
    /// Switches: /s command line (silent), /u uninstall, /c path config file, /r re-cache, /f flush install,
    /// /a started from Add/Remove programs, /x copy the wrapper into the install folder.
    /// </summary>
    internal static class ApplicationUtils
    {
        /// <summary>
        /// setCustomerType stores a member's name, so renaming a member changes the string written
        /// to the registry.
        /// </summary>
        public enum CUSTOMER_TYPE
        {
            RookieTaxCustomer
        }

        /// <summary>
        /// Not readonly: code may assign other arguments, and every switch test reads the current
        /// array.
        /// </summary>
        internal static string[] CommandLineArgs = Environment.GetCommandLineArgs();
        public static string ProductClass;
        public static List<MsiPackageVariable> msiPackages;
        /// <summary>
        /// Shared by enableVerboseLogging calls; false until a level has been parsed.
        /// </summary>
        private static bool s_verboseLogging;

        public static bool isSwitchDefined(string name)
        {
            // Searching from index 1 skips the program path, and FindIndex returns -1 on no match,
            // so > 0 means found. For args setup.exe -S, isSwitchDefined("s") is true, but /sx
            // doesn't match.
            return Array.FindIndex(CommandLineArgs, 1, a => a.Equals("/" + name, StringComparison.OrdinalIgnoreCase)
                || a.Equals("-" + name, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public static bool isCommandLineMode() { return isSwitchDefined("s"); }
        /// <summary>
        /// Install is the default; only /u switches to uninstall.
        /// </summary>
        public static bool isInstallMode() { return !isSwitchDefined("u"); }
        public static bool isReCacheMode() { return isSwitchDefined("r"); }
        public static bool isFlushMode() { return isSwitchDefined("f"); }
        public static bool executedFromAddRemove() { return isSwitchDefined("a"); }

        // The /c switch names the config file; else it lies beside the program.
        public static string getConfigFilePath(string fileName)
        {
            // Only /c is matched here, case-insensitively, and the next argument is the path; with
            // /c as the last argument there is no path, so the file beside the program is used.
            int i = Array.FindIndex(CommandLineArgs, 1, a => a.Equals("/c", StringComparison.OrdinalIgnoreCase));
            string path = i > 0 && i + 1 < CommandLineArgs.Length ? CommandLineArgs[i + 1] : Path.Combine(getExecutableParentDirectory(), fileName);
            // GetFullPath resolves a relative /c value against the current directory.
            return Path.GetFullPath(path);
        }

        public static string GetCurrentExecutablePath()
        {
            // GetEntryAssembly is null when the code runs from an unmanaged host, so the executing
            // assembly's location is used then.
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
        }

        public static string getExecutableParentDirectory()
        {
            return Path.GetDirectoryName(GetCurrentExecutablePath());
        }

        public static string getSystemFolderPath()
        {
            return Environment.SystemDirectory;
        }

        // Log files go to the temp folder.
        public static string getLogFilePath(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        // Trace writes to the lite log (see Program).
        public static void WriteLiteLog(string message)
        {
            // Each line is prefixed with the local time and a colon, e.g. "<time>: Launching x".
            Trace.WriteLine(String.Format("{0}: {1}", DateTime.Now, message));
        }

        // MSILOGLEVEL 2 or more means verbose; with null, the level seen last.
        public static bool enableVerboseLogging(MsiInstallVariable logLevel)
        {
            int level;
            if (logLevel != null)
            {
                // The variable's ToString is parsed: "2" or "3" turns verbose on, while "1" or
                // text that isn't a number turns it off.
                s_verboseLogging = Int32.TryParse(logLevel.ToString(), out level) && level >= 2;
            }
            return s_verboseLogging;
        }

        public static void setCustomerType(CUSTOMER_TYPE type)
        {
            // Writes the member's name, e.g. RookieTaxCustomer, as the CustomerType string value
            // under HKLM at a key built from TaxYearConst.CyTynn.
            new RegistryVariable("HKLM", @"Intuit\" + TaxYearConst.CyTynn, "CustomerType", RegistryValueKind.String, type.ToString()).SaveToRegistry();
        }

        // Windows Installer 3.1 or later.
        public static bool IsMSI31orLaterInstalled()
        {
            // Version compares component by component: 3.0 gives false, 3.1 or 4.5 gives true.
            return MsiInterop.GetVersion() >= new Version(3, 1);
        }

        // Returns the exit code when it waits, else 0.
        public static int launchExecutable(string path, string args, bool wait, bool hidden, bool useShellExecute)
        {
            WriteLiteLog(String.Format("Launching {0} {1}", path, args));
            ProcessStartInfo info = new ProcessStartInfo(path, args);
            info.UseShellExecute = useShellExecute;
            // CreateNoWindow only takes effect when UseShellExecute is false.
            info.CreateNoWindow = hidden;
            // Disposing the Process object releases its handle but doesn't stop the process, so
            // with wait false the child keeps running.
            using (Process process = Process.Start(info))
            {
                if (!wait)
                    return 0;
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static void SilentlyUninstallMSIPackage(string productCode, string packagePath)
        {
            IntPtr hwnd = IntPtr.Zero;
            // UI level None keeps Windows Installer from showing dialogs for the following call;
            // hwnd is passed by reference as the API requires.
            MsiInterop.MsiSetInternalUI(MsiInterop.MsiInstallUILevel.None, ref hwnd);
            // Asks for the product's state absent, that is removal; packagePath and the returned
            // code are only written to the log, and nothing is thrown on failure.
            uint result = MsiInterop.MsiConfigureProduct(productCode, MsiInterop.MsiInstallLevel.INSTALLLEVEL_DEFAULT, MsiInterop.MsiInstallState.INSTALLSTATE_ABSENT);
            WriteLiteLog(String.Format("Silent uninstall of {0} ({1}): {2}", productCode, packagePath, result));
        }

        public static void deleteFolder(string path, bool recursive)
        {
            if (Directory.Exists(path))
            {
                // With recursive false, Directory.Delete throws IOException on a folder that isn't
                // empty; a missing folder is skipped.
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// BUILTIN\Users by well-known SID, so the rule doesn't depend on the localized group name.
        /// </summary>
        private static readonly SecurityIdentifier s_users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

        // Grants the users group full control; where the platform can't change an ACL it is logged.
        private static bool changePermission(string what, Action change)
        {
            // Any exception from change, e.g. UnauthorizedAccessException, is logged with its
            // message and reported as false instead of propagating.
            try
            {
                change();
                return true;
            }
            catch (Exception e)
            {
                WriteLiteLog(String.Format("Unable to change permission of {0}: {1}", what, e.Message));
                return false;
            }
        }

        public static void changeRegistryPermission(string subKey)
        {
            changePermission(subKey, delegate
            {
                // Opens HKLM\subKey for writing; a missing key leaves the delegate quietly, which
                // changePermission still counts as success.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey, true))
                {
                    if (key == null)
                        return;
                    RegistrySecurity security = key.GetAccessControl();
                    // ContainerInherit passes the rule down to subkeys; AddAccessRule merges it
                    // into the existing ACL rather than replacing it.
                    security.AddAccessRule(new RegistryAccessRule(s_users, RegistryRights.FullControl,
                        InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                    key.SetAccessControl(security);
                }
            });
        }

        public static void changeDirPermission(string path)
        {
            changePermission(path, delegate
            {
                DirectorySecurity security = Directory.GetAccessControl(path);
                // ContainerInherit with ObjectInherit lets subfolders and files inherit the rule.
                security.AddAccessRule(new FileSystemAccessRule(s_users, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                Directory.SetAccessControl(path, security);
            });
        }

        // True when the file's attributes could be reset (read-only cleared), so that it can be deleted.
        public static bool changeFilePermission(string path)
        {
            // Attributes are reset first; if that fails the ACL step isn't tried.
            if (!changePermission(path, delegate { File.SetAttributes(path, FileAttributes.Normal); }))
                return false;
            // A failed ACL change is only logged and doesn't alter the return value.
            changePermission(path, delegate
            {
                FileSecurity security = File.GetAccessControl(path);
                security.AddAccessRule(new FileSystemAccessRule(s_users, FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(path, security);
            });
            return true;
        }
    }
}
