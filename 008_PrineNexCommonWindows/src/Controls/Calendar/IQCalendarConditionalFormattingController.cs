/*
 * Keeps the widgets of an IQCalendarConditionalFormattingControl and one
 * CalendarStyleFormatCondition in step. Init fills the column and operator dropdowns from the grid
 * columns, picks expression mode or simple mode, builds a value editor that matches the column
 * type, and shows the condition in the property grid. After that, widget events write the user's
 * edits straight into that same condition object: the column, the operator, the first value and
 * the target column. The close and delete buttons remove the condition from its owning collection
 * and hide the control. Init runs again whenever Condition is assigned, so it detaches every
 * handler before rebuilding and reattaches them afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms;
using DevExpress.Utils;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Calendar
{
    public class IQCalendarConditionalFormattingController
    {
        /// <summary>
        /// The view whose dropdowns, value editor and property grid are read and rewritten. When it
        /// is null, Init does nothing.
        /// </summary>
        private IQCalendarConditionalFormattingControl _Control;
        /// <summary>
        /// The condition being edited. InitializeConditionDropDown replaces null with a new default
        /// condition, so it is set once Init has passed its guards.
        /// </summary>
        private CalendarStyleFormatCondition _Condition;        
        /// <summary>
        /// Source of the columns offered in both column dropdowns, and of the lookup in
        /// GetGridColumn.
        /// </summary>
        GridColumnCollection _Columns;

        /// <summary>
        /// Prefix for the resource keys of operator captions. For example,
        /// FormatConditionEnum.GreaterOrEqual is looked up as "CONDITION_GreaterOrEqual".
        /// </summary>
        private const string CONDITION = "CONDITION_";
        /// <summary>
        /// Column types offered for selection. GetColumns tests for an exact type match, so a
        /// column of any type not listed here, such as long, is left out of the dropdowns.
        /// </summary>
        List<Type> _commonType = new List<Type>() { typeof(bool), typeof(bool?), typeof(int), typeof(int?), typeof(double), typeof(double?), typeof(decimal), typeof(decimal?), typeof(string), typeof(DateTime), typeof(DateTime?) };
        /// <summary>
        /// The operators listed in the operator dropdown, in this order. Equal comes first and so
        /// becomes the default selection.
        /// </summary>
        List<FormatConditionEnum> _singleValueCondition = new List<FormatConditionEnum>() { FormatConditionEnum.Equal, FormatConditionEnum.NotEqual, FormatConditionEnum.Greater, FormatConditionEnum.GreaterOrEqual, FormatConditionEnum.Less, FormatConditionEnum.LessOrEqual };
       

        public IQCalendarConditionalFormattingController(IQCalendarConditionalFormattingControl control, GridColumnCollection columns)
        {
            _Control = control;
            _Columns = columns;
            // Init runs straight away, so a controller created without a condition already holds a
            // default one once the control's widgets exist.
            Init();
        }

        public CalendarStyleFormatCondition Condition
        {
            get
            {
                return _Condition;
            }
            set
            {
                _Condition = value;
                // Assigning a condition rebuilds the whole UI for it. Assigning null leads
                // InitializeConditionDropDown to create a fresh default condition, which the
                // getter then returns.
                Init();
            }
        }

        public void Init()
        {
            if (_Control == null) return;
            if (_Control.cbSimpleConditionColumn == null ||
                _Control.cbSimpleCondition == null ||
                _Control.cbFormatColumnApply == null ||
                _Control.ddpCondition == null ||
                _Control.btnDeleteCondition == null ||
                _Control.pgcFormatConditionalFormating == null ||
                _Control.tbSimpleCondition == null) return;

            try
            {
                _Control.SuspendLayout();
                _Control.SuspendChildLayout();

                // Handlers are detached first so that assigning DataSource, SelectedIndex and
                // SelectedValue below does not write back into the condition. For example,
                // SelectedIndex = 0 on the operator list would otherwise overwrite its operator.
                // Detaching also stops the handlers being attached twice when Init runs again.
                _Control.cbSimpleConditionColumn.SelectedIndexChanged -= cbSimpleConditionColumn_SelectedIndexChanged;
                _Control.cbSimpleCondition.SelectedIndexChanged -= cbSimpleCondition_SelectedIndexChanged;
                _Control.cbFormatColumnApply.SelectedIndexChanged -= cbFormatColumnApply_SelectedIndexChanged;

                _Control.ddpCondition.CloseButtonClicked -= ddpCondition_CloseButtonClicked;
                _Control.ddpCondition.DeleteButtonClicked -= ddpCondition_DeleteButtonClicked;
                _Control.btnDeleteCondition.Click -= btnDeleteCondition_Click;

                _Control.pgcFormatConditionalFormating.SuspendLayout();
                _Control.SuspendLayout();
                // Limits the property grid to properties that carry IQCustomPropertyGridAttribute.
                // RetrieveFields then rebuilds the grid's rows under that filter.
                _Control.pgcFormatConditionalFormating.BrowsableAttributes = new AttributeCollection(new IQCustomPropertyGridAttribute());

                _Control.pgcFormatConditionalFormating.RetrieveFields();

                // Order matters here. The column dropdown must be filled before GetGridColumn
                // reads it further down, and InitializeConditionDropDown creates _Condition when
                // none is set.
                InitializeColumnDropDown();
                InitializeConditionDropDown();
                InitializeFormatColumnDropDown();

                if (_Condition != null)
                {
                    // Expression mode hides the simple-condition panel and instead shows the
                    // expression text together with the dropdown that picks the target column.
                    if (_Condition.Condition == FormatConditionEnum.Expression)
                    {
                        _Control.tbSimpleCondition.Visible = false;

                        _Control.cbFormatColumnApply.Visible = true;
                        _Control.txtExtendedCondition.Text = _Condition.Expression;
                    }
                    else
                    {
                        _Control.tbSimpleCondition.Visible = true;
                        _Control.cbFormatColumnApply.Visible = false;

                        // A stored Value1 chooses the editor by its own runtime type so that it
                        // can display the value. Otherwise the type of the selected column
                        // decides, and plain text is the fallback when no column is selected.
                        if (_Condition.Value1 != null)
                        {
                            InitValueControl(_Control.ctlSimpleConditionValue1, _Condition.Value1);
                        }
                        else
                        {
                            var column = GetGridColumn(_Control.cbSimpleConditionColumn);
                            if (column != null)
                            {
                                InitValueControl(_Control.ctlSimpleConditionValue1, column.ColumnType);
                            }
                            else
                            {
                                InitValueControl(_Control.ctlSimpleConditionValue1, typeof(string));
                            }
                        }
                    }

                    // The format settings are edited in the property grid on the same object that
                    // the dropdowns update.
                    _Control.pgcFormatConditionalFormating.SelectedObject = _Condition;
                }

                _Control.ResumeLayout();
                _Control.pgcFormatConditionalFormating.ResumeLayout();

                _Control.cbSimpleConditionColumn.SelectedIndexChanged += cbSimpleConditionColumn_SelectedIndexChanged;
                _Control.cbSimpleCondition.SelectedIndexChanged += cbSimpleCondition_SelectedIndexChanged;
                _Control.cbFormatColumnApply.SelectedIndexChanged += cbFormatColumnApply_SelectedIndexChanged;

                _Control.ddpCondition.CloseButtonClicked += ddpCondition_CloseButtonClicked;
                _Control.ddpCondition.DeleteButtonClicked += ddpCondition_DeleteButtonClicked;
                _Control.btnDeleteCondition.Click += btnDeleteCondition_Click;
            }
            finally
            {
                _Control.ResumeChildLayout(true);
                _Control.ResumeLayout();
                _Control.PerformLayout();
            }
        }

        private void InitializeFormatColumnDropDown()
        {
            _Control.cbFormatColumnApply.DisplayMember = "Value";
            _Control.cbFormatColumnApply.ValueMember = "Key";
            _Control.cbFormatColumnApply.DataSource = GetColumns();
            _Control.cbFormatColumnApply.SelectedIndex = -1;
            // Selects the condition's current column by its Name, which is the dropdown's key.
            // When no column is set, the dropdown is left with nothing selected.
            if (_Condition != null && _Condition.Column != null)
            {
                _Control.cbFormatColumnApply.SelectedValue = _Condition.Column.Name;
            }
        }

        private void InitializeColumnDropDown()
        {
            _Control.cbSimpleConditionColumn.DisplayMember = "Value";
            _Control.cbSimpleConditionColumn.ValueMember = "Key";
            _Control.cbSimpleConditionColumn.DataSource = GetColumns();
            _Control.cbSimpleConditionColumn.SelectedIndex = -1;
            if (_Condition != null && _Condition.Column != null)
            {
                _Control.cbSimpleConditionColumn.SelectedValue = _Condition.Column.Name;
            }
        }

        private void InitializeConditionDropDown()
        {            
            var values = Enum.GetValues(typeof(FormatConditionEnum));
            var conditions = new List<KeyValuePair<FormatConditionEnum, string>>();
            foreach (var item in _singleValueCondition)
            {
                var value = (FormatConditionEnum)item;
                // Each operator in _singleValueCondition passes this check, so the dropdown lists
                // exactly those six operators.
                if (value != FormatConditionEnum.Expression && value != FormatConditionEnum.None)
                {
                    string text = IQResourceManager.StringResources.GetString(CONDITION + value.ToString());
                    conditions.Add(new KeyValuePair<FormatConditionEnum, string>(value, text));
                }
            }

            _Control.cbSimpleCondition.DisplayMember = "Value";
            _Control.cbSimpleCondition.ValueMember = "Key";
            _Control.cbSimpleCondition.DataSource = conditions;
            _Control.cbSimpleCondition.SelectedIndex = 0;

            if (_Condition != null)
            {
                // A condition with no operator is given Equal, so that the dropdown always shows
                // an operator for it.
                if(_Condition.Condition == FormatConditionEnum.None)
                {
                    _Condition.Condition = FormatConditionEnum.Equal;
                }
                _Control.cbSimpleCondition.SelectedValue = _Condition.Condition;
            }
            else
            {
                _Condition = new CalendarStyleFormatCondition();
                // A new condition takes the operator selected above, which is Equal because it is
                // first in the list.
                _Condition.Condition = (FormatConditionEnum)_Control.cbSimpleCondition.SelectedValue;             
            }
        }

        /// <summary>
        /// Returns pairs of column Name and "[Caption]", sorted by that bracketed caption. Columns
        /// with an empty caption or an unlisted type are skipped, and the result is empty when
        /// there are no columns. Each call builds a new list, so the two dropdowns do not share one
        /// data source.
        /// </summary>
        private List<KeyValuePair<string, string>> GetColumns()
        {
            var columns = new List<KeyValuePair<string, string>>();

            if (_Columns != null)
            {
                foreach (GridColumn column in _Columns)
                {
                    if (!String.IsNullOrEmpty(column.Caption) && _commonType.Any(p => p == column.ColumnType))
                    {
                        string description = "[" + column.Caption + "]";
                        columns.Add(new KeyValuePair<string, string>(column.Name, description));
                    }
                }

                columns = columns.OrderBy(d => d.Value).ToList();
            }
            return columns;
        }


        /// <summary>
        /// Replaces the value editor in cell (1, 2) of tlpSimpleCondition with one suited to the
        /// type, then records it as ctlSimpleConditionValue1. Calls that pass a Type, such as
        /// column.ColumnType or typeof(string), bind to this overload, because it is more specific
        /// than the object overload.
        /// </summary>
        private System.Windows.Forms.Control InitValueControl(System.Windows.Forms.Control control, Type type)
        {
            if (control == null)
            {
                control = _Control.tlpSimpleCondition.GetControlFromPosition(1, 2);
                if (control == null) control = new IQTextBox();
            }

            type = (type == null ? typeof(string) : type);
            // Nullable types are unwrapped, so an int? column gets the same integer editor as int.
            type = Nullable.GetUnderlyingType(type) != null ? Nullable.GetUnderlyingType(type) : type;
            if (_Control != null && _Control.tbSimpleCondition != null && _Control.tlpSimpleCondition.Controls.Contains(control))
            {
                _Control.tlpSimpleCondition.Controls.Remove(control);
            }

            // Unhooks the old editor so that, once discarded, it no longer writes into Value1.
            if (control.GetType() == typeof(IQCheckBox))
            {
                (control as IQCheckBox).CheckedChanged -= SimpleConditionValue1_Changed;
            }
            else if (control is BaseEdit)
            {
                (control as BaseEdit).TextChanged -= SimpleConditionValue1_Changed;
            }

            // bool, DateTime, double, decimal, int and string each get a new editor. For any other
            // type, the control that was passed in is reused and added back to the table.
            if (type == typeof(bool))
            {
                control = new IQCheckBox();
                control.Text = string.Empty;
                (control as IQCheckBox).CheckedChanged += SimpleConditionValue1_Changed;
            }
            else
            {
                if (type == typeof(DateTime))
                {
                    control = new IQDatePicker();
                }
                else if (type == typeof(double) || type == typeof(decimal))
                {
                    control = new IQNumericUpDown();
                    (control as IQNumericUpDown).Properties.IsFloatValue = true;
                }
                else if (type == typeof(int))
                {
                    control = new IQNumericUpDown();
                    (control as IQNumericUpDown).Properties.IsFloatValue = false;
                }
                else if (type == typeof(string))
                {
                    control = new IQTextBox();
                }

                var editControl = control as BaseEdit;
                if (editControl != null)
                {
                    editControl.TextChanged += SimpleConditionValue1_Changed;
                }
            }

            control.Dock = DockStyle.Fill;
            if (_Control != null && _Control.tbSimpleCondition != null)
            {
                _Control.tlpSimpleCondition.Controls.Add(control, 1, 2);
                _Control.ctlSimpleConditionValue1 = control;
            }

            return control;
        }       

        /// <summary>
        /// Builds the editor from the runtime type of the value and then shows the value in it. For
        /// example, an int 5 selects an integer numeric editor and is set as 5m through
        /// Convert.ToDecimal. A null value leaves the editor unchanged.
        /// </summary>
        private void InitValueControl(System.Windows.Forms.Control control, object value)
        {
            if (value == null)
            {
                control = null;
                return;
            }

            control = InitValueControl(control, value.GetType());

            if (value.GetType().Equals(typeof(bool)))
            {
                (control as IQCheckBox).Checked = (bool)value;
            }
            else if (value.GetType() == typeof(DateTime))
            {
                (control as IQDatePicker).EditValue = value;
            }
            else if (value.GetType().IsValueType)
            {
                (control as IQNumericUpDown).EditValue = Convert.ToDecimal(value);
            }
            else
            {
                (control as BaseEdit).Text = value.ToString();
            }
        }

        /// <summary>
        /// Finds the grid column whose Name equals the key selected in the given dropdown, or
        /// returns null when no column matches.
        /// </summary>
        private GridColumn GetGridColumn(IQDropDownList control)
        {
            string columnName = control.SelectedValue as string;
            return _Columns.FirstOrDefault(c => c.Name == columnName);
        }

        /// <summary>
        /// Hides the control in every case. The condition is taken out of its owning collection
        /// only when deletion is asked for, or when it has neither a first value nor an expression.
        /// </summary>
        private void DeleteConditionAndClose(bool delete = false)
        {
            if (_Condition != null && _Condition.Collection != null && (delete || IsConditionEmpty))
            {
                _Condition.Collection.Remove(_Condition);
            }

            _Control.Visible = false;
        }

        private void ddpCondition_CloseButtonClicked(object sender, EventArgs e)
        {
            // Closing keeps any condition that has content and drops one that is still empty.
            DeleteConditionAndClose();
        }

        private void btnDeleteCondition_Click(object sender, EventArgs e)
        {
            DeleteConditionAndClose(true);
        }

        private void ddpCondition_DeleteButtonClicked(object sender, EventArgs e)
        {
            DeleteConditionAndClose(true);
        }

        private void cbFormatColumnApply_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_Condition == null) return;

            var control = sender as IQDropDownList;
            if (control == null) return;

            var column = GetGridColumn(control);
            if (column != null)
            {
                // The chosen column becomes the formatting target instead of the whole row. A
                // selection that matches no column leaves the condition as it was.
                _Condition.ApplyToRow = false;
                _Condition.Column = column;
            }
        }

        private void cbSimpleConditionColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_Condition == null) return;
            try
            {
                _Control.SuspendLayout();
                var control = sender as IQDropDownList;
                if (control == null) return;

                var column = GetGridColumn(control);
                if (column != null)
                {
                    _Condition.Column = column;
                    // The operator is re-read from its dropdown so the condition stays consistent
                    // when the column changes; an operator the dropdown does not list is kept.
                    if (_singleValueCondition.Contains(_Condition.Condition) && _Control.cbSimpleCondition.SelectedValue is FormatConditionEnum)
                        _Condition.Condition = (FormatConditionEnum)_Control.cbSimpleCondition.SelectedValue;                    
                }

                // The value editor is rebuilt for the new column's type. Value1 itself stays
                // unchanged until the new editor raises a change.
                if (column != null)
                {
                    InitValueControl(_Control.ctlSimpleConditionValue1, column.ColumnType);
                }
                else
                {
                    InitValueControl(_Control.ctlSimpleConditionValue1, typeof(string));
                }
            }
            finally
            {
                // Runs even after the early return above, which matters because layout was already
                // suspended.
                _Control.ResumeLayout(true);
            }
        }


        private void cbSimpleCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_Condition == null) return;

            var control = sender as IQDropDownList;
            if (control == null) return;

            // Stores the operator as soon as the user picks it.
            _Condition.Condition = (FormatConditionEnum)control.SelectedValue;
        }

        private void SimpleConditionValue1_Changed(object sender, EventArgs e)
        {
            if (_Condition == null) return;

            // Exact type checks decide what Value1 holds. A checkbox stores a bool, a numeric
            // editor stores its decimal Value, a date picker stores its EditValue, and any other
            // editor stores its Text as a string, so typing 42 stores "42".
            if (sender.GetType() == typeof(IQCheckBox))
            {
                _Condition.Value1 = (sender as IQCheckBox).Checked;
            }
            else if (sender.GetType() == typeof(IQNumericUpDown))
            {
                _Condition.Value1 = (sender as IQNumericUpDown).Value;
            }
            else if (sender.GetType() == typeof(IQDatePicker))
            {
                _Condition.Value1 = (sender as IQDatePicker).EditValue;
            }
            else
            {
                _Condition.Value1 = (sender as BaseEdit).Text;
            }

        }

        public bool IsConditionEmpty
        {
            get
            {
                // True only when Value1 is null and Expression is null or empty. An empty string
                // in Value1 therefore counts as a set value.
                return this._Condition.Value1 == null && String.IsNullOrEmpty(_Condition.Expression);
            }
        }

    }
}
