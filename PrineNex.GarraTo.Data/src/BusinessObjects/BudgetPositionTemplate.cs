using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A template for budget positions.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(BudgetPositionTemplate))]
    public class BudgetPositionTemplate : GarraToBusinessObject
    {
        private Guid _budgetPositionTemplateId;
        private string _shortDescription;
        private string _longDescription;
        private double _quantity;

        [ColumnInfo(true, false)]
        [FieldName("_budgetPositionTemplateId")]
        public Guid BudgetPositionTemplateId
        {
            get { return _budgetPositionTemplateId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_shortDescription")]
        public string ShortDescription
        {
            get { return _shortDescription; }
            set { _shortDescription = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_longDescription")]
        public string LongDescription
        {
            get { return _longDescription; }
            set { _longDescription = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_quantity")]
        public double Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
    }
}
