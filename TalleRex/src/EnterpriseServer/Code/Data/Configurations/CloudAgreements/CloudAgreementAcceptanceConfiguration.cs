/*
 * Maps CloudAgreementAcceptance to CloudAgreementAcceptances, keyed on Id, with DateAgreed kept
 * out of the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.CoreEnterpriseServer.Base.o365.MSCloudAgreement;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.CloudAgreements
{
    public class CloudAgreementAcceptanceConfiguration : IEntityTypeConfiguration<CloudAgreementAcceptance>
    {
        public void Configure(EntityTypeBuilder<CloudAgreementAcceptance> builder)
        {
            builder.ToTable("CloudAgreementAcceptances");

            builder.HasKey(u => u.Id);

            // DateAgreed has no column, so its value is neither saved nor loaded.
            builder.Ignore(acceptance => acceptance.DateAgreed);
        }
    }
}
