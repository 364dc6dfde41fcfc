using System;
using System.Management;

namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// This class contains the information about the computer environment in which the application is
    /// running.  That information is "environment" rather than "user" related, and therefore can be
    /// used across applications for the same user on the same computer.
    ///
    /// This class is a singleton, and the Instance field must be accessed statically to create or retrieve
    /// the singleton.
    /// </summary>
    class EnvironmentInfo
    {
        /// <summary>
        /// The instance is created when the type is first used; property values are computed lazily
        /// and then cached.
        /// </summary>
        public static EnvironmentInfo Instance { get { return sEnvironmentInfo; } }
        private static readonly EnvironmentInfo sEnvironmentInfo = new EnvironmentInfo();
        private EnvironmentInfo() {}

        string mWindowsDisplayName;
        public string WindowsDisplayName
        {
            get
            {
                // A non-null cached value, including a fallback text, is returned without querying
                // WMI again.
                if (mWindowsDisplayName != null) { return mWindowsDisplayName; }
                try
                {
                    if (WmiUtilities.DoesWmiClassExist("Win32_OperatingSystem"))
                    {
                        // Trim throws if WMI returns null; the catch then stores "Unknown" instead
                        // of the edition placeholder.
                        mWindowsDisplayName = WmiUtilities.QueryWmiText("Win32_OperatingSystem", "Caption").Trim(); // Caption is OS Edition
                    }
                    if (string.IsNullOrEmpty(mWindowsDisplayName)) { mWindowsDisplayName = "(Unknown OS Edition)"; }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    // Failure is cached as well, so WMI is not retried for the life of the
                    // process.
                    mWindowsDisplayName = "Unknown";
                }
                return mWindowsDisplayName;
            }
        }

        string mComputerVendor;
        public string ComputerVendor
        {
            get
            {
                if (mComputerVendor != null) { return mComputerVendor; }
                try
                {
                    if (WmiUtilities.DoesWmiClassExist("Win32_ComputerSystemProduct"))
                    {
                        // A null or empty vendor falls through to the placeholder below.
                        mComputerVendor = WmiUtilities.QueryWmiText("Win32_ComputerSystemProduct", "Vendor");
                    }
                    if (string.IsNullOrEmpty(mComputerVendor)) { mComputerVendor = "(Unknown Computer Vendor)"; }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    mComputerVendor = "Unknown";
                }
                return mComputerVendor;
            }
        }

        string mComputerModelName;
        public string ComputerModelName
        {
            get
            {
                if (mComputerModelName != null) { return mComputerModelName; }
                try
                {
                    if (WmiUtilities.DoesWmiClassExist("Win32_ComputerSystemProduct"))
                    {
                        mComputerModelName = WmiUtilities.QueryWmiText("Win32_ComputerSystemProduct", "Name");
                    }
                    if (string.IsNullOrEmpty(mComputerModelName)) { mComputerModelName = "(Unknown Computer Model Name)"; }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    mComputerModelName = "Unknown";
                }
                return mComputerModelName;
            }
        }

    }
}
