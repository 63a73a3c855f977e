/*
 * Wraps the DevExpress SpinEdit as a whole-number spinner. Maximum, Minimum and Increment are
 * forwarded to its Properties, a Value setter clamps input into that range, and an IsNullValue
 * switch allows or forbids empty input. Lock and Unlock toggle read-only mode and take their
 * background colours from the current Outlook style. CurrentView is looked up lazily from the
 * hosting form and cached until disposal.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(SpinEdit))]
    public class IQNumericUpDown
        : SpinEdit, IIQControl
    {
        private IQView _currentView;
        private System.ComponentModel.IContainer components;

        /// <inheritdoc />
        /// <summary>
        ///   Gets or sets the editor's maximum value.
        /// </summary>
        [Description("Gets or sets the editor's maximum value.")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public decimal Maximum
        {
            set { Properties.MaxValue = value; }
            get { return Properties.MaxValue; }
        }

        /// <inheritdoc />
        /// <summary>
        ///   Gets or sets the editor's minimum value.
        /// </summary>
        [Description("Gets or sets the editor's minimum value.")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public decimal Minimum
        {
            set { Properties.MinValue = value; }
            get { return Properties.MinValue; }
        }

        /// <inheritdoc />
        /// <summary>
        ///   Gets or sets the editor's Increment value.
        /// </summary>
        [Description("Gets or sets the editor's Increment value.")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public decimal Increment
        {
            set { Properties.Increment = value; }
            get { return Properties.Increment; }
        }

        /// <summary>
        /// Hides the base Value so out-of-range input is clamped instead of passed on. With Minimum
        /// 0 and Maximum 10, setting 15 stores 10 and setting -3 stores 0.
        /// </summary>
        public new decimal Value
        {
            set
            {
                if (value <= Maximum && value >= Minimum) base.Value = value;
                else if (value > Maximum) base.Value = Maximum;
                else base.Value = Minimum;
            }
            get { return base.Value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        public bool IsNullValue
        {
            get { return EditValue == null; }
            // True allows an empty editor and clears it. False forbids empty input and resets the
            // value to 0. That reset happens even when 0 lies outside Minimum..Maximum, because
            // EditValue is assigned directly and not through the clamping Value setter.
            set
            {
                if (value == true)
                {
                    Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
                    EditValue = null;
                }
                else
                {
                    Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
                    EditValue = 0;
                }
            }
        }

        public IQNumericUpDown()
        {
            InitializeComponent();
            // Configures the editor for integer values and makes the edit mask also govern how the
            // value is displayed.
            Properties.IsFloatValue = false;
            Properties.Mask.UseMaskAsDisplayFormat = true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        public IQView CurrentView
        {
            // If the form is an IQView, its CurrentView is cached. Otherwise null is returned and
            // the lookup is repeated on the next call, for example after the control has been
            // placed on a view.
            get
            {
                if (_currentView == null)
                {
                    IQView view = FindForm() as IQView;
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Dropped after base disposal so the control no longer holds a reference to the view.
            _currentView = null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
