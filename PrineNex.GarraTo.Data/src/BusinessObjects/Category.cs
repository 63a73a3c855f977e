using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A project category.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(Category))]
    public class Category : GarraToBusinessObject
    {
        private Guid _categoryId;
        private string _name;

        [ColumnInfo(true, false)]
        [FieldName("_categoryId")]
        public Guid CategoryId
        {
            get { return _categoryId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
