/*
 * Lets the user pick Windows users and groups in the object picker dialog and turns each selection
 * into an OutlookContact typed "WINDOWS". Every ShowDialog overload funnels into GetUsers, which
 * checks the optional second domain, configures and shows the picker, and binds each returned
 * value through GetDirectoryEntry. ActiveDirectoryQuery.GetContactByEntry then maps each bound
 * entry to a contact. Binding first tries the current Windows identity and only then prompts for
 * network credentials. Those credentials are cached in a static field shared by every call in the
 * process until a bind with them fails.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Net;
using System.Windows.Forms;
using PrineNex.Common.Resources;
using PrineNex.Common.Security;
using PrineNex.Common.Windows.ADObjectPicker;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Domain
{
    public class ActiveDirectoryDialog
    {
        #region Member

        /// <summary>
        /// Credentials from the last successful prompt. The field is null until the first prompt
        /// and is reset to null whenever a bind with it throws, so the next failing bind prompts
        /// again.
        /// </summary>
        private static NetworkCredential _storedCredentials;
        #endregion
        #region Dialoggetter

        /// <summary>
        /// This overload and the one that takes only a domain both allow multiple selection.
        /// </summary>
        public static List<OutlookContact> ShowDialog()
        {
            return GetUsers(true, null);
        }

        public static List<OutlookContact> ShowDialog(string secondSearchDomain)
        {
            return GetUsers(true, secondSearchDomain);
        }

        public static List<OutlookContact> ShowDialog(bool multipleUsers, string secondSearchDomain)
        {
            return GetUsers(multipleUsers, secondSearchDomain);
        }

        #endregion

        /// <summary>
        /// Generates the Users List.
        /// </summary>
        private static List<OutlookContact> GetUsers(bool multipleUsers, string secondSearchDomain)
        {
            // An unreachable or empty second domain yields false here, after a warning box if a
            // name was given. The picker then targets the local machine name instead.
            bool secondSearchDomainAvailable = IsDomainAvailable(secondSearchDomain);

            IQActiveDirectoryPicker adPicker = new IQActiveDirectoryPicker();

            //Filter for all available domains:
            adPicker.UplevelFilter = adPickerUplevelFilter.ADPICKER_UPLEVELFILTER_FILTER_UNTRUSTED_DOMAINS |
                                     adPickerUplevelFilter.ADPICKER_UPLEVELFILTER_INCLUDE_WELLKNOWN_PRINCIPALS;
            adPicker.DownlevelFilter = adPickerDownlevelFilter.ADSPLT_FILTER_DOWNLEVEL_INCLUDE_GLOBAL_GROUPS |
                                       adPickerDownlevelFilter.ADSPLT_FILTER_DOWNLEVEL_ADD_WELLKNOWN_PRINCIPALS |
                                       adPickerDownlevelFilter.ADSPLT_FILTER_DOWNLEVEL_FILTER_UNTRUSTED_DOMAINS;

            //Filter for all users:
            adPicker.ScopeType = adPickerScopeType.ADPICKER_SCOPETYPE_USER | adPickerScopeType.ADSPLT_SCOPE_BUILTIN_GROUPS |
                                 adPickerScopeType.ADSPLT_SCOPE_DEFAULT_GLOBAL_GROUPS |
                                 adPickerScopeType.ADSPLT_SCOPE_DEFAULT_UNIVERSAL_GROUPS |
                                 adPickerScopeType.ADSPLT_SCOPE_DL_ONLY | adPickerScopeType.ADSPLT_SCOPE_DOMSPLIT |
                                 adPickerScopeType.ADSPLT_SCOPE_FOREIGN_ONLY |
                                 adPickerScopeType.ADSPLT_SCOPE_FOREST_SPLIT | adPickerScopeType.ADSPLT_SCOPE_GC |
                                 adPickerScopeType.ADSPLT_SCOPE_GLOBAL_ONLY | adPickerScopeType.ADSPLT_SCOPE_IGNORE_ROOT;

            //Show the results with domains
            adPicker.ScopeFormat = adPickerScopeFormat.ADPICKER_SCOPEFORMAT_SERVER;

            //Search domain
            adPicker.TargetComputer = secondSearchDomainAvailable ? secondSearchDomain : Environment.MachineName;

            if (multipleUsers)
            {
                adPicker.Options = adPickerOptions.ADPICKER_MULTISELECT;
            }

            //Return format
            adPicker.ReturnFormat = adPickerReturnFormat.ADPICKER_RETURNFORMAT_SERVER | adPickerReturnFormat.ADSPLT_RETURNFORMAT_ADSPATH;



            //Show the dialog

            DialogResult dr = ((CommonDialog) adPicker).ShowDialog();
            List<OutlookContact> users = new List<OutlookContact>();
            if (DialogResult.OK == dr)
            {
                // Each picked object is bound through its returned value. A bind that ends in a
                // cancelled credential prompt yields null and is left out, so the list can be
                // shorter than the selection.
                foreach (object o in (Array) adPicker.ReturnValues)
                {
                    var
                        entry = GetDirectoryEntry(o);


                    if (entry != null)
                    {
                        ActiveDirectoryQuery adQuery = new ActiveDirectoryQuery();

                        OutlookContact newResultUser = adQuery.GetContactByEntry(entry);

                        // Overrides the "EX" type that GetContactByEntry assigns, marking contacts
                        // picked here as Windows accounts.
                        newResultUser.Type = "WINDOWS";

                        users.Add(newResultUser);
                    }
                }
            }
            // A cancelled dialog returns an empty list, never null.
            return users;
        }

        /// <summary>
        /// Binds an ADs path in up to two steps: first with the current Windows identity, then with
        /// stored or freshly prompted credentials. It returns null only when the user cancels the
        /// prompt.
        /// </summary>
        private static DirectoryEntry GetDirectoryEntry(object adsObject)
        {
            try
            {
                var entry = new DirectoryEntry(adsObject as string);
                // Reading Name forces the actual bind.
                string sEntryName = entry.Name;
                return entry;
            }
            catch (Exception)
            {
                try
                {
                    if (_storedCredentials == null)
                    {
                        string sCaption = IQResourceManager.StringResources.GetString("NETWORK_AUTENTICATION_CAPTION");
                        string sMessage = string.Format(IQResourceManager.StringResources.GetString("NETWORK_AUTENTICATION_MESSAGE"),
                                                        Environment.UserDomainName);

                        _storedCredentials = WindowsCredentialsDialog.ShowDialog(sCaption, sMessage, IntPtr.Zero) as NetworkCredential;
                        // A cancelled prompt leaves the cache null and gives up on this entry.
                        if (_storedCredentials == null) return null;
                    }
                    var credentialEntry = new DirectoryEntry(adsObject as string, _storedCredentials.UserName, _storedCredentials.Password);
                    // Reading Name forces the actual bind with the cached credentials.
                    string sCredentialEntryName = credentialEntry.Name;
                    return credentialEntry;
                }
                catch (Exception)
                {
                    // Clearing the cache and recursing restarts the sequence with an identity bind
                    // and then a new prompt. The user can retry with other credentials until a
                    // bind works or the prompt is cancelled.
                    _storedCredentials = null;
                    return GetDirectoryEntry(adsObject);
                }
            }
        }

        private static bool IsDomainAvailable(string secondSearchDomain)
        {
            bool available = false;
            if (!String.IsNullOrEmpty(secondSearchDomain))
            {
                var entry = new DirectoryEntry(string.Format("LDAP://{0}", secondSearchDomain));
                try
                {
                    string sEntryName = entry.Name;
                    available = true;
                }
                catch
                {
                    string caption = IQResourceManager.StringResources.GetString("MESSAGEBOX_DOMAIN_NOT_AVAILABLE_CAPTION");
                    MessageBox.Show(string.Format(IQResourceManager.StringResources.GetString("MESSAGEBOX_DOMAIN_NOT_AVAILABLE_TEXT"), secondSearchDomain), caption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            return available;
        }
    }
}
