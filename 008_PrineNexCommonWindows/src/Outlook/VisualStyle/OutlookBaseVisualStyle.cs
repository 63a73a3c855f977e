/*
 * Base for Outlook-style color providers. It reads the current color scheme and Outlook version
 * from OutlookAppConfig on each access and joins them into a DevExpress skin name such as "Office
 * 2010 Black". It also supplies lock and unlock background colors for editors and a border color
 * that depends on the scheme. The other color and caption queries are virtual members for derived
 * styles to override. The constructor is protected, so the class is only created through a derived
 * style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Properties;
using DevExpress.Skins;
using DevExpress.XtraCharts.UserDesigner;
using DevExpress.Data;
using DevExpress.XtraCharts;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace PrineNex.Common.Windows.Outlook.VisualStyle
{
    public class OutlookBaseVisualStyle
    {
        protected OutlookBaseVisualStyle()
        { 
        }

        #region Properties
        /// <summary>
        /// Not cached: each get reads OutlookAppConfig again, so a change of scheme shows up on the
        /// next call.
        /// </summary>
        public OutlookColorScheme CurrentColorScheme
        {
            get
            {
                return OutlookAppConfig.CurrentApplicationColorScheme;
            }
        }

        public OutlookVersion CurrentOutlookVersion
        {
            get
            {
                return OutlookAppConfig.CurrentOutlookVersion;
            }
        }
        #endregion

        # region LookAndFeel

        /// <summary>
        /// Versions 2000 to 2007 share the prefix "Office 2007" and 2010 gets "Office 2010". Any
        /// other version falls to "Office 2013". A scheme suffix is always appended; for example,
        /// Outlook2003 with DarkGray gives "Office 2007 Dark Gray".
        /// </summary>
        public string GetLookAndFeelSkinName()
        {
            string LookAndFeelSkinName = string.Empty;

            switch (CurrentOutlookVersion)
            {
                case OutlookVersion.Outlook2000:
                case OutlookVersion.Outlook2002:
                case OutlookVersion.Outlook2003:
                case OutlookVersion.Outlook2007:
                    LookAndFeelSkinName = "Office 2007";
                    LookAndFeelSkinName += GetLookAndFeelColorSchema();
                    break;
                case OutlookVersion.Outlook2010:
                    LookAndFeelSkinName = "Office 2010";
                    LookAndFeelSkinName += GetLookAndFeelColorSchema();
                    break;
                default:
                    LookAndFeelSkinName = "Office 2013";
                    LookAndFeelSkinName += GetLookAndFeelColorSchema();
                    break;
            }

            return LookAndFeelSkinName;
        }

        /// <summary>
        /// Each suffix starts with a space so it can be joined straight onto the version prefix.
        /// White gives no suffix, and Silver gives none on Outlook2013 or Outlook2016, so
        /// Outlook2016 with Silver yields plain "Office 2013".
        /// </summary>
        private string GetLookAndFeelColorSchema()
        {
            string Color = string.Empty;

            switch(CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    if (CurrentOutlookVersion == OutlookVersion.Outlook2013 ||
                        CurrentOutlookVersion == OutlookVersion.Outlook2016)
                    {
                        Color += string.Empty;
                    }
                    else
                    {
                        Color += " Silver";
                    }
                    break;
                case OutlookColorScheme.Black:
                    Color += " Black";
                    break;
                case OutlookColorScheme.White:
                    Color += string.Empty;
                    break;
                case OutlookColorScheme.DarkGray:
                    Color += " Dark Gray";
                    break;
                case OutlookColorScheme.LigthGray:
                    Color += " Light Gray";
                    break;
                // Blue and any scheme not listed above get " Blue".
                case OutlookColorScheme.Blue:
                    default:
                    Color += " Blue";
                    break;
            }

            return Color;
        }

        #endregion

        #region Colors
        /// <summary>
        /// Builds a fresh disabled TextEdit on each call only to read its BackColor. The control is
        /// never added to a form.
        /// </summary>
        internal Color GetLockColor()
        {
            Control control = new TextEdit() as Control;
            control.Enabled = false;

            return control.BackColor;
        }

        /// <summary>
        /// Reads the scheme from OutlookAppConfig directly. Black gets the darker (106, 106, 106),
        /// while Silver and every other scheme get (165, 172, 181).
        /// </summary>
        public virtual Color GetControlBorderColor()
        {
            switch (OutlookAppConfig.CurrentApplicationColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(165, 172, 181);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(106, 106, 106);
            }
            return Color.FromArgb(165, 172, 181);
        }


        /// <summary>
        /// Editable fields use the system window color, the counterpart to GetLockColor.
        /// </summary>
        internal Color GetUnlockColor()
        {
            return SystemColors.Window;
        }

        /// <summary>
        /// Derived styles supply this and the following virtual members; Outlook2013VisualStyle,
        /// for instance, returns (205, 230, 247) here.
        /// </summary>
        public virtual Color GetSelectionColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetGridLineColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetFlatBorderColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetHeaderGradientBottomColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetHeaderGradientTopColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetSearchHighligtColor()
        {
            throw new NotImplementedException();
        }

        public virtual bool IsUpperCaseCaption()
        {
            throw new NotImplementedException();
        }

        public virtual Palette GetChartColorScheme()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetSelectionInactiveColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetColumnSeperatorColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetControlBackColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetSuperPanelBackColor()
        {
            throw new NotImplementedException();
        }

        public virtual Icon GetIconForChartColor(int index)
        {
            throw new NotImplementedException();
        }

        public virtual Color GetOutlookInspectorInfoBoxTextColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetOutlookInspectorInfoBoxBackColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetOutlookViewBackColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetOutlookSchemeColor()
        {
            throw new NotImplementedException();
        }

        public virtual Color GetSeachBoxFocusColor()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
