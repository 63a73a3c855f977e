using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using PrineNex.Common.Utils;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.NamedPipes
{
    /// <summary>
    /// Windows based named pipe server. Use for inter process communication.
    /// </summary>
    [DoNotObfuscateType]
    [DoNotPruneType]
    public class Server : IDisposable
    {

        #region Private Variables
        private String _pipeName;

        private NamedPipeServerStream _pipeServer;
        #endregion

        #region Properties

        protected NamedPipeServerStream PipeServer
        {
            get
            {
                if (_pipeServer == null)
                    _pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, CurrentUserOnly());
                return _pipeServer;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Explicit construct.
        /// </summary>
        /// <param name="name">The name of the named server pipe.</param>
        public Server(String name)
        {
            _pipeName = name;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Synchronous wait for response.
        /// </summary>
        public Response WaitForResponse()
        {
            try
            {
                Dispose();

                PipeServer.WaitForConnection();

                byte[] response = null;
                using (MemoryStream stream = new MemoryStream())
                {
                    PipeServer.CopyTo(stream);
                    response = stream.ToArray();
                }

                return response.DeserializeObject<Response>();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Asynchronous waiting for client connection.
        /// </summary>
        public void BeginListen()
        {
            try
            {
                Dispose();
                PipeServer.BeginWaitForConnection(WaitForConnectionCallBack, PipeServer);
            }
            catch
            {
                throw;
            }
        }

        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            NamedPipeServerStream pipeServer = (NamedPipeServerStream)iar.AsyncState;
            
            try
            {
                pipeServer.EndWaitForConnection(iar);
                
                byte[] reqBytes = null;
                using (MemoryStream stream = new MemoryStream())
                {
                    pipeServer.CopyTo(stream);
                    reqBytes = stream.ToArray();
                }

                Request request = reqBytes.DeserializeObject<Request>();
                request.Execute();
            }
            catch(ObjectDisposedException) { }
            catch (Exception ex)
            {
                OnError(ex);
            }
            finally
            {
                // Not after Dispose, which leaves no pipe behind.
                if (_pipeServer == pipeServer)
                    BeginListen();
            }
        }

        private void OnError(Exception ex)
        {
            if (UnhandledException != null)
                UnhandledException(this, new UnhandledExceptionEventArgs(ex, false));
        }

        /// <summary>
        /// What a client writes is deserialized and run here, so only the user running this process
        /// may open the pipe. Mono takes no pipe ACL (null leaves the default): there the pipe is a
        /// socket file whose mode comes from the umask, writable by its owner alone under 022.
        /// </summary>
        private static PipeSecurity CurrentUserOnly()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return null;
            PipeSecurity security = new PipeSecurity();
            security.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));
            return security;
        }

        public void Dispose()
        {
            try
            {
                if (_pipeServer != null)
                {
                    _pipeServer.Close();
                    _pipeServer.Dispose();
                    _pipeServer = null;
                }
            }
            catch { }
        }


        public event EventHandler<UnhandledExceptionEventArgs> UnhandledException;
        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            Dispose();
        }

        #endregion
    }
}
