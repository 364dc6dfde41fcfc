// Stands in for the Map framework's configuration (named configurations read from the host's XML
// file) and its declared-object builder (creates the type a configuration key names).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Intuit.Dalvevik.Map.Base.Config;

namespace Intuit.Dalvevik.Map.Base.Config
{
    public interface IBaseConfiguration
    {
        bool GetBoolean(string key, bool defaultValue);
        string GetString(string key, string defaultValue);
    }

    public class ConfigModuleException : Exception
    {
        public ConfigModuleException(string message, Exception inner) : base(message, inner) { }
    }

    public static class ConfigManager
    {
        /// <summary>The host's file: &lt;configurations&gt;&lt;configuration name=".."&gt;&lt;add key=".." value=".."/&gt;…; none set, every key gives its default.</summary>
        public static string ConfigurationFile { get; set; }

        public static IBaseConfiguration GetConfiguration(string name)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (ConfigurationFile != null)
            {
                try
                {
                    foreach (XElement add in XDocument.Load(ConfigurationFile).Root.Elements("configuration")
                        .Where(c => (string)c.Attribute("name") == name).Elements("add"))
                    {
                        values[(string)add.Attribute("key")] = (string)add.Attribute("value");
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is XmlException)
                {
                    throw new ConfigModuleException("Cannot read configuration " + name + " from " + ConfigurationFile, ex);
                }
            }
            return new Configuration(values);
        }

        private class Configuration : IBaseConfiguration
        {
            private readonly Dictionary<string, string> myValues;
            public Configuration(Dictionary<string, string> values) { myValues = values; }
            public string GetString(string key, string defaultValue)
            {
                string value;
                return myValues.TryGetValue(key, out value) ? value : defaultValue;
            }
            public bool GetBoolean(string key, bool defaultValue)
            {
                bool value;
                return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
            }
        }
    }
}

namespace Intuit.Dalvevik.Map.Factory.Impl
{
    public class DeclaredObjectModelException : Exception
    {
        public DeclaredObjectModelException(string message, Exception inner) : base(message, inner) { }
    }

    public static class DeclaredBuilder
    {
        /// <summary>Creates the type ("Namespace.Type, Assembly") named under the key; null when none is named.</summary>
        public static object ObjectFromConfig(string configurationName, string key)
        {
            string typeName = ConfigManager.GetConfiguration(configurationName).GetString(key, null);
            if (string.IsNullOrEmpty(typeName)) return null;
            try
            {
                return Activator.CreateInstance(Type.GetType(typeName, true));
            }
            catch (Exception ex)
            {
                throw new DeclaredObjectModelException("Cannot create " + typeName + " named by " + key, ex);
            }
        }
    }
}
