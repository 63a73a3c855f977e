/*
 * Maps directory entries wrapped as AdEntry onto OutlookContact in two ways. ToOutlookContact
 * copies the first values of fixed attributes and can apply display-name and address fallbacks.
 * OutlookContactMapping builds a reusable property-to-attribute mapping. QueryGlobalAddressList
 * uses that mapping both to choose which attributes to load and to map results back.
 */
using System;
using System.DirectoryServices;
using System.Linq;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Domain
{
    public static class AdEntryConverter
    {

        /// <summary>
        /// Helper to get an outlook contact from a LDAP AdEntry
        /// </summary>
        public static OutlookContact ToOutlookContact(AdEntry entry,bool fullMapping)
        {
            // Without fullMapping, DisplayName stays the CNAME value and Address stays the
            // X400ADDRESS value as read. Type is "EX" in both modes.
            var oc = new OutlookContact();

            oc.CompanyName = entry.GetFirstValue<string>(ADProperty.COMPANY);
            oc.Country = entry.GetFirstValue<string>(ADProperty.COUNTRY);
            oc.Department = entry.GetFirstValue<string>(ADProperty.DEPARTMENT);
            oc.DisplayName = entry.GetFirstValue<string>(ADProperty.CNAME);
            oc.Email = entry.GetFirstValue<string>(ADProperty.EMAIL);
            oc.Fax = entry.GetFirstValue<string>(ADProperty.FAX);
            oc.FirstName = entry.GetFirstValue<string>(ADProperty.FIRSTNAME);
            oc.Initials = entry.GetFirstValue<string>(ADProperty.INITIALS);
            oc.LastName = entry.GetFirstValue<string>(ADProperty.LASTNAME);
            oc.Location = entry.GetFirstValue<string>(ADProperty.LOCATION);
            oc.Mobile = entry.GetFirstValue<string>(ADProperty.MOBILE);
            oc.Name = entry.GetFirstValue<string>(ADProperty.CNAME);
            oc.Notes = entry.GetFirstValue<string>(ADProperty.NOTES);
            oc.Pager = entry.GetFirstValue<string>(ADProperty.PAGER);
            oc.Phone = entry.GetFirstValue<string>(ADProperty.PHONE);
            oc.Sid = entry.GetFirstValue<string>(ADProperty.SID);
            oc.Street = entry.GetFirstValue<string>(ADProperty.STREET);
            oc.Title = entry.GetFirstValue<string>(ADProperty.TITLE);
            oc.Zip = entry.GetFirstValue<string>(ADProperty.ZIP);
            oc.Address = entry.GetFirstValue<string>(ADProperty.X400ADDRESS);

            // Full mapping runs in this order. An empty name falls back to the account name, and
            // an empty address falls back to the email. A display name attribute then replaces
            // DisplayName, with the user principal name appended in parentheses when present; for
            // example, "Sales" and "u1" give "Sales (u1)". Without a display name, DisplayName is
            // prefixed with the local machine name and wrapped after a Fullname value if one
            // exists.
            if (fullMapping)
            {
                if (string.IsNullOrEmpty(oc.DisplayName))
                {
                    oc.DisplayName = entry.GetFirstValue<string>(ADProperty.SAMACCOUNT);
                }
                if (string.IsNullOrEmpty(oc.Address))
                {
                    oc.Address = oc.Email;
                }

                string sDisplayName = entry.GetFirstValue<string>(ADProperty.DISPLAYNAME);
                // These checks test for null only, so an empty display name value still replaces
                // the earlier one.
                if (sDisplayName != null)
                {
                    oc.DisplayName = sDisplayName;
                    // userPrincipalName and Fullname are read by literal attribute name rather
                    // than through ADProperty.
                    string sPrincipalName = entry.GetFirstValue<string>("userPrincipalName");
                    if (sPrincipalName != null)
                    {
                        oc.DisplayName = oc.DisplayName + " (" + sPrincipalName + ")";
                    }
                }
                else
                {
                    oc.DisplayName = Environment.MachineName + @"\" + oc.DisplayName;
                    string sFullName = entry.GetFirstValue<string>("Fullname");
                    if (sFullName != null)
                    {
                        oc.DisplayName = sFullName + " (" + oc.DisplayName + ")";
                    }
                }
            }

            //Set the right Type, this could be overriden later
            oc.Type = "EX";

            return oc;
        }




        /// <summary>
        /// Each call builds a new mapping object. Name and DisplayName are both bound to CNAME, and
        /// none of the display-name fallbacks of ToOutlookContact are part of this mapping.
        /// </summary>
        public static AdObjectMapping<OutlookContact> OutlookContactMapping()
        {
            AdObjectMapping<OutlookContact> mapping = new AdObjectMapping<OutlookContact>();

            mapping.AddMapping(k => k.Name, ADProperty.CNAME);
            mapping.AddMapping(k => k.CompanyName, ADProperty.COMPANY);
            mapping.AddMapping(k => k.Country, ADProperty.COUNTRY);
            mapping.AddMapping(k => k.Department, ADProperty.DEPARTMENT);
            mapping.AddMapping(k => k.DisplayName, ADProperty.CNAME);
            mapping.AddMapping(k => k.Email, ADProperty.EMAIL);
            mapping.AddMapping(k => k.Fax, ADProperty.FAX);
            mapping.AddMapping(k => k.FirstName, ADProperty.FIRSTNAME);
            mapping.AddMapping(k => k.Initials, ADProperty.INITIALS);
            mapping.AddMapping(k => k.LastName, ADProperty.LASTNAME);
            mapping.AddMapping(k => k.Location, ADProperty.LOCATION);
            mapping.AddMapping(k => k.Mobile, ADProperty.MOBILE);
            mapping.AddMapping(k => k.Notes, ADProperty.NOTES);
            mapping.AddMapping(k => k.Pager, ADProperty.PAGER);
            mapping.AddMapping(k => k.Phone, ADProperty.PHONE);
            mapping.AddMapping(k => k.Sid, ADProperty.SID);
            mapping.AddMapping(k => k.Street, ADProperty.STREET);
            mapping.AddMapping(k => k.Title, ADProperty.TITLE);
            mapping.AddMapping(k => k.Zip, ADProperty.ZIP);
            mapping.AddMapping(k => k.Address, ADProperty.X400ADDRESS);
            return mapping;
        }
    }
}
