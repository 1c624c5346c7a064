using TalleRex.EnterpriseServer;

namespace TalleRex.WebPortal.Code.NetIdentity
{
    /// <summary>
    /// The Identity names of an account (IUser&lt;int&gt;'s Id and UserName) that the sign-in calls on UserInfo:
    /// its UserId and Username.
    /// </summary>
    public static class UserInfoIdentity
    {
        extension(UserInfo user)
        {
            public int Id => user.UserId;

            public string UserName => user.Username;
        }
    }
}
