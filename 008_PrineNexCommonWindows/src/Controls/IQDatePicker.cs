/*
 * Configures a DevExpress date editor for dates a SQL datetime column can hold, with "no date"
 * stored as the sentinel NullDate, which is DateTime.MinValue. Display and edit patterns come from
 * the current culture. A picker can be paired with an end picker through EndDateTimeControl. After
 * either of the two validates, the earlier one is pushed so that the end is never before the
 * start. ValidateStartEndDates then sets or clears markers through the owning view's error
 * provider, using the "DATE_ERROR" resource text. Every date change is clamped to the SqlDateTime
 * range. Lock and unlock toggle ReadOnly and the style colours.
 */
#region using

using DevExpress.XtraEditors;
using PrineNex.Common.Exceptions;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

#endregion

namespace PrineNex.Common.Windows.Controls {
    [ToolboxBitmap(typeof (DateTimePicker))]
    public class IQDatePicker : DateEdit, IIQControl, IResource {
        #region IIQControl Member

        IQView _currentView = null;
        DateFormats _dateFormat;
        IQDatePicker _endDateTimeControl;

        public IQDatePicker EndDateTimeControl {
            get { return _endDateTimeControl; }
            set {
                // The setter subscribes this start picker to the end picker's Validated event.
                // Assigning null only clears the link.
                _endDateTimeControl = value;

                if (_endDateTimeControl != null) {
                    // Removing the handler before adding it keeps a single subscription when the
                    // same picker is assigned twice.
                    _endDateTimeControl.Validated -= this.EndDateTimeControl_Validated; // überlapp.
                    _endDateTimeControl.Validated += this.EndDateTimeControl_Validated;
                }
            }
        }

        /// <summary>
        /// Gets or sets the allow to null. true =  can set to null. 
        /// </summary>
        public bool Nullable {
            get {
                // AllowNullInput left at Default also counts as nullable, so a freshly built
                // picker reports true even though the constructor hides the clear button.
                return (Properties.AllowNullInput == DevExpress.Utils.DefaultBoolean.True ||
                        Properties.AllowNullInput == DevExpress.Utils.DefaultBoolean.Default);
            }
            set {
                Properties.AllowNullInput = value
                                                ? DevExpress.Utils.DefaultBoolean.True
                                                : DevExpress.Utils.DefaultBoolean.False;
                // Turning nulls on or off also shows or hides the clear button, so the two
                // settings stay in step.
                Properties.ShowClear = value;
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the current is Null.
        /// </summary>
        public bool IsNullDate {
            get {
                if (IsDesignMode) {
                    return false;
                }
                // The null state is detected by comparing the value with the NullDate sentinel,
                // which the constructor sets to DateTime.MinValue. In design mode the result is
                // always false.
                return ((DateTime) Properties.NullDate) == DateTime;
            }
            set {
                // Assigning false does nothing. Assigning true enables null input and writes the
                // sentinel, except in design mode.
                if (value) {
                    if (!IsDesignMode) {
                        Nullable = true;
                        DateTime = (DateTime) Properties.NullDate;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the date format like  ShortDate, LongDate, MonthYear, YearOnly
        /// </summary>
        [DefaultValue(DateFormats.ShortDate)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DateFormats DateFormat {
            get { return _dateFormat; }

            set {
                // Each format maps to a pattern of the current culture. For example, under en-US
                // ShortDate gives "M/d/yyyy". Unknown values fall back to the short date pattern,
                // but the value given is still stored in _dateFormat.
                switch (value) {
                    case DateFormats.ShortDate:
                        Properties.EditMask = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                        break;
                    case DateFormats.LongDate:
                        Properties.EditMask = DateTimeFormatInfo.CurrentInfo.LongDatePattern;
                        break;
                    case DateFormats.MonthAndDay:
                        Properties.EditMask = DateTimeFormatInfo.CurrentInfo.MonthDayPattern;
                        break;
                    case DateFormats.YearAndMonth:
                        Properties.EditMask = DateTimeFormatInfo.CurrentInfo.YearMonthPattern;
                        break;
                    default:
                        Properties.EditMask = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                        break;
                }

                _dateFormat = value;
                // The display format copies the edit mask, so a date looks the same whether or not
                // it is being edited.
                Properties.DisplayFormat.FormatString = Properties.EditMask;
            }
        } // end Property: DateFormat

        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView {
            get {
                if (_currentView == null) {
                    IQView view = (FindForm() as IQView);
                    if (view != null) {
                        _currentView = view.CurrentView;
                    }
                }

                return _currentView;
            }
        }

        #endregion

        #region CTOR

        public IQDatePicker() {
            InitializeComponent();

            //Define the Max value being displayed as the largest DateTime
            this.Properties.MaxValue = DateTime.MaxValue;
            //Define the Min value being displayed as the earliest SQL date (1st January 1753)
            this.Properties.MinValue = SqlDateTime.MinValue.Value;

            this.Properties.AllowDropDownWhenReadOnly = DevExpress.Utils.DefaultBoolean.False;
            // The sentinel DateTime.MinValue (year 1) lies below the MinValue of 1753, so it can
            // never collide with a date the user picks.
            this.Properties.NullDate = DateTime.MinValue;

            this.Properties.ShowToday = true; //show today button
            this.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.False;

            // This runs before ShowClear is set to false, so the clear button stays hidden after
            // construction.
            DateFormat = DateFormats.ShortDate;

            Properties.ShowClear = false;
            this.Properties.WeekNumberRule = DevExpress.XtraEditors.Controls.WeekNumberRule.FirstFourDayWeek;
            this.Properties.ShowWeekNumbers = true;
            // Every change of the date is clamped by Validate. Mouse-wheel use moves the focus to
            // this picker.
            this.DateTimeChanged += IQDatePicker_DateTimeChanged;
            this.MouseWheel += IQDatePicker_MouseWheel;
        }

        protected override void OnCreateControl() {
            base.OnCreateControl();

            // If a collection is empty when the control is created, one default button is put back
            // so the time part and the drop-down keep a button.
            if (Properties.VistaTimeProperties.Buttons.Count == 0) {
                Properties.VistaTimeProperties.Buttons.AddRange(
                    new[] {
                        new DevExpress.XtraEditors.Controls.EditorButton()
                    });
            }

            if (Properties.Buttons.Count == 0) {
                Properties.Buttons.AddRange(
                    new[] {
                        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
                    });
            }
        }

        #endregion

        #region EVENT

        protected virtual void IQDatePicker_DateTimeChanged(object sender, EventArgs e) {
            // When Validate clamps the value, the assignment raises this event again. The second
            // pass finds the value in range and assigns nothing, so the chain stops.
            Validate();
        }

        void IQDatePicker_MouseWheel(object sender, MouseEventArgs e) {
            this.Select();
        }

        void IQDatePicker_Validated(object sender, EventArgs e) {
            // Runs on the start picker. An end date earlier than the start is moved up to it. For
            // example, start 10 Mar and end 5 Mar makes the end 10 Mar.
            if (EndDateTimeControl != null) {
                if (EndDateTimeControl.DateTime < DateTime)
                    EndDateTimeControl.DateTime = DateTime;
            }

            ValidateStartEndDates(EndDateTimeControl);
        }

        void EndDateTimeControl_Validated(object sender, EventArgs e) {
            // Runs on the start picker with the end picker as sender. A start later than the end
            // is moved down to it. For example, end 5 Mar and start 10 Mar makes the start 5 Mar.
            IQDatePicker dp = sender as IQDatePicker;

            if (dp != null) {
                if (dp.DateTime < DateTime)
                    DateTime = dp.DateTime;
            }


            ValidateStartEndDates(dp);
        }

        private void ValidateStartEndDates(IQDatePicker datePicker) {
            // Nothing is marked when there is no pair or no view has been found.
            if (datePicker == null || CurrentView == null)
                return;

            string errorMessage = CurrentView.ResourceManager.GetString("DATE_ERROR");
            DateTime sd = DateTime, ed = datePicker.DateTime;

            // A missing start with a set end marks the start. A set start with a missing end marks
            // the end, as does an end before the start. When both are null or the order is valid,
            // both markers are cleared.
            if (IsNullDate && !datePicker.IsNullDate)
                CurrentView.SetErrorProvider(this, errorMessage);
            else if (!IsNullDate && datePicker.IsNullDate)
                CurrentView.SetErrorProvider(datePicker, errorMessage);
            else if (ed < sd)
                CurrentView.SetErrorProvider(datePicker, errorMessage);
            else {
                CurrentView.RemoveErrorProvider(datePicker);
                CurrentView.RemoveErrorProvider(this);
            }
        }

        #endregion

        #region METHODS
        public void Validate() {
            // The null sentinel is left alone. Any other value is clamped to the SqlDateTime range
            // from 1 Jan 1753 to 31 Dec 9999 23:59:59.997. For example, 1 Jan 1700 becomes 1 Jan
            // 1753.
            if (IsNullDate)
                return;

            if (DateTime > SqlDateTime.MaxValue.Value)
                DateTime = SqlDateTime.MaxValue.Value;

            if (DateTime < SqlDateTime.MinValue.Value)
                DateTime = SqlDateTime.MinValue.Value;
        }

        #endregion

        #region IResource Members

        /// <summary>
        /// Only the arguments are checked. No resource is read, so the picker has no localized text
        /// of its own.
        /// </summary>
        public virtual void AssignResourceData(IQResourceManager resourceManager, string resourcePraefix) {
            if (resourceManager == null) {
                throw new ArgumentNullException("resourceManager");
            }

            if (string.IsNullOrEmpty(resourcePraefix)) {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }
        }

        /// <summary>
        /// Only the arguments are checked. Nothing is written to the writer.
        /// </summary>
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, string resourcePraefix) {
            if (resourceManager == null) {
                throw new ArgumentNullException("resourceManager");
            }

            if (writer == null) {
                throw new ArgumentNullException("writer");
            }

            if (string.IsNullOrEmpty(resourcePraefix)) {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }
        }

        #endregion

        #region Lock / Unlock

        public void Lock() {
            // AllowDropDownWhenReadOnly is False, so a locked picker also cannot open its
            // calendar. The colour comes from the current Outlook style.
            Properties.ReadOnly = true;
            BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();
        }

        public void Unlock() {
            Properties.ReadOnly = false;
            BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();
        }

        #endregion

        #region IDispose

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit fProperties;

        protected override void Dispose(bool disposing) {
            // Every exception thrown during disposal is swallowed. If the base dispose throws,
            // _currentView is not cleared.
            try {
                if (disposing && (components != null)) {
                    components.Dispose();
                }

                base.Dispose(disposing);
                _currentView = null;
            }
            catch (Exception) {
            }
        }

        #endregion

        /// <summary>
        /// Besides building fProperties, this hooks Validated to the start/end adjustment. It never
        /// creates components, so that field stays null and Dispose skips it.
        /// </summary>
        private void InitializeComponent() {
            this.fProperties = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            ((System.ComponentModel.ISupportInitialize)(this.fProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fProperties.VistaTimeProperties)).BeginInit();
            this.SuspendLayout();
            // 
            // fProperties
            // 
            this.fProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.fProperties.Name = "fProperties";
            this.fProperties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            // 
            // IQDatePicker
            // 
            this.Validated += new System.EventHandler(this.IQDatePicker_Validated);
            ((System.ComponentModel.ISupportInitialize)(this.fProperties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fProperties)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
