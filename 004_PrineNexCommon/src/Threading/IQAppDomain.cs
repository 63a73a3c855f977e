/*
 * Runs delegates on a worker thread, in parallel, or on the thread that owns one control, and
 * routes their exceptions to an event. IQAppDomain is a static facade. Register creates a hidden
 * Label on the calling thread and wraps it in a single IQInvoker, and every other member throws
 * ArgumentException until that has happened. IQInvoker's BeginInvoke overloads run work through
 * delegate BeginInvoke and signal completion through an IQAsyncResult, while Invoke marshals work
 * onto the control's thread. Background exceptions are wrapped with the caller's stack trace and
 * raised on IQInvoker.UnhandledException, which IQAppDomain re-raises as its own static event.
 */
using System;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Exceptions;

namespace PrineNex.Common.Threading
{
    public class IQAppDomain
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Null until Register runs; the Invoker property and every facade method read it.
        /// </summary>
        public static IQInvoker _invoker;

        /// <summary>
        /// Creating the label's handle here binds the invoker to the calling thread. Invoke later
        /// marshals work onto this thread, which must run a message loop for those calls to
        /// complete. Repeated calls keep the first invoker.
        /// </summary>
        public static void Register()
        {
            if (_invoker==null)
            {
                System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                label.CreateControl();
                _invoker = new IQInvoker(label);
                _invoker.UnhandledException += _invoker_UnhandledException;
            }
        }

        public static event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        public static IQInvoker Invoker
        {
            get { return _invoker; }
        }

        /// <summary>
        /// Forwards the invoker as sender along with the same arguments. Because this handler is
        /// always subscribed, the invoker treats every exception as handled. Work queued through
        /// IQAppDomain therefore never rethrows, even when the static event has no subscriber.
        /// </summary>
        static void _invoker_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (UnhandledException != null)
            {
                UnhandledException(sender, e);
            }
        }


        /// <summary>
        /// Throws when Register hasn't run, like every facade member below. Each one then hands the
        /// call to the single invoker.
        /// </summary>
        public static bool InvokeRequired
        {
            get
            {
                if (Invoker == null)
                    throw new ArgumentException("Call Register() to enable invokation");

                return Invoker.InvokeRequired;
            }
        }

        public static void InvokeParallel(Action[] actions, ParallelOptions options)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");
            Invoker.InvokeParallel(actions, options);
        }

        public static void InvokeParallel(Action[] actions, Action callback, ParallelOptions options)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");

            Invoker.InvokeParallel(actions, callback, options);
        }


        public static IQAsyncResult BeginInvoke<T>(Func<T> action, Action<T> callback)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");

            return Invoker.BeginInvoke(action, callback);
        }

        public static IQAsyncResult BeginInvoke(Action action)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");

            return Invoker.BeginInvoke(action);
        }

        public static IQAsyncResult BeginInvoke(Action action, Action callback)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");

            return Invoker.BeginInvoke(action, callback);
        }

        public static void Invoke(Action action)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");

            Invoker.Invoke(action);
        }
         
        public static T Invoke<T>(Func<T> action)
        {
            if (Invoker == null)
                throw new ArgumentException("Call Register() to enable invokation");

            return Invoker.Invoke(action);
        } 
    }

    /// <summary>
    /// Completion signal for BeginInvoke work. A handler added after completion runs at once with
    /// the stored IAsyncResult, so a late subscriber still gets the event.
    /// </summary>
    public class IQAsyncResult
    {
        public delegate void CompletedHanlder(IAsyncResult result);
        private readonly object _sync = new object();
        private CompletedHanlder _completed;
        private IAsyncResult _result;
        private bool _isCompleted;

        public event CompletedHanlder Completed
        {
            add
            {
                // Whether to queue or run the handler is decided under the lock. The handler
                // itself runs outside the lock, so a slow handler doesn't hold it.
                bool runNow;
                IAsyncResult result;
                lock (_sync)
                {
                    runNow = _isCompleted;
                    result = _result;
                    if (!runNow)
                        _completed += value;
                }
                if (runNow && value != null)
                    value(result);
            }
            remove
            {
                lock (_sync)
                {
                    _completed -= value;
                }
            }
        }

        /// <summary>
        /// Stores the result, marks completion and detaches the handler list in one locked step,
        /// then calls the handlers outside the lock. Clearing the list means each queued handler
        /// runs at most once from here.
        /// </summary>
        internal void OnCompleted(IAsyncResult result)
        {
            CompletedHanlder handler;
            lock (_sync)
            {
                _result = result;
                _isCompleted = true;
                handler = _completed;
                _completed = null;
            }
            if (handler != null)
                handler(result);
        }
    }

    /// <summary>
    /// Invoke marshals calls onto this control's thread; BeginInvoke and InvokeParallel don't use
    /// the control.
    /// </summary>
    public class IQInvoker
    {
        private readonly System.Windows.Forms.Control _invokeControl;

        public IQInvoker(System.Windows.Forms.Control control)
        {
            _invokeControl = control;
        }

        public event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        protected System.Windows.Forms.Control InvokeControl
        {
            get { return _invokeControl; }
        }
        public bool InvokeRequired
        {
            get { return InvokeControl.InvokeRequired; }
        }

        public void InvokeParallel(Action[] actions, ParallelOptions options)
        {
            InvokeParallel(actions, null, options);
        }

        /// <summary>
        /// The caller's stack is captured first, so a failure on a worker thread is reported with
        /// where it was queued. The callback runs after each action, so three actions mean up to
        /// three callback calls. Parallel.Invoke blocks until every wrapper finishes. An exception
        /// is rethrown only when UnhandledException has no subscriber, and Parallel.Invoke then
        /// reports it inside an AggregateException.
        /// </summary>
        public void InvokeParallel(Action[] actions, Action callback, ParallelOptions options)
        {
            var stack = Environment.StackTrace;
            var invocations = new System.Collections.Generic.List<Action>();
            foreach (var action in actions)
            {
                invocations.Add(delegate
                {
                    try
                    {
                        action();
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!HanldeException(ex, stack))
                            throw ex;
                    }
                });
            }

            Parallel.Invoke(options, invocations.ToArray());
        }

        /// <summary>
        /// Runs the action on a thread-pool thread, then runs the callback with its result on that
        /// same worker thread. Completed fires only after the callback returns. If the action or
        /// the callback throws, Completed never fires and the exception goes to HanldeException
        /// instead.
        /// </summary>
        public IQAsyncResult BeginInvoke<T>(Func<T> action, Action<T> callback)
        {
            var async = new IQAsyncResult();
            var stack = Environment.StackTrace;
            action.BeginInvoke((ar) =>
            {
                try
                {
                    var ret = action.EndInvoke(ar);
                    if (callback != null)
                    {
                        callback(ret);
                    }
                    async.OnCompleted(ar);
                }
                catch (Exception ex)
                {
                    if (!HanldeException(ex, stack))
                        throw ex;
                }
            }, null);
            return async;
        }

        [DoNotObfuscate]
        public IQAsyncResult BeginInvoke(Action action)
        {
            return BeginInvoke(action, null);
        }

        /// <summary>
        /// Same flow as the generic overload, without a return value.
        /// </summary>
        [DoNotObfuscate]
        public IQAsyncResult BeginInvoke(Action action, Action callback)
        {
            var async = new IQAsyncResult();
            var stack = System.Environment.StackTrace;
            action.BeginInvoke((ar) =>
            {
                try
                {
                    action.EndInvoke(ar);
                    if (callback != null)
                    {
                        callback();
                    }
                    async.OnCompleted(ar);
                }
                catch (Exception ex)
                {
                    if (!HanldeException(ex, stack))
                        throw ex;
                }
            }, null);
            return async;
        }

        /// <summary>
        /// The handle is created first because InvokeRequired compares against the thread that owns
        /// it. On any other thread, the action runs on the control's thread. Its exception comes
        /// back as the delegate's return value and is rethrown here on the caller's thread.
        /// </summary>
        public void Invoke(Action action)
        {
            if (!InvokeControl.IsHandleCreated)
                InvokeControl.CreateControl();

            if (InvokeRequired)
            {
                bool executed = false; 
                Func<Exception> invocation = () =>
                {
                    try
                    {
                        action();
                        executed = true;
                        return null;
                    }
                    catch (Exception e)
                    {
                        return e;
                    }
                };
                var ret = InvokeControl.Invoke(invocation);
                var ex = ret as Exception;
                if (ex != null)
                {
                    throw ex;
                }

                // If the marshalled delegate did not run the action, the action runs here on the
                // calling thread.
                if (!executed)
                    action();
            }
            else
            {
                action();
            }
        }

        public T Invoke<T>(Func<T> action)
        {
            if (!InvokeControl.IsHandleCreated)
                InvokeControl.CreateControl();

            if (InvokeRequired)
            {
                bool executed = false; 
                Func<T> invocation = () =>
                {
                    try
                    {
                        executed = true;
                        return action();
                    }catch(Exception ex)
                    {
                        throw ex;
                    }
                };
                var ret = InvokeControl.Invoke(invocation);
                // Control.Invoke returns the result as object. Anything that isn't a T, such as
                // null for a reference type, leads to default(T). executed was set before the
                // action ran, so the fallback is skipped. For example, a Func<string> returning
                // null yields null.
                if (ret is T)
                    return (T)ret;

                if (!executed)
                    return action();

                return default(T);
            }

            return action();
        }

        /// <summary>
        /// Wraps the exception and the caller's stack in an InvocationException, then raises
        /// UnhandledException synchronously on the current thread with IsTerminating false. Returns
        /// true when a subscriber existed, which tells the caller not to rethrow.
        /// </summary>
        private bool HanldeException(Exception ex, string currentStack)
        {
            var invokExecuption = new InvocationException(ex, currentStack);
            if (UnhandledException != null)
            {
                var args = new UnhandledExceptionEventArgs(invokExecuption, false);
                UnhandledException(this, args);
                return true;
            }
            return false;
        }
    }
}
