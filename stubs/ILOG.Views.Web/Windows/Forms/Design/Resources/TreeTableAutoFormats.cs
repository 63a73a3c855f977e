// Stand-in for the auto-format schemes of the ILOG table designer (no served package provides them):
// the preset looks the auto-format dialog offers, one row per scheme. An empty cell means the
// property goes back to its default.
using System;
using System.Data;

namespace ILOG.Views.Windows.Forms.Design.Resources
{
    /// <summary>
    /// The preset schemes of the table auto-format dialog.
    /// </summary>
    public static class TreeTableAutoFormats
    {
        /// <summary>
        /// The column holding the scheme's name; the other columns are named after table properties.
        /// </summary>
        public const string SchemeName = "SchemeName";

        private static readonly string[] Columns = {
            SchemeName, "BackColor", "ForeColor", "AlternatingBackColor", "BackgroundColor", "GridLineColor",
            "HeaderBackColor", "HeaderForeColor", "SelectionBackColor", "SelectionForeColor", "GridLineStyle" };

        private static readonly string[][] Rows = {
            new[] { "Default", "", "", "", "", "", "", "", "", "", "" },
            new[] { "Professional", "White", "Black", "WhiteSmoke", "Gainsboro", "Silver",
                "DimGray", "White", "SteelBlue", "White", "Solid" },
            new[] { "Colorful", "LightYellow", "DarkSlateBlue", "Lavender", "Beige", "Plum",
                "DarkSlateBlue", "Gold", "MediumVioletRed", "White", "Dot" },
        };

        /// <summary>
        /// Creates the table of schemes.
        /// </summary>
        public static DataTable Create()
        {
            DataTable table = new DataTable("Schemes");
            foreach (string column in Columns)
                table.Columns.Add(column, typeof(string));
            foreach (string[] row in Rows)
                table.Rows.Add((object[])row);
            return table;
        }
    }
}
