using System;
using System.Threading;
using System.Windows.Forms;
using PrineNex.Common.Threading;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class ThreadingTests
    {
        public class DomainProbe : MarshalByRefObject
        {
            public string DomainName()
            {
                return AppDomain.CurrentDomain.FriendlyName;
            }
        }

        private static int _uiThreadId;
        private static readonly ManualResetEvent UiReady = new ManualResetEvent(false);

        /// <summary>
        /// Registers IQAppDomain on a thread that runs a message loop, as the program's main
        /// window thread does.
        /// </summary>
        private static void StartUiThread()
        {
            lock (UiReady)
            {
                if (_uiThreadId != 0)
                    return;
                Thread thread = new Thread(() =>
                {
                    // other tests may have registered on threads without a message loop
                    IQAppDomain._invoker = null;
                    IQAppDomain.Register();
                    _uiThreadId = Thread.CurrentThread.ManagedThreadId;
                    UiReady.Set();
                    Application.Run();
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Assert.True(UiReady.WaitOne(TimeSpan.FromSeconds(30)));
            }
        }

        // Job 8: work is sent to the UI thread, to the thread pool, and into another AppDomain.
        [Fact]
        public void InvokeRunsOnTheUiThreadAndBeginInvokeReportsBack()
        {
            StartUiThread();

            Assert.True(IQAppDomain.InvokeRequired);
            Assert.Equal(_uiThreadId, IQAppDomain.Invoke(() => Thread.CurrentThread.ManagedThreadId));

            int result = 0;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                IQAppDomain.BeginInvoke(() => 6 * 7, value => { result = value; done.Set(); });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)));
            }
            Assert.Equal(42, result);
        }

        [Fact]
        public void ActionDelayerRunsOnlyTheLastAction()
        {
            StartUiThread();
            string ran = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                IQAppDomain.Invoke(() =>
                {
                    ActionDelayer delayer = new ActionDelayer();
                    delayer.ExecuteDelayed(() => ran = "first", TimeSpan.FromMilliseconds(50));
                    delayer.ExecuteDelayed(() => { ran = (ran ?? "") + "second"; done.Set(); }, TimeSpan.FromMilliseconds(50));
                });
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)));
            }
            Assert.Equal("second", ran);
        }

        [Fact]
        public void BeginInvokeErrorGoesToUnhandledException()
        {
            StartUiThread();
            Exception reported = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                EventHandler<UnhandledExceptionEventArgs> handler = (sender, e) => { reported = (Exception)e.ExceptionObject; done.Set(); };
                IQAppDomain.UnhandledException += handler;
                try
                {
                    IQAppDomain.BeginInvoke(() => { throw new InvalidOperationException("failed in background"); });
                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    IQAppDomain.UnhandledException -= handler;
                }
            }
            Assert.Equal("failed in background", reported.InnerException.Message);
        }

        [Fact]
        public void IsolatedObjectLivesInItsOwnDomain()
        {
            string domainName;
            Isolated<DomainProbe> isolated = new Isolated<DomainProbe>();
            using (isolated)
            {
                domainName = isolated.Value.DomainName();
            }

            Assert.StartsWith("Isolated : ", domainName);
            Assert.ThrowsAny<Exception>(() => isolated.Value.DomainName());
        }
    }
}
