using System.ServiceProcess;

namespace IWA.ReportService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Both services share one process. ServiceBase.Run blocks until they have stopped.
            ServiceBase.Run(new ServiceBase[] { new ReportService(), new NotificationService() });
        }
    }
}
