// Stand-in for the DevExpress ASP.NET rendering helpers (namespace DevExpress.Web.Internal), which no
// served package provides: only the members the rich-edit dialog forms call.
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web.Internal
{
    public static class RenderUtils
    {
        /// <summary>
        /// The attributes that give a table rendered by <paramref name="control"/> the cell spacing
        /// and padding asked for, in pixels.
        /// </summary>
        public static string GetTableSpacings(Control control, int cellSpacing, int cellPadding)
        {
            return string.Format(CultureInfo.InvariantCulture, "cellspacing=\"{0}\" cellpadding=\"{1}\"", cellSpacing, cellPadding);
        }
    }
}
