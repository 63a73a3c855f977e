/*
 * Windows Installer custom actions that prepare IIS for the web application. AddIisWebSite makes
 * sure an application pool and a site with an https binding exist. UpdateBinding then puts a
 * certificate in the machine store and attaches its hash to that site's binding. For this reason
 * UpdateBinding must run after AddIisWebSite; if the site is missing it returns NotExecuted. Both
 * IIS actions read siteName and port from CustomActionData and build the binding string from one
 * shared pattern, so UpdateBinding finds the binding that AddIisWebSite created.
 * TranslateSidToName works on ordinary session properties and replaces a SID with an account name.
 * Each action logs its exceptions and turns them into a result code instead of letting them
 * propagate.
 */
namespace GarraTo.Setup.InstallerAction
{
    using Microsoft.Deployment.WindowsInstaller;

    using Microsoft.Web.Administration;

    using System;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;

    public class CustomActionIIS
    {
        /// <summary>
        /// This protocol is used when creating sites and bindings and when matching an existing
        /// binding.
        /// </summary>
        private const string protocol = "https";
        /// <summary>
        /// The pattern means all addresses, the given port and no host name; port 443 gives
        /// "*:443:".
        /// </summary>
        private const string bindingPattern = "*:{0}:";

        [CustomAction]
        public static ActionResult UpdateBinding(Session session)
        {
            session.Log("Action Start: " + MethodBase.GetCurrentMethod().Name);
            try
            {
                CheckRunAsAdministrator();

                // The result stays NotExecuted when the site or certificate is not found. Only a
                // true return from AddCertificateToIISWebsite changes it to Success.
                var result = ActionResult.NotExecuted;

                // Add certificate to certificate store
                CustomActionCertificate.AddGarraToWebAppCertificate();

                // The "port" parameter actually receives the full binding string. The certificate
                // is chosen by a subject that contains the given text.
                if (AddCertificateToIISWebsite(session.CustomActionData["siteName"], string.Format(bindingPattern, session.CustomActionData["port"]), "GarraTo WebApp Certificate", session))
                {
                    result = ActionResult.Success;
                }

                session.Log("End UpdateBinding.");
                return result;

            }
            catch (Exception ex)
            {
                session.Log("ActionError:" + ex.Message);
                session.Log("ActionError StackTrace:" + ex.StackTrace);
                // An exception gives the same NotExecuted result as a missing site or certificate,
                // not the Failure that the other actions return.
                return ActionResult.NotExecuted;
            }
        }

        [CustomAction]
        public static ActionResult TranslateSidToName(Session session)
        {
            session.Log("Action Start: " + MethodBase.GetCurrentMethod().Name);

            // This is an indirection. PROPERTY_TO_BE_TRANSLATED holds the name of another
            // property; that property's SID value is read and then overwritten with the account
            // name.
            var propertyToBeTranslated = session["PROPERTY_TO_BE_TRANSLATED"];
            if (string.IsNullOrEmpty(propertyToBeTranslated))
            {
                session.Log("ActionError: The property that should say what property to translate is empty");
                return ActionResult.Failure;
            }

            var sid = session[propertyToBeTranslated];
            if (string.IsNullOrEmpty(sid))
            {
                session.Log("ActionError: The {0} property that should contain the SID to translate is empty", propertyToBeTranslated);
                return ActionResult.Failure;
            }

            try
            {
                // The SecurityIdentifier constructor throws on a malformed SID, and Translate
                // throws when the SID cannot be mapped to an account. Both cases end in Failure
                // below.
                var translatedName = new SecurityIdentifier(sid).Translate(typeof(NTAccount)).ToString();
                session[propertyToBeTranslated] = translatedName;
                session.Log("The {0} property translated from {1} SID to {2}", propertyToBeTranslated, sid, translatedName);
            }
            catch (Exception ex)
            {
                session.Log("ActionError: Exception getting the name for the {0} sid. Message: {1}", sid, ex.Message);
                session.Log("ActionError: " + ex.Message);
                session.Log("ActionError StackTrace :" + ex.StackTrace);
                return ActionResult.Failure;
            }
            session.Log("End TranslateSidToName.");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult AddIisWebSite(Session session)
        {
            session.Log("Action Start: " + MethodBase.GetCurrentMethod().Name);

            try
            {
                // The manager is disposed after the pool and the site have each committed their
                // changes.
                using (ServerManager manager = new ServerManager())
                {
                    var siteName = session.CustomActionData["siteName"];
                    var path = session.CustomActionData["path"];
                    var port = session.CustomActionData["port"];

                    // The pool has a fixed name, and the site is then pointed at whatever pool is
                    // returned.
                    var appPool = GetOrCreateApplicatonPool(manager, "GarraTo AppPool");
                    GetOrCreateNewSite(manager, appPool.Name, siteName, port, path, session);

                    session.Log("End AddIisWebSite.");
                }
            }
            catch (Exception ex)
            {
                session.Log("ActionError:" + ex.Message);
                session.Log("ActionError StackTrace:" + ex.StackTrace);
                return ActionResult.Failure;
            }

            session.Log("End AddIisWebSite.");
            return ActionResult.Success;
        }

        /// <summary>
        /// An existing pool with this name is reused, otherwise one is added. In both cases its
        /// settings are overwritten and committed, so a rerun resets manual changes to these
        /// properties.
        /// </summary>
        private static ApplicationPool GetOrCreateApplicatonPool(ServerManager serverManager, string appPoolName)
        {
            ApplicationPool appPool = null;

            if (serverManager.ApplicationPools != null && serverManager.ApplicationPools.Count > 0 && serverManager.ApplicationPools.FirstOrDefault(p => p.Name == appPoolName) != null)
            {
                appPool = serverManager.ApplicationPools.FirstOrDefault(p => p.Name == appPoolName);
            }
            else
            {
                appPool = serverManager.ApplicationPools.Add(appPoolName);
            }

            if (appPool != null)
            {
                appPool.ProcessModel.IdentityType = ProcessModelIdentityType.ApplicationPoolIdentity;
                appPool.ManagedRuntimeVersion = "v4.0";
                appPool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                appPool.AutoStart = true;

                // In IIS, a zero idle timeout turns off idle shutdown, and a zero periodic restart
                // time turns off time-based recycling.
                appPool.ProcessModel.IdleTimeout = TimeSpan.Zero;
                appPool.Recycling.PeriodicRestart.Time = TimeSpan.Zero;

                // The pool is committed here so that it exists before the site refers to it by
                // name.
                serverManager.CommitChanges();
            }

            return appPool;
        }

        /// <summary>
        /// The site is returned even though the caller ignores it. It is null only when the Sites
        /// collection is null.
        /// </summary>
        private static Site GetOrCreateNewSite(ServerManager serverManager, string appPoolName, string siteName, string port, string path, Session session)
        {
            session.Log("Start GetOrCreateNewSite");
            session.Log("path: " + path);

            Site site = null;
            string fullBinding = string.Format(bindingPattern, port);

            // The site is looked up by name and created when missing, even on a server with no sites.
            if (serverManager.Sites != null)
            {
                site = serverManager.Sites.FirstOrDefault(s => s.Name == siteName);
                if (site == null)
                {
                    // A new site gets the https binding with no certificate; UpdateBinding
                    // attaches one later.
                    site = serverManager.Sites.Add(siteName, protocol, fullBinding, path);
                    // The physical path is read back from the root application's root virtual
                    // directory, which confirms where path was stored.
                    session.Log("physical path: " + site.Applications["/"].VirtualDirectories["/"].PhysicalPath);
                }
                else
                {
                    // An existing site is matched by exact binding string only. A binding with
                    // this string under any protocol counts as found, so no https binding is added
                    // in that case.
                    bool bindingFound = false;
                    foreach (var binding in site.Bindings)
                    {
                        if (binding.BindingInformation == fullBinding)
                        {
                            bindingFound = true;
                            break;
                        }
                    }

                    if (!bindingFound)
                    {
                        site.Bindings.Add(fullBinding, protocol);
                    }
                }

                // Set app pool
                site.ApplicationDefaults.ApplicationPoolName = appPoolName;

                serverManager.CommitChanges();
            }

            session.Log("End GetOrCreateNewSite");
            return site;
        }

        private static bool CheckRunAsAdministrator()
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // The check is whether the current Windows identity is in the built-in Administrators
            // role.
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static bool AddCertificateToIISWebsite(string sitename, string port, string certSubject, Session session)
        {
            var result = false;
            session.Log(string.Format("Binding info (Port) {0}.", port));
            session.Log(string.Format("Certificate Subject {0}.", certSubject));

            using (var serverManager = new ServerManager())
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                try
                {

                    // SingleOrDefault throws if more than one site has this name. UpdateBinding
                    // catches that exception.
                    var site = serverManager.Sites.Where(x => x.Name == sitename).SingleOrDefault();
                    if (site == null)
                    {
                        session.Log(string.Format("Could not find a site with Name:{0}.", sitename));
                        return result;
                    }
                    // OpenExistingOnly makes opening fail instead of creating the store. The store
                    // is opened only after the site is found, and the finally block closes it in
                    // every case.
                    store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                    // The match is a substring test on the subject. The first matching certificate
                    // in the store's enumeration order wins.
                    var cer = store.Certificates.OfType<X509Certificate2>().Where(x => x.Subject.Contains(certSubject)).FirstOrDefault();

                    if (cer != null)
                    {
                        session.Log(string.Format("Certificate - Friendly Name: {0}. Thumbprint {1}", cer.FriendlyName, cer.Thumbprint));

                        // The https binding with this binding string, if present, is swapped for
                        // one that carries the certificate hash.
                        var existingBinding = site.Bindings.FirstOrDefault(b => b.BindingInformation == port && b.Protocol == protocol);
                        // Removing the old binding first keeps two bindings with the same binding
                        // string from coexisting.
                        if (existingBinding != null)
                        {
                            site.Bindings.Remove(existingBinding);
                        }

                        // The binding is added with the certificate hash and the store name, and
                        // its protocol is then set to https.
                        site.Bindings.Add(port, cer.GetCertHash(), store.Name).Protocol = protocol;

                        site.ServerAutoStart = true;
                        site.Start();

                        // One commit writes the binding removal, the new binding and the
                        // auto-start setting.
                        serverManager.CommitChanges();
                        result = true;
                    }
                    else
                    {
                        session.Log(string.Format("Could not find a certificate with Subject Name:{0}.", certSubject));
                    }

                }
                finally
                {
                    store.Close();
                }
            }

            return result;
        }
    }
}
