/*
 * Wraps a DevExpress checked list box in the shared control contract. It resolves its owning view
 * lazily through the containing form and locks or unlocks itself by toggling Enabled. It does no
 * resource handling.
 */
#region Using

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;
using DevExpress.XtraEditors;

#endregion

namespace PrineNex.Common.Windows.Controls
{
    [System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.CheckedListBox))]
    public class IQCheckedListBox : CheckedListBoxControl, IIQControl
    {
        public IQCheckedListBox()
        {
            InitializeComponent();
        }

        #region IIQControl Member

        /// <summary>
        /// Stays null until CurrentView finds a form that is an IQView. Dispose does not clear it.
        /// </summary>
        IQView _currentView = null;

        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // A failed lookup leaves the cache null, so it is tried again on every get until a
                // form is found. After that the first view found is always returned.
                if (_currentView == null)
                {
                    IQView view = (FindForm() as IQView);
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                
                return _currentView;
            }
        }
        

        public void Lock()
        {
            ((System.Windows.Forms.Control)this).Enabled = false;
            
        }

        public void Unlock()
        {
            ((System.Windows.Forms.Control)this).Enabled = true;
         
        }

        #endregion
        #region IDispose
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
                        
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
        #region IComponentInitializer Members

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
