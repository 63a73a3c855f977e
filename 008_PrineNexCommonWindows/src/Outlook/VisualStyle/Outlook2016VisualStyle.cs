/*
 * Gives the Outlook 2016 look by overriding colors of its base style. Headers are flat white and
 * flat borders black, and the selection, grid-line, panel and control-border colors are fixed
 * whatever the scheme. Among the overrides here, only GetControlBackColor varies with
 * CurrentColorScheme; methods not overridden keep the base class's behavior.
 */
using System.Drawing;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraCharts;

namespace PrineNex.Common.Windows.Outlook.VisualStyle
{
    public class Outlook2016VisualStyle : Outlook2013VisualStyle
    {
        public Outlook2016VisualStyle()
        {
        }

        /// <summary>
        /// Top and bottom are both white, so the header gradient draws as a flat white fill.
        /// </summary>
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

        public override Color GetSelectionColor()
        {
            return Color.FromArgb(205, 230, 247);
        }

        public override Color GetSelectionInactiveColor()
        {
            return Color.FromArgb(235, 235, 235);
        }

        /// <summary>
        /// Covers all six named schemes; an unlisted value falls back to the Blue color, 205, 220,
        /// 237.
        /// </summary>
        public override Color GetControlBackColor()
        {
            switch (this.CurrentColorScheme)
            {
                case OutlookColorScheme.Silver:
                    return Color.FromArgb(255, 255, 255);
                case OutlookColorScheme.Black:
                    return Color.FromArgb(131, 131, 131);
                case OutlookColorScheme.Blue:
                    return Color.FromArgb(205, 220, 237);
                case OutlookColorScheme.White:
                    return Color.FromArgb(255, 255, 255);
                case OutlookColorScheme.LigthGray:
                    return Color.FromArgb(246, 246, 246);
                case OutlookColorScheme.DarkGray:
                    return Color.FromArgb(102, 102, 102);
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
        /// A light gray for control outlines, kept separate from the black GetFlatBorderColor.
        /// </summary>
        public override Color GetControlBorderColor()
        {
            return Color.FromArgb(171, 171, 171);
        }

        /// <summary>
        /// Captions keep their original casing.
        /// </summary>
        public override bool IsUpperCaseCaption()
        {
            return false;
        }
    }
}
