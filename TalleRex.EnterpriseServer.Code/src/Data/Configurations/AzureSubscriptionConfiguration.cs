/*
 * Maps AzureSubscription to the AzureSubscriptions table, keyed by Code, so each Code value
 * identifies at most one row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class AzureSubscriptionConfiguration : IEntityTypeConfiguration<AzureSubscription>
    {
        public void Configure(EntityTypeBuilder<AzureSubscription> builder)
        {
            builder.ToTable("AzureSubscriptions")
                .HasKey(azureSubscription => azureSubscription.Code);
        }
    }
}
