/*
 * A numeric duration editor: a text box shows a stored TimeSpan in working days, hours or minutes,
 * and a drop-down button switches the unit. _duration is the source of truth.
 * CalculateFloatingDuration writes it into the text box in the selected unit, and
 * CalculateCurrentTimeSpan parses the text back into _duration, raising DurationChanged only when
 * the ticks change. Each unit switch first parses the current text, then reformats it in the new
 * unit and stores the unit in the registry under the view's name plus this control's Name. Neither
 * direction converts until WorkingDayHours is positive.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;
using PrineNex.Common.Windows.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace PrineNex.Common.Windows.Controls
{
    public class IQDurationEdit : IQBusinessObjectUserControl, IIQControl
    {
        /// <summary>
        /// Written directly by the Calculate*TimeSpan helpers without raising an event;
        /// CalculateCurrentTimeSpan compares ticks afterwards and raises DurationChanged.
        /// </summary>
        TimeSpan _duration;
        /// <summary>
        /// Starts at 0, which blocks every conversion until a positive value is assigned.
        /// </summary>
        int _workingDayHours;
        EditorButton _btnCalendar;
        /// <summary>
        /// OnLoad sets this field directly, not through the property, so that no formatting or
        /// registry write happens before the stored unit is read.
        /// </summary>
        DurationUnit _selectedDurationUnit;
        /// <summary>
        /// The comma is replaced by this dot so that input typed with either decimal separator
        /// parses under the invariant culture.
        /// </summary>
        private const string EQUALITY_SIGN_DOT = ".";
        private const string EQUALITY_SIGN_COMMA = ",";

        /// <summary>
        /// Gets or sets the selected duration unit.
        /// </summary>
        public DurationUnit SelectedDurationUnit
        {
            get
            {
                return _selectedDurationUnit;
            }
            set
            {
                _selectedDurationUnit = value;
                // The check items are created in OnLoad, so a unit assigned earlier updates only
                // the button text, the mask and the formatting.
                if (ddbiWorkingDay != null && ddbiWorkingHours != null && ddbiWorkingMinutes != null)
                {
                    // Exactly one of the three items appears pressed, matching the unit.
                    ddbiWorkingDay.Down = value == DurationUnit.WorkingDays;
                    ddbiWorkingHours.Down = value == DurationUnit.Hours;
                    ddbiWorkingMinutes.Down = value == DurationUnit.Minutes;
                }

                // A value outside the three members only updates the field and the check items.
                switch (value)
                {
                    case DurationUnit.WorkingDays:
                        ddbDurationUnit.Text = ResourceManager.GetString("DurationEdit.WorkingDays");
                        // Working days allow up to six decimals, matching the six-digit rounding
                        // in CalculateFloatingDuration. The mask changes before the text is
                        // reformatted, so a fraction is not written under the whole-number mask
                        // of minutes.
                        txtDuration.Properties.Mask.EditMask = "####0.0#####";
                        SwitchDurationUnit();
                        // The wider right margin is used only here, where the info icon is
                        // visible.
                        ddbDurationUnit.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
                        pbInfoWorkDay.Visible = true;
                        return;
                    case DurationUnit.Hours:
                        ddbDurationUnit.Text = ResourceManager.GetString("DurationEdit.Hours");
                        txtDuration.Properties.Mask.EditMask = "#####0.0##";
                        SwitchDurationUnit();
                        ddbDurationUnit.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
                        pbInfoWorkDay.Visible = false;
                        return;
                    case DurationUnit.Minutes:
                        ddbDurationUnit.Text = ResourceManager.GetString("DurationEdit.Minutes");
                        // In this branch the text is rewritten before the whole-number mask is
                        // applied.
                        SwitchDurationUnit();
                        txtDuration.Properties.Mask.EditMask = "#######0";
                        ddbDurationUnit.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
                        pbInfoWorkDay.Visible = false;
                        return;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dd bi working day.
        /// </summary>
        public BarButtonItem ddbiWorkingDay { get; set; }

        /// <summary>
        /// Gets or sets the dd bi working hours.
        /// </summary>
        public BarButtonItem ddbiWorkingHours { get; set; }

        /// <summary>
        /// Gets or sets the dd bi working minutes.
        /// </summary>
        public BarButtonItem ddbiWorkingMinutes { get; set; }

        /// <summary>
        /// Gets or sets the hours of a working day.
        /// </summary>
        public int WorkingDayHours
        {
            get
            {
                return _workingDayHours;
            }
            set
            {
                // Only a real change refreshes the tooltip and reformats the text; _duration is
                // unchanged, so only the working-days figure differs, e.g. 16 hours shows 2 with
                // 8-hour days and 4 with 4-hour days.
                if (_workingDayHours != value)
                {
                    _workingDayHours = value;
                    LoadToolTip();
                    CalculateFloatingDuration();
                }
            }
        }

        /// <summary>
        /// Gets or sets the input duration.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // DurationChanged is raised on every assignment, even when the value is the same.
                _duration = value;
                CalculateFloatingDuration();
                OnDurationChanged();
            }
        }

        #region Date Section

        /// <summary>
        /// Gets or sets the maximum allowed date value.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public DateTime MaxDate
        {
            get
            {
                return dpDate.Properties.MaxValue;
            }
            set
            {
                try
                {
                    // The handler is detached while the limit changes, so any date change caused
                    // by the new bound is not forwarded as DateTimeChanged; finally reattaches it
                    // even if the assignment throws.
                    this.dpDate.DateTimeChanged -= dpDate_DateTimeChanged;
                    this.dpDate.Properties.MaxValue = value;
                }
                finally
                {
                    this.dpDate.DateTimeChanged += dpDate_DateTimeChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum allowed date value.
        /// </summary>
        [Bindable(false)]
        [Browsable(false)]
        public DateTime MinDate
        {
            get
            {
                return dpDate.Properties.MinValue;
            }
            set
            {
                try
                {
                    this.dpDate.DateTimeChanged -= dpDate_DateTimeChanged;
                    this.dpDate.Properties.MinValue = value;
                }
                finally
                {
                    this.dpDate.DateTimeChanged += dpDate_DateTimeChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the date picker visible state.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance"), Description("Gets or sets the date picker visible state."), DefaultValue(false)]
        public bool ShowDatePicker
        {
            // Read only when LoadCalendarButton runs, at control creation and in Unlock; setting
            // it to false later does not remove a button that was already added.
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Gets the EditorButton which will opens the calendar.
        /// </summary>
        EditorButton BtnCalendar
        {
            get
            {
                // Built once, so that the Contains check in LoadCalendarButton finds the same
                // instance.
                if (_btnCalendar == null)
                {
                    _btnCalendar = new EditorButton();
                    _btnCalendar.EnableImageTransparency = true;
                    _btnCalendar.ImageLocation = ImageLocation.MiddleLeft;
                    _btnCalendar.Caption = string.Empty;
                    _btnCalendar.Image = Properties.Resources.Calendar_Share;
                }

                return _btnCalendar;
            }
        }

        #region Events

        /// <summary>
        /// Occurs when the <see cref="Duration"/> has changed.
        /// </summary>
        public event EventHandler<EventArgs> DurationChanged;
        /// <summary>
        /// DateTimeChanged carries the date picker's date, and DateTimePickerOpening is raised just
        /// before its popup opens.
        /// </summary>
        public event EventHandler<DateTimeChangedEventArgs> DateTimeChanged;
        public event EventHandler<EventArgs> DateTimePickerOpening;
        #endregion

        public IQDurationEdit()
        {
            InitializeComponent();
            //reset any unneeded button
            this.txtDuration.Properties.Buttons.Clear();
            // Any button on the text box opens the date popup; the calendar button is the only one
            // this code adds.
            this.txtDuration.Properties.ButtonClick += Properties_ButtonClick;
        }

        private void LoadCalendarButton()
        {
            if (ShowDatePicker == false)
            {
                return;
            }
            // Guards against a second copy when both OnCreateControl and Unlock call this.
            if (txtDuration.Properties.Buttons.Contains(BtnCalendar) == false)
            {
                txtDuration.Properties.Buttons.Add(BtnCalendar);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            ddbiWorkingDay = this.ddbDurationUnit.AddCommandItem(
                ResourceManager.GetString("DurationEdit.WorkingDays"),
                BarButtonStyle.Check);
            ddbiWorkingHours = this.ddbDurationUnit.AddCommandItem(
                ResourceManager.GetString("DurationEdit.Hours"),
              BarButtonStyle.Check);
            ddbiWorkingMinutes = this.ddbDurationUnit.AddCommandItem(
                ResourceManager.GetString("DurationEdit.Minutes"),
                BarButtonStyle.Check);

            // WorkingDays is the default passed to the registry read; the assignment inside
            // LoadStateFromRegistry then sets the pressed item, formats the text and writes the
            // unit back.
            _selectedDurationUnit = DurationUnit.WorkingDays;
            LoadStateFromRegistry();

            ddbiWorkingDay.ItemClick += ddbiWorkingDay_ItemClick;
            ddbiWorkingHours.ItemClick += ddbiWorkingHours_ItemClick;
            ddbiWorkingMinutes.ItemClick += ddbiWorkingMinutes_ItemClick;
        }

        /// <summary>
        /// Loads the info Working day tool tip.
        /// </summary>
        private void LoadToolTip()
        {
            // A new controller is built on each call, with WorkingDayHours formatted into the
            // definition text.
            var toolTipController = new IQToolTipController();
            toolTipController.AddTitle(
                PrineNex.Common.Resources.IQResourceManager.StringResources.GetString("WORKDAY_DEFINITION_TITLE"));
            toolTipController.AddItem(
                string.Format(
                    PrineNex.Common.Resources.IQResourceManager.StringResources.GetString("WORKDAY_DEFINITION"),
                    WorkingDayHours));

            toolTipController.SetSuperTip(pbInfoWorkDay);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            LoadCalendarButton();
        }

        /// <summary>
        /// Runs on every unit assignment: it reformats the current duration and persists the unit.
        /// </summary>
        private void SwitchDurationUnit()
        {
            CalculateFloatingDuration();
            SaveStateToRegistry();
        }

        /// <summary>
        /// Stores the state or selected <see cref="SelectedDurationUnit"/> to the registry.
        /// </summary>
        public void SaveStateToRegistry()
        {
            // Without a view there is no key, so nothing is stored.
            if (CurrentView == null)
            {
                return;
            }

            // The key is the view's name plus the control Name, so controls with the same Name in
            // the same view share one stored unit.
            var nodename = CurrentView.GetFQN() + "." + Name;

            ControlConfiguration.GetRKControls().SetValue(nodename, SelectedDurationUnit);
        }

        /// <summary>
        /// Loads the state or selected <see cref="SelectedDurationUnit"/> from the registry.
        /// </summary>
        public void LoadStateFromRegistry()
        {
            if (CurrentView == null)
            {
                return;
            }

            var nodename = CurrentView.GetFQN() + "." + Name;
            // The current unit is passed as the default returned when nothing is stored.
            var value = ControlConfiguration.GetRKControls().GetValue(nodename, SelectedDurationUnit);

            // The stored value goes through its string form; Enum.Parse accepts a member name or
            // number and throws ArgumentException on anything else.
            var enumResult = (DurationUnit)Enum.Parse(typeof(DurationUnit), value.ToString());

            SelectedDurationUnit = enumResult;
        }

        /// <summary>
        /// Example with 8-hour days and 12 hours: WorkingDays gives 720 / 480 = 1.5, Hours gives
        /// 720 / 60 = 12, and Minutes gives 720. ToString uses the current culture, so the text may
        /// contain a comma, which CalculateCurrentTimeSpan accepts.
        /// </summary>
        private void CalculateFloatingDuration()
        {
            // With zero or negative WorkingDayHours the text is left as it is.
            if (this.WorkingDayHours > 0)
            {
                var totalMinutes = Duration.TotalMinutes;

                if (this.SelectedDurationUnit == DurationUnit.WorkingDays)
                {
                    var result = Math.Round((totalMinutes) / (this.WorkingDayHours * 60), 6);
                    this.txtDuration.Text = result.ToString();
                    return;
                }
                if (this.SelectedDurationUnit == DurationUnit.Hours)
                {
                    var result = Math.Round(totalMinutes / 60.00, 6);
                    this.txtDuration.Text = result.ToString();
                    return;
                }
                if (this.SelectedDurationUnit == DurationUnit.Minutes)
                {
                    this.txtDuration.Text = totalMinutes.ToString();
                }
            }

        }

        /// <summary>
        /// Parses the text in the selected unit and rebuilds _duration. The ticks are captured
        /// first so that DurationChanged fires only on a real change.
        /// </summary>
        private void CalculateCurrentTimeSpan()
        {
            if (string.IsNullOrEmpty(this.txtDuration.Text) == false &&
                this.WorkingDayHours > 0)
            {
                long ticks = this.Duration.Ticks;
                double inputNumber;
                // AllowDecimalPoint alone rejects signs, thousands separators and surrounding
                // spaces; such text leaves Duration unchanged.
                if (double.TryParse(
                    this.txtDuration.Text.Replace(EQUALITY_SIGN_COMMA, EQUALITY_SIGN_DOT),
                    NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture,
                    out inputNumber))
                {
                    if (inputNumber < 0)
                    {
                        return;
                    }

                    if (this.SelectedDurationUnit == DurationUnit.WorkingDays)
                    {
                        CalculateWorkingDaysTimeSpan(inputNumber);
                    }
                    else if (this.SelectedDurationUnit == DurationUnit.Hours)
                    {
                        CalculateHoursTimeSpan(inputNumber);
                    }
                    else if (this.SelectedDurationUnit == DurationUnit.Minutes)
                    {
                        CalculateMinutesTimeSpan(inputNumber);
                    }

                    if (ticks != this.Duration.Ticks)
                    {
                        OnDurationChanged();
                    }
                }
            }
        }
        private void OnDurationChanged()
        {
            if (DurationChanged != null)
            {
                DurationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Example with 8-hour days and 1.3: intPart 1, fractalPart 0.3 * 8 = 2.4, minutesPart 2
        /// (whole hours), milisecPart round(0.4 * 60) = 24 (minutes), giving 1 * 8 + 2 = 10 hours
        /// and 24 minutes. Seconds are dropped.
        /// </summary>
        private void CalculateWorkingDaysTimeSpan(double duration)
        {
            double intPart = Math.Floor(duration);
            double fractalPart = (duration - intPart) * this.WorkingDayHours;
            double minutesPart = Math.Floor(fractalPart);
            double milisecPart = Math.Round((fractalPart - minutesPart) * 60);

            try
            {
                // If the constructor throws because the value is out of range, _duration keeps its
                // old value, so no event is raised.
                _duration = new TimeSpan(
                    0,
                    (int)(minutesPart + intPart * this.WorkingDayHours),
                    (int)milisecPart,
                    0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The hours are split into whole working days and a remainder, then recombined. Example
        /// with 8-hour days and 10.5: 1.3125 days, remainder 0.3125 * 8 = 2.5, giving 8 + 2 = 10
        /// hours and 30 minutes.
        /// </summary>
        private void CalculateHoursTimeSpan(double duration)
        {
            var fractalPart = duration / this.WorkingDayHours;

            double intPart = Math.Floor(fractalPart);
            double minutesPart = Math.Floor((fractalPart - intPart) * this.WorkingDayHours);
            double milisecPart = Math.Round(((fractalPart - intPart) * this.WorkingDayHours - minutesPart) * 60);

            try
            {
                _duration = new TimeSpan(
                    0,
                    (int)(minutesPart + intPart * this.WorkingDayHours),
                    (int)milisecPart,
                    0,
                    0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example with 8-hour days and 90 minutes: 90 / 480 = 0.1875 days, 0.1875 * 8 = 1.5,
        /// giving 1 hour and 30 minutes. Fractions of a minute are rounded away.
        /// </summary>
        private void CalculateMinutesTimeSpan(double duration)
        {
            var fractalPart = duration / (this.WorkingDayHours * 60);

            double intPart = Math.Floor(fractalPart);
            double minutesPart = Math.Floor((fractalPart - intPart) * this.WorkingDayHours);
            double milisecPart = Math.Round(((fractalPart - intPart) * this.WorkingDayHours - minutesPart) * 60);

            try
            {
                _duration = new TimeSpan(
                    0, 
                    (int)(minutesPart + intPart * this.WorkingDayHours),
                    (int)milisecPart, 0);
            }
            catch (Exception)
            {
            }
        }
        #region IIQControl Members

        /// <summary>
        /// Removes every text box button, including the calendar button; only the text box is
        /// changed here.
        /// </summary>
        public void Lock()
        {
            this.txtDuration.BackColor = OutlookAppConfig.CurrentStyle.GetLockColor();

            this.txtDuration.Properties.Buttons.Clear();
            this.txtDuration.Properties.ReadOnly = true;
        }

        public void Unlock()
        {
            // Re-adds the calendar button only when ShowDatePicker is set.
            this.LoadCalendarButton();

            this.txtDuration.BackColor = OutlookAppConfig.CurrentStyle.GetUnlockColor();

            this.txtDuration.Properties.ReadOnly = false;
        }

        #endregion

        private void txtDuration_Enter(object sender, EventArgs e)
        {
            // Selecting the whole value lets typing replace it.
            this.txtDuration.SelectAll();
        }

        private void ddbDurationUnit_Click(object sender, EventArgs e)
        {
            // The typed text is committed in the old unit first, because the unit setter rewrites
            // the text from _duration and would otherwise drop an unparsed edit. Clicks cycle
            // WorkingDays, Hours, Minutes and back.
            CalculateCurrentTimeSpan();
            if (this.SelectedDurationUnit == DurationUnit.WorkingDays)
            {
                this.SelectedDurationUnit = DurationUnit.Hours;
            }
            else if (this.SelectedDurationUnit == DurationUnit.Hours)
            {
                this.SelectedDurationUnit = DurationUnit.Minutes;
            }
            else if (this.SelectedDurationUnit == DurationUnit.Minutes)
            {
                this.SelectedDurationUnit = DurationUnit.WorkingDays;
            }
        }

        private void txtDuration_EditValueChanged(object sender, EventArgs e)
        {
            // Every edit is parsed at once, so Duration follows the typing.
            CalculateCurrentTimeSpan();
        }

        private void txtDuration_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter parses again, even when the text is unchanged.
                CalculateCurrentTimeSpan();
            }
        }

        private void ddbiWorkingMinutes_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The text is parsed in the old unit before switching, as in ddbDurationUnit_Click.
            CalculateCurrentTimeSpan();
            this.SelectedDurationUnit = DurationUnit.Minutes;
        }

        private void ddbiWorkingHours_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CalculateCurrentTimeSpan();
            this.SelectedDurationUnit = DurationUnit.Hours;
        }

        private void ddbiWorkingDay_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CalculateCurrentTimeSpan();
            this.SelectedDurationUnit = DurationUnit.WorkingDays;
        }

        private void Properties_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Handlers run before the popup opens.
            if (this.DateTimePickerOpening != null)
            {
                this.DateTimePickerOpening(this, EventArgs.Empty);
            }

            this.dpDate.ShowPopup();
        }

        private void dpDate_DateTimeChanged(object sender, EventArgs e)
        {
            // The picker's DateTime is forwarded with this control as sender.
            if (DateTimeChanged != null)
                this.DateTimeChanged(this, new DateTimeChangedEventArgs(this.dpDate.DateTime));
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Code generated by the Windows Form Designer

        private System.ComponentModel.IContainer components;
        private IQTableLayoutPanel tlpDurationEdit;
        private DevExpress.XtraEditors.ButtonEdit txtDuration;
        private IQDropDownButton ddbDurationUnit;
        private IQPictureBox pbInfoWorkDay;
        private IQDateTimePicker dpDate;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlpDurationEdit = new IQTableLayoutPanel();
            this.pbInfoWorkDay = new IQPictureBox();
            this.ddbDurationUnit = new IQDropDownButton();
            this.txtDuration = new DevExpress.XtraEditors.ButtonEdit();
            this.dpDate = new IQDateTimePicker();
            this.tlpDurationEdit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInfoWorkDay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDuration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dpDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dpDate.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpDurationEdit
            // 
            this.tlpDurationEdit.AutoSize = true;
            this.tlpDurationEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpDurationEdit.ColumnCount = 5;
            this.tlpDurationEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpDurationEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpDurationEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpDurationEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpDurationEdit.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpDurationEdit.Controls.Add(this.dpDate, 2, 0);
            this.tlpDurationEdit.Controls.Add(this.pbInfoWorkDay, 4, 0);
            this.tlpDurationEdit.Controls.Add(this.txtDuration, 0, 0);
            this.tlpDurationEdit.Controls.Add(this.ddbDurationUnit, 3, 0);
            this.tlpDurationEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpDurationEdit.Location = new System.Drawing.Point(0, 0);
            this.tlpDurationEdit.Margin = new System.Windows.Forms.Padding(0);
            this.tlpDurationEdit.Name = "tlpDurationEdit";
            this.tlpDurationEdit.RowCount = 1;
            this.tlpDurationEdit.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpDurationEdit.Size = new System.Drawing.Size(170, 22);
            this.tlpDurationEdit.TabIndex = 0;
            // 
            // pbInfoWorkDay
            // 
            this.pbInfoWorkDay.Location = new System.Drawing.Point(156, 0);
            this.pbInfoWorkDay.Margin = new System.Windows.Forms.Padding(0);
            this.pbInfoWorkDay.Name = "pbInfoWorkDay";
            this.pbInfoWorkDay.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.pbInfoWorkDay.Size = new System.Drawing.Size(14, 22);
            this.pbInfoWorkDay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbInfoWorkDay.TabIndex = 49;
            this.pbInfoWorkDay.TabStop = false;
            // 
            // ddbDurationUnit
            // 
            this.ddbDurationUnit.AllowFocus = false;
            this.ddbDurationUnit.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ddbDurationUnit.Appearance.Options.UseBackColor = true;
            this.ddbDurationUnit.Appearance.Options.UseTextOptions = true;
            this.ddbDurationUnit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ddbDurationUnit.AutoSize = true;
            this.ddbDurationUnit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ddbDurationUnit.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.ddbDurationUnit.Dock = System.Windows.Forms.DockStyle.Top;
            this.ddbDurationUnit.Location = new System.Drawing.Point(63, 0);
            this.ddbDurationUnit.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ddbDurationUnit.Name = "ddbDurationUnit";
            this.ddbDurationUnit.Size = new System.Drawing.Size(90, 20);
            this.ddbDurationUnit.TabIndex = 0;
            this.ddbDurationUnit.ToolStripMenuItem = null;
            this.ddbDurationUnit.Click += new System.EventHandler(this.ddbDurationUnit_Click);
            // 
            // txtDuration
            // 
            this.txtDuration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtDuration.Location = new System.Drawing.Point(0, 0);
            this.txtDuration.Margin = new System.Windows.Forms.Padding(0);
            this.txtDuration.Name = "txtDuration";
            this.txtDuration.Properties.Mask.EditMask = "###0.0#####";
            this.txtDuration.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtDuration.Size = new System.Drawing.Size(38, 20);
            this.txtDuration.TabIndex = 1;
            this.txtDuration.EditValueChanged += new System.EventHandler(this.txtDuration_EditValueChanged);
            this.txtDuration.Enter += new System.EventHandler(this.txtDuration_Enter);
            this.txtDuration.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDuration_KeyPress);
            // 
            // dpDate
            // 
            this.dpDate.Dock = System.Windows.Forms.DockStyle.Right;
            this.dpDate.EditValue = new System.DateTime(2015, 1, 20, 0, 0, 0, 0);
            this.dpDate.EndDateTimeControl = null;
            this.dpDate.IsNullDate = false;
            this.dpDate.Location = new System.Drawing.Point(61, 0);
            this.dpDate.Margin = new System.Windows.Forms.Padding(0);
            this.dpDate.MaximumSize = new System.Drawing.Size(0, 18);
            this.dpDate.Name = "dpDate";
            this.dpDate.Nullable = false;
            this.dpDate.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.dpDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.dpDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dpDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dpDate.Properties.MaxValue = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.dpDate.Properties.MinValue = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this.dpDate.Properties.ShowToday = false;
            this.dpDate.Size = new System.Drawing.Size(0, 18);
            this.dpDate.TabIndex = 50;
            // 
            // IQDurationEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tlpDurationEdit);
            this.Name = "IQDurationEdit";
            this.Size = new System.Drawing.Size(170, 22);
            this.tlpDurationEdit.ResumeLayout(false);
            this.tlpDurationEdit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbInfoWorkDay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDuration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dpDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dpDate.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Available units for the duration.
        /// </summary>
        public enum DurationUnit
        {
            /// <summary>
            /// LoadStateFromRegistry parses stored values back into these members, so a stored
            /// value must match a member name or number.
            /// </summary>
            WorkingDays = 0,
            Hours = 1,
            Minutes = 2
        }
    }
}
