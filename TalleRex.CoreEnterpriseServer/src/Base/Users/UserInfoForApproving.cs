/*
 * A UserInfo with an invitation attached; the copying constructor delegates to the base and leaves
 * UserInvitation null.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    [System.Serializable]
    public class UserInfoForApproving : UserInfo
    {
        public UserInvitation UserInvitation { get; set; }

        public UserInfoForApproving()
        {
        }

        public UserInfoForApproving(UserInfo userInfo) : base(userInfo)
        {
        }
    }
}
