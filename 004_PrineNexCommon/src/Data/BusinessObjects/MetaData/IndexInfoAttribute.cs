using System;
using System.Collections.Generic;

namespace PrineNex.Common.Data.BusinessObjects.MetaData
{
    /// <summary>
    /// Указывает на индексированный столбец в таблице базы данные
    /// </summary>
    public class IndexInfoAttribute : Attribute
    {
        /// <summary>
        /// Использует указанный столбец в качестве индексированого
        /// </summary>
        /// <param name="indexColumn">Имя столбца прим. "Name"</param>
        /// <param name="includeColumns">Имена столбцов которые нужно включить в индекс прим. "LastName", "Code".</param>
        public IndexInfoAttribute(string indexColumn, params string[] includeColumns)
        {
            // includeColumns may be empty, in which case the index has only IndexColumn.
            IndexColumn = indexColumn;
            IncludeColumns = includeColumns;
        }

        /// <summary>
        /// Включить эти столбцы в индексированый столбец
        /// </summary>
        public IEnumerable<string> IncludeColumns { get; private set; }

        /// <summary>
        /// Имя индексированного столбца
        /// </summary>
        public string IndexColumn { get; private set; }
    }

    /// <summary>
    /// Указывает на индексированный столбец в таблице базы данные, для кеширования 1-го уровня
    /// </summary>
    public class IndexInfo1Attribute : IndexInfoAttribute
    {
        /// <summary>
        /// Same data as the base; only the attribute type distinguishes the first cache level.
        /// </summary>
        public IndexInfo1Attribute(string indexColumn, params string[] includeColumns)
            : base(indexColumn, includeColumns)
        { }
    }

    /// <summary>
    /// Указывает на индексированный столбец в таблице базы данные, для кеширования 2-го уровня
    /// </summary>
    public class IndexInfo2Attribute : IndexInfoAttribute
    {
        public IndexInfo2Attribute(string indexColumn, params string[] includeColumns)
            : base(indexColumn, includeColumns)
        { }
    }

    /// <summary>
    ///  Позваляет определить уникальность столбца
    /// </summary>
    public class UniqueIndexInfoAttribute : IndexInfoAttribute
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса, чтобы указать, что свойство уникально
        /// </summary>
        /// <param name="indexColumn">Имя столбца прим. "Name"</param>
        public UniqueIndexInfoAttribute(string indexColumn) : base(indexColumn, new string[0]) { }
    }
}
