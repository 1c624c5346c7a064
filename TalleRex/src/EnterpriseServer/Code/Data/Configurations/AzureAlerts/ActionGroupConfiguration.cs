/*
 * Maps ActionGroupEntity to AlertsActionGroups and links each group to its email receivers.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    [ExcludeFromCodeCoverage]
    public class ActionGroupConfiguration : IEntityTypeConfiguration<ActionGroupEntity>
    {
        public void Configure(EntityTypeBuilder<ActionGroupEntity> builder)
        {
            builder.ToTable("AlertsActionGroups");

            // ResourceId has no column, so it is not saved or loaded.
            builder.Ignore(group => group.ResourceId);

            // This is a required link through ActionGroupEntityId. Each receiver needs a group,
            // and by EF Core default, deleting a group cascades to its receivers.
            builder.HasMany(group => group.EmailReceivers)
                .WithOne(receiver => receiver.ActionGroupEntity)
                .IsRequired()
                .HasForeignKey(receiver => receiver.ActionGroupEntityId);
        }
    }
}
