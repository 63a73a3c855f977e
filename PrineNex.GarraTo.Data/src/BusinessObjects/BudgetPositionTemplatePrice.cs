using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A price per unit of a budget position template.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(BudgetPositionTemplatePrice))]
    public class BudgetPositionTemplatePrice : GarraToBusinessObject
    {
        private Guid _budgetPositionTemplatePriceId;
        private Guid _budgetPositionTemplateId;
        private string _unit;
        private double _purchasePricePerUnit;
        private double _dispositionPricePerUnit;

        [ColumnInfo(true, false)]
        [FieldName("_budgetPositionTemplatePriceId")]
        public Guid BudgetPositionTemplatePriceId
        {
            get { return _budgetPositionTemplatePriceId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false)]
        [FieldName("_budgetPositionTemplateId")]
        public Guid BudgetPositionTemplateId
        {
            get { return _budgetPositionTemplateId; }
            set { _budgetPositionTemplateId = value; }
        }

        [ColumnInfo(false, false, 50)]
        [FieldName("_unit")]
        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_purchasePricePerUnit")]
        public double PurchasePricePerUnit
        {
            get { return _purchasePricePerUnit; }
            set { _purchasePricePerUnit = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_dispositionPricePerUnit")]
        public double DispositionPricePerUnit
        {
            get { return _dispositionPricePerUnit; }
            set { _dispositionPricePerUnit = value; }
        }
    }
}
