using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Telemetry;
using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Configuration;

namespace PrineNex.GarraTo.Data.Business.Worker.Reporting
{
    /// <summary>
    /// Works round after round, until its token is cancelled, through the accounts of its
    /// configuration: each round finds the account's database anew and reads the report layouts
    /// it holds. Nothing in the data layer asks for a report to be produced, so a round ends
    /// there. A failure is written through EventLogger and ends only that account's round.
    /// </summary>
    public static class ReportWorker
    {
        public static void Run(ReportWorkerConfig config)
        {
            while (!config.CancellationToken.IsCancellationRequested)
            {
                foreach (Guid account in config.Accounts)
                {
                    if (config.CancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    try
                    {
                        LoadReports(config.GetDatabaseConfiguration(account));
                    }
                    catch (Exception e)
                    {
                        EventLogger.WriteEntry(e);
                    }
                }

                config.CancellationToken.WaitHandle.WaitOne(config.Interval);
            }
        }

        private static BusinessObjectList<Report> LoadReports(DatabaseConfiguration database)
        {
            using (var persistenceManager = new BusinessObjectPersistenceManager(database.ProviderName, database.ConnectionString))
            {
                return persistenceManager.LoadAll<Report>();
            }
        }
    }
}
