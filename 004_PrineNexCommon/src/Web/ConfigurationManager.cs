/*
 * Loads name/value pairs once from configuration\settings.xml under AppConfig.ApplicationPath into
 * a shared NameValueCollection. GetValueAsEnum reads through AppSettings, so the first call to
 * either member triggers the load.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Web;
using System.Xml;

namespace PrineNex.Common.Web
{
    public class ConfigurationManager
    {
        private static NameValueCollection _appSettings;
        public static NameValueCollection AppSettings
        {
            get
            {
                if (_appSettings == null)
                {
                    var settings = new NameValueCollection();

                    var path = AppConfig.ApplicationPath + @"\configuration\settings.xml";
                    if (File.Exists(path))
                    {
                        var doc = new XmlDocument();
                        // With no resolver, the load does not fetch external DTDs or entities that
                        // the file references.
                        doc.XmlResolver = null;
                        doc.Load(path);
                        foreach (XmlNode setting in doc["ConfigurationSettings"].ChildNodes)
                        {
                            var key = setting.Attributes.GetNamedItem("name").InnerText;
                            var value = setting.Attributes.GetNamedItem("value").InnerText;
                            // Duplicate names accumulate, and the indexer then returns their
                            // values comma-joined: values A and B give "A,B".
                            settings.Add(key, value);
                        }
                    }
                    // Only the first finished load is stored. Racing callers discard their own
                    // collection and all return the stored one, which is never reloaded, even when
                    // the file was missing.
                    Interlocked.CompareExchange(ref _appSettings, settings, null);
                }
                return _appSettings;
            }
        }

        public static T? GetValueAsEnum<T>(string key) where T : struct
        {
            var preGetValue = AppSettings[key];
            if (string.IsNullOrWhiteSpace(preGetValue))
            { return null; }

            // Numeric text parses to any value, so IsDefined rejects "42" for an enum with no
            // member 42. An unknown name throws instead of returning null.
            var preEnumValue = Enum.Parse(typeof(T), preGetValue);
            if (Enum.IsDefined(typeof(T), preEnumValue))
            { return (T)preEnumValue; }

            return null;
        }
    }
}
