/*
 * Edits a duration as a whole number of minutes shown through the mask ###00:00, with the clamped
 * minute count kept in _realValue. Writing Minutes clamps the count to Minimum..Maximum and
 * formats it as hours and minutes into EditValue. Typed input comes back through
 * OnMaskBox_ValueChanged and SetRealValueFromEditValue, which parse the text back into Minutes.
 * Spinning changes Minutes by a step chosen from the caret position, and setCarret tells the next
 * OnEditValueChanged to restore the caret instead of reparsing. Lock and Unlock toggle read-only,
 * which makes spins and edit value changes return early.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;


namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof (SpinEdit))]
    public class IQHourMinuteEdit : SpinEdit, IIQControl
    {
        #region Properties

        [Description("Gets or sets the editor's maximum value.")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public decimal Maximum
        {
            get { return Properties.MaxValue; }
            set { Properties.MaxValue = value; }
        }

        [Description("Gets or sets the editor's minimum value.")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public decimal Minimum
        {
            get { return Properties.MinValue; }
            set { Properties.MinValue = value; }
        }

        [Description("Gets or sets the editor's Increment value.")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        public decimal Increment
        {
            get { return Properties.Increment; }
            set { Properties.Increment = value; }
        }

        /// <summary>
        /// Minute count behind Duration; it changes only through the Minutes setter, which clamps
        /// it.
        /// </summary>
        private int _realValue;

        private int Minutes
        {
            get { return _realValue; }
            set
            {
                // Out-of-range values are clamped rather than rejected, e.g. 700000 with the
                // default Maximum of 599999 stores 599999.
                if (value <= Maximum && value >= Minimum)
                {
                    _realValue = value;
                }
                else if (value > Maximum)
                {
                    _realValue = (int) Maximum;
                }
                else
                {
                    _realValue = (int) Minimum;
                }

                TimeSpan tempDuration = new TimeSpan(0, _realValue, 0);
                // Whole hours can exceed 23 because TotalHours is used rather than the Hours part.
                int hours = (int) tempDuration.TotalHours;

                // Hours get at least two digits and minutes exactly two, e.g. 125 minutes gives 2
                // hours and 5 minutes, written as "0205"; 599999 minutes gives "999959".
                string newValue = String.Format("{0:###00}{1:00}", hours, tempDuration.Minutes);

                EditValue = newValue;
            }
        }

        private decimal Value
        {
            get { return base.Value; }
            set
            {
                // Clamps to Minimum..Maximum before writing the base value, in the same way as
                // Minutes.
                if (value <= Maximum && value >= Minimum)
                {
                    base.Value = value;
                }
                else if (value > Maximum)
                {
                    base.Value = Maximum;
                }
                else
                {
                    base.Value = Minimum;
                }
            }
        }

        public TimeSpan Duration
        {
            get { return new TimeSpan(0, Minutes, 0); }
            // Fractional minutes are truncated, so 90.5 minutes is stored as 90.
            set { Minutes = (int) value.TotalMinutes; }
        }

        [
            Bindable(false),
            Browsable(false),
            EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsNullValue
        {
            get { return EditValue == null; }
            set
            {
                // True allows null input and clears the value; false forbids null and resets the
                // value to 0.
                if (value == true)
                {
                    Properties.AllowNullInput = DefaultBoolean.True;
                    EditValue = null;
                }
                else
                {
                    Properties.AllowNullInput = DefaultBoolean.False;
                    EditValue = 0;
                }
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Caret index restored after a spin or after a change that follows one; it is updated on
        /// each click and each spin.
        /// </summary>
        private int carretPosition = 5;
        /// <summary>
        /// Starts true, so the first edit value change only restores the caret instead of parsing.
        /// </summary>
        private bool setCarret = true;

        #endregion

        #region Constructors

        public IQHourMinuteEdit()
        {
            InitializeComponent();
            // Values are whole numbers shown through the mask, with Maximum raised to 599999.
            Properties.EditMask = "###00:00";
            Properties.IsFloatValue = false;
            Properties.Mask.UseMaskAsDisplayFormat = true;
            Maximum = new decimal(599999);
        }

        #endregion


        #region Click Event Handlers

        protected override void OnMaskBox_Click(object sender, EventArgs e)
        {
            base.OnMaskBox_Click(sender, e);
            // Remembers where the user clicked so the caret can be put back after the value is
            // rewritten.
            carretPosition = SelectionStart;
        }

        #endregion

        #region Mouse Wheel Event Handlers

        protected override void OnSpin(SpinEventArgs e)
        {
            // Read-only editors ignore spins entirely.
            if (Properties.ReadOnly == true)
            {
                return;
            }
            carretPosition = SelectionStart;
            string text = Text.ToString();
            if (e.IsSpinUp)
            {
                if (Increment < 10)
                {
                    // With an Increment below 10, a caret at either end steps by Increment
                    // minutes, a caret one place from the end steps by 10 minutes, and a caret two
                    // places from the end does nothing.
                    if ((SelectionStart == text.Length) || (SelectionStart == 0))
                    {
                        Minutes += ((int) Increment);
                    }
                    else if (SelectionStart == (text.Length - 1))
                    {
                        Minutes = Minutes + 10;
                    }
                    else if (SelectionStart != (text.Length - 2))
                    {
                        // Further left, each place is a power of ten hours: for text of length 5,
                        // a caret at 2 gives digitCount 1 and steps 60 minutes, and a caret at 1
                        // gives digitCount 2 and steps 600 minutes.
                        int digitCount = (text.Length - 2) - SelectionStart;
                        int digit = digitCount == 1 ? 1 : ((int) Math.Pow(10, (digitCount - 1)));
                        Minutes = Minutes + (digit*60);
                    }
                }
                else
                {
                    // With an Increment of 10 or more, only the start or the last two caret
                    // positions step, by Increment minutes; other positions do nothing.
                    if ((SelectionStart >= (text.Length - 2)) || (SelectionStart == 0))
                    {
                        Minutes += ((int)Increment);
                    }
                }
            }
            else
            {
                
                if (Increment < 10)
                {
                    if ((SelectionStart == text.Length) || (SelectionStart == 0))
                    {
                        Minutes -= ((int) Increment);
                    }
                    else if (SelectionStart == (text.Length - 1))
                    {
                        Minutes = Minutes - 10;
                    }
                    else if (SelectionStart != (text.Length - 2))
                    {
                        int digitCount = (text.Length - 2) - SelectionStart;
                        int digit = digitCount == 1 ? 1 : ((int) Math.Pow(10, (digitCount - 1)));
                        Minutes = Minutes - (digit*60);
                    }
                }
                else
                {
                    if ((SelectionStart >= (text.Length - 2)) || (SelectionStart == 0))
                    {
                        Minutes -= ((int)Increment);
                    }
                }

            }
            // Marks the coming edit value change as coming from a spin, so it restores the caret
            // rather than reparsing the text.
            setCarret = true;
            SelectionStart = carretPosition;
        }

        #endregion

        #region Key Down Event Handlers

        protected override void OnMaskBox_ValueChanged(object sender, EventArgs e)
        {

            base.OnMaskBox_ValueChanged(sender, e);
            // Typed changes in the mask box are parsed straight back into the minute count.
            SetRealValueFromEditValue();

        }

        protected override void OnEditValueChanged()
        {
            // Read-only editors return before the base handler runs.
            if (Properties.ReadOnly == true)
            {
                return;
            }


            base.OnEditValueChanged();
            if (setCarret)
            {
                SelectionStart = carretPosition;
            }
            else
            {
                SetRealValueFromEditValue();
            }

            // The flag covers only one change, so later changes are parsed again.
            setCarret = false;
        }

        private void SetRealValueFromEditValue()
        {
            // A null value leaves the previous minute count unchanged.
            if (EditValue == null)
            {
                return;
            }
            string editValue = EditValue.ToString();
            int durationMinutes, durationHours;
            if (editValue.Length > 2)
            {
                // The last two characters are minutes and everything before them is hours; a
                // minute part over 59 carries one hour, e.g. "0275" gives 3 hours 15 minutes,
                // which is 195.
                durationMinutes = int.Parse(editValue.Substring(EditValue.ToString().Length - 2));
                durationHours = int.Parse(editValue.Substring(0, EditValue.ToString().Length - 2));
                if (durationMinutes > 59)
                {
                    durationHours = durationHours + 1;
                    durationMinutes = durationMinutes - 60;
                }
                Minutes = (durationHours*60) + durationMinutes;
            }
            else
            {
                durationHours = 0;
                // Text of up to two characters is minutes only, so "75" becomes 1 hour 15 minutes,
                // which is 75.
                durationMinutes = int.Parse(editValue);
                if (durationMinutes > 59)
                {
                    durationHours = durationHours + 1;
                    durationMinutes = durationMinutes - 60;
                }
                Minutes = (durationHours*60) + durationMinutes;
            }
        }

        #endregion

        #region Protected Members

        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IQView CurrentView
        {
            get
            {
                // Looked up lazily from the hosting form when that form is an IQView, then cached;
                // it stays null and is retried on each call until such a form is found.
                if (_currentView == null)
                {
                    IQView iqForm = FindForm() as IQView;
                    if (iqForm != null)
                    {
                        _currentView = iqForm.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        #endregion

        #region IIQControl implementation

        private IQView _currentView;

        #endregion

        #region Lock and Unlock Members

        public void Lock()
        {
            Properties.ReadOnly = true;
            // Colours come from the current Outlook style, so lock and unlock follow whichever
            // style is active.
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
        }

        public void Unlock()
        {
            Properties.ReadOnly = false;
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
        }

        #endregion

        #region Component Designer implementation

        private IContainer components;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            // Drops the cached view after base disposal so the editor no longer holds the view.
            _currentView = null;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoSize = true;
        }

        #endregion
    }
}
