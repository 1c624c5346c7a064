using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    /// <summary>
    /// Specifies the table and properties of the metric criteria
    /// </summary>
    public class MetricCriteriaConfiguration : IEntityTypeConfiguration<MetricCriteriaEntity>
    {
        /// <summary>
        /// Configures the schema, table name and properties
        /// </summary>
        /// <param name="builder">The builder to be used to configure the entity type.</param>
        public void Configure(EntityTypeBuilder<MetricCriteriaEntity> builder)
        {
            builder.ToTable("AlertsMetricCriterias");

            // The key is composite, so the same criteria Id may repeat across templates but must
            // be unique within one template.
            builder.HasKey(criteria => new { criteria.MetricAlertTemplateId, criteria.Id });

            // Name is not mapped to a column. Its value is never saved and is not filled in when a
            // row is loaded.
            builder.Ignore(criteria => criteria.Name);
        }
    }
}
