using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraBars;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Views
{
	/// <summary>
	/// Base class of all forms.
	/// </summary>
    public class IQForm : IQFormBase
    {
        protected IQForm()
            : base()
        {
        }
    }

    /// <summary>
    /// Base class of all forms.
    /// </summary>
    public class IQFormBase : IQView
    {
        /// <summary>
        /// Forms add nothing over IQView; the subclass exists so form-only behaviour has a separate
        /// base from dialogs.
        /// </summary>
        protected IQFormBase()
            : base()
        {
        }
    }
}
