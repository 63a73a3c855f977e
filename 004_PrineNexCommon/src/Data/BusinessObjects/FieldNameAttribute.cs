using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    /// <summary>
    /// Задает имя для привязки к свойству вида GetField
    /// </summary>
    public class FieldNameAttribute : Attribute
    {
        /// <summary>
        /// Read by MemberMetaData.Field to locate the instance field behind a property.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Имя поля, которое будет возвращать свойство
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя поля для привязки свойства</param>
        public FieldNameAttribute(string name)
        {
            // An empty name throws, so Name is never null or empty.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name is null or empty");
            }
            _name = name;
        }
    }
}
