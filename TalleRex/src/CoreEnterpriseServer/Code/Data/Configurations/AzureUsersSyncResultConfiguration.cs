/*
 * Maps AzureUsersSyncResult to the AzureUsersSyncResult table, keyed by the int
 * OrganizationItemId, so the table holds at most one sync result per organization item.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.CoreEnterpriseServer.Base.Azure;


namespace TalleRex.CoreEnterpriseServer.Code.Data.Configurations
{
    public class AzureUsersSyncResultConfiguration : IEntityTypeConfiguration<AzureUsersSyncResult>
    {
        public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<AzureUsersSyncResult> builder)
        {
            var azureUsersSyncResult = "AzureUsersSyncResult";
            builder.ToTable(azureUsersSyncResult)
                .HasKey(result => result.OrganizationItemId);
            builder.Property<int>(r => r.OrganizationItemId);
        }
    }
}
