/*
 * Maps EmailReceiver to the AlertsEmailReceivers table. The key pairs the group id with the
 * address, so one address may appear in many groups but only once per group.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class EmailReceiverConfiguration : IEntityTypeConfiguration<EmailReceiver>
    {
        public void Configure(EntityTypeBuilder<EmailReceiver> builder)
        {
            builder.ToTable("AlertsEmailReceivers")
                .HasKey(receiver => new {receiver.ActionGroupEntityId, receiver.EmailAddress});
        }
    }
}
