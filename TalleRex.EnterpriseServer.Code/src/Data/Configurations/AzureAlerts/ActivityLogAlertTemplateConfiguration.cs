/*
 * Maps ActivityLogAlertTemplate to the AlertsActivityLogAlertTemplates table with Id as primary
 * key. By convention, every other mappable public property becomes a column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class ActivityLogAlertTemplateConfiguration : IEntityTypeConfiguration<ActivityLogAlertTemplate>
    {
        public void Configure(EntityTypeBuilder<ActivityLogAlertTemplate> builder)
        {
            builder.ToTable("AlertsActivityLogAlertTemplates")
                .HasKey(template => template.Id);
        }
    }
}
