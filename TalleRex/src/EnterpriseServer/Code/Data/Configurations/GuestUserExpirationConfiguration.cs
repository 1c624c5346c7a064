/*
 * Maps GuestUserExpiration to the AzureGuestUsersExpiration table, using ObjectId as the primary
 * key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.CoreEnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class GuestUserExpirationConfiguration : IEntityTypeConfiguration<GuestUserExpiration>
    {
        public void Configure(EntityTypeBuilder<GuestUserExpiration> builder)
        {
            builder.ToTable("AzureGuestUsersExpiration");

            // ObjectId is not a conventional key name, so the key must be set here.
            builder.HasKey(u => u.ObjectId);
        }
    }
}
