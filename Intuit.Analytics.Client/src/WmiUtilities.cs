using System;
using System.Linq;
using System.Management;

namespace Intuit.Analytics.Client.Internal.Helper
{
    /// <summary>
    /// This static utility class wraps interaction with WMI classes.  WMI, the Windows Management Instrumentation, is
    /// how Microsoft exposes operating system information for management in corporate domains.  WMI adds more endpoint access
    /// to information than is possible by just calling .net libraries.
    /// </summary>
    static class WmiUtilities
    {
        /// <summary>
        /// This method attempts to query WMI for information about the system as operating system settings.
        ///
        /// The WMI class is how Microsoft exposes operating system information for management in corporate domains.  WMI adds
        /// more endpoint access to information than is possible by just calling .net libraries.
        /// </summary>
        /// <param name="className">The name of the WMI class to search (Examples: Win32_OperatingSystem and WinSAT)</param>
        /// <returns>True if the a class with the name className can be found, false otherwise.</returns>
        public static bool DoesWmiClassExist(string className)
        {
            // Backslashes and double quotes are escaped so the name stays inside the quoted WQL
            // string literal; null is treated as empty.
            string escapedClassName = (className ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM meta_class WHERE __CLASS = \"" + escapedClassName + "\""))
            using (var collection = searcher.Get())
            {
                if (collection == null) { return false; }
                // Only a positive count means the class exists.
                if (collection.Count <= 0) { return false; }
                return true;
            }
        }

        /// <summary>
        /// This method attempts to query WMI for information about the system as operating system settings.
        ///
        /// This method requires that the WMI class exist, if it doesn't, this method will throw an exception.
        ///
        /// The WMI class is how Microsoft exposes operating system information for management in corporate domains.  WMI adds
        /// more endpoint access to information than is possible by just calling .net libraries.
        /// </summary>
        /// <param name="className">The name of the WMI class to search (Examples: Win32_OperatingSystem and WinSAT)</param>
        /// <returns>returns an object of the WMI query result (typically string data) if the query succeeds, returns null if the query fails.</returns>
        public static object QueryWmi(string className, string field)
        {
            object resultObj = null;
            // Class and field names go into the query unescaped, so they must be valid WQL
            // identifiers.
            var wql = new WqlObjectQuery("SELECT " + field + " FROM " + className);
            using (var searcher = new ManagementObjectSearcher(wql))
            using (var collection = searcher.Get())
            {
                if(collection != null && collection.Count >= 1)
                {
                    foreach (ManagementObject managementObject in collection)
                    {
                        // Only the first instance is read; for multi-instance classes the result
                        // depends on enumeration order.
                        using (managementObject)
                        {
                            resultObj = managementObject[field];
                        }
                        break; // There should only be one entry anyway
                     }
                }
            }
            return resultObj;
        }

        /// <summary>
        /// This method exposes the result of QueryWmi into a string for convenience and accepts the same parameters.
        /// </summary>
        /// <param name="className">The name of the WMI class to search (Examples: Win32_OperatingSystem and WinSAT)</param>
        /// <returns>returns a strig of the WMI query result if the query succeeds, returns null if the query fails</returns>
        public static string QueryWmiText(string className, string field)
        {
            // The cast throws InvalidCastException when the WMI property is not a string; null
            // passes through as null.
            return (string)QueryWmi(className, field);
        }
    }
}
