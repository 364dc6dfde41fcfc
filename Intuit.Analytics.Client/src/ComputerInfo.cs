using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// The machine's profile values that SystemProfileEvent reports; a value the machine does not have is null.
    /// </summary>
    class ComputerInfo
    {
        public string OSEdition => EnvironmentInfo.Instance.WindowsDisplayName;
        public string OSVersion => Environment.OSVersion.Version.ToString();
        /// <summary>
        /// Invariant culture keeps the digits the same text on every locale.
        /// </summary>
        public string OSBuildNumber => Environment.OSVersion.Version.Build.ToString(CultureInfo.InvariantCulture);
        public string OSArchitecture => Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
        /// <summary>
        /// An empty service pack string is reported as null, like every other value the machine
        /// lacks.
        /// </summary>
        public string OSServicePackVersion => string.IsNullOrEmpty(Environment.OSVersion.ServicePack) ? null : Environment.OSVersion.ServicePack;

        public string ProcessorType => (string)Wmi("Win32_Processor", "Name");
        /// <summary>
        /// MaxClockSpeed is in MHz, so 3400 gives 3.4; a null from WMI stays null through the
        /// lifted division.
        /// </summary>
        public double? ProcessorSpeedInGHz => Number(Wmi("Win32_Processor", "MaxClockSpeed")) / 1000;
        public int ProcessorCount => Environment.ProcessorCount;
        /// <summary>
        /// Bytes are floored to whole MB: 8589934592 / 1048576 = 8192.
        /// </summary>
        public double? PhysicalRamInMB => Number(Wmi("Win32_ComputerSystem", "TotalPhysicalMemory")) is double bytes ? Math.Floor(bytes / 1048576) : (double?)null;

        public double? FreeDiskSpaceInGB
        {
            get
            {
                var root = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
                // Free bytes on the drive holding the program folder, to GB with one decimal:
                // 53687091200 / 1073741824 = 50.0.
                return Math.Round(new DriveInfo(root).AvailableFreeSpace / 1073741824.0, 1);
            }
        }

        public string Locale => CultureInfo.CurrentCulture.Name;
        public double? ScreenDotsPerInch => Number(Wmi("Win32_DesktopMonitor", "PixelsPerXLogicalInch"));

        public string ComputerVendor => EnvironmentInfo.Instance.ComputerVendor;
        public string ComputerModelName => EnvironmentInfo.Instance.ComputerModelName;

        public string WindowsInstallerVersion
        {
            get
            {
                var msi = Path.Combine(Environment.SystemDirectory, "msi.dll");
                // A rooted path is required before File.Exists; with no msi.dll the version is
                // null.
                return Path.IsPathRooted(msi) && File.Exists(msi) ? FileVersionInfo.GetVersionInfo(msi).ProductVersion : null;
            }
        }

        /// <summary>
        /// GetValue yields null for a missing key or value, and "as string" turns a non-string
        /// value into null too.
        /// </summary>
        public string DotNet4Version => Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Version", null) as string;
        public string MediaCenterIdentity => Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Media Center", "Ident", null) as string;

        /// <summary>
        /// A new instance is made on each read, so WMI is queried again every time.
        /// </summary>
        public WindowsExperienceIndex WindowsExperienceIndex => new WindowsExperienceIndex();

        /// <summary>
        /// An absent WMI class gives null rather than a failed query; Number and the casts pass
        /// that null on.
        /// </summary>
        internal static object Wmi(string className, string field)
        {
            return WmiUtilities.DoesWmiClassExist(className) ? WmiUtilities.QueryWmi(className, field) : null;
        }

        /// <summary>
        /// Invariant culture so that a textual number such as "1.5" converts the same on every
        /// locale.
        /// </summary>
        internal static double? Number(object value)
        {
            return value == null ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The WinSAT scores (WMI class Win32_WinSAT); InfoAvailable only when all of them are there.</summary>
    class WindowsExperienceIndex
    {
        public WindowsExperienceIndex()
        {
            // The class is looked up once; without it every score stays null.
            if (!WmiUtilities.DoesWmiClassExist("Win32_WinSAT")) return;
            CpuScore = Score("CPUScore");
            MemoryScore = Score("MemoryScore");
            DiskScore = Score("DiskScore");
            GraphicsScore = Score("GraphicsScore");
            D3DScore = Score("D3DScore");
            BaseScore = Score("WinSPRLevel");
            // One missing score is enough to make InfoAvailable false.
            InfoAvailable = CpuScore != null && MemoryScore != null && DiskScore != null && GraphicsScore != null && D3DScore != null && BaseScore != null;
        }

        /// <summary>
        /// This does not look up the class itself; it is only reached after the constructor has
        /// found Win32_WinSAT.
        /// </summary>
        static double? Score(string field) => ComputerInfo.Number(WmiUtilities.QueryWmi("Win32_WinSAT", field));

        public bool InfoAvailable { get; }
        public double? CpuScore { get; }
        public double? MemoryScore { get; }
        public double? DiskScore { get; }
        public double? GraphicsScore { get; }
        public double? D3DScore { get; }
        public double? BaseScore { get; }
    }
}
