/*
 * Loads the installer's XML configuration into one dictionary of install variables keyed by name,
 * plus lists of registry and ini entries, and checks each package file's presence and SHA-256
 * checksum while loading. Other code reads and replaces variables through the
 * IInstallerDataDictionary methods, then calls writeRegistryEntries, saveIniEntries and
 * saveConfigurationXmlFile to apply or record them. saveIniEntries needs INSTALLDIR and
 * TTEXEPARDIR to be defined as MsiInstallVariable entries. The two static flags are reset by every
 * construction, so they describe the most recently loaded file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Win32;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// The install variables, registry entries and ini entries of config.xml. Attribute values have
    /// environment variables expanded; package paths are relative to the config file's folder.
    /// </summary>
    internal class InstallRuntimeDataSource : IInstallerDataDictionary
    {
        /// <summary>
        /// False when any listed package file is absent.
        /// </summary>
        public static bool InstallInventoryValidated;
        /// <summary>
        /// False when a present package's hash differs; a missing package leaves this flag alone,
        /// so both flags need checking.
        /// </summary>
        public static bool MSIChecksumValidationSucceeded;

        /// <summary>
        /// Kept after loading so saveConfigurationXmlFile can write a copy carrying the current
        /// values.
        /// </summary>
        private XmlDocument m_doc = new XmlDocument();
        private Dictionary<string, InstallVariable> m_variables = new Dictionary<string, InstallVariable>();
        private List<RegistryVariable> m_registryEntries = new List<RegistryVariable>();
        private List<string[]> m_iniEntries = new List<string[]>();

        public InstallRuntimeDataSource(string configFilePath)
        {
            m_doc.Load(configFilePath);
            string dir = Path.GetDirectoryName(Path.GetFullPath(configFilePath));
            InstallInventoryValidated = true;
            MSIChecksumValidationSucceeded = true;
            // Only grandchildren of the root are read; element names other than the five handled
            // below are skipped silently.
            foreach (XmlElement e in m_doc.DocumentElement.SelectNodes("*/*"))
            {
                string name = attr(e, "name");
                switch (e.LocalName)
                {
                    case "RuntimeVariable":
                        // A later element with the same name replaces an earlier one, whatever
                        // kind either is.
                        m_variables[name] = new RuntimeVariable(name, attr(e, "value"));
                        break;
                    case "MsiInstallVariable":
                        m_variables[name] = new MsiInstallVariable(name, attr(e, "value"));
                        break;
                    case "MsiPackageVariable":
                        // installOrder must parse as an integer or construction throws;
                        // showInAddRemove is true only for the exact lower-case text "true".
                        MsiPackageVariable package = new MsiPackageVariable(name, Path.Combine(dir, attr(e, "path")),
                            attr(e, "productCode"), Int32.Parse(attr(e, "installOrder")), attr(e, "showInAddRemove") == "true",
                            attr(e, "checksum"), attr(e, "publishingPackage"), attr(e, "commandLineArgs"));
                        m_variables[name] = package;
                        if (!File.Exists(package.MsiPackagePath))
                        {
                            Trace.WriteLine("Package missing: " + package.MsiPackagePath);
                            InstallInventoryValidated = false;
                        }
                        else if (!String.Equals(getChecksum(package.MsiPackagePath), package.Checksum, StringComparison.OrdinalIgnoreCase))
                        {
                            Trace.WriteLine("Package checksum mismatch: " + package.MsiPackagePath);
                            MSIChecksumValidationSucceeded = false;
                        }
                        break;
                    case "RegistryVariable":
                        m_registryEntries.Add(new RegistryVariable(attr(e, "hive"), attr(e, "key"), name,
                            (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), attr(e, "kind")), attr(e, "value")));
                        break;
                    case "IniEntry":
                        m_iniEntries.Add(new string[] { attr(e, "file"), attr(e, "section"), attr(e, "key"), attr(e, "value") });
                        break;
                }
            }
        }

        private static string attr(XmlElement e, string name)
        {
            // A missing attribute gives an empty string; %NAME% references to environment
            // variables are replaced with their values.
            return Environment.ExpandEnvironmentVariables(e.GetAttribute(name));
        }

        // SHA-256 of the package file, hex.
        public static string getChecksum(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                // BitConverter gives dash-separated pairs; removing the dashes leaves 64
                // upper-case hex digits.
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
            }
        }

        public bool isInstallVariableDefined(string key)
        {
            return m_variables.ContainsKey(key);
        }

        public InstallVariable getInstallVariableForKey<T>(string key) where T : InstallVariable
        {
            InstallVariable var;
            m_variables.TryGetValue(key, out var);
            // Null both for an unknown key and for a variable of another kind, e.g. asking for
            // PRODUCTCLASS as an MsiInstallVariable when it was loaded as a RuntimeVariable.
            return var as T;
        }

        public void setInstallVariableForKey(string key, InstallVariable var)
        {
            // Adds or replaces; the key is not checked against var.Name.
            m_variables[key] = var;
        }

        public List<T> getVariablesOfType<T>() where T : InstallVariable
        {
            return m_variables.Values.OfType<T>().ToList();
        }

        public void printAllVariablesToConsole()
        {
            foreach (InstallVariable var in m_variables.Values)
            {
                string line = String.Format("{0} = {1}", var.Name, var.Value);
                Console.WriteLine(line);
                Trace.WriteLine(line);
            }
        }

        // Folder values take one form: full path, platform separators, no trailing separator.
        public void normalizeVariableValuesOfType<T>() where T : InstallVariable
        {
            foreach (T var in getVariablesOfType<T>())
            {
                string value = var.Value as string;
                // Empty, non-string and relative values are left as they are.
                if (!String.IsNullOrEmpty(value) && Path.IsPathRooted(value))
                {
                    value = Path.GetFullPath(value.Replace('\\', Path.DirectorySeparatorChar));
                    // The trailing separator is trimmed unless the value is only a root: C:\Temp\
                    // becomes C:\Temp, while C:\ stays C:\.
                    var.Value = value.Length > Path.GetPathRoot(value).Length ? value.TrimEnd(Path.DirectorySeparatorChar) : value;
                }
            }
        }

        public void writeRegistryEntries()
        {
            foreach (RegistryVariable entry in m_registryEntries)
            {
                entry.SaveToRegistry();
            }
        }

        // Ini files are relative to INSTALLDIR\TTEXEPARDIR; a key is replaced in its section or added.
        public void saveIniEntries()
        {
            // The folder is created first so that ini files that do not exist yet can be written.
            string dir = Path.Combine(getInstallVariableForKey<MsiInstallVariable>("INSTALLDIR").ToString(),
                getInstallVariableForKey<MsiInstallVariable>("TTEXEPARDIR").ToString());
            Directory.CreateDirectory(dir);
            foreach (string[] entry in m_iniEntries)
            {
                string path = Path.Combine(dir, entry[0]);
                // Each entry rereads and rewrites its file, so several entries for one file build
                // on each other in list order.
                List<string> lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
                string section = "[" + entry[1] + "]";
                // Headers match case-insensitively after trimming; a missing section is appended
                // at the end of the file.
                int start = lines.FindIndex(l => l.Trim().Equals(section, StringComparison.OrdinalIgnoreCase));
                if (start < 0)
                {
                    lines.Add(section);
                    start = lines.Count - 1;
                }
                // The section ends at the next line starting with "[", or at the end of the file.
                int end = lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
                end = end < 0 ? lines.Count : end;
                // Only lines inside the section are searched, and the key is the text before the
                // first "=". Example: ["[A]","x=1","[B]"] with entry A, y, 2 gives start 0, end 2
                // and no match, so "y=2" is inserted at 2, before "[B]".
                int at = lines.FindIndex(start + 1, end - start - 1, l => l.Split('=')[0].Trim().Equals(entry[2], StringComparison.OrdinalIgnoreCase));
                string line = entry[2] + "=" + entry[3];
                if (at < 0)
                    lines.Insert(end, line);
                else
                    lines[at] = line;
                File.WriteAllLines(path, lines.ToArray());
                Trace.WriteLine(String.Format("Ini entry {0} [{1}] {2}", path, entry[1], line));
            }
        }

        // The installed copy records the values in force (INSTALLDIR as used, package paths in full).
        public void saveConfigurationXmlFile(string path)
        {
            // Works on a clone so the loaded document keeps its original text.
            XmlDocument doc = (XmlDocument)m_doc.Clone();
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("*/*[@name]"))
            {
                InstallVariable var;
                if (m_variables.TryGetValue(e.GetAttribute("name"), out var))
                {
                    // Packages write their full path into "path" and other variables write into
                    // "value"; variables with no element in the file are not added.
                    e.SetAttribute(var is MsiPackageVariable ? "path" : "value", var.ToString());
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            doc.Save(path);
        }

        public void addMsiPackageInfoToConfigurationXmlFile(string path, MsiPackageVariable package)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // The new element goes under the first child of the root that already holds an
            // MsiPackageVariable; a package whose name is already present leaves the file
            // untouched.
            XmlElement parent = (XmlElement)doc.DocumentElement.SelectSingleNode("*[MsiPackageVariable]");
            if (parent.SelectSingleNode(String.Format("MsiPackageVariable[@name='{0}']", package.Name)) != null)
            {
                return;
            }
            XmlElement e = doc.CreateElement("MsiPackageVariable");
            e.SetAttribute("name", package.Name);
            e.SetAttribute("path", package.MsiPackagePath);
            e.SetAttribute("productCode", package.MsiProductCode);
            e.SetAttribute("installOrder", package.InstallOrder.ToString());
            e.SetAttribute("showInAddRemove", package.ShowInAddRemove ? "true" : "false");
            e.SetAttribute("checksum", package.Checksum);
            e.SetAttribute("publishingPackage", package.PublishingPackage);
            e.SetAttribute("commandLineArgs", package.CommandLineArgs);
            parent.AppendChild(e);
            doc.Save(path);
        }
    }
}
