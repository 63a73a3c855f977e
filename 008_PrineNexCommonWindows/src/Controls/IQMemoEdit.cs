using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Multi-line text box of the views; locks to read-only in the lock colour.
    /// </summary>
    [ToolboxBitmap(typeof(TextBox))]
    public class IQMemoEdit : MemoEdit, IIQControl
    {
        private IQView _currentView;

        /// <summary>
        /// Gets the view (form) hosting this control; null until it sits on an IQView.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    _currentView = FindForm() as IQView;
                }
                return _currentView;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of characters; 0 means no limit.
        /// </summary>
        [DefaultValue(0)]
        public int MaxLength
        {
            get { return Properties.MaxLength; }
            set { Properties.MaxLength = value; }
        }

        public void Lock()
        {
            Properties.ReadOnly = true;
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
        }

        public void Unlock()
        {
            Properties.ReadOnly = false;
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _currentView = null;
        }
    }
}
