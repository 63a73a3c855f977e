// Stand-in for the Windows Installer managed API (DTF, Microsoft.Deployment.WindowsInstaller): the
// key/value data a deferred custom action receives in its CustomActionData property.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Keys and values as the installer passes them to a deferred action: one text of
    /// "key=value" pairs joined by ';' (a ';' inside a value is written ";;").
    /// </summary>
    public class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData()
        {
        }

        /// <summary>
        /// Reads a text made by ToString.
        /// </summary>
        public CustomActionData(string keyValueList)
        {
            if (string.IsNullOrEmpty(keyValueList))
            {
                return;
            }

            foreach (string pair in keyValueList.Replace(";;", "\0").Split(';'))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                this[key.Replace("\0", ";")] = value.Replace("\0", ";");
            }
        }

        public override string ToString()
        {
            return string.Join(";", this.Select(p => p.Key.Replace(";", ";;") + "=" + (p.Value ?? string.Empty).Replace(";", ";;")));
        }
    }
}
