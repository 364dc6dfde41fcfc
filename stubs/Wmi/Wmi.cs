// Stands in for System.Management (WMI), which Mono does not implement: answers the two WQL shapes
// that WmiUtilities builds, for the classes this program queries, from this machine's own files.
// A class it does not serve (or whose source file is missing) does not exist.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string query) { QueryString = query; }
        public string QueryString { get; }
    }

    public class WqlObjectQuery : ObjectQuery
    {
        public WqlObjectQuery(string query) : base(query) { }
    }

    // Nothing native to release here: Dispose is the library's, and does nothing.
    public class ManagementObject : IDisposable
    {
        readonly IDictionary<string, object> properties;
        internal ManagementObject(IDictionary<string, object> properties) { this.properties = properties; }
        /// <summary>
        /// An absent property gives null in this stub, whereas System.Management throws a
        /// ManagementException ("Not found").
        /// </summary>
        public object this[string propertyName] => properties.TryGetValue(propertyName, out var v) ? v : null;
        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> items = new List<ManagementObject>();
        internal ManagementObjectCollection(IDictionary<string, object> instance) { if (instance != null) items.Add(new ManagementObject(instance)); }
        public int Count => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly ObjectQuery query;
        public ManagementObjectSearcher(string query) : this(new ObjectQuery(query)) { }
        public ManagementObjectSearcher(ObjectQuery query) { this.query = query; }
        public void Dispose() { }

        public ManagementObjectCollection Get()
        {
            var meta = Regex.Match(query.QueryString, "^SELECT \\* FROM meta_class WHERE __CLASS = \"((?:[^\"\\\\]|\\\\.)*)\"$", RegexOptions.IgnoreCase);
            if (meta.Success)
            {
                var cls = Regex.Replace(meta.Groups[1].Value, @"\\(.)", "$1");
                return new ManagementObjectCollection(Instance(cls) == null ? null : new Dictionary<string, object> { { "__CLASS", cls } });
            }
            var select = Regex.Match(query.QueryString, @"^SELECT\s+(\*|\w+)\s+FROM\s+(\w+)$", RegexOptions.IgnoreCase);
            // A query this stub cannot parse throws ArgumentException, whereas System.Management
            // reports an invalid query with a ManagementException.
            if (!select.Success) throw new ArgumentException("Unsupported WQL query: " + query.QueryString);
            return new ManagementObjectCollection(Instance(select.Groups[2].Value));
        }

        static IDictionary<string, object> Instance(string cls)
        {
            switch (cls.ToLowerInvariant())
            {
                case "win32_operatingsystem":
                    var os = Pairs("/etc/os-release", '=');
                    return os == null ? null : Props("Caption", Value(os, "PRETTY_NAME") ?? Value(os, "NAME"));
                case "win32_processor":
                    var cpu = Pairs("/proc/cpuinfo", ':');
                    var mhz = Value(cpu, "cpu MHz");
                    return cpu == null ? null : Props("Name", Value(cpu, "model name"),
                        "MaxClockSpeed", mhz == null ? null : (object)(uint)Math.Round(double.Parse(mhz, CultureInfo.InvariantCulture)));
                case "win32_computersystem":
                    var kb = Value(Pairs("/proc/meminfo", ':'), "MemTotal");
                    return kb == null ? null : Props("TotalPhysicalMemory", ulong.Parse(kb.Split(' ')[0]) * 1024);
                case "win32_computersystemproduct":
                    const string dmi = "/sys/class/dmi/id/";
                    return !Directory.Exists(dmi) ? null : Props("Vendor", Text(dmi + "sys_vendor"), "Name", Text(dmi + "product_name"));
                default:
                    return null;
            }
        }

        static IDictionary<string, object> Props(params object[] nameValues)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < nameValues.Length; i += 2) d[(string)nameValues[i]] = nameValues[i + 1];
            return d;
        }

        static string Text(string file) => File.Exists(file) ? File.ReadAllText(file).Trim() : null;

        static string Value(IDictionary<string, string> pairs, string key) => pairs != null && pairs.TryGetValue(key, out var v) && v.Length > 0 ? v : null;

        // "key<sep>value" lines; the first occurrence of a key wins (the first processor in /proc/cpuinfo).
        static IDictionary<string, string> Pairs(string file, char separator)
        {
            if (!File.Exists(file)) return null;
            var d = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(file).Where(l => l.IndexOf(separator) > 0))
            {
                var i = line.IndexOf(separator);
                var key = line.Substring(0, i).Trim();
                if (!d.ContainsKey(key)) d[key] = line.Substring(i + 1).Trim().Trim('"');
            }
            return d;
        }
    }
}
