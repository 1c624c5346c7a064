/*
 * Maps GuestUserExpiration to the AzureGuestUsersExpiration table, keyed by ObjectId, so each
 * ObjectId has at most one expiration row.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class GuestUserExpirationConfiguration : IEntityTypeConfiguration<GuestUserExpiration>
    {
        public void Configure(EntityTypeBuilder<GuestUserExpiration> builder)
        {
            builder.ToTable("AzureGuestUsersExpiration")
                .HasKey(template => template.ObjectId);
        }
    }
}
