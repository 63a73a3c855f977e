/*
 * Shows a list of custom fields (the ICustomExpand items in DataSource) as rows, each with a label
 * and an editor, inside a scrollable, auto-sizing panel. DataBind first tries UpdateControls,
 * which refreshes the existing editors in place. If that fails, it rebuilds a two-column table and
 * picks an editor for each field by its Type. Every editor keeps its field in Tag, and that link
 * lets GetAllCustomExpandControls find the editors again later for refreshes and for
 * SetCustomExpandValues, which writes edited values back into the fields. Any editor change raises
 * this control's ValueChanged. Lock and Unlock recurse through all child controls, and _isLocked
 * is kept so that editors built by a later DataBind are locked as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Editors;
using DevExpress.XtraEditors;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Utils;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof (Label))]
    public class IQCustomFieldList : IQPanel, IIQControl
    {
        #region member fields

        /// <summary>
        /// Cached lazily by CurrentView and cleared in Dispose.
        /// </summary>
        private IQView _currentView;
        private IList _dataSource;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set by Lock and cleared by Unlock; LockControl reads it so that editors created by a
        /// later DataBind get the same read-only state.
        /// </summary>
        private bool _isLocked;

        #endregion

        #region constructors

        public IQCustomFieldList()
        {
            // InitializeComponent sets AutoSize with GrowAndShrink, so the panel sizes itself to
            // the table or label that DataBind adds.
            InitializeComponent();
            // change base behaviour
            BackColor = Color.Transparent;
            // Double buffering reduces flicker while the child table is cleared and rebuilt.
            DoubleBuffered = true;
        }

        #endregion

        #region inherited events

        /// <summary>
        /// Always raised with this control as sender, whichever child editor changed, so listeners
        /// see one change source for all custom fields.
        /// </summary>
        public event EventHandler ValueChanged;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the controls's datasource.
        /// </summary>
        [Category("Data")]
        [Description("Gets or sets the controls's datasource.")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(null)]
        [TypeConverter(typeof (ObjectEditorTypeConverter))]
        [Editor(typeof (UIObjectEditor), typeof (System.Drawing.Design.UITypeEditor))]
        public virtual IList DataSource
        {
            get { return _dataSource; }
            // Assigning only stores the list and rebuilds nothing; DataBind has to run afterwards
            // for the editors to reflect it.
            set { _dataSource = value; }
        }

        /// <summary>
        /// Get the current IQView of the control.
        /// </summary>
        /// <value>Current IQ</value>
        [Bindable(false)]
        [Browsable(false)]
        public IQView CurrentView
        {
            get
            {
                // The view is looked up only while none is cached, so a lookup that finds no
                // IQView form is tried again on the next read.
                if (_currentView == null)
                {
                    // Works only once the control is placed on a form that is an IQView; before
                    // that FindForm gives no such view and the property returns null.
                    var view = FindForm() as IQView;

                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }

                return _currentView;
            }
        }

        /// <summary>
        /// DecimalDigits and CurrencySymbol have no setters; the DefaultValue and Editor attributes
        /// are designer metadata only, and the values are read from
        /// IQResourceManager.CurrentCulture on every access.
        /// </summary>
        [Category("Data")]
        [Description("Gets the numbers of decimal digits")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(2)]
        [TypeConverter(typeof (ObjectEditorTypeConverter))]
        [Editor(typeof (int), typeof (System.Drawing.Design.UITypeEditor))]
        [Bindable(true)]
        public int DecimalDigits
        {
            get { return IQResourceManager.CurrentCulture.NumberFormat.NumberDecimalDigits; }
        }

        [Category("Data")]
        [Description("Gets the currency symbol")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("€")]
        [TypeConverter(typeof (ObjectEditorTypeConverter))]
        [Editor(typeof (string), typeof (System.Drawing.Design.UITypeEditor))]
        [Bindable(true)]
        public string CurrencySymbol
        {
            get { return IQResourceManager.CurrentCulture.NumberFormat.CurrencySymbol; }
        }

        #endregion

        #region protected methods

        protected void DataBind()
        {
            // If every field in DataSource already has a control and every control still has a
            // field, the values are refreshed in place and the layout is not rebuilt. DataSource
            // must not be null here, since both this call and the Count below read it.
            if (UpdateControls())
                return;

            // Layout is suspended for the whole rebuild, and ResumeLayout(true) at the end
            // performs a single layout pass over all the new rows.
            SuspendLayout();

            Controls.Clear();
            Name = Guid.NewGuid().ToString();
            AutoScroll = true; // IMPORTANT! without this flag its not possible to scroll!
            BackColor = Color.Transparent; // NOTE! set child controls to windows forms to ensure transparency works
            // An empty list shows a centred message instead of a table.
            if (DataSource.Count > 0)
            {
                // create table for all controls (label + controls)
                var tableLayoutPanel = new IQTableLayoutPanel();
                tableLayoutPanel.Name = Guid.NewGuid().ToString();
                // RowCount counts every item in DataSource, including items that are not
                // ICustomExpand and fields whose Type has no editor, while rows are filled only
                // for fields that do get an editor.
                tableLayoutPanel.RowCount = DataSource.Count;
                tableLayoutPanel.ColumnCount = 2;
                // Column 0 takes the width of the widest label, and column 1 gives all remaining
                // width to the editors.
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                tableLayoutPanel.Dock = DockStyle.Top;
                tableLayoutPanel.AutoSize = true;
                // OfType drops items that are not ICustomExpand, and OrderBy sets the row order.
                // For example, fields with OrdinalPosition 3, 1 and 2 end up in rows 0, 1 and 2 in
                // the order 1, 2, 3.
                IOrderedEnumerable<ICustomExpand> customExpands = DataSource.OfType<ICustomExpand>().OrderBy(customExpand => customExpand.OrdinalPosition);
                var rowIndex = 0;
                foreach (ICustomExpand customExpand in customExpands)
                {
                    var customEntryField = GetCustomEntryFieldControl(customExpand);
                    // Skipped fields do not advance rowIndex, so the rows stay contiguous with no
                    // empty rows between them.
                    if (customEntryField == null)
                    {
                        // entry field is no more supported --> ignore
                        continue;
                    }

                    // Search hits are drawn with the style's highlight colour; all other editors
                    // stay transparent so the panel background shows through.
                    customEntryField.BackColor = customExpand.IsSearchResult ? OutlookAppConfig.CurrentStyle.GetSearchHighligtColor() : Color.Transparent;
                    // lock control if _isLocked field is true
                    LockControl(customEntryField);
                    var label = new IQLabel();
                    label.Name = Guid.NewGuid().ToString();
                    label.Text = customExpand.DisplayName;
                    label.AutoEllipsis = true;
                    label.AutoSize = true;
                    label.Margin = new Padding(3, 6, 3, 0);
                    tableLayoutPanel.Controls.Add(label, 0, rowIndex);
                    tableLayoutPanel.Controls.Add(customEntryField, 1, rowIndex);
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    ++rowIndex;
                }

                Controls.Add(tableLayoutPanel);
            }
            else
            {
                // there are no ce attached ...
                var label = new IQLabel();
                label.Name = Guid.NewGuid().ToString();
                // Needs CurrentView to resolve to an IQView, because its ResourceManager supplies
                // the message text.
                label.Text = CurrentView.ResourceManager.GetString("NO_CUSTOM_FIELDS");
                label.Margin = new Padding(3, 6, 3, 0);
                label.Dock = DockStyle.Fill;
                label.TextAlign = ContentAlignment.MiddleCenter;
                Controls.Add(label);
            }

            ResumeLayout(true);
        }

        /// <summary>
        /// Returns true only when every ICustomExpand in DataSource was matched to an existing
        /// control by the primary key of its CustomExpandDefault, every existing control still has
        /// a field, and there is at least one such control.
        /// </summary>
        private bool UpdateControls()
        {
            // update control items if possible
            var customFields = DataSource.OfType<ICustomExpand>();

            // This list is built once and walked twice, by the loop and by controls.Any() at the
            // end.
            IEnumerable<Control> controls = GetAllCustomExpandControls(Controls);
            var allMatched = true;

            foreach (var control in controls)
            {
                var oldCustomExpand = control.Tag as ICustomExpand;
                if (oldCustomExpand != null)
                {
                    // Existing editors are paired with new fields by the primary key of
                    // CustomExpandDefault, not by reference, so fields reloaded from storage still
                    // find their editor. If keys repeat, the first match wins.
                    var newCustomEntry = customFields.FirstOrDefault(ce => ((IBusinessObject)ce.CustomExpandDefault).PrimaryKeyValue == ((IBusinessObject)oldCustomExpand.CustomExpandDefault).PrimaryKeyValue);
                    // allMatched becomes false as soon as any tagged editor has no matching field,
                    // for example an editor for a field that has since been removed.
                    allMatched &= newCustomEntry != null;
                    if (newCustomEntry != null)
                    {
                        // remove selected ce from collection
                        // we do not longer need to create a control if the ce is updated
                        customFields = customFields.Where(ce => !ReferenceEquals(ce, newCustomEntry));

                        // The Tag is switched to the new field object, so SetCustomExpandValues
                        // later writes into the objects that are now in DataSource.
                        control.Tag = newCustomEntry;
                        control.BackColor = newCustomEntry.IsSearchResult ? OutlookAppConfig.CurrentStyle.GetSearchHighligtColor() : Color.Transparent;

                        // The first type test that matches wins, so the order of these tests
                        // decides which overload handles an editor that matches more than one
                        // type. Change handlers are already attached at this point, so any change
                        // event the editor raises for these programmatic sets reaches
                        // OnValueChanged.
                        if (control is IQCheckBox)
                        {
                            SetControlValue(control as IQCheckBox, newCustomEntry);
                            continue;
                        }
                        if (control is IQDateTimePicker)
                        {
                            SetControlValue(control as IQDateTimePicker, newCustomEntry);
                            continue;
                        }
                        if (control is IQDropDownList)
                        {
                            SetControlValue(control as IQDropDownList, newCustomEntry);
                            continue;
                        }
                        if (control is IQNumericUpDown)
                        {
                            SetControlValue(control as IQNumericUpDown, newCustomEntry);
                            continue;
                        }
                        if (control is IQNumericEditBox)
                        {
                            SetControlValue(control as IQNumericEditBox, newCustomEntry);
                            continue;
                        }
                        if (control is IQTextBox)
                        {
                            SetControlValue(control as IQTextBox, newCustomEntry);
                            continue;
                        }
                        if (control is IQDropDownTextBox)
                        {
                            SetControlValue(control as IQDropDownTextBox, newCustomEntry);
                            continue;
                        }
                    }
                }
            }
            // should there still be items to set, we cannot update them - so we have to recreate the control
            return allMatched && controls.Any() && customFields.Count() == 0;
        }

        /// <summary>
        /// Recurses into every child even when the control itself is not an IIQControl, and does
        /// nothing except walk the tree while _isLocked is false.
        /// </summary>
        private void LockControl(Control customControl)
        {
            // if control is form of IQControl we lock him if field _isLocked is true
            if (customControl is IIQControl && _isLocked)
            {
                ((IIQControl)customControl).Lock();
            }

            if (customControl.HasChildren)
            {
                foreach (Control child in customControl.Controls)
                {
                    LockControl(child);
                }
            }
        }

        private void SetDecimalDigits(int digits)
        {
            SetDecimalDigits(Controls, digits);
        }

        /// <summary>
        /// Walks the whole child tree depth first, so numeric edit boxes nested inside the table
        /// panel are reached as well.
        /// </summary>
        private void SetDecimalDigits(ControlCollection controls, int digits)
        {
            foreach (Control control in controls)
            {
                if (control is IQNumericEditBox)
                {
                    ((IQNumericEditBox)control).DecimalDigits = digits;
                }
                if (control.HasChildren)
                {
                    SetDecimalDigits(control.Controls, digits);
                }
            }
        }

        #region control factory

        /// <summary>
        /// Returns null for any Type without a case here, and DataBind then skips that field
        /// entirely. String fields get an IQDropDownTextBox, while Currency fields get a masked
        /// IQTextBox.
        /// </summary>
        private Control GetCustomEntryFieldControl(ICustomExpand customExpand)
        {
            switch (customExpand.Type)
            {
                case DataTypes.String:
                    return CreateTextControl(customExpand);
                case DataTypes.DateTime:
                    return CreateDateControl(customExpand);
                case DataTypes.Int:
                    return CreateIntegerControl(customExpand);
                case DataTypes.Double:
                    return CreateDoubleControl(customExpand);
                case DataTypes.Bool:
                    return CreateBoolControl(customExpand);
                case DataTypes.List:
                    return CreateListControl(customExpand);
                case DataTypes.Currency:
                    return CreateCurrencyControl(customExpand);
            }
            return null;
        }

        private Control CreateBoolControl(ICustomExpand customExpand)
        {
            var checkBox = new IQCheckBox();
            checkBox.Text = string.Empty;
            checkBox.Name = customExpand.DisplayName;
            // The Tag link is what GetAllCustomExpandControls uses to find this editor and its
            // field again.
            checkBox.Tag = customExpand;

            // In every factory the value is set before the change handler is attached, so filling
            // in the initial value does not raise ValueChanged.
            SetControlValue(checkBox, customExpand);
            checkBox.CheckedChanged += OnValueChanged;

            return checkBox;
        }

        private Control CreateDateControl(ICustomExpand customExpand)
        {
            var dateTimePicker = new IQDateTimePicker();

            dateTimePicker.Name = customExpand.DisplayName;
            dateTimePicker.Nullable = true;
            dateTimePicker.Dock = DockStyle.Top;
            dateTimePicker.Tag = customExpand;

            SetControlValue(dateTimePicker, customExpand);
            dateTimePicker.EditValueChanged += OnValueChanged;

            return dateTimePicker;
        }

        private Control CreateCurrencyControl(ICustomExpand customExpand)
        {
            var textEdit = new IQTextBox();

            textEdit.Name = customExpand.DisplayName;
            textEdit.Dock = DockStyle.Top;
            textEdit.Tag = customExpand;

            // init edit field mask
            textEdit.Properties.AllowNullInput = DefaultBoolean.True;
            // The "c" numeric mask shows the value as currency. Its culture, and with it the
            // symbol, is set per field in SetControlValue(IQTextBox, ...).
            textEdit.Properties.Mask.EditMask = "c";
            textEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            textEdit.Properties.Mask.UseMaskAsDisplayFormat = true;
            textEdit.Properties.Appearance.Options.UseTextOptions = true;
            textEdit.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            // end init mask

            SetControlValue(textEdit, customExpand);
            textEdit.EditValueChanged += OnValueChanged;

            return textEdit;
        }

        private Control CreateTextControl(ICustomExpand customExpand)
        {
            var textBox = new IQDropDownTextBox();

            textBox.Name = customExpand.DisplayName;
            textBox.Properties.ShowIcon = false;
            // The popup can be resized and wraps words, which gives room to edit long text while
            // the row keeps single-line height.
            textBox.Properties.PopupSizeable = true;
            textBox.Properties.WordWrap = true;
            textBox.Dock = DockStyle.Top;
            textBox.Properties.ScrollBars = ScrollBars.Vertical;
            textBox.Tag = customExpand;

            SetControlValue(textBox, customExpand);
            textBox.TextChanged += OnValueChanged;

            return textBox;
        }

        private Control CreateListControl(ICustomExpand customExpand)
        {
            var comboBox = new IQDropDownList();
            comboBox.Name = customExpand.DisplayName;
            // This style is only the starting point; SetControlValue switches it to DropDown when
            // the field's IQList allows new items.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Dock = DockStyle.Top;
            comboBox.Tag = customExpand;
            SetControlValue(comboBox, customExpand);
            comboBox.TextChanged += OnValueChanged;
            return comboBox;
        }

        private Control CreateDoubleControl(ICustomExpand customExpand)
        {
            var editBox = new IQNumericEditBox();
            editBox.Name = customExpand.DisplayName;
            editBox.Dock = DockStyle.Top;
            // Taken from the current culture's NumberDecimalDigits when the editor is created.
            editBox.DecimalDigits = DecimalDigits;
            editBox.Tag = customExpand;
            editBox.Properties.AllowNullInput = DefaultBoolean.True;

            SetControlValue(editBox, customExpand);
            editBox.EditValueChanged += OnValueChanged;

            return editBox;
        }

        private Control CreateIntegerControl(ICustomExpand customExpand)
        {
            var numericControl = new IQNumericUpDown();
            numericControl.Name = customExpand.DisplayName;
            numericControl.Dock = DockStyle.Top;
            // the min/max value of the textbox
            // if you do not want to restrict set it to the MinValue/MaxValue of the database type
            // NOTE! the min/max value should be inside the database boundaries - otherwise the update goes badly
            numericControl.Minimum = new decimal(Int32.MinValue);
            // Keeping the range within Int32 means the (int) cast in
            // SetCustomEntryValue(IQNumericUpDown, ...) cannot overflow.
            numericControl.Maximum = new decimal(Int32.MaxValue);
            numericControl.Tag = customExpand;
            numericControl.Properties.AllowNullInput = DefaultBoolean.True;
            SetControlValue(numericControl, customExpand);
            numericControl.EditValueChanged += OnValueChanged;
            return numericControl;
        }

        #endregion

        #region control values setters

        private void SetControlValue(IQDropDownList dropDownField, ICustomExpand customExpand)
        {
            // The cast assumes ListValue is an IQList or null; any other type throws an
            // InvalidCastException. A null list leaves the dropdown empty.
            var iqList = (IQList)customExpand.ListValue;
            dropDownField.Items.Clear();
            if (iqList != null)
            {
                if (iqList.AllowEmtpySelection)
                {
                    // With AllowEmtpySelection, an empty entry comes first so the user can clear
                    // the choice.
                    dropDownField.Items.Add(string.Empty);
                }

                // A null SelectedItem is treated as the empty string.
                string selection = iqList.SelectedItem != null ? iqList.SelectedItem : string.Empty;

                foreach (string item in iqList)
                {
                    dropDownField.Items.Add(item);
                }

                // A stored value that is no longer among the list items is appended, so it can
                // still be shown. For example, items A and B with selection C give A, B, C.
                // Without AllowEmtpySelection and with no selection, an empty entry is appended at
                // the end instead.
                if (!dropDownField.Items.Contains(selection))
                {
                    dropDownField.Items.Add(selection);
                }

                dropDownField.DropDownStyle = iqList.AllowAddNewItem ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                dropDownField.SelectedValue = selection;
            }
        }

        private void SetControlValue(IQDateTimePicker dateTimePicker, ICustomExpand customExpand)
        {
            if (!customExpand.DateTimeValue.HasValue)
            {
                dateTimePicker.IsNullDate = true;
                return;
            }
            dateTimePicker.DateTime = customExpand.DateTimeValue.Value;
        }

        private void SetControlValue(IQCheckBox checkBox, ICustomExpand customEntry)
        {
            // Only merged fields can show the indeterminate state, and only when BoolValue is
            // null; otherwise null is shown as unchecked.
            if (customEntry.IsMerged)
            {
                if (!customEntry.BoolValue.HasValue)
                {
                    checkBox.CheckState = CheckState.Indeterminate;
                    return;
                }
            }
            checkBox.CheckState = customEntry.BoolValue == false || customEntry.BoolValue == null ? CheckState.Unchecked : CheckState.Checked;
        }

        private void SetControlValue(IQNumericEditBox editBox, ICustomExpand customExpand)
        {
            if (!customExpand.DecimalValue.HasValue)
            {
                editBox.IsNullValue = true;
                return;
            }
            editBox.Value = customExpand.DecimalValue.Value;
        }

        private void SetControlValue(IQNumericUpDown numericUpDown, ICustomExpand customExpand)
        {
            if (!customExpand.IntValue.HasValue)
            {
                numericUpDown.IsNullValue = true;
                return;
            }
            numericUpDown.Value = customExpand.IntValue.Value;
        }

        private void SetControlValue(IQDropDownTextBox dropDownTextBox, ICustomExpand customExpand)
        {
            // Assigning Text can raise TextChanged, which is wired to OnValueChanged on controls
            // created by CreateTextControl.
            dropDownTextBox.Text = customExpand.StringValue;
        }

        private void SetControlValue(IQTextBox textBox, ICustomExpand customExpand)
        {
            if (customExpand.Type == DataTypes.Currency)
            {
                // set currency symbol
                var customInfo = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);
                customInfo.NumberFormat.CurrencySymbol = customExpand.CurrencyValue.Symbol;
                textBox.Properties.Mask.Culture = customInfo;

                // The value is written as text and then interpreted by the numeric mask; a null
                // DecimalValue gives an empty box.
                textBox.Text = customExpand.DecimalValue.HasValue ? customExpand.DecimalValue.ToString() : string.Empty;
            }
            else
            {
                textBox.Text = customExpand.StringValue;
            }
        }

        #endregion

        // Fires the View.Modified event that the whole ce control has changed
        protected virtual void OnValueChanged(object sender, EventArgs e)
        {
            // The child sender and arguments are dropped; listeners get this control and
            // EventArgs.Empty.
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        // Call this member from outside to save all custom exapand
        protected internal void SetCustomExpandValues()
        {
            // DataBind reads DataSource without this guard, but this method returns early when it
            // is null and so writes nothing.
            if (DataSource == null)
            {
                return;
            }

            // Only editors tagged with a field are visited; labels and layout panels are passed
            // over.
            IEnumerable<Control> controls = GetAllCustomExpandControls(Controls);
            foreach (var control in controls)
            {
                var customExpand = control.Tag as ICustomExpand;
                if (customExpand != null)
                {
                    // IQDropDownTextBox is tested before IQTextBox here, and the first matching
                    // test decides which overload runs.
                    if (control is IQDropDownTextBox)
                    {
                        SetCustomEntryValue(control as IQDropDownTextBox, customExpand);
                        continue;
                    }
                    if (control is IQCheckBox)
                    {
                        SetCustomEntryValue(control as IQCheckBox, customExpand);
                        continue;
                    }
                    if (control is IQDateTimePicker)
                    {
                        SetCustomEntryValue(control as IQDateTimePicker, customExpand);
                        continue;
                    }
                    if (control is IQDropDownList)
                    {
                        SetCustomEntryValue(control as IQDropDownList, customExpand);
                        continue;
                    }
                    if (control is IQNumericUpDown)
                    {
                        SetCustomEntryValue(control as IQNumericUpDown, customExpand);
                        continue;
                    }
                    if (control is IQNumericEditBox)
                    {
                        SetCustomEntryValue(control as IQNumericEditBox, customExpand);
                        continue;
                    }
                    if (control is IQTextBox)
                    {
                        SetCustomEntryValue(control as IQTextBox, customExpand);
                        continue;
                    }
                }
            }
        }

        #region control value setters

        private void SetCustomEntryValue(IQTextBox textBox, ICustomExpand customExpand)
        {
            if (customExpand.Type == DataTypes.Currency)
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    // parse string: accept only digits and punctuation marks
                    var newString = new string(textBox.Text.ToCharArray().Where(c => Char.IsDigit(c) || Char.IsPunctuation(c)).ToArray());

                    double n = 0;

                    // double.TryParse uses the thread's current culture, not the mask's culture.
                    // Text that still fails to parse leaves DecimalValue unchanged.
                    if (double.TryParse(newString, out n))
                    {
                        customExpand.DecimalValue = n;
                    }
                }
                else
                {
                    // An empty box clears the value.
                    customExpand.DecimalValue = null;
                }
            }
            else
            {
                customExpand.StringValue = textBox.Text;
            }
        }

        private void SetCustomEntryValue(IQDropDownTextBox dropDownTextBox, ICustomExpand customExpand)
        {
            // NOTE: DXtraComboBox implementation sets only value when popup is visible
            if (dropDownTextBox.IsPopupOpen)
            {
                // Forces the text in the open popup into the edit value, so Text below reflects
                // what the user typed.
                dropDownTextBox.RefreshEditValue();
            }
            string fieldValue = dropDownTextBox.Text;
            // Empty text over an empty stored value keeps the stored value, so null stays null
            // instead of becoming an empty string. In every other case the text is taken.
            customExpand.StringValue = string.IsNullOrEmpty(fieldValue) && string.IsNullOrEmpty(customExpand.StringValue) ? customExpand.StringValue : fieldValue;
        }

        private void SetCustomEntryValue(IQCheckBox checkBox, ICustomExpand customExpand)
        {
            // An indeterminate box leaves BoolValue untouched, so a merged field with no common
            // value stays null until the user picks a state.
            if (checkBox.CheckState != CheckState.Indeterminate)
            {
                customExpand.BoolValue = checkBox.Checked;
            }
        }

        private void SetCustomEntryValue(IQDateTimePicker dateTimePicker, ICustomExpand customExpand)
        {
            if (dateTimePicker.IsNullDate)
            {
                customExpand.DateTimeValue = null;
            }
            else
            {
                // Validate commits any partly typed date in the editor, so DateTime holds the
                // entered value before it is copied.
                dateTimePicker.Validate();
                customExpand.DateTimeValue = dateTimePicker.DateTime;
            }
        }

        private void SetCustomEntryValue(IQDropDownList dropDownList, ICustomExpand customExpand)
        {
            // For merged fields an empty selection means no change, so the stored value is kept.
            if (customExpand.IsMerged && string.IsNullOrEmpty(dropDownList.Text))
            {
                return;
            }
            string fieldValue = dropDownList.Text;
            customExpand.StringValue = string.IsNullOrEmpty(fieldValue) && string.IsNullOrEmpty(customExpand.StringValue) ? customExpand.StringValue : dropDownList.Text;
        }

        private void SetCustomEntryValue(IQNumericUpDown numericUpDownControl, ICustomExpand customExpand)
        {
            if (numericUpDownControl.IsNullValue)
            {
                customExpand.IntValue = null;
            }
            else
            {
                // The decimal-to-int cast drops any fraction toward zero, and the Int32 bounds set
                // in CreateIntegerControl keep the value in range.
                customExpand.IntValue = (int)numericUpDownControl.Value;
            }
        }

        private void SetCustomEntryValue(IQNumericEditBox editBox, ICustomExpand customExpand)
        {
            if (editBox.IsNullValue)
            {
                customExpand.DecimalValue = null;
            }
            else
            {
                customExpand.DecimalValue = editBox.Value;
            }
        }

        #endregion

        /// <summary>
        /// Searches depth first and adds a parent before its children, so editors inside the table
        /// layout panel are found as well as direct children.
        /// </summary>
        protected List<Control> GetAllCustomExpandControls(ControlCollection controls)
        {
            var customExpandControls = new List<Control>();
            foreach (Control control in controls)
            {
                if (control.Tag is ICustomExpand)
                {
                    customExpandControls.Add(control);
                }

                if (control.HasChildren)
                {
                    customExpandControls.AddRange(GetAllCustomExpandControls(control.Controls));
                }
            }
            return customExpandControls;
        }

        #endregion

        #region method IIQControl.Lock()

        /// <summary>
        /// Converts the control into readonly mode
        /// </summary>
        public void Lock()
        {
            // The flag is set before the walk, so a DataBind that runs afterwards also locks the
            // editors it creates.
            _isLocked = true;
            SetLockState(Controls, true);
        }

        #endregion

        #region method IIQControl.Unlock()

        /// <summary>
        /// Converts the control to non-readonly mode.
        /// </summary>
        public void Unlock()
        {
            _isLocked = false;
            SetLockState(Controls, false);
        }

        #endregion

        /// <summary>
        /// Walks the whole tree so that nested IIQControl editors inside the table panel are
        /// switched too.
        /// </summary>
        private void SetLockState(ControlCollection controls, bool lockControl)
        {
            foreach (Control control in controls)
            {
                if (control is IIQControl)
                {
                    if (lockControl)
                    {
                        ((IIQControl)control).Lock();
                    }
                    else
                    {
                        ((IIQControl)control).Unlock();
                    }
                }
                if (control.HasChildren)
                {
                    SetLockState(control.Controls, lockControl);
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
            // Clearing the cached view after base disposal drops this control's reference to the
            // view; a later read of CurrentView would look it up again.
            _currentView = null;
        }

        /// <summary>
        /// Runs before the constructor's own settings.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AutoSize = true;
            BackColor = Color.Transparent;
        }
    }
}
