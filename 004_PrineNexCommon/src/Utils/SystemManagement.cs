/*
 * Sets the Windows print spooler service's start mode through WMI, calling the Win32_Service
 * ChangeStartMode method with the enum member's name as the StartMode argument.
 */
using System.Management;

namespace PrineNex.Common.Utils
{
    public class SystemManagement
    {
        public static void SetPrintSpoolerMode(ServiceStartModes mode)
        {
            string serviceName = "spooler";

            using (ManagementObject removeLPTService = new ManagementObject(new ManagementPath(string.Format("Win32_Service.Name='{0}'", serviceName))))
            {
                try
                {
                    ManagementBaseObject inputArguments = removeLPTService.GetMethodParameters("ChangeStartMode");
                    inputArguments["StartMode"] = mode.ToString();
                    removeLPTService.InvokeMethod("ChangeStartMode", inputArguments, null);

                    // Any mode other than Disabled also starts the service, so the spooler runs
                    // right after the change.
                    if(mode != ServiceStartModes.Disabled)
                    removeLPTService.InvokeMethod("StartService", null, null);
                }
                catch { throw; }
            }
        }
    }
}
