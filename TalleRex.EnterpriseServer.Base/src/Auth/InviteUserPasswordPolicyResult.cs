/*
 * Pairs a user name with a password policy, a nullable peer flag and an integer error code.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class InviteUserPasswordPolicyResult
{
    public string UserName { get; set; } = string.Empty;
    public bool? IsPeer { get; set; }
    public UserPasswordPolicy Policy { get; set; }
    public int ErrorCode { get; set; }
}
