/*
 * Maps UserInvitation to UserInvitations, keyed on Id, and excludes UserInfo from storage.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.CoreEnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class UserInvitationConfiguration : IEntityTypeConfiguration<UserInvitation>
    {
        public void Configure(EntityTypeBuilder<UserInvitation> builder)
        {
            builder.ToTable("UserInvitations");

            builder.HasKey(u => u.Id);

            // UserInfo is not persisted, so a loaded invitation does not get it from this table.
            builder.Ignore(invitation => invitation.UserInfo);
        }
    }
}
