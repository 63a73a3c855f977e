using System;
using System.Collections.Generic;
using System.Threading;
using PrineNex.GarraTo.Data.Configuration;

namespace PrineNex.GarraTo.Data.Business.Worker.Reporting
{
    /// <summary>
    /// What a ReportWorker runs with: the token that ends it, the accounts it works for, how the
    /// database of an account is found, and the time between two rounds.
    /// </summary>
    public class ReportWorkerConfig
    {
        /// <param name="accounts">The accounts to work for; null for the one installation (Guid.Empty).</param>
        /// <param name="getDatabaseConfiguration">The database of an account; called anew in every round.</param>
        /// <param name="interval">Time between two rounds; null for one minute.</param>
        public ReportWorkerConfig(CancellationToken cancellationToken, IEnumerable<Guid> accounts, Func<Guid, DatabaseConfiguration> getDatabaseConfiguration, TimeSpan? interval)
        {
            CancellationToken = cancellationToken;
            Accounts = accounts ?? new[] { Guid.Empty };
            GetDatabaseConfiguration = getDatabaseConfiguration;
            Interval = interval ?? TimeSpan.FromMinutes(1);
        }

        public CancellationToken CancellationToken { get; private set; }

        public IEnumerable<Guid> Accounts { get; private set; }

        public Func<Guid, DatabaseConfiguration> GetDatabaseConfiguration { get; private set; }

        public TimeSpan Interval { get; private set; }
    }
}
