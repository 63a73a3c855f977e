namespace PrineNex.Common.Windows.Configuration
{
    using Microsoft.Win32;
    using System;

    public class ControlConfiguration
    {
        /// <summary>
        /// Both paths are built once, when the type is first used, from AppConfig, and are relative
        /// to HKCU\Software.
        /// </summary>
        public static string RegistryPathDefaultSettings = AppConfig.CompanyName + @"\" + AppConfig.ApplicationName +@"\Common\Defaults";
        public static string RegistryPathControlSettings = AppConfig.CompanyName + @"\" + AppConfig.ApplicationName + @"\Common\Controls";

        /// <summary>
        /// Method for getting Application Settings out of Registry
        /// </summary>
        /// <returns>The opened or created RegistryKey</returns>
        public static RegistryKey GetRKDefaults()
        {
            try
            {
                // Software is opened writable so that CreateSubKey can create the missing parts of
                // the path.
                RegistryKey rkCurrentUser = Registry.CurrentUser.OpenSubKey("Software", true);
                // CreateSubKey opens the key if it exists or creates it; the caller owns the
                // returned key and should dispose it.
                return rkCurrentUser.CreateSubKey(ControlConfiguration.RegistryPathDefaultSettings);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method for getting Controls out of Registry
        /// </summary>
        /// <returns>The opened or created RegistryKey</returns>
        public static RegistryKey GetRKControls()
        {
            try
            {
                RegistryKey rkCurrentUser = Registry.CurrentUser.OpenSubKey("Software", true);
                return rkCurrentUser.CreateSubKey(ControlConfiguration.RegistryPathControlSettings);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
