/*
 * Wraps a delegate so it can travel as a serialized message and run in the receiving process.
 * Setting the action stores both the live ActionInvoker and its serialized bytes, but only the
 * bytes and the assembly map are serialized, because the live field is marked NonSerialized. After
 * deserialization, the first read of the Action property rebuilds the invoker from the bytes. An
 * AssemblyResolve handler is active during that rebuild to supply assemblies recorded in the map.
 * Execute, which the pipe server calls after deserializing a Request, triggers that rebuild and
 * runs the delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PrineNex.Common.Utils;

namespace PrineNex.Common.NamedPipes
{
    using Reflection = System.Reflection.Assembly;

    /// <summary>
    /// A named pipe command.
    /// </summary>
    [Serializable]
    class Request : IPipeMessage
    {
        #region Fields


        /// <summary>
        /// Serialized form of the invoker, which is what crosses the process boundary.
        /// </summary>
        byte[] _actionArr;
        [NonSerialized]
        ActionInvoker _action;
        /// <summary>
        /// Maps assembly full name to file location and is serialized together with the request.
        /// </summary>
        Dictionary<String, String> _externalAssemblies;
        #endregion

        #region Constructors

        /// <summary>
        /// Explicit construct.
        /// </summary>
        /// <param name="action">The action delegate to invoke</param>
        public Request(Action action)
            : this()
        {
            SetAction(action);
        }


        /// <summary>
        /// Parameterless construct for serialization
        /// </summary>
        public Request()
        {
            // Records the assembly that called this constructor, so the receiver can find it by
            // name.
            Reflection asm = Reflection.GetCallingAssembly();
            ExternalAssemblies.Add(asm.FullName, asm.Location);
        }
        #endregion

        #region Properties

        protected Dictionary<String, String> ExternalAssemblies
        {
            get
            {
                if (_externalAssemblies == null)
                {
                    _externalAssemblies = new Dictionary<String, String>();
                }
                return _externalAssemblies;
            }
        }

        private ActionInvoker Action
        {
            get
            {
                // The rebuild happens once, and later reads return the cached invoker; with no
                // bytes set, the property returns null.
                if (_action == null && _actionArr != null)
                {
                    try
                    {
                        // The handler is attached only while deserializing and removed in finally,
                        // so it never stays on the process-wide event after a failure.
                        AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                        _action = _actionArr.DeserializeObject<ActionInvoker>();
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                    }
                }
                return _action;
            }
            set
            {
                _action = value;
                if (value != null)
                {
                    // A null value clears the live invoker but keeps the older bytes, so the next
                    // read rebuilds from them.
                    _actionArr = value.SerializeObject();
                }
            }
        }

        private Reflection CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The path comes with the message: only an assembly in this library's own folder is loaded.
            if (ExternalAssemblies.ContainsKey(args.Name)
                && Path.GetDirectoryName(Path.GetFullPath(ExternalAssemblies[args.Name])) == Path.GetDirectoryName(Reflection.GetExecutingAssembly().Location))
            {
                return Reflection.LoadFrom(ExternalAssemblies[args.Name]);
            }
            // Returning null lets the runtime carry on with its normal resolution.
            return null;
        }
        #endregion

        #region Public Methods

        public virtual byte[] ToByteArray()
        {
            return this.SerializeObject();
        }
        #endregion

        #region Internal Methods

        internal virtual void Execute()
        {
            Action.Execute(); 
        }

        #endregion

        #region ActionDTO

        /// <summary>
        /// Action
        /// </summary>
        public void SetAction(Action action)
        {
            Action = new ActionInvoker(action);
        }

        #endregion
    }
}
