/*
 * Maps AzureUsersSyncResult to the singular AzureUsersSyncResult table, keyed by
 * OrganizationItemId, which keeps one stored result per organization item id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class AzureUsersSyncResultConfiguration : IEntityTypeConfiguration<AzureUsersSyncResult>
    {
        public void Configure(EntityTypeBuilder<AzureUsersSyncResult> builder)
        {
            builder.ToTable("AzureUsersSyncResult")
                .HasKey(result => result.OrganizationItemId);
            // Names the key property without setting any facet, so its column keeps the
            // conventional mapping.
            builder.Property(r => r.OrganizationItemId);
        }
    }
}
