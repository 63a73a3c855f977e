using System;

namespace PrineNex.Common.NamedPipes
{
    /// <summary>
    /// A message sent over a named pipe.
    /// </summary>
    public interface IPipeMessage
    {
        byte[] ToByteArray();
    }

    /// <summary>
    /// Carries an action through serialization, so the receiving process can run it.
    /// </summary>
    [Serializable]
    public class ActionInvoker
    {
        private readonly Action _action;

        public ActionInvoker(Action action)
        {
            _action = action;
        }

        public void Execute()
        {
            _action();
        }
    }

    /// <summary>
    /// A request whose result is sent back over the response pipe: Execute hands the pipe name and
    /// the function to the responder.
    /// </summary>
    [Serializable]
    public class ResponseCommand<T>
    {
        private readonly String _responsePipeName;
        private readonly Func<T> _func;
        private readonly Action<String, Func<T>> _responder;

        public ResponseCommand(String responsePipeName, Func<T> func, Action<String, Func<T>> responder)
        {
            _responsePipeName = responsePipeName;
            _func = func;
            _responder = responder;
        }

        public void Execute()
        {
            _responder(_responsePipeName, _func);
        }
    }
}
