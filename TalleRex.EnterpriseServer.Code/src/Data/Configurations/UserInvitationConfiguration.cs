/*
 * Maps UserInvitation to the UserInvitations table with Id as primary key. UserInfo is excluded,
 * so it holds no stored data after loading.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Data.Configurations
{
    public class UserInvitationConfiguration : IEntityTypeConfiguration<UserInvitation>
    {
        public void Configure(EntityTypeBuilder<UserInvitation> builder)
        {
            builder.ToTable("UserInvitations")
                .Ignore(invitation => invitation.UserInfo)
                .HasKey(userInvitation => userInvitation.Id);
        }
    }
}
