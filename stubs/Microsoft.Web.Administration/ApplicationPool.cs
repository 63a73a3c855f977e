// Stand-in for IIS administration (Microsoft.Web.Administration), which no served package provides:
// the application pools and their settings, as kept by the ServerManager stand-in.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Web.Administration
{
    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public class ApplicationPoolCollection : Collection<ApplicationPool>
    {
        /// <summary>
        /// A new pool with the settings a new IIS pool has.
        /// </summary>
        public ApplicationPool Add(string name)
        {
            var pool = new ApplicationPool(name);
            Add(pool);
            return pool;
        }
    }

    public class ApplicationPool
    {
        internal ApplicationPool(string name)
        {
            Name = name;
            ManagedRuntimeVersion = "v4.0";
            ManagedPipelineMode = ManagedPipelineMode.Integrated;
            AutoStart = true;
            ProcessModel = new ApplicationPoolProcessModel();
            Recycling = new ApplicationPoolRecycling();
        }

        public string Name { get; private set; }

        public string ManagedRuntimeVersion { get; set; }

        public ManagedPipelineMode ManagedPipelineMode { get; set; }

        public bool AutoStart { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; private set; }

        public ApplicationPoolRecycling Recycling { get; private set; }
    }

    public class ApplicationPoolProcessModel
    {
        internal ApplicationPoolProcessModel()
        {
            IdentityType = ProcessModelIdentityType.ApplicationPoolIdentity;
            IdleTimeout = TimeSpan.FromMinutes(20);
        }

        public ProcessModelIdentityType IdentityType { get; set; }

        /// <summary>
        /// Zero: the pool's worker never shuts down for being idle.
        /// </summary>
        public TimeSpan IdleTimeout { get; set; }
    }

    public class ApplicationPoolRecycling
    {
        internal ApplicationPoolRecycling()
        {
            PeriodicRestart = new ApplicationPoolPeriodicRestart();
        }

        public ApplicationPoolPeriodicRestart PeriodicRestart { get; private set; }
    }

    public class ApplicationPoolPeriodicRestart
    {
        internal ApplicationPoolPeriodicRestart()
        {
            Time = TimeSpan.FromMinutes(1740);
        }

        /// <summary>
        /// Zero: the pool is never recycled by time.
        /// </summary>
        public TimeSpan Time { get; set; }
    }
}
