/*
 * Maps UtilizationRecordAzurePlan entities to the AzurePlanUtilizationRecords table for Entity
 * Framework Core. It leaves six properties out of the model, so they get no columns and are
 * neither loaded nor saved.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureBilling
{
    public class UtilizationRecordAzurePlanConfiguration : IEntityTypeConfiguration<UtilizationRecordAzurePlan>
    {
        public void Configure(EntityTypeBuilder<UtilizationRecordAzurePlan> builder)
        {
            builder.ToTable("AzurePlanUtilizationRecords");

            // Unlike the UtilizationRecord mapping, this one also drops SubscriptionId and
            // EffectiveUnitPrice, and it configures no key of its own.
            builder
                .Ignore(record => record.BillingPeriodEndDate)
                .Ignore(record => record.BillingPeriodStartDate)
                .Ignore(record => record.InfoFields)
                .Ignore(record => record.Tags)
                .Ignore(record => record.SubscriptionId)
                .Ignore(record => record.EffectiveUnitPrice);
        }
    }
}
