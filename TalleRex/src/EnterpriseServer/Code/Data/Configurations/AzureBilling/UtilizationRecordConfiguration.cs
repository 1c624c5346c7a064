/*
 * Maps UtilizationRecord to AzureUtilizationRecords, keyed on Id, and keeps four properties out of
 * the table.
 */
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureBilling
{
    public class UtilizationRecordConfiguration : IEntityTypeConfiguration<UtilizationRecord>
    {
        public void Configure(EntityTypeBuilder<UtilizationRecord> builder)
        {
            builder.ToTable("AzureUtilizationRecords");

            builder.HasKey(u => u.Id);

            // The billing period dates, InfoFields and Tags are not stored, so records read back
            // from the database lack whatever values they held before saving.
            builder.Ignore(record => record.BillingPeriodEndDate)
                .Ignore(record => record.BillingPeriodStartDate)
                .Ignore(record => record.InfoFields)
                .Ignore(record => record.Tags);

        }
    }
}
