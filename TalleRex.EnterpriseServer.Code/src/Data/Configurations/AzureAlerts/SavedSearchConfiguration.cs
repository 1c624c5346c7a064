/*
 * Maps SavedSearchEntity to the AlertsSavedSearches table with Id as primary key; all other
 * columns follow EF conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class SavedSearchConfiguration : IEntityTypeConfiguration<SavedSearchEntity>
    {
        public void Configure(EntityTypeBuilder<SavedSearchEntity> builder)
        {
            builder.ToTable("AlertsSavedSearches").HasKey(s => s.Id);
        }
    }
}
