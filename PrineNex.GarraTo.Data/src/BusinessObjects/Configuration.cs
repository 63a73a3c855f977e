using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// One key/value setting of the installation; values are text.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(Configuration))]
    public class Configuration : GarraToBusinessObject
    {
        private Guid _configurationId;
        private string _key;
        private string _value;

        [ColumnInfo(true, false)]
        [FieldName("_configurationId")]
        public Guid ConfigurationId
        {
            get { return _configurationId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_key")]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
