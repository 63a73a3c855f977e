using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// Links a budget position template to an employee group.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(BudgetPositionTemplateGroup))]
    public class BudgetPositionTemplateGroup : GarraToBusinessObject
    {
        private Guid _budgetPositionTemplateGroupId;
        private Guid _budgetPositionTemplateId;
        private Guid _groupId;

        [ColumnInfo(true, false)]
        [FieldName("_budgetPositionTemplateGroupId")]
        public Guid BudgetPositionTemplateGroupId
        {
            get { return _budgetPositionTemplateGroupId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false)]
        [FieldName("_budgetPositionTemplateId")]
        public Guid BudgetPositionTemplateId
        {
            get { return _budgetPositionTemplateId; }
            set { _budgetPositionTemplateId = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_groupId")]
        public Guid GroupId
        {
            get { return _groupId; }
            set { _groupId = value; }
        }
    }
}
