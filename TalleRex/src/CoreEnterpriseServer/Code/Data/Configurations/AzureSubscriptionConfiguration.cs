/*
 * Maps AzureSubscription to the AzureSubscriptions table with Code as the primary key, so two
 * subscriptions with the same Code cannot both be stored.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.CoreEnterpriseServer.Base.Azure;


namespace TalleRex.CoreEnterpriseServer.Code.Data.Configurations
{
    public class AzureSubscriptionConfiguration : IEntityTypeConfiguration<AzureSubscription>
    {
        public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<AzureSubscription> builder)
        {
            var azureSubscriptionsTableName = "AzureSubscriptions";
            builder.ToTable(azureSubscriptionsTableName)
                .HasKey(azureSubscription => azureSubscription.Code);
        }
    }
}
