/*
 * Tells EF Core to store AzureAdditionalSubscription in the AzureAdditionalSubscriptions table,
 * keyed on OrgItemIdForAdditionalSubscription.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.CoreEnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class AzureAdditionalSubscriptionConfiguration : IEntityTypeConfiguration<AzureAdditionalSubscription>
    {
        public void Configure(EntityTypeBuilder<AzureAdditionalSubscription> builder)
        {
            builder.ToTable("AzureAdditionalSubscriptions");

            // The key has to be named here because EF Core infers keys only from properties called
            // Id or AzureAdditionalSubscriptionId.
            builder.HasKey(u => u.OrgItemIdForAdditionalSubscription);
        }
    }
}
