/*
 * Hosts a Windows service that runs a notification worker on a background task for as long as the
 * service runs. The constructor sets the service name and applies process-wide application
 * settings. OnStart reports its state to the service control manager, routes unobserved task
 * exceptions to the event log, and passes the shared cancellation source to StartServiceTask. That
 * task loads the database settings, registers them as the model connection, and runs the worker
 * with an SMTP notifier. OnStop signals the worker through the same token.
 */
using PrineNex.Common;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.Telemetry;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Web.Notification;
using PrineNex.GarraTo.Data.Business.Worker;
using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Configuration;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace IWA.ReportService
{
    public class NotificationService : ServiceBase
    {
        private IContainer components;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref IWA.WindowsServices.ServiceStatus serviceStatus);
        /// <summary>
        /// Shared by OnStart and OnStop, and replaced on the next start once it has been cancelled.
        /// </summary>
        private CancellationTokenSource _cancelToken = new CancellationTokenSource(); 

        public NotificationService()
        {
            InitializeComponent();
            InitializeService();
        }

        protected override void OnStart(string[] args)
        {
            WindowsServices.ServiceStatus serviceStatus = new WindowsServices.ServiceStatus();
            serviceStatus.dwCurrentState = WindowsServices.ServiceState.SERVICE_START_PENDING;
            // The start-pending state is reported with a 100000 ms wait hint. Running is reported
            // right after it, before the worker task has done any of its setup.
            serviceStatus.dwWaitHint = 100000;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);
           
            serviceStatus.dwCurrentState = WindowsServices.ServiceState.SERVICE_RUNNING;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);

            // Logging the exception and calling SetObserved means the runtime treats a fault in a
            // task that nobody waits on as handled.
            TaskScheduler.UnobservedTaskException += (sender, margs) =>
            {
                EventLogger.WriteEntry(margs.Exception);
                margs.SetObserved();
            };
            // A cancelled source cannot be reset. Without a new one, a restart after a stop would
            // give the worker a token that is already cancelled.
            if (_cancelToken.IsCancellationRequested)
            {
                _cancelToken = new CancellationTokenSource();
            }
            StartServiceTask(_cancelToken);
        }

        /// <summary>
        /// Any exception during setup or during the worker run is written to the event log and not
        /// rethrown, so the task itself finishes normally. OnStart does not keep or wait on the
        /// returned task.
        /// </summary>
        public static Task StartServiceTask(CancellationTokenSource cancelToken)
        {
            Task _serviceTask = new Task(() =>
            {
                try
                {
                    // For example, an ApplicationPath of C:\App\bin becomes C:\App\ here, and the
                    // file read is C:\App\configuration\connect.info.
                    string applicationPath = AppConfig.ApplicationPath + "\\..\\";
                    applicationPath = Path.GetFullPath(applicationPath);

                    string connectInfoPath = Path.Combine(applicationPath, "configuration\\connect.info");
                    DatabaseConfiguration databaseConfiguration = DatabaseConfiguration.LoadFromFile(connectInfoPath);


                    // Registered before NotificationWorker.Run is called, using the same
                    // configuration that is also handed to the worker.
                    GarraToPMModelConnection.SetInstance(databaseConfiguration);

                    var notification = new SmtpNotification(new SmtpClientConfiguration().GetSmtpClient());
                    NotificationWorker.Run(new NotificationWorkerConfig(cancelToken.Token, notification,
                                                            databaseConfiguration));
                }

                catch (Exception e)
                {
                    EventLogger.WriteEntry(e);
                }

            });
            _serviceTask.Start();

            return _serviceTask;
        }

        protected override void OnStop()
        {
            // This only requests cancellation and returns. It does not wait for the worker task to
            // finish.
            _cancelToken.Cancel();
        }

        private void InitializeService()
        {
            // A failure here is logged and construction goes on, so the service can still be
            // created with partial settings.
            try
            {
                AppConfig.Application = AppKeys.Webserver;
                AppConfig.SetDbType(DBMSType.MSSQL);

                IQAppDomain.Register();
            }
            catch (Exception e)
            {
                EventLogger.WriteEntry(e);
            }
        }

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
            this.ServiceName = "GarraTo Notification";
        }

    }

}
