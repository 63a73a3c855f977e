using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// An employee group with its default prices.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(Group))]
    public class Group : GarraToBusinessObject
    {
        private Guid _groupId;
        private string _name;
        private double _purchasePrice;
        private double _dispositionPrice;
        private int _ordinalPosition;

        [ColumnInfo(true, false)]
        [FieldName("_groupId")]
        public Guid GroupId
        {
            get { return _groupId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_purchasePrice")]
        public double PurchasePrice
        {
            get { return _purchasePrice; }
            set { _purchasePrice = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_dispositionPrice")]
        public double DispositionPrice
        {
            get { return _dispositionPrice; }
            set { _dispositionPrice = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_ordinalPosition")]
        public int OrdinalPosition
        {
            get { return _ordinalPosition; }
            set { _ordinalPosition = value; }
        }
    }
}
