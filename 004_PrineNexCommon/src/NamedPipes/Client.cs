/*
 * Sends delegates to another process over local named pipes and can receive their result. A
 * request that expects a result gets a new response pipe name, and a Server on that name is
 * awaited on a task while the request is written synchronously to the target pipe. The request
 * carries a delegate that runs the function through IQAppDomain.BeginInvoke. It then uses a new
 * Client on the response pipe to send back a Response that holds either the result or the
 * exception. Sends that expect no reply write asynchronously and close the stream in the write
 * callback.
 */
using System;
using System.IO.Pipes;
using PrineNex.Common.Security;
using PrineNex.Common.Utils;
using System.Threading.Tasks;
using PrineNex.Common.Threading;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.NamedPipes
{
    /// <summary>
    /// Windows based named pipe client. Use for inter process communication.
    /// </summary>
    [DoNotObfuscateType]
    [DoNotPruneType]
    public class Client
    {
        #region Private Variables
        private string _pipeName;

        #endregion

        #region Constructors

        /// <summary>
        /// Explicit construct.
        /// </summary>
        /// <param name="pipeName"></param>
        public Client(String pipeName)
        {
            _pipeName = pipeName;
        }

        #endregion

        #region Methods

        public void BeginSend<T>(Func<T> func, Action<T> onCallback, Action<Exception> onError, int timeOut = 1000)
        {
            try
            {
                // A GUID suffix keeps concurrent calls from sharing a reply pipe; for example,
                // pipe jobs gives jobs_ followed by a new GUID.
                String responsePipeName = _pipeName + "_" + Guid.NewGuid().ToString();

                // When onCallback is null nothing listens, although the request still names the
                // response pipe.
                if (onCallback != null)
                {
                    BeginListenResponse(onCallback, onError, responsePipeName);
                }

                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.WriteThrough))
                {
                    // Connect throws if the server does not accept within timeOut milliseconds,
                    // and the exception reaches the caller.
                    pipeClient.Connect(timeOut);

                    // Create message.
                    byte[] msgBytes = new Request(new ResponseCommand<T>(responsePipeName, func, (String p, Func<T> f)=>
                    {
                        IQAppDomain.BeginInvoke(() =>
                        {
                            Client cErrorResponse = new Client(p);
                            try
                            {
                                T result = f();
                                cErrorResponse.BeginSend(new Response(result));
                            }
                            catch (Exception ex)
                            {
                                cErrorResponse.BeginSend(new Response(ex));
                            }
                        });
                    }).Execute).ToByteArray();

                    // Send message.
                    pipeClient.Write(msgBytes, 0, msgBytes.Length);
                    pipeClient.Flush();

                    // Close connection.
                    pipeClient.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        void BeginListenResponse<T>(Action<T> onCallback, Action<Exception> onError, String responsePipeName)
        {
            Server responseServer = new Server(responsePipeName);
            Task task = new Task(()=> {
                try
                {
                    // An error in the response goes to onError, or is rethrown inside the task
                    // when onError is null; a null Result calls neither callback.
                    Response response = responseServer.WaitForResponse();
                    if (response.Error != null)
                    {
                        if (onError != null)
                            onError(response.Error);
                        else
                            throw response.Error;
                    }
                    else if (response.Result != null)
                    {
                        onCallback((T)response.Result);
                    }
                }
                catch (Exception ex)
                {
                    if (onError != null)
                        onError(ex);
                    else
                        throw ex;
                }
                finally
                {
                    // The response server is disposed whether or not the wait or the callbacks
                    // failed.
                    responseServer.Dispose();
                }
            });
            task.Start();
        }

        public void BeginSend(Action action, int timeOut = 1000)
        {
            BeginSend(new Request(action), timeOut);
        }

        internal void BeginSend(IPipeMessage message, int timeOut = 1000)
        {
            try
            {
                NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                pipeClient.Connect(timeOut);

                byte[] msgBytes = message.ToByteArray();
                // The stream itself is passed as the async state, so AsyncSend can finish the
                // write and then close it.
                pipeClient.BeginWrite(msgBytes, 0, msgBytes.Length, AsyncSend, pipeClient);
            }
            catch
            {
                throw;
            }
        }

        private void AsyncSend(IAsyncResult iar)
        {
            NamedPipeClientStream pipeClient = (NamedPipeClientStream)iar.AsyncState;
            try
            {
                // Whatever happens here, the finally block closes and disposes the stream, which
                // only this callback holds after BeginWrite.
                pipeClient.EndWrite(iar);
                pipeClient.Flush();
            }
            catch
            {
                // Errors cannot be propagated from the callback thread.
            }
            finally
            {
                pipeClient.Close();
                pipeClient.Dispose();
            }
        }
        #endregion
    }
}
