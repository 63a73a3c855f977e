/*
 * Binds a radio button's Checked state to one named property of a BusinessObject through
 * reflection. SetControlData reads the property into Checked, locks the control when the object is
 * locked, and then remembers the object as DataSource. When DataBind is set, each Validated event
 * writes Checked back to that object through SetBusinessObjectData. SetControlData is the only
 * place that assigns DataSource, so nothing is written back until it has run at least once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.Windows.Controls
{

    [ToolboxBitmap(typeof(IQRadioButton))]
    public class IQBusinessObjectRadioButton
        : IQRadioButton, IIQBusinessObjectControl
    {
        private BusinessObject _dataSource;
        private System.ComponentModel.IContainer components;

        #region Properties

        [Category("Data")]
        [DefaultValue(null)]
        public BusinessObject DataSource
        {
            get { return _dataSource; }
        }

        [Category("Data")]
        [DefaultValue(false)]
        public bool DataBind { get; set; }

        [Category("Data")]
        public string CheckedMember { get; set; }

        #endregion

        public IQBusinessObjectRadioButton()
        {
            InitializeComponent();
        }

        #region Methods

        public void SetBusinessObjectData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            if (!string.IsNullOrEmpty(CheckedMember))
            {
                // Precondition: CheckedMember must exactly name a property of the object's runtime
                // type, not just of the declared BusinessObject type.
                var pi = businessObject.GetType().GetProperty(CheckedMember);

                // A read-only property is left unchanged and no error is raised.
                if (pi.CanWrite)
                {
                    pi.SetValue(businessObject, Checked, null);
                }
            }
        }

        public void SetControlData(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                throw new ArgumentNullException("businessObject");
            }

            PrineNex.Common.Threading.IQAppDomain.Invoke(() =>
                {
                    // Cleared first, so an OnValidated raised while Checked is being set finds no
                    // DataSource and does not write a partly loaded state back to the object.
                    _dataSource = null;

                    if (!string.IsNullOrEmpty(CheckedMember))
                    {
                        var pi = businessObject.GetType().GetProperty(CheckedMember);
                        var result = pi.GetValue(businessObject, null);

                        // The value is compared as text. A bool gives "True" or "False", which
                        // TryParse accepts. A null value, or a value such as the integer 1 whose
                        // text is "1", fails to parse and leaves Checked false.
                        var strResult = string.Empty;
                        if (result != null)
                        {
                            strResult = pi.GetValue(businessObject, null).ToString();
                        }

                        bool boolResult;
                        bool.TryParse(strResult, out boolResult);
                        Checked = boolResult;
                    }
                    if (businessObject.IsLocked)
                    {
                        Lock();
                    }
                    _dataSource = businessObject;
                });
        }

        #endregion

        #region Events


        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);

            if (DataBind && DataSource != null)
            {
                SetBusinessObjectData(DataSource);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

}
