using System.Data.Entity;
using System.Data.Entity.Core.Common;

namespace PrineNex.Common.WebSqlClient
{
    /// <summary>
    /// Represents the configuration of WebService Class
    /// </summary>
    public class WebSqlProviderServicesConfiguration : DbConfiguration
    {
        /// <summary>
        /// Registers the web provider services under InvariantName when Entity Framework loads this
        /// configuration.
        /// </summary>
        public WebSqlProviderServicesConfiguration()
        {
            SetProviderServices(InvariantName, CreateProviderServices());
        }

        /// <summary>
        /// Creates a new instance of the web provider services.
        /// </summary>
        /// <returns>The provider services.</returns>
        public DbProviderServices CreateProviderServices()
        {
            return new WebSqlProviderServices();
        }

        /// <summary>
        /// Gets the name that will be used when registering the web
        /// provider services with the DbConfiguration context:
        /// "GarraTo.Common.WebSqlClient".
        /// </summary>
        public string InvariantName
        {
            get
            {
                // Must match the invariant name added by WebSqlProviderFactory.Register, or Entity
                // Framework cannot pair the services with the factory.
                return "GarraTo.Common.WebSqlClient";
            }
        }

        public virtual bool IsMigrationSupported
        {
            get
            {
                // Always false here. Derived configurations may override it.
                return false;
            }
        }
    }
}
