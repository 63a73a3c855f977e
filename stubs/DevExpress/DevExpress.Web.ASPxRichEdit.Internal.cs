// Stand-in for the DevExpress rich-edit dialog base (namespace DevExpress.Web.ASPxRichEdit.Internal),
// which no served package provides: only the members the rich-edit dialog forms call.
using System;
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web.ASPxRichEdit.Internal
{
    /// <summary>
    /// Base of the rich-edit dialogs: a user control whose child controls are prepared (filled,
    /// localized) once they are loaded.
    /// </summary>
    public class RichEditDialogUserControl : UserControl
    {
        /// <summary>
        /// Composite format a length is shown with in the dialog: centimetres where the current
        /// culture's region is metric, else inches.
        /// </summary>
        protected string UnitFormatString
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                bool metric = culture.IsNeutralCulture || culture.Name.Length == 0 || new RegionInfo(culture.Name).IsMetric;
                return metric ? "{0} cm" : "{0}\"";
            }
        }

        /// <summary>
        /// Fills and localizes the child controls; called when the control loads.
        /// </summary>
        protected virtual void PrepareChildControls()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            PrepareChildControls();
        }
    }
}
