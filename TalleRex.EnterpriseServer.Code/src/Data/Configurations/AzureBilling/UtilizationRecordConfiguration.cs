/*
 * Maps UtilizationRecord entities to the AzureUtilizationRecords table with Id as primary key. The
 * billing period dates, InfoFields and Tags are left out of the EF Core model, so no columns back
 * them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.AzureBilling
{
    public class UtilizationRecordConfiguration : IEntityTypeConfiguration<UtilizationRecord>
    {
        public void Configure(EntityTypeBuilder<UtilizationRecord> builder)
        {
            builder.ToTable("AzureUtilizationRecords")
                .HasKey(u => u.Id);

            builder
                .Ignore(record => record.BillingPeriodEndDate)
                .Ignore(record => record.BillingPeriodStartDate)
                .Ignore(record => record.InfoFields)
                .Ignore(record => record.Tags);
        }
    }
}
