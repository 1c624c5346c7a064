/*
 * Maps ActionGroupEntity to the AlertsActionGroups table, keeps ResourceId out of the table, and
 * ties each group to its email receivers.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class ActionGroupConfiguration : IEntityTypeConfiguration<ActionGroupEntity>
    {
        public void Configure(EntityTypeBuilder<ActionGroupEntity> builder)
        {
            builder.ToTable("AlertsActionGroups")
                .Ignore(group => group.ResourceId);
            // Required one-to-many link: ActionGroupEntityId can't be null, so a receiver row
            // always belongs to a group, and EF's default for required relationships deletes
            // receivers with their group.
            builder.HasMany(group => group.EmailReceivers).WithOne(receiver => receiver.ActionGroupEntity)
                .IsRequired().HasForeignKey(receiver => receiver.ActionGroupEntityId);
        }
    }
}
