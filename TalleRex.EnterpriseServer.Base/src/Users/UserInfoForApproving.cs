/*
 * A user record that also carries an invitation, and can start empty or as a copy of another user
 * record.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    [Serializable]
    public class UserInfoForApproving: UserInfo
    {
        public UserInfoForApproving() : base() { }

        public UserInfoForApproving(UserInfo userInfo) : base(userInfo) { }

        public UserInvitation UserInvitation { get; set; }
    }
}
