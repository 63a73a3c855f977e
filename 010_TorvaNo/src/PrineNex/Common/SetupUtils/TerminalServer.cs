using System;
using System.Windows.Forms;

namespace PrineNex.Common.SetupUtils
{
    internal static class TerminalServer
    {
        /// <summary>
        /// Whether setup runs in a remote desktop session of a terminal server: the system says so,
        /// or the session's name (SESSIONNAME, "RDP-Tcp#n" for remote sessions) is a remote one.
        /// </summary>
        internal static bool IsTerminalServer()
        {
            if (SystemInformation.TerminalServerSession)
                return true;

            string sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
            return sessionName != null && sessionName.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
        }
    }
}
