/*
 * Maps AlertTemplate to the AlertsTemplates table with Id as primary key. EmailAddresses,
 * ResourceId and PublishingType get no columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class AlertTemplateConfiguration : IEntityTypeConfiguration<AlertTemplate>
    {
        public void Configure(EntityTypeBuilder<AlertTemplate> builder)
        {
            // Because these three properties aren't stored, a template loaded from the database
            // holds only their default values until code sets them again.
            builder.ToTable("AlertsTemplates")
                .Ignore(template => template.EmailAddresses)
                .Ignore(template => template.ResourceId)
                .Ignore(template => template.PublishingType)
                .HasKey(template => template.Id);
        }
    }
}
