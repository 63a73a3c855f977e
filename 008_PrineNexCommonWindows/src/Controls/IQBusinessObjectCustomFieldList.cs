/*
 * Binds a custom field list to a BusinessObject and writes edits back to it. SetControlData points
 * DataSource at the object's CustomExpands and reloads the list. After that, user edits raise
 * ValueChanged, and the handler calls SetCustomExpandValues and BindingComplete, but only when the
 * DataBind flag is true and a DataSource is set. Both code-driven paths detach the handler inside
 * try/finally, so the handler cannot react to changes they make themselves. The finally block
 * re-attaches it even when the inner call throws.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.XtraEditors.Controls;

using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(IQCustomFieldList))]
    public class IQBusinessObjectCustomFieldList : IQCustomFieldList, IIQBusinessObjectControl
    {
        public IQBusinessObjectCustomFieldList()
        {
            InitializeComponent();
            // The handler is attached once here. Every later detach is paired with a re-attach, so
            // the subscription count is the same after each call as before it.
            ValueChanged += new EventHandler(IQBusinessObjectCustomFieldList_ValueChanged);
        }

        /// <summary>
        /// This flag, not the inherited DataBind() method, decides whether edits are written back
        /// and BindingComplete is raised.
        /// </summary>
        [DefaultValue(false)]
        [Category("Data")]
        public bool DataBind { get; set; }

        public event EventHandler BindingComplete;

        /// <summary>
        /// Apart from the null check, the argument is not used. Values are written through
        /// SetCustomExpandValues against the current DataSource.
        /// </summary>
        public void SetBusinessObjectData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            try
            {
                ValueChanged -= IQBusinessObjectCustomFieldList_ValueChanged;
                SetCustomExpandValues();
            }
            finally
            {
                ValueChanged += new EventHandler(IQBusinessObjectCustomFieldList_ValueChanged);
            }
        }

        public void SetControlData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            // After the DataSource is replaced, RefreshDataSource reloads it with the handler
            // detached.
            DataSource = businessObject.CustomExpands;
            RefreshDataSource();
        }

        public void RefreshDataSource()
        {
            try
            {
                ValueChanged -= IQBusinessObjectCustomFieldList_ValueChanged;
                // base is required here because the bool property DataBind hides the inherited
                // method of the same name.
                base.DataBind();
            }
            finally
            {
                ValueChanged += new EventHandler(IQBusinessObjectCustomFieldList_ValueChanged);
            }
        }

        public void IQBusinessObjectCustomFieldList_ValueChanged(object sender, EventArgs e)
        {
            if (DataBind && DataSource != null)
            {
                SetCustomExpandValues();

                if (BindingComplete != null)
                {
                    BindingComplete(this, EventArgs.Empty);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
