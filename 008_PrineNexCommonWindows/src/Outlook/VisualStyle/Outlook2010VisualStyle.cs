using System.Drawing;
using DevExpress.XtraScheduler.Drawing;

namespace PrineNex.Common.Windows.Outlook.VisualStyle
{
    /// <summary>
    /// The Outlook2010VisualStyle.
    /// </summary>
    public class Outlook2010VisualStyle : Outlook2007VisualStyle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Outlook2010VisualStyle" /> class.
        /// </summary>
        public Outlook2010VisualStyle()
        {
        }

        /// <summary>
        /// Returns the header gradient bottom.
        /// </summary>
        public override Color GetHeaderGradientBottomColor()
        {
            // Only Silver and Black differ; Blue and every other scheme share the default.
            switch (this.CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(239, 242, 246);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(223, 223, 223);
                case OutlookColorScheme.Blue:
                default:
                    return Color.FromArgb(225, 236, 250);
            }
        }

        /// <summary>
        /// Returns the header gradient top.
        /// </summary>
        public override Color GetHeaderGradientTopColor()
        {
            switch (this.CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(245, 247, 249);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(234, 234, 234);
                case OutlookColorScheme.Blue:
                default:
                    return Color.FromArgb(239, 245, 251);
            }
        }

        /// <summary>
        /// Returns the flat border color.
        /// </summary>
        public override Color GetFlatBorderColor()
        {
            switch (this.CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(165, 172, 181);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(59, 59, 59);
                case OutlookColorScheme.Blue:
                default:
                    return Color.FromArgb(132, 157, 189);
            }
        }

        /// <summary>
        /// Returns the selection color.
        /// </summary>
        public override Color GetSelectionColor()
        {
            // Same value as the 2007 base, repeated here.
            return Color.FromArgb(167, 205, 240);
        }

        /// <summary>
        /// Returns the selection inactive color.
        /// </summary>
        public override Color GetSelectionInactiveColor()
        {
            // Silver, Black and Blue have their own values; other schemes such as White or
            // DarkGray fall back to the Blue colour.
            return Color.FromArgb(197, 206, 216);
        }

        /// <summary>
        /// Returns the control back color.
        /// </summary>
        public override Color GetControlBackColor()
        {
            switch (this.CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(231, 235, 239);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(131, 131, 131);
                case OutlookColorScheme.Blue:
                default:
                    return Color.FromArgb(205, 220, 237);
            }
        }

        /// <summary>
        /// Returns the search box focus color.
        /// </summary>
        public override Color GetSeachBoxFocusColor()
        {
            // Same value as the 2007 base, repeated here.
            return Color.FromArgb(247, 190, 87);
        }

        /// <summary>
        /// Returns the super panel back color.
        /// </summary>
        public override Color GetSuperPanelBackColor()
        {
            // Same value that Outlook2016VisualStyle uses, replacing the system colour of the 2007
            // base.
            return Color.FromArgb(241,243,245);
        }
    }
}
