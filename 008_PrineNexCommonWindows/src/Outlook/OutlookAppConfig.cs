/*
 * Holds process-wide Outlook settings in static fields: the running version, its color scheme, the
 * profile name, and a visual style chosen from the version. SetCurrrentOutlookInformation fills
 * them from a version string such as "15.0.4569.1506" and an Office color scheme name. Until it
 * runs, the getters return default values. CurrentStyle is built lazily on first read and then
 * cached, and ResetVisualStyle clears that cache so the next read chooses again from the current
 * version.
 */
using System;
using System.Windows.Forms.VisualStyles;
using PrineNex.Common.Windows.Outlook.Mapi;
using PrineNex.Common.Windows.Outlook.VisualStyle;

namespace PrineNex.Common.Windows.Outlook
{
    public class OutlookAppConfig
    {
        private static OutlookColorScheme _currentApplicationColorScheme;
        private static OutlookVersion _currentOutlookVersion;
        private static OutlookBaseVisualStyle _currentStyle;
        private static string _currentProfileName;

        public static OutlookVersion CurrentOutlookVersion
        {
            get { return _currentOutlookVersion; }
        }

        public static OutlookColorScheme CurrentApplicationColorScheme
        {
            get { return _currentApplicationColorScheme; }
        }

        public static string CurrentProfileName
        {
            get { return _currentProfileName; }
        }

        /// <summary>
        /// Versions 2000 through 2007 share the 2007 style, while 2010 and 2013 get their own. 2016
        /// and any other value get the 2016 style. Changing the version does not clear a cached
        /// style, so call ResetVisualStyle after SetCurrrentOutlookInformation if a style was
        /// already built.
        /// </summary>
        public static OutlookBaseVisualStyle CurrentStyle
        {
            get
            {
                if (_currentStyle == null)
                {
                    switch (CurrentOutlookVersion)
                    {
                        case OutlookVersion.Outlook2000:
                        case OutlookVersion.Outlook2002:
                        case OutlookVersion.Outlook2003:
                        case OutlookVersion.Outlook2007:
                            _currentStyle = new Outlook2007VisualStyle(); break;
                        case OutlookVersion.Outlook2010:
                            _currentStyle = new Outlook2010VisualStyle(); break;
                        case OutlookVersion.Outlook2013:
                            _currentStyle = new Outlook2013VisualStyle(); break;
                        default:
                            _currentStyle = new Outlook2016VisualStyle(); break;
                    }
                }
                return _currentStyle;
            }
        }

        /// <summary>
        /// For 2000–2003 the officeColorScheme argument is ignored and the Windows visual style
        /// decides. For every later version the Office name is matched case-insensitively, so
        /// officeColorScheme must not be null there.
        /// </summary>
        public static OutlookColorScheme GetOutlookColorScheme(string officeColorScheme, OutlookVersion currentOutlookRuntimeVersion)
        {
            switch (currentOutlookRuntimeVersion)
            {
                case OutlookVersion.Outlook2000:
                case OutlookVersion.Outlook2002:
                case OutlookVersion.Outlook2003:
                    {
                        // This is the Windows theme's color scheme name: normalcolor gives Blue,
                        // homestead gives Black, and metallic or anything else gives Silver.
                        switch (VisualStyleInformation.ColorScheme.ToLower())
                        {
                            case "normalcolor":
                                return OutlookColorScheme.Blue;
                            case "homestead":
                                return OutlookColorScheme.Black;
                            case "metallic":
                                return OutlookColorScheme.Silver;
                            default:
                                return OutlookColorScheme.Silver;
                        }
                    }
                default:
                    switch (officeColorScheme.ToLower())
                    {
                        case "blue":
                            return OutlookColorScheme.Blue;
                        case "silver":
                            return OutlookColorScheme.Silver;
                        case "black":
                            return OutlookColorScheme.Black;
                        case "darkgray":
                            return OutlookColorScheme.DarkGray;
                        case "white":
                            return OutlookColorScheme.White;
                        case "lightgray":
                            return OutlookColorScheme.LigthGray;
                        // An unknown name falls back to Blue for Outlook 2007 and to Silver for
                        // every other version; for example ("custom", Outlook2013) returns Silver.
                        default:
                            if (currentOutlookRuntimeVersion == OutlookVersion.Outlook2007)
                                return OutlookColorScheme.Blue;
                            break;
                    }
                    return OutlookColorScheme.Silver;
            }
        }

        /// <summary>
        /// The version is parsed first because the color scheme lookup depends on it, and the
        /// parsed version is returned.
        /// </summary>
        public static OutlookVersion SetCurrrentOutlookInformation(string versionNumber, string colorScheme, string profileName)
        {
            _currentProfileName = profileName;

            _currentOutlookVersion = GetCurrentOutlookVersion(versionNumber);
            _currentApplicationColorScheme = GetOutlookColorScheme(colorScheme, _currentOutlookVersion);
            return _currentOutlookVersion;
        }

        /// <summary>
        /// Only the text before the first dot counts: "16.0.1234" gives 16 and Outlook2016. 13, 17
        /// and any other unlisted number also give Outlook2016. Convert.ToInt16 throws
        /// FormatException for an empty or non-numeric major part and OverflowException above
        /// 32767.
        /// </summary>
        internal static OutlookVersion GetCurrentOutlookVersion(string versionNumber)
        {
            OutlookVersion currentOutlookRuntimeVersion = OutlookVersion.Outlook2016;

            string[] numbers = versionNumber.Split('.');

            if (numbers.Length != 0)
            {
                int versionCode = Convert.ToInt16(numbers[0]);

                switch (versionCode)
                {
                    case 9:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2000;
                        break;
                    case 10:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2002;
                        break;
                    case 11:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2003;
                        break;
                    case 12:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2007;
                        break;
                    case 14:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2010;
                        break;
                    case 15:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2013;
                        break;
                    case 16:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2016;
                        break;
                    default:
                        currentOutlookRuntimeVersion = OutlookVersion.Outlook2016;
                        break;
                }
            }

            return currentOutlookRuntimeVersion;
        }

        /// <summary>
        /// Clears the cached style so that CurrentStyle rebuilds it from the current version on its
        /// next read.
        /// </summary>
        public static void ResetVisualStyle()
        {
            _currentStyle = null;
        }
    }
}
