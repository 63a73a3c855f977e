using System;
using System.Reflection;

namespace PrineNex.Common.Web.Azure
{
    /// <summary>
    /// Wraps the Azure role environment without a hard reference to the Azure runtime assembly:
    /// when that assembly cannot be loaded, or the process does not run in a role, the
    /// environment is not available.
    /// </summary>
    public static class RoleEnvironment
    {
        private const string RoleEnvironmentTypeName = "Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment, Microsoft.WindowsAzure.ServiceRuntime";

        private static Type _roleEnvironmentType;
        private static bool _typeResolved;

        private static Type RoleEnvironmentType
        {
            get
            {
                if (!_typeResolved)
                {
                    try
                    {
                        _roleEnvironmentType = Type.GetType(RoleEnvironmentTypeName, false);
                    }
                    catch
                    {
                        _roleEnvironmentType = null;
                    }
                    _typeResolved = true;
                }
                return _roleEnvironmentType;
            }
        }

        private static object GetStaticProperty(string name)
        {
            return RoleEnvironmentType.GetProperty(name, BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
        }

        public static bool IsAvailable
        {
            get
            {
                try
                {
                    return RoleEnvironmentType != null && (bool)GetStaticProperty("IsAvailable");
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the value of a setting of the role's service configuration.
        /// </summary>
        public static string GetConfiguration(string key)
        {
            MethodInfo method = RoleEnvironmentType.GetMethod("GetConfigurationSettingValue", BindingFlags.Public | BindingFlags.Static);
            return method.Invoke(null, new object[] { key }) as string;
        }

        /// <summary>
        /// Returns the deployment id, which names the slot (for example "Staging") the role runs in.
        /// </summary>
        public static string CurrentDeploymentSlot()
        {
            return GetStaticProperty("DeploymentId") as string;
        }

        public static string CurrentRoleInstanceId()
        {
            object instance = GetStaticProperty("CurrentRoleInstance");
            return instance.GetType().GetProperty("Id").GetValue(instance, null) as string;
        }
    }
}
