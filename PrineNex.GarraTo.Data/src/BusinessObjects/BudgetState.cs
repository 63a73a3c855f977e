using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A state of a budget position.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(BudgetState))]
    public class BudgetState : GarraToBusinessObject
    {
        private Guid _budgetStateId;
        private string _name;

        [ColumnInfo(true, false)]
        [FieldName("_budgetStateId")]
        public Guid BudgetStateId
        {
            get { return _budgetStateId; }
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
