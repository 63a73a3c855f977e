using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Устанавливает для свойства, представляющего зависимый бизнес-объект, 
    /// тип данных и имя ассоциированной с ним таблицы
    /// </summary>
    public class ExpandTableNameAttribute : Attribute
    {
        /// <summary>
        /// Both fields are set and checked once in the constructor and never change.
        /// </summary>
        private readonly string _expandTableName;
        private readonly Type _expandType;

        /// <summary>
        /// Имя ассоциированной с зависимым бизнес-объектом таблицы 
        /// </summary>
        public string ExpandTableName
        {
            get { return _expandTableName; }
        }

        /// <summary>
        /// Тип данных зависиомго бизнес-объекта
        /// </summary>
        public Type ExpandType
        {
            get { return _expandType; }
        }

        /// <summary>
        ///Конструктор 
        /// </summary>
        /// <param name="expandTableName">Имя ассоциированной с зависимым бизнес-объектом таблицы</param>
        /// <param name="expandType">Тип данных зависиомго бизнес-объекта</param>
        public ExpandTableNameAttribute(string expandTableName, Type expandType)
        {
            // Both arguments are required. A null type still throws ArgumentException rather than
            // ArgumentNullException.
            if (string.IsNullOrEmpty(expandTableName))
            {
                throw new ArgumentException("expandTableName is null or empty");
            }
            if (expandType == null)
            {
                throw new ArgumentException("expandType is null or empty");
            }

            _expandTableName = expandTableName;
            _expandType = expandType;
        }
    }
}
