using System.Data.Entity.Migrations;

namespace PrineNex.GarraTo.Data.BusinessObjects.Migration
{
    /// <summary>
    /// How GarraToPMModelMigrator brings a database up to the model: automatically (tables the
    /// model has and the database lacks are created), never dropping data.
    /// </summary>
    public sealed class GarraToPMModelMigrationConfiguration : DbMigrationsConfiguration<GarraToPMModel>
    {
        public GarraToPMModelMigrationConfiguration()
        {
            AutomaticMigrationsEnabled = true;
            AutomaticMigrationDataLossAllowed = false;
        }
    }
}
