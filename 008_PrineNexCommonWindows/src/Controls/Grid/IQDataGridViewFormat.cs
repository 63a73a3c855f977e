/*
 * Holds per-column display rules for a DevExpress grid, all keyed by the column's field name. The
 * rules cover number and date formats, cell editors, header editors, fonts, editability, text
 * highlights, text-image pairs, row format conditions and a single category column. The Add and
 * Set methods register rules, and Apply then takes one GridColumn, looks up its field name in each
 * list and writes the matching settings onto it. Apply runs format, then editor, then editability,
 * then font, and finally, only for IQGridColumn instances, highlight, header editor and custom
 * image. Format conditions and the category column are not used by Apply and are exposed through
 * internal properties instead. Rules added after Apply has run on a column reach it only when
 * Apply runs again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public class IQDataGridViewFormat
    {
        /// <summary>
        /// The protected backing fields may be null until their property is first read, so derived
        /// classes should read them through the properties.
        /// </summary>
        protected List<Tuple<string, string>> _highlightColumns;

        protected List<Tuple<string, ColumnFormats>> _formatColumns;
        protected List<Tuple<string, Font>> _fontColumns;
        protected List<StyleFormatCondition> _formatConditions;

        /// <summary>
        /// Holds (column name, split value). It has no lazy initialiser, so it stays null until
        /// SetCategoryColumn is called.
        /// </summary>
        protected Tuple<string, string> _categoryColumn;
        protected List<Tuple<string, EditorTypes>> _columnEditors;
        protected List<Tuple<string, EditorTypes>> _headerEditors;
        protected List<Tuple<string, string, ImageAlignment>> _textImageColumns;

        /// <summary>
        /// Names are only ever added, with no deduplication. Apply can switch AllowEdit on for a
        /// listed column but never switches it off.
        /// </summary>
        private List<string> _editableColumns;

        internal Tuple<string, string> CategoryColumn
        {
            // Null when SetCategoryColumn has not been called.
            get { return _categoryColumn;}
        }

        /// <summary>
        /// Itt tárolódnak a formátum módosítások
        /// </summary>
        internal List<StyleFormatCondition> FormatConditions
        {
            // Apply does not read this list; it is filled by the AddFormatCondition overloads and
            // handed out only through this property.
            get
            {
                if (_formatConditions == null)
                {
                    _formatConditions = new List<StyleFormatCondition>();
                }
                return _formatConditions;
            }
        }

        /// <summary>
        /// Editorok gyüjteménye
        /// </summary>
        protected List<Tuple<string, EditorTypes>> ColumnEditors
        {
            get
            {
                if (_columnEditors == null)
                {
                    _columnEditors = new List<Tuple<string, EditorTypes>>();
                }
                return _columnEditors;
            }
        }

        /// <summary>
        /// Each entry is (text column, image property name, alignment); Apply passes the last two
        /// to IQGridColumn.AddCustomImage.
        /// </summary>
        protected List<Tuple<string, string, ImageAlignment>> TextImageColumns
        {
            get
            {
                if (_textImageColumns == null)
                {
                    _textImageColumns = new List<Tuple<string, string, ImageAlignment>>();
                }
                return _textImageColumns;
            }
        }

        /// <summary>
        /// Header editor entries per column, read through GetHeaderEditor and applied only to
        /// IQGridColumn instances.
        /// </summary>
        protected List<Tuple<string, EditorTypes>> HeaderEditor
        {
            get
            {
                if (_headerEditors == null)
                {
                    _headerEditors = new List<Tuple<string, EditorTypes>>();
                }
                return _headerEditors;
            }
        }

        /// <summary>
        /// Ezeket a megtalált format szerint jeleniti meg
        /// </summary>
        internal List<Tuple<string, ColumnFormats>> FormatColumns
        {
            get
            {
                if (_formatColumns == null)
                {
                    _formatColumns = new List<Tuple<string, ColumnFormats>>();
                }
                return _formatColumns;
            }
        }

        /// <summary>
        /// Oszloponkénti betűtípusok
        /// </summary>
        internal List<Tuple<string, Font>> FontColumns
        {
            get
            {
                if (_fontColumns == null)
                {
                    _fontColumns = new List<Tuple<string, Font>>();
                }
                return _fontColumns;
            }
        }

        /// <summary>
        /// Itt tárolódnak a kiemelések
        /// </summary>
        protected List<Tuple<string, string>> HighlightColumns
        {
            get
            {
                if (_highlightColumns == null)
                {
                    _highlightColumns = new List<Tuple<string, string>>();
                }
                return _highlightColumns;
            }
        }

        /// <summary>
        /// ezeket szerkeszthetővé teszi
        /// </summary>
        private List<string> EditableColumns 
        {
            get
            {
                if (_editableColumns == null)
                {
                    _editableColumns = new List<string>();
                }

                return _editableColumns;
            }
        }

        /// <summary>
        /// Copies the editor, font, format, condition and highlight lists and the category pair.
        /// Header editors, text-image columns and editable columns are not copied, so the clone
        /// starts with those empty. The copied lists still share the same Font and
        /// StyleFormatCondition objects, so changing one of those objects shows up in both formats.
        /// </summary>
        public IQDataGridViewFormat Clone()
        {
            return new IQDataGridViewFormat
            {
                _columnEditors = new List<Tuple<string, EditorTypes>>(ColumnEditors),
                _fontColumns = new List<Tuple<string, Font>>(FontColumns),
                _formatColumns = new List<Tuple<string, ColumnFormats>>(FormatColumns),
                _formatConditions = new List<StyleFormatCondition>(FormatConditions),
                _highlightColumns = new List<Tuple<string, string>>(HighlightColumns),
                _categoryColumn = CategoryColumn
            };
        }

        public IQDataGridViewFormat()
        {
        }

        /// <summary>
        /// Adott oszlop csoportosítása
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="splitValue"></param>
        public void SetCategoryColumn(string columnName, string splitValue)
        {
            // Replaces any earlier category column, so only one is kept.
            _categoryColumn = new Tuple<string, string>(columnName, splitValue);
        }

        /// <summary>
        /// adott cellának állít be betütipust
        /// </summary>
        public void AddColumnFont(string columnName, Font format)
        {
            var newFormat = new Tuple<string,Font>(columnName, format);
            // The first font registered for a column wins, and later calls for the same column are
            // dropped. This also guarantees GetColumnFont's SingleOrDefault never sees two
            // matches.
            if (!FontColumns.Any(p=>p.Item1 == columnName))
            {
                FontColumns.Add(newFormat);
            }
        }

        /// <summary>
        /// kijelöl egy adott mezőt megjelenítési módját
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="format"></param>
        public void AddColumnFormat(string columnName, ColumnFormats format)
        {
            var newFormat = new Tuple<string, ColumnFormats>(columnName, format);
            // Not deduplicated; AssignFormat uses Find, so the earliest format added for a column
            // is the one applied.
            FormatColumns.Add(newFormat);
        }

        /// <summary>
        /// szerkeszthatóvá tesz egy mezőt
        /// </summary>
        /// <param name="columnName"></param>
        public void AddEditableColumn(string columnName)
        {
            EditableColumns.Add(columnName);
        }

        /// <summary>
        /// editor
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="editorType"></param>
        public void AddEditorColumn(string columnName, EditorTypes editorType)
        {
            // Not deduplicated; AssignEditor picks the first entry for the column.
            ColumnEditors.Add(new Tuple<string, EditorTypes>(columnName, editorType));
        }

        /// <summary>
        /// editor
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="editorType"></param>
        public void AddEditorHeader(string columnName, EditorTypes editorType)
        {
            HeaderEditor.Add(new Tuple<string, EditorTypes>(columnName, editorType));
        }

        /// <summary>
        /// Formátum
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        /// <param name="foreColor"></param>
        /// <param name="formatCondition"></param>
        public void AddFormatCondition(string columnName, object value, Color foreColor, FormatConditionEnum formatCondition)
        {
            // Passing null for the font style means only the fore colour is set, and the font
            // keeps the appearance default.
            AddFormatCondition(columnName, value, null, foreColor, formatCondition);
        }

        /// <summary>
        /// SIMA KIEMELÉS 
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="highlightText"></param>
        public void AddTextHighlightColumn(string columnName, string highlightText)
        {
            HighlightColumns.Add(new Tuple<string, string>(columnName, highlightText));
        }

        /// <summary>
        /// Formátum
        /// </summary>
        /// <param name="formatCondtion"></param>
        public void AddFormatCondition(StyleFormatCondition formatCondtion)
        {
            // Stored as given; unlike the other overload, nothing is written into Tag here.
            FormatConditions.Add(formatCondtion);
        }

        public void AddTextImageColumn(string textColumn, string imageProperty, ImageAlignment alignment = ImageAlignment.Left)
        {
            TextImageColumns.Add(new Tuple<string, string, ImageAlignment>(textColumn, imageProperty, alignment));
        }

        /// <summary>
        /// Formátum
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        /// <param name="fontStyle"></param>
        /// <param name="foreColor"></param>
        /// <param name="formatCondition"></param>
        public void AddFormatCondition(
            string columnName,
            object value,
            FontStyle? fontStyle,
            Color foreColor,
            FormatConditionEnum formatCondition)
        {
            var formatStyle = new StyleFormatCondition();
            // The new font is built from the condition's current appearance font with only the
            // style changed. UseFont must be set, or DevExpress ignores the font on the
            // appearance.
            if (fontStyle.HasValue)
            {
                formatStyle.Appearance.Font = new Font(formatStyle.Appearance.Font, fontStyle.Value);
                formatStyle.Appearance.Options.UseFont = true;
            }

            formatStyle.Appearance.ForeColor = foreColor;
            formatStyle.Appearance.Options.UseForeColor = true;

            // The condition compares cell values against Value1 with the given operator. The
            // column is recorded only by name in Tag, and ApplyToRow makes the colour and font
            // cover the whole row.
            formatStyle.Condition = formatCondition;
            formatStyle.Value1 = value;
            formatStyle.Tag = columnName;
            formatStyle.ApplyToRow = true;

            FormatConditions.Add(formatStyle);
        }

        /// <summary>
        /// Ami formátumot beállítjuk annak alkalmazása
        /// </summary>
        /// <param name="baseColumn"></param>
        internal void Apply(GridColumn baseColumn)
        {
            // Order matters: AssignEditor already sets AllowEdit to true for Button, Hyperlink,
            // Text and ColorPicker editors. The editable-list check below can only add to that, so
            // such a column stays editable even when it is not in the editable list.
            AssignFormat(baseColumn);

            AssignEditor(baseColumn);

            if (AllowEditColumn(baseColumn.FieldName))
            {
                baseColumn.OptionsColumn.AllowEdit = true;
            }

            // Find returns the first match, and AddColumnFont admits only one font per column
            // anyway.
            var columnFont = FontColumns.Find(c => c.Item1 == baseColumn.FieldName);
            if (columnFont != null)
            {
                baseColumn.AppearanceCell.Font = columnFont.Item2;
            }

            //extended column
            if (baseColumn is IQGridColumn)
            {
                IQGridColumn extendedColumn = baseColumn as IQGridColumn;

                var textHighlight = HighlightColumns.Find(c => c.Item1 == baseColumn.FieldName);
                if (textHighlight != null)
                {
                    extendedColumn.HighlightText = textHighlight.Item2;
                }

                var columnHeaderEditor = GetHeaderEditor(extendedColumn.FieldName);
                if (columnHeaderEditor != null)
                {
                    extendedColumn.HeaderEditor = columnHeaderEditor.Value;
                }

                // FirstOrDefault takes the earliest text-image entry for the field.
                var textImageColumn = TextImageColumns.FirstOrDefault(t => t.Item1 == extendedColumn.FieldName);
                if (textImageColumn != null)
                {
                    extendedColumn.AddCustomImage( textImageColumn.Item2, textImageColumn.Item3);
                }
            }
        }

        /// <summary>
        /// edit
        /// </summary>
        /// <param name="column"></param>
        private void AssignFormat(GridColumn column)
        {
            // Only the first format registered for the field is used; a column with no entry keeps
            // its existing DisplayFormat.
            var columnMask = FormatColumns.Find(c => c.Item1 == column.FieldName);
            if (columnMask != null)
            {
                switch (columnMask.Item2)
                {
                    // "{0:0} %" rounds to a whole number and appends a percent sign without
                    // scaling. So 12.6 shows as "13 %" and 0.126 as "0 %".
                    case ColumnFormats.Percentage:
                        column.DisplayFormat.FormatType = FormatType.Numeric;
                        column.DisplayFormat.FormatString = "{0:0} %";
                        break;

                    case ColumnFormats.ShortDate:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        // The date and time patterns are read from CurrentCulture when Apply runs,
                        // so a later culture change does not update columns already formatted.
                        column.DisplayFormat.FormatString = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                        break;

                    case ColumnFormats.LongDate:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        column.DisplayFormat.FormatString = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern;
                        break;

                    case ColumnFormats.LongTime:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        column.DisplayFormat.FormatString = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                        break;

                    case ColumnFormats.ShortTime:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        column.DisplayFormat.FormatString = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                        break;

                    case ColumnFormats.LongDateTime:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        // Joins the long date and long time patterns with a space, e.g. under
                        // en-US "dddd, MMMM d, yyyy h:mm:ss tt".
                        column.DisplayFormat.FormatString = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern +
                            " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                        break;

                    case ColumnFormats.ShortDateTime:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        column.DisplayFormat.FormatString = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern +
                            " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                        break;

                    case ColumnFormats.Currency:
                        column.DisplayFormat.FormatType = FormatType.Numeric;
                        // "{0:c}" uses the current culture's currency symbol and decimals, e.g.
                        // 1234.5 becomes "$1,234.50" under en-US.
                        column.DisplayFormat.FormatString = "{0:c}";
                        break;

                    case ColumnFormats.Duration:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        // Treats the value as a date/time and shows only its short time part
                        // through the "t" specifier.
                        column.DisplayFormat.FormatString = "{0:t}";
                        break;

                    case ColumnFormats.DurationHours:
                        column.DisplayFormat.FormatType = FormatType.Numeric;
                        // Two decimals followed by a localised unit text from the string
                        // resources, e.g. 7.5 becomes "7.50 " plus that text.
                        column.DisplayFormat.FormatString = "{0:f2} " + IQResourceManager.StringResources.GetString("WorkAmountText_Multi");
                        break;

                    case ColumnFormats.DurationDay:
                        column.DisplayFormat.FormatType = FormatType.DateTime;
                        // The whole format string comes from the resource, so its placeholders
                        // decide what is shown.
                        column.DisplayFormat.FormatString = IQResourceManager.StringResources.GetString("RATIO_DAYS");
                        break;

                    case ColumnFormats.FileSize:
                        column.DisplayFormat.FormatType = FormatType.Numeric;
                        // The comma just before the end of the format scales the number down by
                        // 1000, not 1024. So 1536000 shows as "1,536 KB" under en-US, and 2048 as
                        // "2 KB".
                        column.DisplayFormat.FormatString = "{0:#,##0,} KB";
                        break;
                }
            }
        }

        /// <summary>
        /// ahol itt megjelenik az oszlopnak a grafikus eleme
        /// </summary>
        /// <param name="column"></param>
        private void AssignEditor(GridColumn column)
        {
            var columnEditor = ColumnEditors.Find(g => g.Item1 == column.FieldName);
            if (columnEditor != null)
            {
                // Any column with an editor gets a fixed width, whatever the editor type.
                column.OptionsColumn.FixedWidth = true;

                switch (columnEditor.Item2)
                {
                    case EditorTypes.Button:
                        // HideTextEditor leaves only the button visible.
                        var buttonEditor = new RepositoryItemButtonEdit
                        {
                            Name = column.FieldName,
                            Tag = columnEditor.Item2,
                            TextEditStyle = TextEditStyles.HideTextEditor
                        };
                        // Buttons[0] is the default button a new RepositoryItemButtonEdit creates.
                        // Its Tag carries the field name, so the clicked button itself tells which
                        // column it belongs to.
                        buttonEditor.Buttons[0].Tag = column.FieldName;
                        buttonEditor.Buttons[0].Appearance.BackColor = Color.Transparent;
                        // A new repository item is created on each call, so applying twice
                        // replaces the editor rather than reusing it.
                        column.ColumnEdit = buttonEditor;
                        column.OptionsColumn.AllowEdit = true;
                        break;

                    case EditorTypes.Hyperlink:
                        var linkEditor = new RepositoryItemHyperLinkEdit();
                        column.ColumnEdit = linkEditor;
                        column.OptionsColumn.AllowEdit = true;
                        break;

                    case EditorTypes.Text:
                        var textEditor = new RepositoryItemTextEdit();
                        column.ColumnEdit = textEditor;
                        column.OptionsColumn.AllowEdit = true;
                        break;

                    case EditorTypes.ColorPicker:
                        var colorPickerEditor = new RepositoryItemColorPickEdit()
                        {
                            Name = column.FieldName,
                            Tag = columnEditor.Item2,
                            TextEditStyle = TextEditStyles.HideTextEditor,
                            ColorAlignment = DevExpress.Utils.HorzAlignment.Center
                        };
                        column.ColumnEdit = colorPickerEditor;
                        column.OptionsColumn.AllowEdit = true;
                        break;

                    case EditorTypes.ImageCheck:
                        var opt = new RepositoryItemCheckEdit()
                        {
                            Name = column.FieldName
                        };
                        // Image resource names are built from the field name, e.g. field "Active"
                        // looks up "Active_PictureChecked" and "Active_PictureUnchecked". The
                        // UserDefined check style makes the editor draw those images.
                        opt.PictureChecked = IQResourceManager.ImagesResources.GetScaledImage(column.FieldName + "_PictureChecked");
                        opt.PictureUnchecked = IQResourceManager.ImagesResources.GetScaledImage(column.FieldName + "_PictureUnchecked");
                        opt.CheckStyle = CheckStyles.UserDefined;
                        // Unlike the other editor types, this one does not set AllowEdit, so the
                        // column is editable only when it is made so elsewhere, for example
                        // through AddEditableColumn.
                        column.ColumnEdit = opt;
                        break;
                }
            }
        }

        /// <summary>
        /// Ha van a column akkor annak betűtípusa, ellenkező esetben null
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        internal Font GetColumnFont(string columnName)
        {
            // SingleOrDefault finds at most one match because AddColumnFont keeps one font per
            // column; the result is null when none is set.
            var font = FontColumns.SingleOrDefault(c => c.Item1 == columnName);
            if (font != null)
            {
                return font.Item2;
            }
            return null;
        }

        /// <summary>
        /// A Header editor
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        internal EditorTypes? GetHeaderEditor(string columnName)
        {
            // Returns null when the column has no header editor. AddEditorHeader does not
            // deduplicate, so two entries for the same column make SingleOrDefault throw
            // InvalidOperationException.
            var font = HeaderEditor.SingleOrDefault(c => c.Item1 == columnName);
            if (font != null)
            {
                return font.Item2;
            }
            return null;
        }

        /// <summary>
        /// Szerkeszthető e ez az oszlop
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        internal bool AllowEditColumn(string fieldName)
        {
            // Exact, case-sensitive match on the field name, with no null check on the argument.
            return EditableColumns.Contains(fieldName);
        }
    }
}
