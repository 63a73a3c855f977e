// Stand-in for IIS administration (Microsoft.Web.Administration), which no served package provides:
// the web sites, their applications, virtual directories and bindings, as kept by the
// ServerManager stand-in.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4
    }

    public class SiteCollection : Collection<Site>
    {
        /// <summary>
        /// A new site with the next free id, one binding, and a root application whose root
        /// virtual directory is the physical path.
        /// </summary>
        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            if (this.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException("Cannot add duplicate collection entry of type 'site' with unique key attribute 'name' set to '" + name + "'");
            }

            var site = new Site(name, Count == 0 ? 1 : this.Max(s => s.Id) + 1);
            site.Bindings.Add(bindingInformation, bindingProtocol);
            var application = new Application("/");
            application.VirtualDirectories.Add(new VirtualDirectory("/", physicalPath));
            site.Applications.Add(application);
            Add(site);
            return site;
        }
    }

    public class Site
    {
        internal Site(string name, long id)
        {
            Name = name;
            Id = id;
            ServerAutoStart = true;
            State = ObjectState.Stopped;
            Applications = new ApplicationCollection();
            Bindings = new BindingCollection();
            ApplicationDefaults = new ApplicationDefaults();
        }

        public string Name { get; private set; }

        public long Id { get; private set; }

        public bool ServerAutoStart { get; set; }

        public ObjectState State { get; internal set; }

        public ApplicationCollection Applications { get; private set; }

        public BindingCollection Bindings { get; private set; }

        public ApplicationDefaults ApplicationDefaults { get; private set; }

        /// <summary>
        /// Marks the site started (the stand-in serves nothing).
        /// </summary>
        public ObjectState Start()
        {
            State = ObjectState.Started;
            return State;
        }
    }

    public class ApplicationDefaults
    {
        internal ApplicationDefaults()
        {
        }

        public string ApplicationPoolName { get; set; }
    }

    public class ApplicationCollection : Collection<Application>
    {
        /// <summary>
        /// The application at a path ("/" is the root), or null.
        /// </summary>
        public Application this[string path]
        {
            get { return this.FirstOrDefault(a => a.Path == path); }
        }
    }

    public class Application
    {
        internal Application(string path)
        {
            Path = path;
            VirtualDirectories = new VirtualDirectoryCollection();
        }

        public string Path { get; private set; }

        public VirtualDirectoryCollection VirtualDirectories { get; private set; }
    }

    public class VirtualDirectoryCollection : Collection<VirtualDirectory>
    {
        public VirtualDirectory this[string path]
        {
            get { return this.FirstOrDefault(v => v.Path == path); }
        }
    }

    public class VirtualDirectory
    {
        internal VirtualDirectory(string path, string physicalPath)
        {
            Path = path;
            PhysicalPath = physicalPath;
        }

        public string Path { get; private set; }

        public string PhysicalPath { get; set; }
    }

    public class BindingCollection : Collection<Binding>
    {
        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            var binding = new Binding(bindingInformation, bindingProtocol);
            Add(binding);
            return binding;
        }

        /// <summary>
        /// An https binding that serves the certificate with this hash from this store.
        /// </summary>
        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            var binding = new Binding(bindingInformation, "https")
            {
                CertificateHash = certificateHash,
                CertificateStoreName = certificateStoreName
            };
            Add(binding);
            return binding;
        }
    }

    public class Binding
    {
        internal Binding(string bindingInformation, string protocol)
        {
            BindingInformation = bindingInformation;
            Protocol = protocol;
        }

        /// <summary>
        /// "address:port:host", e.g. "*:443:".
        /// </summary>
        public string BindingInformation { get; private set; }

        public string Protocol { get; set; }

        public byte[] CertificateHash { get; internal set; }

        public string CertificateStoreName { get; internal set; }
    }
}
