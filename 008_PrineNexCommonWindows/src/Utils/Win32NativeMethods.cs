/*
 * Declares kernel32 entry points that load a library by Unicode path, look up an export by ANSI
 * name and free the module handle. SetLastError lets Marshal.GetLastWin32Error report why a call
 * failed.
 */
using System;
using System.Runtime.InteropServices;

namespace PrineNex.Common.Windows.Utils
{
    public class Win32NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);
        
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);
        
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibraryW(string lpFileName);
    }
}
