/*
 * Maps EmailReceiver to AlertsEmailReceivers with a composite key of group id and email address.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    [ExcludeFromCodeCoverage]
    public class EmailReceiverConfiguration : IEntityTypeConfiguration<EmailReceiver>
    {
        public void Configure(EntityTypeBuilder<EmailReceiver> builder)
        {
            builder.ToTable("AlertsEmailReceivers");

            // One group cannot list the same address twice, but one address may belong to several
            // groups.
            builder.HasKey(receiver => new { receiver.ActionGroupEntityId, receiver.EmailAddress });
        }
    }
}
