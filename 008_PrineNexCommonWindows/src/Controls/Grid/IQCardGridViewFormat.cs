/*
 * Extends the grid view format with a list of column-name and cursor pairs, and adds a Clone that
 * copies the format's lists into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public class IQCardGridViewFormat : IQDataGridViewFormat
    {
        /// <summary>
        /// Each list is a new List holding the same elements. Adding or removing in the clone
        /// therefore leaves the original alone, while the Font, Cursor and condition objects stay
        /// shared. Reading CursorColumns here creates an empty list on the original if none
        /// existed.
        /// </summary>
        public IQCardGridViewFormat Clone()
        {
            return new IQCardGridViewFormat()
            {
                _columnEditors = new List<Tuple<string, EditorTypes>>(this.ColumnEditors),
                _fontColumns = new List<Tuple<string, Font>>(FontColumns),
                _formatColumns = new List<Tuple<string, ColumnFormats>>(FormatColumns),
                _formatConditions = new List<DevExpress.XtraGrid.StyleFormatCondition>(FormatConditions),
                _highlightColumns = new List<Tuple<string, string>>(HighlightColumns),
                _categoryColumn = this.CategoryColumn,
                _cursorColumns = new List<Tuple<string,Cursor>>(CursorColumns)
            };
        }

        private List<Tuple<string, Cursor>> _cursorColumns = null;
        public List<Tuple<string, Cursor>> CursorColumns
        {
            get
            {
                if (_cursorColumns == null)
                {
                    _cursorColumns = new List<Tuple<string, Cursor>>();
                }
                return _cursorColumns;
            }
        }

        /// <summary>
        /// Entries are appended without checking for an existing column name, so duplicates are
        /// kept.
        /// </summary>
        public void AddCursorColumn(string columnName, Cursor cursor)
        {
            CursorColumns.Add(new Tuple<string, Cursor>(columnName, cursor));
        }
    }
}
