using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// One-line text box whose full (multi-line) text is edited in a drop-down.
    /// </summary>
    public class IQDropDownTextBox : MemoExEdit, IIQControl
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
