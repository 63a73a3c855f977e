/*
 * A DevExpress text editor set up for numeric entry. The constructor right-aligns the text, limits
 * input to 20 characters, and installs a numeric mask whose decimal count comes from
 * DecimalDigits; that mask is also used as the display format. Value converts EditValue to double,
 * and IsNullValue reports or sets the null state. Lock and Unlock switch read-only mode and apply
 * colours from the current Outlook style, and CurrentView finds and caches the hosting form's
 * IQView.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(TextEdit))]
    public class IQNumericEditBox : TextEdit, IIQControl
    {
        /// <summary>
        /// The default of 2 matches DefaultValue(2); field initialisers run before the constructor
        /// body, so the first mask built there is "n2".
        /// </summary>
        private int _decimalDigits = 2;
        private IContainer components;

        public IQNumericEditBox()
        {
            InitializeComponent();
            Properties.MaxLength = 20;
            this.Properties.Appearance.Options.UseTextOptions = true;
            this.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            Properties.Mask.MaskType = MaskType.Numeric;
            // The format is "n" plus the digit count; for example, "n2" shows 1234.5 as 1,234.50
            // under an en-US culture.
            Properties.Mask.EditMask = "n" + DecimalDigits.ToString();
            Properties.Mask.UseMaskAsDisplayFormat = true;
        }

        [Bindable(true),
        DefaultValue(0),
        Category("Data"),
        Description("Gets or sets the editor's value."),
        TypeConverter(typeof(DevExpress.Utils.Editors.ObjectEditorTypeConverter)),
        Editor(typeof(DevExpress.Utils.Editors.UIObjectEditor), typeof(System.Drawing.Design.UITypeEditor)),
        RefreshProperties(RefreshProperties.All)]
        public double Value
        {
            get { return Convert.ToDouble(EditValue); }
            set { EditValue = value; }
        }

        /// <summary>
        /// Gets or sets the number of decimal digits.
        /// </summary>
        /// <value>The number of decimal digits.</value>
        [Bindable(true),
        DefaultValue(2),
        Category("Data"),
        Description("Gets or sets the numbers of decimal digits"),
        TypeConverter(typeof(DevExpress.Utils.Editors.ObjectEditorTypeConverter)),
        Editor(typeof(int), typeof(System.Drawing.Design.UITypeEditor)),
        RefreshProperties(RefreshProperties.All)]
        public int DecimalDigits
        {
            get { return _decimalDigits; }
            // Every change rebuilds the mask right away; for example, 3 gives "n3".
            set { _decimalDigits = value; Properties.Mask.EditMask = "n" + value.ToString(); }
        }
        
        /// <summary>
        /// Get a Value thats tells whether the Value of the NumericTextBox is Null.
        /// It cannot be set from the designer because the base property is not virtual.
        /// </summary>
        [Bindable(false), 
        RefreshProperties(RefreshProperties.None)]
        public bool IsNullValue
        {
            // Only a real null reference counts as the null state here.
            get{ return EditValue == null; }
            set{ 
                // Setting true first allows null input so the editor accepts the cleared value;
                // setting false changes neither the value nor AllowNullInput.
                if(value){ 
                    Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
                    EditValue = null;
                }
            }
        }

        #region IM
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Clears the cached view after base disposal.
            _currentView = null;
        }

        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    IQView parent = FindForm() as IQView;
                    if (parent != null)
                    {
                        _currentView = parent.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        private IQView _currentView = null;

        #region IIQControl Members

        public void Lock()
        {
            // Locking makes the editor read-only rather than disabling it and marks it with the
            // style's lock colour; Unlock reverses both.
            Properties.ReadOnly = true;
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
        }

        public void Unlock()
        {
            Properties.ReadOnly = false;
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
        }

        #endregion

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
