/*
 * Holds the authenticated caller for a request: an identity, a fixed role list checked by
 * IsInRole, and account ids and peer details set by whoever builds it. EffectiveUserId resolves to
 * OwnerId for peers and to UserId otherwise. DeepClone returns a separate principal whose role
 * list and settable properties can change without affecting the original.
 */
using System.Security.Claims;
using System.Security.Principal;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Common;
using UserStatus = TalleRex.EnterpriseServer.Base.Users.UserStatus;

public class EnterpriseServerPrincipal : ClaimsPrincipal
{
    private readonly List<string> roles = [];

    public EnterpriseServerPrincipal(IIdentity identity, string?[] roles) : base(identity)
    {
        Identity = identity;
        this.roles.AddRange(roles!);
    }

    public new IIdentity Identity { get; }

    public override bool IsInRole(string role) => roles.Contains(role);

    public int UserId { get; set; }
    public int OwnerId { get; set; }
    public bool IsPeer { get; set; }

    public int PeerRoleId { get; set; }

    public PeerPermContext? AccountType { get; set; }

    public UserStatus Status { get; set; }

    public bool IsBotServicePeer { get; set; }
    public string? ClientId { get; set; }
    /// <summary>
    /// For example, a peer with UserId 12 and OwnerId 5 yields 5, while a non-peer yields its own
    /// UserId.
    /// </summary>
    public int EffectiveUserId => IsPeer ? OwnerId : UserId;

    public EnterpriseServerPrincipal DeepClone() =>
        new(new EnterpriseServerIdentity(Identity.Name, Identity.AuthenticationType), roles.ToArray())
        {
            UserId = UserId,
            OwnerId = OwnerId,
            IsPeer = IsPeer,
            PeerRoleId = PeerRoleId,
            AccountType = AccountType,
            Status = Status,
            ClientId = ClientId,
            IsBotServicePeer = IsBotServicePeer
        };

    // The account a peer acts for, the name MicrosoftOnlineServicesController.Intune gives it (OwnerId, as EffectiveUserId reads it).
    public int TenantId => OwnerId;
}
