/*
 * Maps AzureAdditionalSubscription to the AzureAdditionalSubscriptions table, allowing at most one
 * row per OrgItemIdForAdditionalSubscription value.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class AzureAdditionalSubscriptionConfiguration : IEntityTypeConfiguration<AzureAdditionalSubscription>
    {
        public void Configure(EntityTypeBuilder<AzureAdditionalSubscription> builder)
        {
            // The explicit key is needed because EF's convention looks only for an Id or
            // type-named Id property.
            builder.ToTable("AzureAdditionalSubscriptions")
                .HasKey(subscription => subscription.OrgItemIdForAdditionalSubscription);
        }
    }
}
