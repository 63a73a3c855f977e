using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A licence key of the installation. Keys are stored as given; whether a key is valid is
    /// decided elsewhere.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(MasterLicense))]
    public class MasterLicense : GarraToBusinessObject
    {
        private Guid _masterLicenseId;
        private string _licenseKey;

        public MasterLicense()
        {
        }

        public MasterLicense(string licenseKey)
        {
            _licenseKey = licenseKey;
        }

        /// <summary>
        /// A loader on the setup database (DataBaseConfiguration).
        /// </summary>
        public static BusinessObjectLoader<MasterLicense> GetLoader()
        {
            return new BusinessObjectLoader<MasterLicense>();
        }

        [ColumnInfo(true, false)]
        [FieldName("_masterLicenseId")]
        public Guid MasterLicenseId
        {
            get { return _masterLicenseId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_licenseKey")]
        public string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }
    }
}
