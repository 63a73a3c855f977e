/*
 * Supplies the Outlook 2007 look as overrides that return fixed colors, legend icons or a chart
 * palette. Several choose by CurrentColorScheme, and most of those fall back to the Blue values
 * for any scheme not listed. GetIconForChartColor turns an int into a ChartColor by position and
 * returns the matching icon resource. GetChartColorScheme builds a ten-entry DevExpress Palette,
 * one entry for each of the ten ChartColor names.
 */
using System;
using System.Drawing;
using DevExpress.XtraCharts;
using DevExpress.XtraScheduler.Drawing;
using PrineNex.Common.Windows.Properties;
namespace PrineNex.Common.Windows.Outlook.VisualStyle
{
    using Resources = PrineNex.Common.Windows.Properties.Resources;

    public class Outlook2007VisualStyle : OutlookBaseVisualStyle
    {
        /// <summary>
        /// Member order matters: GetIconForChartColor converts an int index by position, so Blue is
        /// 0 and LightBlue is 9, and reordering members changes which icon an index gets.
        /// </summary>
        public enum ChartColor
        {
            Blue,
            Yellow,
            Orange,
            Green,
            Red,
            Sand,
            GreenGray,
            LightGreen,
            Gray,
            LightBlue
        };

		/// <summary>
		/// Schemes other than Silver and Black use the Blue color, including values added to
		/// OutlookColorScheme later.
		/// </summary>
		public override Color GetOutlookInspectorInfoBoxTextColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.Silver:
					return Color.FromArgb(76,83,92);
				case OutlookColorScheme.Black:
					return Color.FromArgb(70,70,70);
				case OutlookColorScheme.Blue:
				default:
					return Color.FromArgb(21,66,139);
			}
		}

		public override Color GetOutlookInspectorInfoBoxBackColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.Silver:
				case OutlookColorScheme.Black:
					return Color.FromArgb(210,214,225);
				case OutlookColorScheme.Blue:
				default:
					return Color.FromArgb(194,217,240);
			}
		}

		public override Color GetOutlookViewBackColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.Silver:
					return Color.FromArgb(147,145,176);
				case OutlookColorScheme.Black:
					return Color.FromArgb(145,153,164);
				case OutlookColorScheme.Blue:
				default:
					return Color.FromArgb(173,209,255);
			}
		}

		/// <summary>
		/// Only this method lists DarkGray and LigthGray; Silver, Black, White and any other scheme
		/// get pure white instead of a Blue fallback.
		/// </summary>
		public override Color GetOutlookSchemeColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.DarkGray:
					return Color.FromArgb(227,227,227);
				case OutlookColorScheme.LigthGray:
					return Color.FromArgb(246,246,246);
				case OutlookColorScheme.Blue:
					return Color.FromArgb(243, 248, 255);
				case OutlookColorScheme.Silver:
				case OutlookColorScheme.Black:
				case OutlookColorScheme.White:
				default:
					return Color.FromArgb(255,255,255);
			}
		}

        public override Color GetSearchHighligtColor()
        {
            return Color.FromArgb(255, 255, 220);
        }

        public override Color GetSeachBoxFocusColor()
        {
            return Color.FromArgb(247, 190, 87);
        }

		public override Icon GetIconForChartColor(int index)
		{
			// Enum.ToObject does not check range, so an index outside 0 to 9 reaches no case and
			// falls through to the light blue icon, e.g. 3 gives Green and 12 gives light blue.
			var color = (ChartColor)Enum.ToObject(typeof(ChartColor), index);
			switch (color)
			{
				case ChartColor.Blue:
					return Resources.legend_blue;
				case ChartColor.Yellow:
					return Resources.legend_yellow;
				case ChartColor.Red:
					return Resources.legend_red;
				case ChartColor.Orange:
					return Resources.legend_orange;
				case ChartColor.Green:
					return Resources.legend_green;
				case ChartColor.Sand:
					return Resources.legend_sand;
				case ChartColor.Gray:
					return Resources.legend_gray;
				case ChartColor.GreenGray:
					return Resources.legend_greenGray;
				case ChartColor.LightGreen:
					return Resources.legend_lightGreen;
				case ChartColor.LightBlue:
					return Resources.legend_lightBlue;
			}
			return Resources.legend_lightBlue;
		}

		public override Palette GetChartColorScheme()
		{
			// Each of the ten Add calls pairs a first color with a lighter second color; every
			// component of the second is higher.
			Palette colors = new Palette("GarraTo v6");
			colors.Add(Color.FromArgb(125, 163, 222), Color.FromArgb(180, 199, 239));
			colors.Add(Color.FromArgb(255, 235, 162), Color.FromArgb(255, 243, 211));
			colors.Add(Color.FromArgb(244, 152, 88), Color.FromArgb(249, 200, 160));
			colors.Add(Color.FromArgb(213, 222, 191), Color.FromArgb(231, 238, 220));
			colors.Add(Color.FromArgb(221, 191, 202), Color.FromArgb(236, 217, 224));
			colors.Add(Color.FromArgb(221, 216, 192), Color.FromArgb(237, 234, 217));
			colors.Add(Color.FromArgb(192, 221, 216), Color.FromArgb(217, 236, 234));
			colors.Add(Color.FromArgb(148, 200, 147), Color.FromArgb(187, 223, 189));
			colors.Add(Color.FromArgb(201, 208, 213), Color.FromArgb(221, 226, 231));
			colors.Add(Color.FromArgb(173, 215, 240), Color.FromArgb(203, 231, 250));

			return colors;
		}

    	public override Color GetHeaderGradientBottomColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.Silver:
				case OutlookColorScheme.Black:
					return Color.FromArgb(212,215,219);
				case OutlookColorScheme.Blue:
				default:
					return Color.FromArgb(196,221,255);
			}
		}

		public override Color GetHeaderGradientTopColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.Silver:
				case OutlookColorScheme.Black:
					return Color.FromArgb(252,253,253);
				case OutlookColorScheme.Blue:
				default:
					return Color.FromArgb(252,253,255);
			}
		}

		public override Color GetFlatBorderColor()
		{
			switch (CurrentColorScheme)
			{
				case OutlookColorScheme.Silver:
					return Color.FromArgb(111,112,116);
				case OutlookColorScheme.Black:
					return Color.FromArgb(76,83,93);
				case OutlookColorScheme.Blue:
				default:
					return Color.FromArgb(101,147,207);
			}
		}

		public override Color GetGridLineColor()
		{
			return Color.FromArgb(227,239,255);
		}

		public override Color GetSelectionColor()
		{
			return Color.FromArgb(167,205,240);
		}

		public override Color GetSelectionInactiveColor()
		{
			return Color.FromArgb(229,229,229);
		}

		public override Color GetColumnSeperatorColor()
		{
			return Color.FromArgb(173,195,219);
		}

		/// <summary>
		/// This and GetSuperPanelBackColor follow the Windows control color, so they change with
		/// the system theme rather than with CurrentColorScheme.
		/// </summary>
		public override Color GetControlBackColor()
		{
			return SystemColors.Control;
		}

		public override Color GetSuperPanelBackColor()
		{
			return SystemColors.Control;
		}

		public override bool IsUpperCaseCaption()
		{
			return false;
		}
	}
}
