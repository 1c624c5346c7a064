/*
 * Record of an invite code for a user, holding both the user ID and a user object, plus creation
 * and expiry times.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class UserInvitation
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public UserInfoInternal UserInfo { get; set; }
        public String InviteCode { get; set; }
        public DateTime CreatedCode { get; set; }
        public DateTime ExpiredCode { get; set; }
    }
}
