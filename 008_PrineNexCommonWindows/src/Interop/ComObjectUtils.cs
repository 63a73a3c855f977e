using System.Runtime.InteropServices;

namespace PrineNex.Common.Utils
{
    /// <summary>
    /// Helpers for the wrappers of COM objects.
    /// </summary>
    public static class ComObjectUtils
    {
        /// <summary>
        /// Releases the wrapper of a COM object; null and plain .NET objects are left alone.
        /// </summary>
        public static void ReleaseComObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }
}
