/*
 * Collects a grid's default column layout, keyed by column path strings. It records which columns
 * appear, in what order, with what width and fixed-width flag, which are hidden, which wrap, and
 * each column's initial sort direction. Each backing list is created lazily by its property on
 * first use, so the raw fields stay null until something touches them. The Add methods fill the
 * lists, and the query methods (index, width, fixed flag, direction) scan them by exact,
 * case-sensitive name. A query returns the first match, or -1, false or null when the name is
 * absent. Clone copies all four lists, so the copy can be changed without altering this instance's
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrineNex.Common.Controls;

namespace PrineNex.Common.Windows.Controls.Grid
{
    [Serializable]
    public class IQDataGridViewDefaultLayout
    {
        /// <summary>
        /// Each entry is (column name, width, fixed width), and list position is the default
        /// display order. Duplicate names are not rejected, so lookups see only the first entry for
        /// a name.
        /// </summary>
        private List<Tuple<string, int, bool>> _defaultColumns;

        private List<string> _ignoreColumns;

        private List<string> _wrapableColumns;
        /// <summary>
        /// Protected so derived layouts can reach it directly, but it stays null until
        /// DefaultDirection is first read; going through the property avoids working on a null
        /// list.
        /// </summary>
        protected List<Tuple<string, DirectionTypes>> _defaultDirection;

        /// <summary>
        /// Ez a sorrend, deinicójú elsődleges. Column elérési útjaval. Pl.: ApplicantName.CompanyNAme
        /// </summary>
        private List<Tuple<string, int, bool>> DefaultColumns
        {
            get
            {
                if (_defaultColumns == null)
                {
                    _defaultColumns = new List<Tuple<string, int, bool>>();
                }
                return _defaultColumns;
            }
        }

        /// <summary>
        /// A letiltott oszlopok
        /// </summary>
        private List<string> IgnoreColumns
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

        /// <summary>
        /// Ahol körbe törik
        /// </summary>
        private List<string> WrapableColumns
        {
            get
            {
                if (_wrapableColumns == null)
                {
                    _wrapableColumns = new List<string>();
                }
                return _wrapableColumns;
            }
        }

        /// <summary>
        /// Ez a grid első betöltéskori irány
        /// </summary>
        internal List<Tuple<string, DirectionTypes>> DefaultDirection
        {
            get
            {
                if (_defaultDirection == null)
                {
                    _defaultDirection = new List<Tuple<string, DirectionTypes>>();
                }
                return _defaultDirection;
            }
        }

        /// <summary>
        /// Rendszer alapértelmezett
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="direction"></param>
        public void AddDefaultDirection(string columnName, DirectionTypes direction)
        {
            // Duplicates are kept, and GetDefaultDirection returns the earliest entry for a name,
            // so a later call for the same column has no effect on lookups.
            DefaultDirection.Add(new Tuple<string, DirectionTypes>(columnName,direction));
        }

        /// <summary>
        /// Körbe törhető oszlop
        /// </summary>
        /// <param name="columnName"></param>
        public void AddWrapableColumn(string columnName)
        {
            WrapableColumns.Add(columnName);
        }

        /// <summary>
        /// kivétel
        /// </summary>
        /// <param name="columnName"></param>
        public void AddIgnoreColumn(string columnName)
        {
            // The Contains check keeps each name at most once, which lets RemoveIgnoreColumn clear
            // a name with a single Remove.
            if (!IgnoreColumns.Contains(columnName))
            {
                IgnoreColumns.Add(columnName);
            }
        }

        /// <summary>
        /// Default oszlopok
        /// </summary>
        /// <param name="columnName"></param>
        public void AddDefaultColumn(string columnName)
        {
            // Width -1 is stored when no width is given, and GetDefaultWidth multiplies it by the
            // scale factor like any other width.
            AddDefaultColumn(columnName, -1);
        }

        /// <summary>
        /// Default oszlopok
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="width"></param>
        public void AddDefaultColumn(string columnName, int width)
        {
            AddDefaultColumn(columnName, width, false);
        }

        /// <summary>
        /// Default oszlopok
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="width"></param>
        /// <param name="fixedWidth"></param>
        public void AddDefaultColumn(string columnName, int width, bool fixedWidth)
        {
            Tuple<string, int, bool> nameWidthTpl = new Tuple<string, int, bool>(columnName, width, fixedWidth);
            DefaultColumns.Add(nameWidthTpl);
        }

        /// <summary>
        /// Azok lesznek letiltva amik ott vannak
        /// </summary>
        /// <returns></returns>
        public List<string> GetIgnoreColumns()
        {
            // Returns the live list, not a copy, so changes a caller makes to it change this
            // layout's ignore set.
            return IgnoreColumns;
        }

        /// <summary>
        /// A default oszlopok nevei
        /// </summary>
        /// <returns></returns>
        public List<string> GetDefaultColumnNames()
        {
            // Names come out in insertion order, which is the same order GetDefaultIndex reports,
            // duplicates included.
            return DefaultColumns.Select(column => column.Item1).ToList();
        }

        /// <summary>
        /// Default oszlop-e
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultColumn(string columnName)
        {
            return DefaultColumns.Find(column => column.Item1 == columnName) != null;
        }

        /// <summary>
        /// Letiltott oszlop-e
        /// </summary>
        /// <returns></returns>
        public bool IsIgnoreColumn(string columnName)
        {
            return IgnoreColumns.Contains(columnName);
        }

        public int GetDefaultWidth(string columnName)
        {
            Tuple<string, int, bool> defaultColumn = DefaultColumns.Find(column => column.Item1 == columnName);

            if (defaultColumn != null)
            {
                // The stored width is multiplied by ControlHelper.ScaleFactorWidth and rounded
                // with Math.Round's default to-even rule. For example, 100 × 1.25 = 125, and 90 ×
                // 1.25 = 112.5 becomes 112.
                return (int) Math.Round(defaultColumn.Item2*ControlHelper.ScaleFactorWidth);
            }

            // -1 means the column has no default entry.
            return -1;
        }

        /// <summary>
        /// Rögzített szélességű-e az oszlop
        /// </summary>
        /// <param name="columnName"></param>
        internal bool IsFixedColumn(string columnName)
        {
            Tuple<string, int, bool> defaultColumn = DefaultColumns.Find(column => column.Item1 == columnName);

            // False both when the column is absent and when its first entry was added without the
            // fixed flag.
            return defaultColumn != null && defaultColumn.Item3;
        }

        /// <summary>
        /// Az új index ennek az oszlopnak
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public int GetDefaultIndex(string columnName)
        {
            // Returns the position of the first entry with this name, so the index follows the
            // order of the AddDefaultColumn calls.
            for (int i = 0; i < DefaultColumns.Count; i++)
            {
                if (DefaultColumns[i].Item1 == columnName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Az oszlop alapértelmezett irényba állítása
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        internal DirectionTypes? GetDefaultDirection(string columnName)
        {
            Tuple<string, DirectionTypes> defaultColumn = DefaultDirection.Find(g => g.Item1 == columnName);

            // The cast yields null for a column without a default direction, letting callers tell
            // "not set" apart from any enum value.
            return defaultColumn != null ? defaultColumn.Item2 : (DirectionTypes?) null;
        }

        /// <summary>
        /// Klonozás...
        /// </summary>
        /// <returns></returns>
        public IQDataGridViewDefaultLayout Clone()
        {
            // The new lists hold the same tuples, which are immutable, so later Add, Remove or
            // Clear calls on either object do not reach the other.
            return new IQDataGridViewDefaultLayout()
            {
                _defaultColumns = new List<Tuple<string, int, bool>>(DefaultColumns),
                _defaultDirection = new List<Tuple<string, DirectionTypes>>(DefaultDirection),
                _ignoreColumns = new List<string>(IgnoreColumns),
                _wrapableColumns = new List<string>(WrapableColumns)
            };
        }

        /// <summary>
        /// oszlopok törlése
        /// </summary>
        public void ClearDefaultColumns()
        {
            // Only the column list is emptied; ignore, wrap and direction entries stay.
            DefaultColumns.Clear();
        }

        public void RemoveIgnoreColumn(string name)
        {
            // Since AddIgnoreColumn stores each name once, one Remove takes the name out
            // completely; absent names are skipped.
            if (IgnoreColumns.Contains(name))
            {
                IgnoreColumns.Remove(name);
            }
        }
    }

}
