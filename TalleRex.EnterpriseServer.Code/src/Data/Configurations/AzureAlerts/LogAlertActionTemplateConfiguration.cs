/*
 * Maps LogAlertActionTemplate to the AlertsLogAlertActionTemplates table with Id as primary key;
 * all other columns follow EF conventions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class LogAlertActionTemplateConfiguration : IEntityTypeConfiguration<LogAlertActionTemplate>
    {
        public void Configure(EntityTypeBuilder<LogAlertActionTemplate> builder)
        {
            builder.ToTable("AlertsLogAlertActionTemplates").HasKey(a => a.Id);
        }
    }
}
