/*
 * Maps MetricAlertTemplate to the AlertsMetricAlertTemplates table with Id as primary key and owns
 * its list of metric criteria.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class MetricAlertTemplateConfiguration : IEntityTypeConfiguration<MetricAlertTemplate>
    {
        public void Configure(EntityTypeBuilder<MetricAlertTemplate> builder)
        {
            builder.ToTable("AlertsMetricAlertTemplates").HasKey(t => t.Id);

            // A required foreign key with cascade delete: removing a template also removes every
            // criteria row whose MetricAlertTemplateId matches it.
            builder.HasMany(t => t.Criterias).WithOne(criteria => criteria.MetricAlertTemplate).IsRequired()
                .HasForeignKey(criteria => criteria.MetricAlertTemplateId).OnDelete(DeleteBehavior.Cascade);
        }
    }
}
