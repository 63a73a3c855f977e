/*
 * Makes a standard WinForms check box part of the shared control contract. It finds its owning
 * view lazily through the form it sits on, reads and writes its caption through a resource
 * manager, and locks or unlocks by switching Enabled. Painting is passed on only while the
 * control's layout is not suspended. Disposing releases the designer container and drops the
 * cached view, so a later CurrentView call would look the view up again.
 */
using System.Runtime.CompilerServices;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Windows.Views;
using PrineNex.Common.Windows.Controls;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Windows.Outlook;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using DevExpress.XtraPrinting;
using System.Resources;

namespace PrineNex.Common.Windows.Controls
{
    [System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.CheckBox))]
    public  class IQCheckBox : System.Windows.Forms.CheckBox , IIQControl, IResource
    {
        /// <summary>
        /// Holds the view found by the first lookup in CurrentView that succeeds; it is cleared
        /// again in Dispose.
        /// </summary>
        IQView _currentView = null;

        public IQCheckBox()
        {
            InitializeComponent();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pevent) 
        {
            //overwrite default behaviour to avoid missing paint
            if (!this.GetLayoutSuspended())
            {
            base.OnPaint(pevent);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                // FindForm returns null until the control is placed on a form, so the cache stays
                // null and the next get tries again. Once a view has been found it is never
                // refreshed, even if the control later moves to another form.
                if (_currentView == null)
                {
                    IQView view = (FindForm() as IQView);
                    if (view != null)
                    {
                        // The cached value is the form's own CurrentView, not the form itself.
                        _currentView = view.CurrentView;
                    }
                }
                
                return _currentView;
            }
        }
        
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix)
        {
            if (resourceManager == null)            
            throw new ArgumentNullException("resourceManager");            
            if (string.IsNullOrEmpty(resourcePraefix)) 
            { throw new ArgumentException("resourcePraefix is null or Empty"); }

            // The key is the prefix plus "_Text". For example, the prefix "chkActive" gives
            // "chkActive_Text". If the key is missing, Text is left unchanged.
            string resourceName = resourcePraefix + "_Text";
            
            if (resourceManager.Contains(resourceName)) { Text = resourceManager.GetString(resourceName); }      
            
        }

        [Browsable(false)]
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix)
        {

            if (resourceManager == null) { throw new ArgumentNullException("resourceManager"); }

            if (writer == null) { throw new ArgumentNullException("writer"); }

            if (string.IsNullOrEmpty(resourcePraefix))
            { throw new ArgumentException("resourcePraefix is NULL or EMPTY"); }

            // This key also contains the control's Name. For example, the prefix "Form1_" with the
            // Name "chkActive" gives "Form1_chkActive_Text".
            string resourceName = resourcePraefix + Name + "_Text";

            // The current Text is written only when the key is absent, so existing entries are
            // never overwritten.
            if (!resourceManager.Contains(resourceName)) { writer.AddResource(resourceName, Text); }

        }

   

        public void Lock()
        {
            this.Enabled = false;
        }

        public void Unlock()
        {
            this.Enabled = true;
        }

        #region IDispose
        private System.ComponentModel.IContainer components;
        protected override void Dispose(bool disposing)
        {
            
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // The view reference is dropped after the base dispose has run.
            _currentView = null;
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
