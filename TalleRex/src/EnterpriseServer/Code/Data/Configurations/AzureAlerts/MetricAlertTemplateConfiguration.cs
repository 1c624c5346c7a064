using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    /// <summary>
    /// Specifies the table and properties of the metric alert template
    /// </summary>
    public class MetricAlertTemplateConfiguration : IEntityTypeConfiguration<MetricAlertTemplate>
    {
        /// <summary>
        /// Configures the schema, table name and properties
        /// </summary>
        /// <param name="builder">The builder to be used to configure the entity type.</param>
        public void Configure(EntityTypeBuilder<MetricAlertTemplate> builder)
        {
            builder.ToTable("AlertsMetricAlertTemplates");

            // Only the table name and key are set here, so the remaining columns follow the Entity
            // Framework Core defaults.
            builder.HasKey(u => u.Id);

            // Each criteria row must belong to a template through MetricAlertTemplateId. Deleting
            // a template deletes its criteria in the same operation.
            builder.HasMany(t => t.Criterias)
                .WithOne(criteria => criteria.MetricAlertTemplate)
                .IsRequired()
                .HasForeignKey(criteria => criteria.MetricAlertTemplateId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
