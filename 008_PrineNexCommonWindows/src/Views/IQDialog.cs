/*
 * Gives dialogs a fixed look: no maximize, minimize, icon or taskbar entry, a fixed dialog border,
 * and centring on the parent. Auto-sizing in GrowAndShrink mode makes the form size follow its
 * contents. IQDialog adds only a protected constructor over IQDialogBase.
 */
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Views
{
	/// <summary>
	/// Base class of all dialogs.
	/// </summary>
    public class IQDialog : IQDialogBase
    {
        protected IQDialog()
            : base()
        {
        }    
    }

    /// <summary>
    /// Base class of all dialogs.
    /// </summary>
    public class IQDialogBase : IQView
    {
        protected IQDialogBase()
            : base()
        {
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }
    }
}
