using System;
using System.IO;

namespace PrineNex.GarraTo.Data.Utils
{
    /// <summary>
    /// File helpers for notification and report templates.
    /// </summary>
    public class NotificationUtils
    {
        private readonly IntPtr _ownerHandle;

        /// <param name="ownerHandle">Window that owns any message shown; IntPtr.Zero for none.</param>
        public NotificationUtils(IntPtr ownerHandle)
        {
            _ownerHandle = ownerHandle;
        }

        /// <summary>
        /// The whole file as bytes, or null when the file does not exist, so a missing template
        /// leaves its row without data.
        /// </summary>
        public byte[] GetFileAsByteArray(string path)
        {
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }

            return File.ReadAllBytes(path);
        }
    }
}
