/*
 * Wraps one registry value so the installer can write it, delete only the value, or delete its
 * whole key. The static helpers read HKLM without needing an instance. The constructor picks the
 * hive and completes the subkey path once, and every instance method works from those two fields.
 * An HKLM subKey must therefore be passed without the SOFTWARE\ prefix.
 */
using System;
using Microsoft.Win32;

namespace Intuit.Tax.Installers.Setup
{
    /// <summary>
    /// One registry value. HKLM keys are given below SOFTWARE\, HKCU keys in full.
    /// </summary>
    public class RegistryVariable
    {
        private RegistryKey m_hive;
        private string m_subKey;
        private string m_valueName;
        private RegistryValueKind m_kind;
        private object m_value;

        public RegistryVariable(string hive, string subKey, string valueName, RegistryValueKind kind, object value)
        {
            // The comparison is exact, so any string other than "HKCU" maps to HKLM; for example
            // "hkcu", "HKLM" and null all do.
            m_hive = hive == "HKCU" ? Registry.CurrentUser : Registry.LocalMachine;
            m_subKey = hive == "HKCU" ? subKey : @"SOFTWARE\" + subKey;
            m_valueName = valueName;
            m_kind = kind;
            // A DWord arrives as int or double.
            m_value = kind == RegistryValueKind.DWord ? (object)Convert.ToInt32(value) : value;
        }

        public string SubKey { get { return m_subKey; } }
        public object Value { get { return m_value; } }

        /// <summary>
        /// Adds SOFTWARE\ the same way the constructor does, unlike GetValue, which takes the full
        /// path below HKLM.
        /// </summary>
        public static bool RegistryExists(string subKey)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + subKey))
            {
                return key != null;
            }
        }

        // subKey is the full path below HKLM; null when the key or value is absent.
        public static string GetValue(string subKey, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                object value = key == null ? null : key.GetValue(valueName);
                return value == null ? null : value.ToString();
            }
        }

        public void SaveToRegistry()
        {
            // CreateSubKey opens the key if it exists and creates it if it does not, so saving
            // also works on a machine where the key is absent.
            using (RegistryKey key = m_hive.CreateSubKey(m_subKey))
            {
                key.SetValue(m_valueName, m_value, m_kind);
            }
        }

        public void RemoveRegistryValue()
        {
            using (RegistryKey key = m_hive.OpenSubKey(m_subKey, true))
            {
                if (key != null)
                {
                    // Passing false means an absent value is skipped instead of throwing.
                    key.DeleteValue(m_valueName, false);
                }
            }
        }

        // Removes the whole key.
        public void RemoveFromRegistry()
        {
            m_hive.DeleteSubKeyTree(m_subKey, false);
        }
    }
}
