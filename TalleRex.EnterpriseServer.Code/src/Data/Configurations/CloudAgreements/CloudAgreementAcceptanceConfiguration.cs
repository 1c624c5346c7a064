/*
 * Maps CloudAgreementAcceptance to the CloudAgreementAcceptances table with Id as primary key.
 * DateAgreed is excluded, so it is neither saved nor filled on load.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations.CloudAgreements
{
    public class CloudAgreementAcceptanceConfiguration : IEntityTypeConfiguration<CloudAgreementAcceptance>
    {
        public void Configure(EntityTypeBuilder<CloudAgreementAcceptance> builder)
        {
            builder.ToTable("CloudAgreementAcceptances")
                .Ignore(acceptance => acceptance.DateAgreed)
                .HasKey(acceptance => acceptance.Id);
        }
    }
}
