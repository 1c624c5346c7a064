/*
 * Login state: Enabled 0 (the default), Disabled 1, LockedOut 2.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public enum UserLoginStatus
    {
        Enabled = 0,
        Disabled = 1,
        LockedOut = 2
    }
}
