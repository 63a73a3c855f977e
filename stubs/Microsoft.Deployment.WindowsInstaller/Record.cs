// Stand-in for the Windows Installer managed API (DTF, Microsoft.Deployment.WindowsInstaller): a
// record of fields, as sent with a message.
using System;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// A record whose field 0 is the template (for an error or warning, the name or number of the
    /// message) and fields 1..n its values.
    /// </summary>
    public class Record
    {
        private readonly object[] _fields;

        /// <summary>
        /// The first value is field 0; values that are not strings are kept as given.
        /// </summary>
        public Record(params object[] fields)
        {
            _fields = fields ?? new object[0];
        }

        /// <summary>
        /// The number of fields after field 0.
        /// </summary>
        public int FieldCount
        {
            get { return Math.Max(0, _fields.Length - 1); }
        }

        /// <summary>
        /// A field, or null beyond the last one.
        /// </summary>
        public object this[int field]
        {
            get { return field >= 0 && field < _fields.Length ? _fields[field] : null; }
        }

        /// <summary>
        /// The fields in the form the installer logs them: "0: ..., 1: ...".
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", _fields.Select((f, i) => i + ": " + f));
        }
    }
}
