/*
 * Decides whether the running Windows version is at least 6.1, the version paired with the display
 * name Windows 7.
 */
using System;

namespace Intuit.Tax.Installers.Setup.Common
{
    internal static class OSInfo
    {
        public static readonly string Minimum_Supported_OS_Name = "Windows 7";
        private static readonly Version Minimum_Supported_OS_Version = new Version(6, 1);

        public static bool IsSupportedOs()
        {
            return Environment.OSVersion.Version >= Minimum_Supported_OS_Version;
        }
    }
}
