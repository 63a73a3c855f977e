// Stand-in for the ILOG licence provider (no served package provides it). The vendor's key check
// cannot be had, so this provider grants no licence: whatever key the licence context holds, or none,
// the licensed type is refused.
using System;
using System.ComponentModel;

namespace ILOG.Views.Internal
{
    /// <summary>
    /// The licence provider of the ILOG controls; it refuses every licence.
    /// </summary>
    public class ILOGWinFormsLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            string key = context != null ? context.GetSavedLicenseKey(type, null) : null;
            if (allowExceptions)
            {
                string reason = key == null
                    ? "No licence key was found for " + type.FullName + "."
                    : "The licence key for " + type.FullName + " is not valid.";
                throw new LicenseException(type, instance, reason);
            }
            return null;
        }
    }
}
