// Stands in for msi.dll (the Windows Installer): the same entry points, error codes and external-UI
// messages, doing the real work on its own package format. A package is a ZIP file: its entry named
// "Property" holds lines NAME=value (ProductCode, ProductName and ProductVersion are required; other
// lines are property defaults), and every other entry is a file laid down under the INSTALLDIR
// property at the entry's path. Command lines are NAME=value NAME="quoted value" ... and override the
// Property entry. Installed products are recorded under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\
// Installer\Products\<ProductCode> (InstallLocation, LocalPackage, PackageName, ProductName,
// VersionString, SourceList, Files). A failed or canceled run puts back every file it changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace Intuit.Dalvevik.Esd.Core.Specific.Installation
{
    public static class MsiInterop
    {
        public const uint ERROR_SUCCESS = 0, ERROR_MORE_DATA = 234, ERROR_INSTALL_USEREXIT = 1602,
            ERROR_INSTALL_FAILURE = 1603, ERROR_UNKNOWN_PRODUCT = 1605, ERROR_UNKNOWN_PROPERTY = 1608,
            ERROR_INSTALL_SOURCE_ABSENT = 1612, ERROR_INSTALL_ALREADY_RUNNING = 1618,
            ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619, ERROR_INSTALL_PACKAGE_INVALID = 1620,
            ERROR_INSTALL_LOG_FAILURE = 1622;
        public const int IDOK = 1, IDCANCEL = 2, IDRETRY = 4, IDIGNORE = 5;

        public enum MsiInstallUILevel { NoChange = 0, Default = 1, None = 2 }
        public enum MsiInstallLevel { INSTALLLEVEL_DEFAULT = 0 }
        public enum MsiInstallState { INSTALLSTATE_UNKNOWN = -1, INSTALLSTATE_ABSENT = 2, INSTALLSTATE_DEFAULT = 5 }
        public enum MsiInstallMessage : uint
        {
            INSTALLMESSAGE_ERROR = 0x01000000, INSTALLMESSAGE_INFO = 0x04000000, INSTALLMESSAGE_FILESINUSE = 0x05000000,
            INSTALLMESSAGE_ACTIONSTART = 0x08000000, INSTALLMESSAGE_ACTIONDATA = 0x09000000, INSTALLMESSAGE_PROGRESS = 0x0A000000
        }
        // A message of type T passes the filter (or is logged) when bit (T >> 24) is set; in log modes the
        // PROGRESS bit means PROPERTYDUMP.
        [Flags]
        public enum MsiInstallLogMode : uint
        {
            INSTALLLOGMODE_FATALEXIT = 1, INSTALLLOGMODE_ERROR = 2, INSTALLLOGMODE_WARNING = 4, INSTALLLOGMODE_USER = 8,
            INSTALLLOGMODE_INFO = 0x10, INSTALLLOGMODE_FILESINUSE = 0x20, INSTALLLOGMODE_ACTIONSTART = 0x100,
            INSTALLLOGMODE_ACTIONDATA = 0x200, INSTALLLOGMODE_PROGRESS = 0x400, INSTALLLOGMODE_PROPERTYDUMP = 0x400,
            INSTALLLOGMODE_VERBOSE = 0x1000
        }
        [Flags]
        public enum MsiInstallLogAttributes : uint { INSTALLLOGATTRIBUTES_APPEND = 1, INSTALLLOGATTRIBUTES_FLUSHEACHLINE = 2 }
        [Flags]
        public enum MsiReinstallMode : uint
        {
            REINSTALLMODE_FILEOLDERVERSION = 4, REINSTALLMODE_MACHINEDATA = 0x80, REINSTALLMODE_USERDATA = 0x100,
            REINSTALLMODE_SHORTCUT = 0x200
        }

        public delegate int MsiInstallUIHandler(IntPtr context, uint messageType, string message);

        private const string ProductsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Products\";
        private static readonly object s_running = new object();
        /// <summary>
        /// The level is only stored and returned, so no installer dialogs appear at any level,
        /// whereas msi.dll shows its own dialogs unless the level is None.
        /// </summary>
        private static MsiInstallUILevel s_uiLevel = MsiInstallUILevel.Default;
        private static MsiInstallUIHandler s_handler;
        private static uint s_filter;
        private static IntPtr s_context;
        private static string s_logFile;
        private static MsiInstallLogMode s_logMode;
        private static bool s_logAppend;

        /// <summary>
        /// hWnd is ignored and left unchanged; msi.dll makes that window the owner of its UI and
        /// passes the previous owner back through it.
        /// </summary>
        public static MsiInstallUILevel MsiSetInternalUI(MsiInstallUILevel level, ref IntPtr hWnd)
        {
            MsiInstallUILevel previous = s_uiLevel;
            if (level != MsiInstallUILevel.NoChange)
                s_uiLevel = level;
            return previous;
        }

        public static MsiInstallUIHandler MsiSetExternalUI(MsiInstallUIHandler handler, uint messageFilter, IntPtr context)
        {
            MsiInstallUIHandler previous = s_handler;
            s_handler = handler;
            s_filter = messageFilter;
            s_context = context;
            return previous;
        }

        /// <summary>
        /// Always returns ERROR_SUCCESS without checking the path or mode and reads only the append
        /// attribute, whereas msi.dll can report an invalid parameter.
        /// </summary>
        public static uint MsiEnableLog(MsiInstallLogMode logMode, string logFile, MsiInstallLogAttributes logAttributes)
        {
            s_logMode = logMode;
            s_logFile = String.IsNullOrEmpty(logFile) ? null : logFile;
            s_logAppend = (logAttributes & MsiInstallLogAttributes.INSTALLLOGATTRIBUTES_APPEND) != 0;
            return ERROR_SUCCESS;
        }

        // The Windows Installer version this stands in for (DllGetVersion's numbers).
        public static Version GetVersion()
        {
            // Gives this assembly's version, not msi.dll's as DllGetVersion would.
            return typeof(MsiInterop).Assembly.GetName().Version;
        }

        public static uint MsiInstallProduct(string packagePath, string commandLine)
        {
            return Session("Installing " + packagePath, delegate { return Install(packagePath, commandLine); });
        }

        // Every file is replaced whatever the mode; the package is the recorded one, or else one of the
        // same name in a folder of the product's source list.
        public static uint MsiReinstallProduct(string product, MsiReinstallMode reinstallMode)
        {
            return Session("Reinstalling " + product, delegate
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + product))
                {
                    if (key == null)
                        return ERROR_UNKNOWN_PRODUCT;
                    string package = (string)key.GetValue("LocalPackage");
                    foreach (string source in (string[])key.GetValue("SourceList", new string[0]))
                        if (!File.Exists(package))
                            package = Path.Combine(source, (string)key.GetValue("PackageName"));
                    if (!File.Exists(package))
                        return ERROR_INSTALL_SOURCE_ABSENT;
                    return Install(package, "INSTALLDIR=\"" + key.GetValue("InstallLocation") + "\"");
                }
            });
        }

        // INSTALLSTATE_ABSENT removes the product; any other state reinstalls it.
        public static uint MsiConfigureProduct(string product, MsiInstallLevel installLevel, MsiInstallState installState)
        {
            // installLevel is ignored here; msi.dll uses it to choose which features to install.
            if (installState != MsiInstallState.INSTALLSTATE_ABSENT)
                return MsiReinstallProduct(product, MsiReinstallMode.REINSTALLMODE_FILEOLDERVERSION);
            return Session("Removing " + product, delegate
            {
                string[] files;
                string location;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + product))
                {
                    if (key == null)
                        return ERROR_UNKNOWN_PRODUCT;
                    files = (string[])key.GetValue("Files", new string[0]);
                    location = (string)key.GetValue("InstallLocation");
                }
                List<KeyValuePair<string, ZipArchiveEntry>> work = new List<KeyValuePair<string, ZipArchiveEntry>>();
                foreach (string file in files)
                    work.Add(new KeyValuePair<string, ZipArchiveEntry>(file, null));
                uint result = Apply("RemoveFiles", work, location);
                if (result == ERROR_SUCCESS)
                {
                    RemoveEmptyFolders(files, location);
                    Registry.LocalMachine.DeleteSubKeyTree(ProductsKey + product, false);
                }
                return result;
            });
        }

        public static MsiInstallState MsiQueryProductState(string product)
        {
            // Only two states come back here, UNKNOWN without the key and DEFAULT with it, whereas
            // msi.dll also reports states such as advertised or absent.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + product))
                return key == null ? MsiInstallState.INSTALLSTATE_UNKNOWN : MsiInstallState.INSTALLSTATE_DEFAULT;
        }

        public static uint MsiGetProductInfo(string product, string property, StringBuilder valueBuffer, ref uint valueLength)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + product))
            {
                if (key == null)
                    return ERROR_UNKNOWN_PRODUCT;
                string value = key.GetValue(property) as string;
                if (value == null)
                    return ERROR_UNKNOWN_PROPERTY;
                // A null buffer is not treated as a size query here, because Clear on it throws
                // when the value fits; msi.dll then just returns the length.
                bool fits = value.Length < valueLength;
                valueLength = (uint)value.Length;
                if (!fits)
                    return ERROR_MORE_DATA;
                valueBuffer.Clear().Append(value);
                return ERROR_SUCCESS;
            }
        }

        public static uint MsiSourceListAddSource(string product, string userName, uint reserved, string source)
        {
            // userName and reserved are ignored; msi.dll uses userName to choose a per-user or
            // per-machine source list and requires reserved to be 0.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + product, true))
            {
                if (key == null)
                    return ERROR_UNKNOWN_PRODUCT;
                List<string> sources = new List<string>((string[])key.GetValue("SourceList", new string[0]));
                if (!sources.Contains(source))
                    sources.Add(source);
                key.SetValue("SourceList", sources.ToArray(), RegistryValueKind.MultiString);
                return ERROR_SUCCESS;
            }
        }

        // One installer run at a time, logged from start to end (1622 when the log can't be written); an
        // unexpected fault is a fatal error.
        private static uint Session(string title, Func<uint> work)
        {
            // The lock covers this process only, unlike msi.dll, whose
            // ERROR_INSTALL_ALREADY_RUNNING applies to any installer run on the machine.
            if (!Monitor.TryEnter(s_running))
                return ERROR_INSTALL_ALREADY_RUNNING;
            try
            {
                try
                {
                    if (s_logFile != null && !s_logAppend)
                        File.Delete(s_logFile);
                    Log(MsiInstallLogMode.INSTALLLOGMODE_INFO, "=== Logging started: " + DateTime.Now + " === " + title);
                }
                catch (Exception)
                {
                    return ERROR_INSTALL_LOG_FAILURE;
                }
                uint result;
                try { result = work(); }
                catch (Exception e)
                {
                    Message(MsiInstallMessage.INSTALLMESSAGE_ERROR, e.Message);
                    result = ERROR_INSTALL_FAILURE;
                }
                Log(MsiInstallLogMode.INSTALLLOGMODE_INFO, title + " -- success or error status: " + result);
                Log(MsiInstallLogMode.INSTALLLOGMODE_INFO, "=== Logging stopped: " + DateTime.Now + " ===");
                return result;
            }
            finally
            {
                Monitor.Exit(s_running);
            }
        }

        private static uint Install(string packagePath, string commandLine)
        {
            ZipArchive package;
            try { package = ZipFile.OpenRead(packagePath); }
            catch (Exception) { return ERROR_INSTALL_PACKAGE_OPEN_FAILED; }
            using (package)
            {
                ZipArchiveEntry propertyEntry = package.GetEntry("Property");
                if (propertyEntry == null)
                    return ERROR_INSTALL_PACKAGE_INVALID;
                Dictionary<string, string> properties = new Dictionary<string, string>();
                using (StreamReader reader = new StreamReader(propertyEntry.Open()))
                    for (string line; (line = reader.ReadLine()) != null; )
                        if (line.IndexOf('=') > 0)
                            properties[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
                foreach (Match m in Regex.Matches(commandLine ?? "", "(\\w+)=(\"(?:[^\"]|\"\")*\"|\\S*)"))
                {
                    string value = m.Groups[2].Value;
                    properties[m.Groups[1].Value] = value.StartsWith("\"") ? value.Substring(1, value.Length - 2).Replace("\"\"", "\"") : value;
                }
                string product, installDir;
                if (!properties.TryGetValue("ProductCode", out product) || !properties.ContainsKey("ProductName") || !properties.ContainsKey("ProductVersion"))
                    return ERROR_INSTALL_PACKAGE_INVALID;
                if (!properties.TryGetValue("INSTALLDIR", out installDir) || installDir == "")
                    throw new InvalidOperationException("The INSTALLDIR property is not set.");
                installDir = Path.GetFullPath(installDir.Replace('\\', Path.DirectorySeparatorChar));
                if ((s_logMode & MsiInstallLogMode.INSTALLLOGMODE_PROPERTYDUMP) != 0)
                    foreach (KeyValuePair<string, string> property in properties)
                        Log(s_logMode, "Property(S): " + property.Key + " = " + property.Value);

                List<KeyValuePair<string, ZipArchiveEntry>> work = new List<KeyValuePair<string, ZipArchiveEntry>>();
                List<string> files = new List<string>();
                foreach (ZipArchiveEntry entry in package.Entries)
                {
                    string name = entry.FullName.Replace('\\', '/');
                    if (entry == propertyEntry || name.EndsWith("/"))
                        continue;
                    string target = Path.Combine(installDir, name.Replace('/', Path.DirectorySeparatorChar));
                    files.Add(target);
                    work.Add(new KeyValuePair<string, ZipArchiveEntry>(target, entry));
                }
                // Files of an earlier install of the product that this package no longer has are removed.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductsKey + product))
                    if (key != null)
                        foreach (string file in (string[])key.GetValue("Files", new string[0]))
                            if (!files.Contains(file))
                                work.Add(new KeyValuePair<string, ZipArchiveEntry>(file, null));
                uint result = Apply("InstallFiles", work, installDir);
                if (result != ERROR_SUCCESS)
                {
                    RemoveEmptyFolders(files, installDir);
                    return result;
                }
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductsKey + product))
                {
                    key.SetValue("ProductName", properties["ProductName"]);
                    key.SetValue("VersionString", properties["ProductVersion"]);
                    key.SetValue("InstallLocation", installDir);
                    key.SetValue("LocalPackage", Path.GetFullPath(packagePath));
                    key.SetValue("PackageName", Path.GetFileName(packagePath));
                    key.SetValue("Files", files.ToArray(), RegistryValueKind.MultiString);
                    if (key.GetValue("SourceList") == null)
                        key.SetValue("SourceList", new string[] { Path.GetDirectoryName(Path.GetFullPath(packagePath)) }, RegistryValueKind.MultiString);
                }
                Message(MsiInstallMessage.INSTALLMESSAGE_INFO, "Product: " + properties["ProductName"] + " -- Installation completed successfully.");
                return ERROR_SUCCESS;
            }
        }

        // Lays down (entry given) or removes (entry null) each file, reporting progress in ticks (bytes, or
        // 1 a removal). Files it replaces or removes are kept aside until the end, so that a cancel or a
        // failure puts everything back.
        private static uint Apply(string action, List<KeyValuePair<string, ZipArchiveEntry>> work, string folder)
        {
            long total = 0;
            foreach (KeyValuePair<string, ZipArchiveEntry> item in work)
                total += Ticks(item.Value);
            string aside = Path.Combine(Path.GetTempPath(), "msi" + Guid.NewGuid().ToString("N"));
            List<KeyValuePair<string, string>> undo = new List<KeyValuePair<string, string>>();
            uint result = ERROR_SUCCESS;
            if (Message(MsiInstallMessage.INSTALLMESSAGE_ACTIONSTART, "Action " + DateTime.Now.ToString("HH:mm:ss") + ": " + action + ". " + folder) == IDCANCEL
                || Message(MsiInstallMessage.INSTALLMESSAGE_PROGRESS, "1: 0 2: " + total + " 3: 0 4: 0 ") == IDCANCEL)
                result = ERROR_INSTALL_USEREXIT;
            for (int i = 0; i < work.Count && result == ERROR_SUCCESS; i++)
            {
                string target = work[i].Key;
                if (Message(MsiInstallMessage.INSTALLMESSAGE_ACTIONDATA, "File: " + target) == IDCANCEL)
                    result = ERROR_INSTALL_USEREXIT;
                else
                {
                    try
                    {
                        if (File.Exists(target))
                        {
                            using (File.Open(target, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                            Directory.CreateDirectory(aside);
                            string copy = Path.Combine(aside, undo.Count.ToString());
                            File.Move(target, copy);
                            undo.Add(new KeyValuePair<string, string>(target, copy));
                        }
                        if (work[i].Value != null)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            work[i].Value.ExtractToFile(target);
                            undo.Add(new KeyValuePair<string, string>(target, null));
                        }
                    }
                    catch (IOException e) when ((e.HResult & 0xFFFF) == 32 || (e.HResult & 0xFFFF) == 33)
                    {
                        int answer = Message(MsiInstallMessage.INSTALLMESSAGE_FILESINUSE, target);
                        if (answer == IDRETRY)
                            i--;
                        else if (answer != IDIGNORE)
                            result = answer == IDCANCEL ? ERROR_INSTALL_USEREXIT : ERROR_INSTALL_FAILURE;
                        continue;
                    }
                    catch (Exception e)
                    {
                        Message(MsiInstallMessage.INSTALLMESSAGE_ERROR, target + ": " + e.Message);
                        result = ERROR_INSTALL_FAILURE;
                    }
                    if (result == ERROR_SUCCESS && Message(MsiInstallMessage.INSTALLMESSAGE_PROGRESS, "1: 2 2: " + Ticks(work[i].Value) + " ") == IDCANCEL)
                        result = ERROR_INSTALL_USEREXIT;
                }
            }
            if (result != ERROR_SUCCESS)
            {
                Log(MsiInstallLogMode.INSTALLLOGMODE_INFO, "Rolling back " + action + " (" + result + ")");
                for (int i = undo.Count - 1; i >= 0; i--)
                    if (undo[i].Value == null)
                        File.Delete(undo[i].Key);
                    else
                        File.Move(undo[i].Value, undo[i].Key);
            }
            if (Directory.Exists(aside))
                Directory.Delete(aside, true);
            return result;
        }

        private static long Ticks(ZipArchiveEntry entry)
        {
            return entry == null ? 1 : Math.Max(1, entry.Length);
        }

        private static void RemoveEmptyFolders(IEnumerable<string> files, string folder)
        {
            foreach (string file in files)
                for (string dir = Path.GetDirectoryName(file); dir != null && dir.StartsWith(folder) && Directory.Exists(dir)
                        && Directory.GetFileSystemEntries(dir).Length == 0; dir = Path.GetDirectoryName(dir))
                    Directory.Delete(dir);
        }

        // Logs the message as far as the log mode asks, then hands it to the external UI handler when its
        // filter takes it; the handler's answer (IDOK, IDCANCEL ...) is returned, or 0 when none took it.
        private static int Message(MsiInstallMessage type, string text)
        {
            if (type != MsiInstallMessage.INSTALLMESSAGE_PROGRESS)
                Log((MsiInstallLogMode)(1u << (int)((uint)type >> 24)), text);
            MsiInstallUIHandler handler = s_handler;
            if (handler == null || (s_filter & (1u << (int)((uint)type >> 24))) == 0)
                return 0;
            return handler(s_context, (uint)type, text);
        }

        private static void Log(MsiInstallLogMode mode, string text)
        {
            if (s_logFile != null && (s_logMode & mode) != 0)
                File.AppendAllText(s_logFile, text + Environment.NewLine);
        }
    }
}
