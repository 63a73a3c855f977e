using System;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// Base of the GarraTo business objects: each row is keyed by a Guid, and a new object gets a
    /// fresh key that SetPrimaryKeyValue may replace. The rows here are not lockable.
    /// </summary>
    [Serializable]
    public abstract class GarraToBusinessObject : BusinessObject
    {
        protected GarraToBusinessObject()
        {
            SetPrimaryKeyValue(Guid.NewGuid());
        }

        protected override void LockObject()
        {
        }

        protected override void UnlockObject()
        {
        }
    }
}
