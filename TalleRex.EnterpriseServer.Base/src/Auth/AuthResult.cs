/*
 * Sign-in outcome: a generic base carries the result code plus recaptcha and lock flags.
 * AuthResult adds the token, user identity, role, peer and owner ids, permissions and the
 * two-factor providers on offer.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Base.Auth;

public class AuthResult : AuthResultBase<AuthResultCode>
{
    public string AuthToken { get; set; }
    public string UserName { get; set; }
    public string CountryState { get; set; }
    public string Email { get; set; }
    public string ImageSrc { get; set; }
    public UserRole Role { get; set; }
    public int UserId { get; set; }
    public bool IsPeer { get; set; }
    public int PeerRoleId { get; set; }
    public int EffectivePeerRoleId { get; set; }
    public int AccountType { get; set; }

    public int OwnerId { get; set; }

    public int EffectiveUserId { get; set; }

    public List<PeerRoleModule> Permissions { get; set; }

    public List<TwoFactorProvider> TwoFactorProviders { get; set; }
}

/// <summary>
/// Generic over the result type T, so other outcome types can reuse the recaptcha and lock flags.
/// </summary>
public class AuthResultBase<T>
{
    public bool IsRecaptchaRequired { get; set; }
    public bool IsLocked { get; set; }
    public T Result { get; set; }
}
