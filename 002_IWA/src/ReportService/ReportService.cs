/*
 * Hosts a second Windows service, run in the same process as NotificationService, that drives the
 * report worker on a background task. OnStart reports start-pending and then running to the
 * service control manager and logs unobserved task exceptions. If an earlier stop cancelled the
 * cancellation source, OnStart replaces it before passing it to StartServiceTask. That task works
 * out where connect.info sits and gives ReportWorker.Run a callback that loads the database
 * configuration from it. OnStop cancels the shared source.
 */
using PrineNex.Common;
using PrineNex.Common.Threading;
using PrineNex.GarraTo.Data.Business.Worker;
using PrineNex.GarraTo.Data.Business.Worker.Reporting;
using PrineNex.GarraTo.Data.Configuration;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using IWA.WindowsServices;
using PrineNex.Common.Telemetry;

namespace IWA.ReportService
{
    public class ReportService : ServiceBase
    {
        private IContainer components;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);
        /// <summary>
        /// A fresh source replaces this one at start if the last stop cancelled it.
        /// </summary>
        private CancellationTokenSource cancelToken = new CancellationTokenSource();

        public ReportService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            ServiceStatus serviceStatus = new ServiceStatus();
            serviceStatus.dwCurrentState = ServiceState.SERVICE_START_PENDING;
            serviceStatus.dwWaitHint = 100000;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);

            serviceStatus.dwCurrentState = ServiceState.SERVICE_RUNNING;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);

            TaskScheduler.UnobservedTaskException += (sender, margs) =>
            {
                EventLogger.WriteEntry(margs.Exception);
                margs.SetObserved();
            };
            // A cancelled source cannot be reset, so a restart needs a new one to avoid giving the
            // worker an already-cancelled token.
            if (cancelToken.IsCancellationRequested)
            {
                cancelToken = new CancellationTokenSource();
            }
            StartServiceTask(cancelToken);
        }

        public static Task StartServiceTask(CancellationTokenSource cancelToken)
        {
            Task _serviceTask = new Task(() =>
            {
                try
                {
                    string applicationPath = AppConfig.ApplicationPath + "\\..\\";
                    applicationPath = Path.GetFullPath(applicationPath);
                    // Plain concatenation works because GetFullPath keeps the trailing separator
                    // from "\\..\\". For example, C:\App\bin gives
                    // C:\App\configuration\connect.info.
                    string connectInfoPath = applicationPath + "configuration\\connect.info";

                    // The callback ignores its account argument and reads the file again on every
                    // call. Nothing is cached.
                    ReportWorker.Run(new ReportWorkerConfig(cancelToken.Token, null, account => DatabaseConfiguration.LoadFromFile(connectInfoPath), null));
                }
                catch (Exception ex)
                {
                    // Errors are logged, not rethrown, so the task ends normally.
                    EventLogger.WriteEntry(ex);
                }
            });

            _serviceTask.Start();
            return _serviceTask;
        }

        protected override void OnStop()
        {
            // Requests cancellation only, without waiting for the worker.
            cancelToken.Cancel();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "GarraTo Reporting";
        }
    }
}
