// Stand-in for the Redemption MAPI library (no package is served, and MAPI needs a desktop mail profile).
// This file: the process-wide map of ole32.dll to the native stand-in library, which makes the stand-in's
// objects (and the Outlook stand-in's, made on top of them) COM objects under Mono.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Redemption
{
    /// <summary>
    /// Objects of classes deriving from StandIn.ComObject (stubs/ComObject) are COM objects to Mono: creating one
    /// calls ole32's CoCreateInstance, answered by libprinenexnative.so (stubs/native/ole32.c), which the
    /// projects using the stand-in copy beside it. Mono looks ole32.dll up for its corlib, where an assembly's
    /// dllmap does not reach, so it is mapped here for the process; the static constructors of the entry classes
    /// (MapiProfile, RDOSession) call <see cref="Map"/> before the first such object is made.
    /// What Mono asks of code on such objects: no field of another instance is touched (members are);
    /// inside its own members (the constructor too) the object is a second reference, which is no COM
    /// object, so what is handed out is the reference its creator got; and a delegate is not made on
    /// another instance's method, which would run it on the COM reference.
    /// </summary>
    internal static class Ole32
    {
        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        static Ole32()
        {
            if (Type.GetType("Mono.Runtime") == null) return;
            // The code base, not the location: a shadow copy of the assembly has no library beside it.
            var folder = Path.GetDirectoryName(new Uri(typeof(Ole32).Assembly.CodeBase).LocalPath);
            mono_dllmap_insert(IntPtr.Zero, "ole32.dll", null, Path.Combine(folder, "libprinenexnative.so"), null);
        }

        /// <summary>Makes the map (once).</summary>
        internal static void Map() { }
    }
}
