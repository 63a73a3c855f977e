// Stand-in for IIS administration (Microsoft.Web.Administration), which no served package provides
// and whose server does not run here: the server's configuration (sites, bindings, application
// pools) kept in a file in the form of IIS's applicationHost.config, so that a later ServerManager
// sees what an earlier one committed.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Reads the configuration file when made and writes it back on CommitChanges. The file is
    /// the one the IIS_APPLICATIONHOST_CONFIG environment variable names, else
    /// "IIS/applicationHost.config" in the local application data folder. Where no file exists
    /// yet, the server holds what a fresh IIS holds: the "Default Web Site" on http port 80 and
    /// the "DefaultAppPool".
    /// </summary>
    public class ServerManager : IDisposable
    {
        public const string ConfigurationPathVariable = "IIS_APPLICATIONHOST_CONFIG";

        private readonly string _configurationPath;

        public ServerManager()
            : this(DefaultConfigurationPath)
        {
        }

        public ServerManager(string applicationHostConfigurationPath)
        {
            _configurationPath = applicationHostConfigurationPath;
            ApplicationPools = new ApplicationPoolCollection();
            Sites = new SiteCollection();

            if (File.Exists(_configurationPath))
            {
                Load(XDocument.Load(_configurationPath));
            }
            else
            {
                ApplicationPools.Add("DefaultAppPool");
                Site site = Sites.Add("Default Web Site", "http", "*:80:", Path.Combine(Path.DirectorySeparatorChar.ToString(), "inetpub", "wwwroot"));
                site.ApplicationDefaults.ApplicationPoolName = "DefaultAppPool";
                site.State = ObjectState.Started;
            }
        }

        public static string DefaultConfigurationPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(ConfigurationPathVariable);
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IIS", "applicationHost.config")
                    : path;
            }
        }

        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public SiteCollection Sites { get; private set; }

        /// <summary>
        /// Writes the whole configuration to the file.
        /// </summary>
        public void CommitChanges()
        {
            var pools = new XElement("applicationPools", ApplicationPools.Select(p =>
                new XElement("add",
                    new XAttribute("name", p.Name),
                    new XAttribute("managedRuntimeVersion", p.ManagedRuntimeVersion ?? string.Empty),
                    new XAttribute("managedPipelineMode", p.ManagedPipelineMode),
                    new XAttribute("autoStart", p.AutoStart),
                    new XElement("processModel",
                        new XAttribute("identityType", p.ProcessModel.IdentityType),
                        new XAttribute("idleTimeout", p.ProcessModel.IdleTimeout.ToString("c"))),
                    new XElement("recycling",
                        new XElement("periodicRestart", new XAttribute("time", p.Recycling.PeriodicRestart.Time.ToString("c")))))));

            var sites = new XElement("sites", Sites.Select(s =>
                new XElement("site",
                    new XAttribute("name", s.Name),
                    new XAttribute("id", s.Id),
                    new XAttribute("serverAutoStart", s.ServerAutoStart),
                    new XAttribute("state", s.State),
                    s.Applications.Select(a =>
                        new XElement("application",
                            new XAttribute("path", a.Path),
                            a.VirtualDirectories.Select(v =>
                                new XElement("virtualDirectory", new XAttribute("path", v.Path), new XAttribute("physicalPath", v.PhysicalPath ?? string.Empty))))),
                    new XElement("bindings", s.Bindings.Select(b =>
                        new XElement("binding",
                            new XAttribute("protocol", b.Protocol ?? string.Empty),
                            new XAttribute("bindingInformation", b.BindingInformation),
                            b.CertificateHash == null ? null : new XAttribute("certificateHash", BitConverter.ToString(b.CertificateHash).Replace("-", string.Empty)),
                            b.CertificateStoreName == null ? null : new XAttribute("certificateStoreName", b.CertificateStoreName)))),
                    new XElement("applicationDefaults", new XAttribute("applicationPool", s.ApplicationDefaults.ApplicationPoolName ?? string.Empty)))));

            string directory = Path.GetDirectoryName(_configurationPath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            new XDocument(new XElement("configuration", new XElement("system.applicationHost", pools, sites))).Save(_configurationPath);
        }

        public void Dispose()
        {
        }

        private void Load(XDocument document)
        {
            XElement host = document.Root.Element("system.applicationHost");

            foreach (XElement element in host.Element("applicationPools").Elements("add"))
            {
                ApplicationPool pool = ApplicationPools.Add((string)element.Attribute("name"));
                pool.ManagedRuntimeVersion = (string)element.Attribute("managedRuntimeVersion");
                pool.ManagedPipelineMode = (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), (string)element.Attribute("managedPipelineMode"));
                pool.AutoStart = (bool)element.Attribute("autoStart");
                XElement processModel = element.Element("processModel");
                pool.ProcessModel.IdentityType = (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), (string)processModel.Attribute("identityType"));
                pool.ProcessModel.IdleTimeout = TimeSpan.Parse((string)processModel.Attribute("idleTimeout"), CultureInfo.InvariantCulture);
                pool.Recycling.PeriodicRestart.Time = TimeSpan.Parse((string)element.Element("recycling").Element("periodicRestart").Attribute("time"), CultureInfo.InvariantCulture);
            }

            foreach (XElement element in host.Element("sites").Elements("site"))
            {
                var site = new Site((string)element.Attribute("name"), (long)element.Attribute("id"))
                {
                    ServerAutoStart = (bool)element.Attribute("serverAutoStart"),
                    State = (ObjectState)Enum.Parse(typeof(ObjectState), (string)element.Attribute("state"))
                };

                foreach (XElement applicationElement in element.Elements("application"))
                {
                    var application = new Application((string)applicationElement.Attribute("path"));
                    foreach (XElement directoryElement in applicationElement.Elements("virtualDirectory"))
                    {
                        application.VirtualDirectories.Add(new VirtualDirectory((string)directoryElement.Attribute("path"), (string)directoryElement.Attribute("physicalPath")));
                    }

                    site.Applications.Add(application);
                }

                foreach (XElement bindingElement in element.Element("bindings").Elements("binding"))
                {
                    string hash = (string)bindingElement.Attribute("certificateHash");
                    site.Bindings.Add(new Binding((string)bindingElement.Attribute("bindingInformation"), (string)bindingElement.Attribute("protocol"))
                    {
                        CertificateHash = hash == null ? null : Enumerable.Range(0, hash.Length / 2).Select(i => Convert.ToByte(hash.Substring(i * 2, 2), 16)).ToArray(),
                        CertificateStoreName = (string)bindingElement.Attribute("certificateStoreName")
                    });
                }

                site.ApplicationDefaults.ApplicationPoolName = (string)element.Element("applicationDefaults").Attribute("applicationPool");
                Sites.Add(site);
            }
        }
    }
}
