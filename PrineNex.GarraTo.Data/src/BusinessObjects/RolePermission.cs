using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// The rights of one role type.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(RolePermission))]
    public class RolePermission : GarraToBusinessObject
    {
        private Guid _rolePermissionId;
        private short _roleType;
        private bool _projectRead;
        private bool _projectModify;
        private bool _projectDelete;
        private bool _projectLock;
        private bool _contactModify;
        private bool _manageAccess;
        private bool _planningAccess;
        private bool _documentAccess;
        private bool _budgetAccess;
        private bool _reportRead;
        private bool _manageModify;
        private bool _planningModify;
        private bool _documentModify;
        private bool _budgetModify;
        private bool _actionAccess;
        private bool _actionModify;

        [ColumnInfo(true, false)]
        [FieldName("_rolePermissionId")]
        public Guid RolePermissionId
        {
            get { return _rolePermissionId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false)]
        [FieldName("_roleType")]
        public short RoleType
        {
            get { return _roleType; }
            set { _roleType = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_projectRead")]
        public bool ProjectRead
        {
            get { return _projectRead; }
            set { _projectRead = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_projectModify")]
        public bool ProjectModify
        {
            get { return _projectModify; }
            set { _projectModify = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_projectDelete")]
        public bool ProjectDelete
        {
            get { return _projectDelete; }
            set { _projectDelete = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_projectLock")]
        public bool ProjectLock
        {
            get { return _projectLock; }
            set { _projectLock = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_contactModify")]
        public bool ContactModify
        {
            get { return _contactModify; }
            set { _contactModify = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_manageAccess")]
        public bool ManageAccess
        {
            get { return _manageAccess; }
            set { _manageAccess = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_planningAccess")]
        public bool PlanningAccess
        {
            get { return _planningAccess; }
            set { _planningAccess = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_documentAccess")]
        public bool DocumentAccess
        {
            get { return _documentAccess; }
            set { _documentAccess = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_budgetAccess")]
        public bool BudgetAccess
        {
            get { return _budgetAccess; }
            set { _budgetAccess = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_reportRead")]
        public bool ReportRead
        {
            get { return _reportRead; }
            set { _reportRead = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_manageModify")]
        public bool ManageModify
        {
            get { return _manageModify; }
            set { _manageModify = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_planningModify")]
        public bool PlanningModify
        {
            get { return _planningModify; }
            set { _planningModify = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_documentModify")]
        public bool DocumentModify
        {
            get { return _documentModify; }
            set { _documentModify = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_budgetModify")]
        public bool BudgetModify
        {
            get { return _budgetModify; }
            set { _budgetModify = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_actionAccess")]
        public bool ActionAccess
        {
            get { return _actionAccess; }
            set { _actionAccess = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_actionModify")]
        public bool ActionModify
        {
            get { return _actionModify; }
            set { _actionModify = value; }
        }
    }
}
