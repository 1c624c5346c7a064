/*
 * Maps AlertTemplate to AlertsTemplates, keyed on Id, and leaves three properties out of the
 * database.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    [ExcludeFromCodeCoverage]
    public class AlertTemplateConfiguration : IEntityTypeConfiguration<AlertTemplate>
    {
        public void Configure(EntityTypeBuilder<AlertTemplate> builder)
        {
            builder.ToTable("AlertsTemplates");

            builder.HasKey(u => u.Id);

            // EmailAddresses, ResourceId and PublishingType are not saved, so any values on them
            // are lost when a template is read back from the table.
            builder.Ignore(template => template.EmailAddresses)
                   .Ignore(template => template.ResourceId)
                   .Ignore(template => template.PublishingType);
        }
    }
}
