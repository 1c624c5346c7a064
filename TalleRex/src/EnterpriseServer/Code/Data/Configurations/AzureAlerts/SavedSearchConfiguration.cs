using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    /// <summary>
    /// Specifies the table and properties of the saved search
    /// </summary>
    public class SavedSearchConfiguration : IEntityTypeConfiguration<SavedSearchEntity>
    {
        /// <summary>
        /// Configures the schema, table name and properties
        /// </summary>
        /// <param name="builder">The builder to be used to configure the entity type.</param>
        public void Configure(EntityTypeBuilder<SavedSearchEntity> builder)
        {
            // Entities of this type are stored in the AlertsSavedSearches table, with Id as the
            // sole primary key and no relationships configured here.
            builder.ToTable("AlertsSavedSearches");

            builder.HasKey(u => u.Id);
        }
    }
}
