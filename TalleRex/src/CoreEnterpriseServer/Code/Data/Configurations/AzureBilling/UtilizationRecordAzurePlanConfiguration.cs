/*
 * Maps UtilizationRecordAzurePlan to the AzurePlanUtilizationRecords table as an entity with no
 * base type.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;


namespace TalleRex.CoreEnterpriseServer.Code.Data.Configurations.AzureBilling
{
    public class UtilizationRecordAzurePlanConfiguration : IEntityTypeConfiguration<UtilizationRecordAzurePlan>
    {
        public void Configure(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<UtilizationRecordAzurePlan> builder)
        {
            // HasBaseType(null) makes EF Core treat this type as the root of its own hierarchy.
            // The six ignored properties get no columns and are neither saved nor loaded.
            builder.ToTable("AzurePlanUtilizationRecords").HasBaseType((System.Type)null).Ignore(record => record.BillingPeriodEndDate).Ignore(record => record.BillingPeriodStartDate)
                .Ignore(record => record.InfoFields).Ignore(record => record.Tags).Ignore(record => record.SubscriptionId).Ignore(record => record.EffectiveUnitPrice);
        }
    }
}
