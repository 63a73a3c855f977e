using System;
using System.Diagnostics.Contracts;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace PrineNex.Common.Threading
{
    /// <summary>
    /// Marshals the object T into a seperate AppDomain and effictivly seperates its lifetime from the host 
    /// AppDomain.
    /// </summary>
    /// <typeparam name="T">Must be descended from MarshalByRefObject</typeparam>
    public sealed class Isolated<T> : IDisposable where T : MarshalByRefObject
    {

        AppDomain _domain;
        T _instance;

        public Isolated()
        {
            // The new domain copies the host's setup, so it probes the same base folder. It gets
            // full trust and a unique name.
            _domain = AppDomain.CreateDomain("Isolated : " + Guid.NewGuid(),
             null,
             AppDomain.CurrentDomain.SetupInformation,
             new PermissionSet(PermissionState.Unrestricted),
             new StrongName[0]);

            Type type = typeof(T);
            // T must be creatable by type name with a public parameterless constructor. Calls go
            // through a remoting proxy.
            _instance = (T)_domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
        }

        public T Value
        {
            get { return _instance; }
        }

        public void Dispose()
        {
            if (_domain != null)
            {
                // Unloading the domain ends the instance's lifetime. After Dispose, Value still
                // holds a proxy, but calls through it fail.
                AppDomain.Unload(_domain);
                _domain = null;
            }
        }
    }
}
