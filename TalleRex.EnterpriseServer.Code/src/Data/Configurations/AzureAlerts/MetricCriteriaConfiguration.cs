/*
 * Maps MetricCriteriaEntity to the AlertsMetricCriterias table and leaves Name unstored.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureAlerts
{
    public class MetricCriteriaConfiguration : IEntityTypeConfiguration<MetricCriteriaEntity>
    {
        public void Configure(EntityTypeBuilder<MetricCriteriaEntity> builder)
        {
            // The composite key makes criteria Id unique only within one template, so two
            // templates may each hold a criterion with the same Id.
            builder.ToTable("AlertsMetricCriterias")
                .Ignore(criteria => criteria.Name)
                .HasKey(criteria => new { criteria.MetricAlertTemplateId , criteria.Id});
        }
    }
}
