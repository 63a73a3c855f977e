/*
 * Holds per-column layout settings for a Gantt chart view, keyed by column name. It records which
 * columns are shown by default (with an optional width), which are ignored or editable, and any
 * format string or text alignment. Callers register columns through the Add… methods, and the
 * internal getters answer lookups with a fallback when a name was never registered. The order of
 * AddDefaultColumn calls is kept and exposed through GetDefaultIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    [Serializable]
    public class IQGanttChartViewDefaultLayout
    {
        #region Fields
        /// <summary>
        /// Each list is created lazily by its property on first access, so a field stays null until
        /// something touches it.
        /// </summary>
        List<Tuple<string, System.Drawing.StringAlignment>> _alignmentColumns;
        List<Tuple<string, string>> _formatColumns;
        List<Tuple<string, int>> _defaultColumns;
        List<string> _ignoreColumns;
        List<string> _editableColumns;
        #endregion

        #region Properties
        List<Tuple<string, System.Drawing.StringAlignment>> AlignmentColumns
        {
            get
            {
                if (_alignmentColumns == null)
                {
                    _alignmentColumns = new List<Tuple<string, System.Drawing.StringAlignment>>();
                }
                return _alignmentColumns;
            }
        }

        List<Tuple<string, string>> FormatColumns
        {
            get
            {
                if (_formatColumns == null)
                {
                    _formatColumns = new List<Tuple<string, string>>();
                }
                return _formatColumns;
            }
        }

        List<Tuple<string, int>> DefaultColumns
        {
            get
            {
                if (_defaultColumns == null)
                {
                    _defaultColumns = new List<Tuple<string, int>>();
                }
                return _defaultColumns;
            }
        }

        List<string> IgnoreColumns
        {
            get
            {
                if (_ignoreColumns == null)
                {
                    _ignoreColumns = new List<string>();
                }
                return _ignoreColumns;
            }
        }

        List<string> EditableColumns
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
        #endregion

        #region Methods
        /// <summary>
        /// No Add… method checks for duplicates. Lookups take the first entry with a matching name,
        /// so a later entry for the same name is never returned.
        /// </summary>
        public void AddIgnoreColumn(string columnName)
        {
            this.IgnoreColumns.Add(columnName);
        }

        public void AddDefaultColumn(string columnName)
        {
            // Width -1 marks a default column without an explicit width, distinct from the 0 that
            // GetDefaultWidth returns for a name that is not registered at all.
            AddDefaultColumn(columnName, -1);
        }

        public void AddAlignmentColumn(string columnName, System.Drawing.StringAlignment alignment)
        {
            var column = new Tuple<string, System.Drawing.StringAlignment>(columnName, alignment);
            this.AlignmentColumns.Add(column);
        }

        public void AddFormatColumn(string columnName, string format)
        {
            var column = new Tuple<string, string>(columnName, format);
            this.FormatColumns.Add(column);
        }

        public void AddDefaultColumn(string columnName, int width)
        {
            var column = new Tuple<string, int>(columnName, width);
            this.DefaultColumns.Add(column);
        }

        public void AddEditableColumn(string columnName)
        {
            this.EditableColumns.Add(columnName);
        }

        internal List<string> GetDefaultColumns()
        {
            // Returns a new list of names in insertion order; GetDefaultColumnNames below produces
            // the same result publicly.
            return DefaultColumns.Select(column => column.Item1).ToList();
        }

        public List<string> GetIgnoreColumns()
        {
            // Returns the internal list itself rather than a copy, so a caller's changes to it
            // alter what IsIgnoreColumn reports.
            return IgnoreColumns;
        }

        public List<string> GetDefaultColumnNames()
        {
            return this.DefaultColumns.Select(column => column.Item1).ToList();
        }

        internal bool IsDefaultColumn(string columnName)
        {
            // Names are compared with ordinal, case-sensitive string equality. FirstOrDefault
            // yields null when nothing matches, because Tuple is a reference type.
            return DefaultColumns.Where(column => column.Item1 == columnName).FirstOrDefault() != null;
        }

        internal bool IsIgnoreColumn(string columnName)
        {
            return IgnoreColumns.Contains(columnName);
        }

        internal bool IsEditableColumn(string columnName)
        {
            return EditableColumns.Contains(columnName);
        }

        internal int GetDefaultWidth(string columnName)
        {
            // After AddDefaultColumn("Name") and AddDefaultColumn("Start", 80), "Start" gives 80,
            // "Name" gives -1, and an unknown column gives 0.
            var column = DefaultColumns.Where(col => col.Item1 == columnName).FirstOrDefault();
            if (column != null)
            {
                return column.Item2;
            }

            return 0;
        }

        internal string GetFormat(string columnName)
        {
            var column = FormatColumns.Where(col => col.Item1 == columnName).FirstOrDefault();
            if (column != null)
            {
                return column.Item2;
            }
            // Names with no registered format get an empty format string.
            return string.Empty;
        }

        internal System.Drawing.StringAlignment GetAlignment(string columnName)
        {
            var column = AlignmentColumns.Where(col => col.Item1 == columnName).FirstOrDefault();
            if (column != null)
            {
                return column.Item2;
            }
            // Columns without an alignment entry fall back to Near.
            return System.Drawing.StringAlignment.Near;
        }

        internal int GetDefaultIndex(string columnName)
        {
            // The index follows the order in which columns were added as defaults; -1 means the
            // name is not a default column.
            for (int i = 0; i < DefaultColumns.Count; i++)
            {
                if (DefaultColumns[i].Item1 == columnName)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }
}
