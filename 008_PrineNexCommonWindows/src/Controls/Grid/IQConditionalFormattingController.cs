/*
 * Keeps a conditional-formatting editor panel and one StyleFormatCondition in step, in both
 * directions. Init fills the column and operator drop-downs, builds typed value editors from the
 * condition's stored values or from the selected column's type, and copies the expression, row
 * flag and appearance into the panel. The event handlers then write each user change back into the
 * condition. Init detaches those handlers before filling the controls and reattaches them
 * afterwards, so loading a condition does not echo back into it. Closing the panel removes the
 * condition from its collection when deletion is requested or when the condition is still empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors.Design;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public class IQConditionalFormattingController
    {
        #region
        #region Fields

        /// <summary>
        /// Editor panel whose child controls are read and rewritten. Init does nothing when this
        /// panel, or any of the children it checks, is null.
        /// </summary>
        private IQGridConditionalFormattingControl _Control;
        private StyleFormatCondition _Condition;
        /// <summary>
        /// Source for both column drop-downs. It is also used to turn a selected column Name, or a
        /// field name in an expression, back into a GridColumn.
        /// </summary>
        private GridColumnCollection _Columns;
        /// <summary>
        /// Prefix for the resource keys of operator captions. For example, Greater is looked up as
        /// "CONDITION_Greater".
        /// </summary>
        private const string CONDITION = "CONDITION_";

        /// <summary>
        /// Column types a condition can be built on. GetColumns lists only columns whose ColumnType
        /// equals one of these exactly, so a float or long column is not offered.
        /// </summary>
        private List<Type> _commonType = new List<Type>
            {
                typeof (bool),
                typeof (bool?),
                typeof (int),
                typeof (int?),
                typeof (double),
                typeof (double?),
                typeof (decimal),
                typeof (decimal?),
                typeof (string),
                typeof (DateTime),
                typeof (DateTime?)
            };

        /// <summary>
        /// Operators that compare against one value. For these, SetValue2Visibility hides the
        /// second value editor and its label. Any other simple operator, such as Between, keeps
        /// them shown.
        /// </summary>
        private List<FormatConditionEnum> _singleValueCondition = new List<FormatConditionEnum>
        {
            FormatConditionEnum.Equal,
            FormatConditionEnum.NotEqual,
            FormatConditionEnum.Greater,
            FormatConditionEnum.GreaterOrEqual,
            FormatConditionEnum.Less,
            FormatConditionEnum.LessOrEqual
        };
        #endregion

        #region Constructor

        /// <summary>
        /// Init runs at once, so the drop-downs are filled before a caller assigns Condition. With
        /// no condition yet, InitializeConditionDropDown creates an empty one.
        /// </summary>
        public IQConditionalFormattingController(IQGridConditionalFormattingControl control, GridColumnCollection columns)
        {
            _Control = control;
            _Columns = columns;
            Init();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting this re-runs Init, which rebinds every drop-down and rebuilds the value editors.
        /// If null is assigned, InitializeConditionDropDown creates a fresh StyleFormatCondition,
        /// so the getter then returns that new object.
        /// </summary>
        public StyleFormatCondition Condition
        {
            get { return _Condition; }
            set
            {
                _Condition = value;
                Init();
            }
        }
        #endregion

        #region Methods

        #region Initialization
        public void Init()
        {
            if (_Control == null)
            {
                return;
            }
            // If any required child control is missing, Init returns early. The drop-downs then
            // stay unfilled and no handlers are attached.
            if (_Control.btnExtendedConditionDialog == null ||
                _Control.cbSimpleConditionColumn == null ||
                _Control.cbSimpleCondition == null ||
                _Control.cbFormatColumnApply == null ||
                _Control.chkFormatApplyToRow == null ||
                _Control.ddpCondition == null ||
                _Control.btnDeleteCondition == null ||
                _Control.pgcFormatConditionalFormating == null ||
                _Control.tbSimpleCondition == null ||
                _Control.tbExtendedCondition == null ||
                _Control.lblFormatColumnApply == null)
            {
                return;
            }
            try
            {
                _Control.SuspendLayout();
                _Control.SuspendChildLayout();

                // Handlers are detached before repopulating for two reasons. Otherwise setting
                // DataSource, SelectedIndex and SelectedValue below would fire them and overwrite
                // the condition being loaded. Repeated Init calls would also attach each handler
                // again.
                _Control.btnExtendedConditionDialog.Click -= btnExtendedConditionDialog_Click;
                _Control.cbSimpleConditionColumn.SelectedIndexChanged -= cbSimpleConditionColumn_SelectedIndexChanged;
                _Control.cbSimpleCondition.SelectedIndexChanged -= cbSimpleCondition_SelectedIndexChanged;
                _Control.cbFormatColumnApply.SelectedIndexChanged -= cbFormatColumnApply_SelectedIndexChanged;
                _Control.chkFormatApplyToRow.CheckedChanged -= chkFormatApplyToRow_CheckedChanged;
                _Control.ddpCondition.CloseButtonClicked -= ddpCondition_CloseButtonClicked;
                _Control.ddpCondition.DeleteButtonClicked -= ddpCondition_DeleteButtonClicked;
                _Control.btnDeleteCondition.Click -= btnDeleteCondition_Click;
                _Control.pgcFormatConditionalFormating.SuspendLayout();

                _Control.SuspendLayout();

                // The column drop-down must be filled before the value editors below take their
                // type from its selected column. After InitializeConditionDropDown returns,
                // _Condition is set.
                InitializeColumnDropDown();
                InitializeConditionDropDown();
                InitializeFormatColumnDropDown();

                if (_Condition != null)
                {
                    // An expression condition shows the extended tab and the target-column choice.
                    // A simple condition shows the simple tab and hides the target-column choice,
                    // because its own column is the one formatted.
                    if (_Condition.Condition == FormatConditionEnum.Expression)
                    {
                        _Control.tbSimpleCondition.Visible = false;
                        _Control.tbExtendedCondition.Visible = true;
                        _Control.lblFormatColumnApply.Visible = true;
                        _Control.cbFormatColumnApply.Visible = true;
                        _Control.txtExtendedCondition.Text = _Condition.Expression;
                    }
                    else
                    {
                        _Control.tbSimpleCondition.Visible = true;
                        _Control.tbExtendedCondition.Visible = false;
                        _Control.lblFormatColumnApply.Visible = false;
                        _Control.cbFormatColumnApply.Visible = false;
                        // A stored Value1 decides both the editor type (from its runtime type) and
                        // its content. Otherwise an empty editor is typed from the selected
                        // column, falling back to a text box when no column is selected.
                        if (_Condition.Value1 != null)
                        {
                            InitValueControl(_Control.ctlSimpleConditionValue1, _Condition.Value1, true);
                        }
                        else
                        {
                            var column = GetGridColumn(_Control.cbSimpleConditionColumn);
                            if (column != null)
                            {
                                InitValueControl(_Control.ctlSimpleConditionValue1, column.ColumnType, true);
                            }
                            else
                            {
                                InitValueControl(_Control.ctlSimpleConditionValue1, typeof(string), true);
                            }
                        }
                        // Same rule for the second value, placed in the second editor cell.
                        if (_Condition.Value2 != null)
                        {
                            InitValueControl(_Control.ctlSimpleConditionValue2, _Condition.Value2, false);
                        }
                        else
                        {
                            var column = GetGridColumn(_Control.cbSimpleConditionColumn);
                            if (column != null)
                            {
                                InitValueControl(_Control.ctlSimpleConditionValue2, column.ColumnType, false);
                            }
                            else
                            {
                                InitValueControl(_Control.ctlSimpleConditionValue2, typeof(string), false);
                            }
                        }
                    }
                    SetValue2Visibility(_Condition.Condition);
                    // Handlers are still detached here, so this assignment does not run
                    // chkFormatApplyToRow_CheckedChanged, and the column drop-down's Enabled state
                    // is left as it is.
                    _Control.chkFormatApplyToRow.Checked = _Condition.ApplyToRow;
                    // The property grid edits the condition's Appearance object directly, with no
                    // handler in between.
                    _Control.pgcFormatConditionalFormating.SelectedObject = _Condition.Appearance;
                }
                // One ResumeLayout here and one in finally, matching the two SuspendLayout calls
                // made above.
                _Control.ResumeLayout();
                _Control.pgcFormatConditionalFormating.ResumeLayout();
                _Control.btnExtendedConditionDialog.Click += btnExtendedConditionDialog_Click;
                _Control.cbSimpleConditionColumn.SelectedIndexChanged += cbSimpleConditionColumn_SelectedIndexChanged;
                _Control.cbSimpleCondition.SelectedIndexChanged += cbSimpleCondition_SelectedIndexChanged;
                _Control.cbFormatColumnApply.SelectedIndexChanged += cbFormatColumnApply_SelectedIndexChanged;
                _Control.chkFormatApplyToRow.CheckedChanged += chkFormatApplyToRow_CheckedChanged;
                _Control.ddpCondition.CloseButtonClicked += ddpCondition_CloseButtonClicked;
                _Control.ddpCondition.DeleteButtonClicked += ddpCondition_DeleteButtonClicked;
                _Control.btnDeleteCondition.Click += btnDeleteCondition_Click;
            }
            finally
            {
                // Runs even if loading throws, so the panel's layout is always resumed. Handlers
                // are reattached only when the try block completes.
                _Control.ResumeChildLayout(true);
                _Control.ResumeLayout();
                _Control.PerformLayout();
            }
        }

        /// <summary>
        /// Bundling Column Caption with ColumnName, if ColumnList or Condition not is'nt null.
        /// </summary>
        private void InitializeFormatColumnDropDown()
        {
            // The list holds pairs of column Name (the value) and bracketed caption (the display
            // text). Setting SelectedIndex to -1 clears the automatic first-item selection, so
            // nothing is shown unless the condition already has a column.
            _Control.cbFormatColumnApply.DisplayMember = "Value";
            _Control.cbFormatColumnApply.ValueMember = "Key";
            _Control.cbFormatColumnApply.DataSource = GetColumns();
            _Control.cbFormatColumnApply.SelectedIndex = -1;
            if (_Condition != null && _Condition.Column != null)
            {
                _Control.cbFormatColumnApply.SelectedValue = _Condition.Column.Name;
            }
        }


        /// <summary>
        /// Bundling Column Caption with ColumnName, if ColumnList not is'nt null.
        /// </summary>
        private void InitializeColumnDropDown()
        {
            // Same binding as the target-column list. The condition's column is preselected when
            // it has one.
            _Control.cbSimpleConditionColumn.DisplayMember = "Value";
            _Control.cbSimpleConditionColumn.ValueMember = "Key";
            _Control.cbSimpleConditionColumn.DataSource = GetColumns();
            _Control.cbSimpleConditionColumn.SelectedIndex = -1;
            if (_Condition != null && _Condition.Column != null)
            {
                _Control.cbSimpleConditionColumn.SelectedValue = _Condition.Column.Name;
            }
        }
        /// <summary>
        /// Load values for DropDown of Condition, if Condition is'nt null.
        /// </summary>
        private void InitializeConditionDropDown()
        {
            //Load all values
            var conditions = Enum.GetValues(typeof(FormatConditionEnum));
            // Every FormatConditionEnum value except Expression and None is listed with a
            // localized caption. Expressions are edited on the extended tab instead.
            var simpleValues = new List<KeyValuePair<FormatConditionEnum, string>>();
            foreach (FormatConditionEnum item in conditions)
            {
                if (item != FormatConditionEnum.Expression && item != FormatConditionEnum.None)
                {
                    string caption = IQResourceManager.StringResources.GetString(CONDITION + item.ToString());
                    simpleValues.Add(new KeyValuePair<FormatConditionEnum, string>(item, caption));
                }
            }
            _Control.cbSimpleCondition.DisplayMember = "Value";
            _Control.cbSimpleCondition.ValueMember = "Key";
            _Control.cbSimpleCondition.DataSource = simpleValues;
            // The first listed operator becomes the default that a new condition takes below.
            _Control.cbSimpleCondition.SelectedIndex = 0;
            _Control.cbSimpleCondition.SelectedIndex = 0;
            if (_Condition != null)
            {
                // A stored None is replaced by Equal, because None is not in the list and could
                // not be selected.
                if (_Condition.Condition == FormatConditionEnum.None)
                {
                    _Condition.Condition = FormatConditionEnum.Equal;
                }

                _Control.cbSimpleCondition.SelectedValue = _Condition.Condition;
            }
            else
            {
                // With no condition, a new one is created with the first listed operator, so the
                // rest of Init and the handlers have a condition to write to.
                _Condition = new StyleFormatCondition();
                _Condition.Condition = (FormatConditionEnum)_Control.cbSimpleCondition.SelectedValue;
            }
        }

        /// <summary>
        /// Returns one Name/"[Caption]" pair per column that has a non-empty caption and a
        /// supported type, sorted by the shown text. For example, captions "Total" and "Amount"
        /// come out as "[Amount]", "[Total]". The list is empty when _Columns is null.
        /// </summary>
        private List<KeyValuePair<string, string>> GetColumns()
        {
            var columnDictonary = new List<KeyValuePair<string, string>>();
            if (this._Columns != null)
            {
                foreach (GridColumn column in this._Columns)
                {
                    if (!string.IsNullOrEmpty(column.Caption) && _commonType.Any(p => p.Equals(column.ColumnType)))
                    {
                        var caption = "[" + column.Caption + "]";
                        columnDictonary.Add(new KeyValuePair<string, string>(column.Name, caption));
                    }
                }
                columnDictonary = columnDictonary.OrderBy(d => d.Value).ToList();
            }
            return columnDictonary;
        }
        #endregion

        #region ValueControl
        /// <summary>
        /// Replaces the value editor in cell (1,2) for the first value, or (1,3) for the second,
        /// with one that fits the type, and wires it to the matching value handler. Nullable types
        /// are unwrapped first, so int? gets the same integer editor as int. The new editor is
        /// stored back in ctlSimpleConditionValue1 or ctlSimpleConditionValue2 and returned.
        /// </summary>
        private Control InitValueControl(Control control, Type type, bool first)
        {
            if (control == null)
            {
                // With no editor passed in, this takes whatever occupies the target cell, or a
                // temporary text box when the cell is empty, so the detach step below has a
                // control to work on.
                if (first)
                {
                    control = _Control.tlpSimpleCondition.GetControlFromPosition(1, 2);
                }
                else
                {
                    control = _Control.tlpSimpleCondition.GetControlFromPosition(1, 3);
                }
                if (control == null)
                {
                    control = new IQTextBox();
                }
            }
            type = type == null ? typeof(string) : type;
            type = Nullable.GetUnderlyingType(type) != null ? Nullable.GetUnderlyingType(type) : type;
            if (_Control != null && _Control.tbSimpleCondition != null)
            {
                if (_Control.tlpSimpleCondition.Controls.Contains(control))
                {
                    // The old editor is removed from the layout so the new one can take the same
                    // cell.
                    _Control.tlpSimpleCondition.Controls.Remove(control);
                }
            }
            // The handler attached earlier is removed, so a replaced editor no longer writes into
            // the condition.
            if (control.GetType() == typeof(IQCheckBox))
            {
                if (first)
                {
                    (control as IQCheckBox).CheckedChanged -= SimpleConditionValue1_Changed;
                }
                else
                {
                    (control as IQCheckBox).CheckedChanged -= SimpleConditionValue2_Changed;
                }
            }
            else if (control is DevExpress.XtraEditors.BaseEdit)
            {
                if (first)
                {
                    (control as DevExpress.XtraEditors.BaseEdit).TextChanged -= SimpleConditionValue1_Changed;
                }
                else
                {
                    (control as DevExpress.XtraEditors.BaseEdit).TextChanged -= SimpleConditionValue2_Changed;
                }
            }

            // A bool value gets a check box with no label text, watched through CheckedChanged
            // instead of TextChanged.
            if (type == typeof(bool))
            {
                control = new IQCheckBox();
                control.Text = string.Empty;
                if (first)
                {
                    (control as IQCheckBox).CheckedChanged += SimpleConditionValue1_Changed;
                }
                else
                {
                    (control as IQCheckBox).CheckedChanged += SimpleConditionValue2_Changed;
                }
            }
            else
            {
                // DateTime maps to a date picker, double or decimal to a numeric editor that
                // allows fractions, int to an integer-only numeric editor, and string to a text
                // box. A type matched by none of these keeps the existing control, which is
                // rewired and re-added below.
                if (type == typeof(DateTime))
                {
                    control = new IQDatePicker();
                }
                else if (type == typeof(double) || type == typeof(decimal))
                {
                    control = new IQNumericUpDown();
                    ((IQNumericUpDown)control).Properties.IsFloatValue = true;
                }
                else if (type == typeof(int))
                {
                    control = new IQNumericUpDown();
                    ((IQNumericUpDown)control).Properties.IsFloatValue = false;
                }
                else if (type == typeof(string))
                {
                    control = new IQTextBox();
                }
                // Editors derived from BaseEdit report their changes through TextChanged.
                var control2 = control as DevExpress.XtraEditors.BaseEdit;
                if (control2 != null)
                {

                    if (first)
                    {
                        control2.TextChanged += SimpleConditionValue1_Changed;
                    }
                    else
                    {
                        control2.TextChanged += SimpleConditionValue2_Changed;
                    }
                }
            }
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            if (_Control != null && _Control.tbSimpleCondition != null)
            {
                if (first)
                {
                    _Control.tlpSimpleCondition.Controls.Add(control, 1, 2);
                    _Control.ctlSimpleConditionValue1 = control;
                }
                else
                {
                    _Control.tlpSimpleCondition.Controls.Add(control, 1, 3);
                    _Control.ctlSimpleConditionValue2 = control;
                }
            }
            return control;
        }

        /// <summary>
        /// Builds the editor from the value's runtime type, then shows the value in it. A null
        /// value leaves the editor as it is.
        /// </summary>
        private void InitValueControl(Control control, object value, bool first)
        {
            if (value == null)
            {
                control = null;
                return;
            }
            control = InitValueControl(control, value.GetType(), first);

            // A numeric value goes into a numeric editor as a decimal; for example, an int 5
            // becomes 5m. Any other value shown in a BaseEdit is displayed through ToString.
            if (value.GetType().Equals(typeof(bool)))
            {
                (control as IQCheckBox).Checked = ((bool)value);
            }
            else if (value.GetType() == typeof(DateTime))
            {
                (control as IQDatePicker).EditValue = value;
            }
            else if (value.GetType().IsValueType && control is IQNumericUpDown)
            {
                (control as IQNumericUpDown).EditValue = Convert.ToDecimal(value);
            }
            else if (control is DevExpress.XtraEditors.BaseEdit)
            {
                (control as DevExpress.XtraEditors.BaseEdit).Text = value.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Maps the drop-down's selected Name back to a grid column. Returns null when nothing is
        /// selected or no column has that name.
        /// </summary>
        private GridColumn GetGridColumn(IQDropDownList control)
        {
            var columnName = control.SelectedValue as string;
            return this._Columns.FirstOrDefault(c => c.Name == columnName);
        }

        private void Validation()
        {
            if (!_Condition.IsValid)
            {
                var condition = this._Condition.Condition;
            }
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Removes the condition from its owning collection when deletion is requested or
        /// IsConditionEmpty holds, so closing a never-filled condition leaves no blank rule. The
        /// panel is hidden in every case.
        /// </summary>
        private void DeleteCondtionAndClose(bool delete = false)
        {
            if (_Condition != null && _Condition.Collection != null && (delete || IsConditionEmpty))
            {
                _Condition.Collection.Remove(_Condition);
            }
            _Control.Visible = false;
        }



        /// <summary>
        /// Closing keeps a condition that has a value or an expression. Both delete buttons pass
        /// true instead.
        /// </summary>
        private void ddpCondition_CloseButtonClicked(object sender, EventArgs e)
        {
            DeleteCondtionAndClose(false);
        }

        private void btnDeleteCondition_Click(object sender, EventArgs e)
        {
            DeleteCondtionAndClose(true);
        }

        private void ddpCondition_DeleteButtonClicked(object sender, EventArgs e)
        {
            DeleteCondtionAndClose(true);
        }

        /// <summary>
        /// Stores the row flag. While it is checked, the target-column choice is disabled because
        /// the format then covers the whole row.
        /// </summary>
        private void chkFormatApplyToRow_CheckedChanged(object sender, EventArgs e)
        {
            if (this._Condition == null)
            {
                return;
            }
            var rowCheck = sender as IQCheckBox;
            if (rowCheck == null)
            {
                return;
            }
            _Condition.ApplyToRow = rowCheck.Checked;
            if (rowCheck.Checked)
            {
                _Control.cbFormatColumnApply.Enabled = false;
                _Control.lblFormatColumnApply.Enabled = false;
            }
            else
            {
                _Control.cbFormatColumnApply.Enabled = true;
                _Control.lblFormatColumnApply.Enabled = true;

            }
        }

        /// <summary>
        /// Choosing a target column clears ApplyToRow on the condition. The check box itself is not
        /// changed here.
        /// </summary>
        private void cbFormatColumnApply_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._Condition == null)
            {
                return;
            }
            var cbo = sender as IQDropDownList;
            if (cbo == null)
            {
                return;
            }
            var column = GetGridColumn(cbo);
            if (column != null)
            {
                _Condition.ApplyToRow = false;
                _Condition.Column = column;
            }
        }

        /// <summary>
        /// Opens the expression editor on the condition; on OK, the expression is stored and a
        /// display copy is built with field names replaced by column captions. Splitting on '[' and
        /// ']' puts the bracketed names at odd indices: "[Price] &gt; [Cost]" becomes "", "Price",
        /// " &gt; ", "Cost", "". Regex.Replace treats the field name as a pattern and replaces
        /// every match in the whole text.
        /// </summary>
        private void btnExtendedConditionDialog_Click(object sender, EventArgs e)
        {
            using (var dlg = new UnboundColumnExpressionEditorForm(_Condition, null))
            {
                dlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                if (dlg.ShowDialog(_Control) == System.Windows.Forms.DialogResult.OK)
                {
                    if (this._Condition == null)
                    {
                        return;
                    }
                    _Condition.Expression = dlg.Expression;
                    string tempExpression = string.Copy(dlg.Expression);
                    var expresionArray = tempExpression.Split(new char[] { '[', ']' });
                    for (int i = 0; i < expresionArray.Length; i++)
                    {
                        if (i % 2 == 1)
                        {
                            foreach (GridColumn col in (System.Collections.CollectionBase)this._Columns)
                            {
                                if (col.FieldName == expresionArray[i])
                                {
                                    tempExpression = Regex.Replace(tempExpression, expresionArray[i], col.Caption);
                                    break;
                                }
                            }
                        }
                    }

                    _Control.txtExtendedCondition.Text = tempExpression;
                }
            }
        }

        /// <summary>
        /// Stores the chosen column together with the current operator. It then rebuilds both value
        /// editors for the column's type, or as text boxes when no column matches, and refreshes
        /// the second editor's visibility.
        /// </summary>
        private void cbSimpleConditionColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._Condition == null)
            {
                return;
            }
            try
            {
                _Control.SuspendLayout();
                var cbo = sender as IQDropDownList;
                if (cbo == null)
                {
                    return;
                }
                var column = GetGridColumn(cbo);
                if (column != null)
                {
                    _Condition.Column = column;
                    _Condition.Condition = (FormatConditionEnum)_Control.cbSimpleCondition.SelectedValue;
                }
                if (column != null)
                {
                    InitValueControl(_Control.ctlSimpleConditionValue1, column.ColumnType, true);
                    InitValueControl(_Control.ctlSimpleConditionValue2, column.ColumnType, false);
                }
                else
                {
                    InitValueControl(_Control.ctlSimpleConditionValue1, typeof(string), true);
                    InitValueControl(_Control.ctlSimpleConditionValue2, typeof(string), false);
                }
                SetValue2Visibility(_Condition.Condition);
            }
            finally
            {
                _Control.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Shows the second editor and its label, then hides them again for single-value operators.
        /// For example, Between keeps both visible and Greater hides the second.
        /// </summary>
        private void SetValue2Visibility(FormatConditionEnum condition)
        {
            _Control.ctlSimpleConditionValue2.Visible = true;
            _Control.lblSimpleConditionValue2.Visible = true;
            if (_singleValueCondition.Any(p => p == condition))
            {
                _Control.ctlSimpleConditionValue2.Visible = false;
                _Control.lblSimpleConditionValue2.Visible = false;
            }
        }

        /// <summary>
        /// Writes the chosen operator into the condition and updates whether the second value is
        /// shown.
        /// </summary>
        private void cbSimpleCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._Condition == null)
            {
                return;
            }
            var cbo = sender as IQDropDownList;
            if (cbo == null)
            {
                return;
            }
            _Condition.Condition = (FormatConditionEnum)cbo.SelectedValue;
            SetValue2Visibility(_Condition.Condition);
        }

        /// <summary>
        /// Copies the sender's value into Value1 according to the exact editor type: a check box
        /// gives its Checked state, a numeric editor its Value, a date picker its EditValue, and
        /// any other BaseEdit its Text.
        /// </summary>
        private void SimpleConditionValue1_Changed(object sender, EventArgs e)
        {
            if (this._Condition == null)
            {
                return;
            }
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
                _Condition.Value1 = (sender as DevExpress.XtraEditors.BaseEdit).Text;
            }
        }

        /// <summary>
        /// Same mapping as the first value handler, written into Value2.
        /// </summary>
        private void SimpleConditionValue2_Changed(object sender, EventArgs e)
        {
            if (this._Condition == null)
            {
                return;
            }
            if (sender.GetType() == typeof(IQCheckBox))
            {
                _Condition.Value2 = (sender as IQCheckBox).Checked;
            }
            else if (sender.GetType() == typeof(IQNumericUpDown))
            {
                _Condition.Value2 = (sender as IQNumericUpDown).Value;
            }
            else if (sender.GetType() == typeof(IQDatePicker))
            {
                _Condition.Value2 = (sender as IQDatePicker).EditValue;
            }
            else
            {
                _Condition.Value2 = (sender as DevExpress.XtraEditors.BaseEdit).Text;
            }
        }
        /// <summary>
        /// True when the condition has no Value1 and no expression text. A text box that was typed
        /// in and then cleared leaves Value1 as "", which is not null, so the condition counts as
        /// non-empty.
        /// </summary>
        public bool IsConditionEmpty
        {
            get
            {
                return (_Condition.Value1 == null && string.IsNullOrEmpty(_Condition.Expression));
            }
        }
        #endregion
        #endregion
    }
}
