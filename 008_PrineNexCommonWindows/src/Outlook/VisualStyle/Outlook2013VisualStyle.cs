/*
 * Gives an Outlook 2013 look by overriding the base visual style with fixed colors: a white header
 * gradient, a black flat border, light blue selection and search-box focus, gray grid lines and
 * borders, and upper-case captions. Only the control back color changes with the current
 * application color scheme. Members not overridden here come from Outlook2010VisualStyle.
 */
using System.Windows.Forms;
using System.Drawing;
using PrineNex.Common.Windows.Properties;
using DevExpress.XtraCharts;
using DevExpress.Skins;

namespace PrineNex.Common.Windows.Outlook.VisualStyle
{
    /// <summary>
    /// Outlook 2013 Visial Style
    /// </summary>
    public class Outlook2013VisualStyle : Outlook2010VisualStyle
    {
        public override Color GetHeaderGradientBottomColor()
        {
            return Color.White;
        }

        public override Color GetHeaderGradientTopColor()
        {
            return Color.White;
        }

        public override Color GetFlatBorderColor()
        {
            return Color.Black;
        }

        /// <summary>
        /// This is the same light blue as GetSeachBoxFocusColor, so a selection and a focused
        /// search box share one highlight.
        /// </summary>
        public override Color GetSelectionColor()
        {
            return Color.FromArgb(205, 230, 247);
        }

        public override Color GetSelectionInactiveColor()
        {
            return Color.FromArgb(235, 235, 235);
        }

        /// <summary>
        /// The scheme is read through CurrentColorScheme on each call. Blue and any unlisted scheme
        /// fall to the default (205, 220, 237), while Black maps to a mid gray (131, 131, 131).
        /// </summary>
        public override Color GetControlBackColor()
        {
            switch (CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(231, 235, 239);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(131, 131, 131);
                case OutlookColorScheme.White:
                    return Color.FromArgb(255, 255, 255);
                case OutlookColorScheme.LigthGray:
                    return Color.FromArgb(246, 246, 246);
                case OutlookColorScheme.DarkGray:
                    return Color.FromArgb(227, 227, 227); 
                case OutlookColorScheme.Blue:
                    default:
                    return Color.FromArgb(205, 220, 237);
            }
        }

        public override Color GetGridLineColor()
        {
            return Color.FromArgb(213, 213, 213);
        }

        public override Color GetSuperPanelBackColor()
        {
            return Color.FromArgb(241, 243, 245);
        }

        /// <summary>
        /// Returns one fixed gray whatever the scheme, replacing the base version that chooses by
        /// scheme.
        /// </summary>
        public override Color GetControlBorderColor()
        {
            return Color.FromArgb(171, 171, 171);
        }
        

        /// <summary>
        /// Tells callers that this style shows captions in upper case.
        /// </summary>
        public override bool IsUpperCaseCaption()
        {
            return true;
        }

        public override Color GetSeachBoxFocusColor()
        {
            return Color.FromArgb(205, 230, 247);
        }
    }
}
