using System;
using System.Collections.Generic;

// Models that the enterprise server's organization controller takes and returns.
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EmailSignatureGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int OrgItemId { get; set; }
    }

    /// <summary>
    /// A licence offer a deleted user held (ExchangeDeletedAccounts.KindOfLicenses), with the seats its organization has
    /// left for it (the offer's quota: allocated less used, -1 unlimited); with none left, restoring it takes a new,
    /// billable seat.
    /// </summary>
    public class LicenseRestoreMatch
    {
        public string OfferId { get; set; }
        public string DisplayName { get; set; }
        public int FreeSeats { get; set; }
        public bool RequiresBillableSeat => FreeSeats != -1 && FreeSeats <= 0;
    }

    public class WindowsAgentIntuneDeploySettings
    {
        // The userless key the Intune-deployed agent installs with (OrgContextFactory, WindowsAgentController, EMS report).
        public string UserlessDomain { get; set; }
        public string UserlessKey { get; set; }
        public DateTime? UserlessCreatedUtc { get; set; }
        public DateTime? UserlessExpirationUtc { get; set; }

        // Intune assignment of the agent app (OrgContext).
        public bool AssignRequiredAllDevices { get; set; }
        public bool AssignRequiredAllUsers { get; set; }
        public bool LinkToEsp { get; set; }

        // No expiry set counts as expired, as UserlessKeySetting.IsUserlessExpired rules.
        public bool IsUserlessExpired => !UserlessExpirationUtc.HasValue || DateTime.UtcNow > UserlessExpirationUtc.Value;

        // Renewed when no key is set or less than 30 days are left.
        public bool IsUserlessAlmostExpired => string.IsNullOrEmpty(UserlessKey) || !UserlessExpirationUtc.HasValue
            || DateTime.UtcNow.AddDays(30) > UserlessExpirationUtc.Value;

        // A new random key for the domain, as DeviceUserlessCredentials makes it; it lives one year,
        // the longest UserlessKeyLifetime (the "long expiration" key).
        public void GenerateNewUserlessKey(string domain)
        {
            var credentials = new TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceUserlessCredentials { DomainName = domain };
            credentials.GenerateNewKey(DateTime.UtcNow.AddYears(1));
            UserlessDomain = domain;
            UserlessKey = credentials.Key;
            UserlessCreatedUtc = DateTime.UtcNow;
            UserlessExpirationUtc = credentials.ExpirationUtcTime;
        }
    }

    /// <summary>
    /// A privileged access request as the user asks for it: the columns of PrivilegedAccessManagementRequest the user
    /// gives (the customer whose authorizers review it, how long in seconds, why, from where), the shadow groups
    /// (ServicePAMShadowGroup ids), Entra roles and Entra groups asked for, the review page's address the authorizers'
    /// letter links to, and the token and code SendPrivilegedAccessCreationConfirmEmail/Sms sent to confirm it.
    /// </summary>
    public class CreatePAMRequestData
    {
        public int CustomerId { get; set; }
        public int AccessUserId { get; set; }
        public int TimeToLeave { get; set; }
        public string ReasonForElevation { get; set; }
        public string IPAddress { get; set; }
        public int[] ShadowGroupIds { get; set; } = new int[0];
        public string[] EntraRoleIds { get; set; } = new string[0];
        public string[] EntraGroupIds { get; set; } = new string[0];
        public string ConfirmPageUrl { get; set; }
        public Guid ConfirmationRequestToken { get; set; }
        public string ConfirmationRequestPincode { get; set; }
    }

    /// <summary>A shadow group as a privileged access request took it (a PAMRequestShadowGroup row).</summary>
    public class PamRequestShadowGroup
    {
        public int Id { get; set; }
        public int PAMRequestId { get; set; }
        public int GroupId { get; set; }
        public string DisplayNameHistory { get; set; }
        public string ShadowGroupHistory { get; set; }
        public bool RequiredAuthenticationHistory { get; set; }
    }

    /// <summary>
    /// A privileged access request (a PrivilegedAccessManagementRequest row): the user who asked (AccessUserId) in a
    /// customer, for how long (TimeToLeave, seconds), its review (AccessStatus) and whether the access is on now
    /// (CurrentAccessStatus); the names are those GetPAMRequestsPaged joins in.
    /// </summary>
    public class PrivilegedAccessManagementRequest
    {
        public int Id { get; set; }
        public Guid AccessTokenGuid { get; set; }
        public int CustomerId { get; set; }
        public int AccessUserId { get; set; }
        public int TimeToLeave { get; set; }
        public TalleRex.EnterpriseServer.Base.System.PrivilegedAccessManagementRequestStatusEnum AccessStatus { get; set; }
        public TalleRex.EnterpriseServer.Base.System.PamCurrentAccessStatus CurrentAccessStatus { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int? UpdatedBy { get; set; }
        public string ReasonForElevation { get; set; }
        public string IPAddress { get; set; }
        public string CustomerUsername { get; set; }
        public string AccessUserUsername { get; set; }
        public string AccessUserEmail { get; set; }
        public string AccessUserPAMIdentity { get; set; }
        public string UpdatedByUsername { get; set; }
        public string UpdatedByEmail { get; set; }
    }

    /// <summary>A request as its review page shows it: the request, who asked, for whom, what, and from where.</summary>
    public class PrivilegedAccessManagementRequestData
    {
        public PrivilegedAccessManagementRequest Request { get; set; }
        public TalleRex.EnterpriseServer.Base.Users.UserInfo RequestUser { get; set; }
        public TalleRex.EnterpriseServer.Base.Users.UserInfo Customer { get; set; }
        public List<PamRequestShadowGroup> ShadowGroups { get; set; } = new List<PamRequestShadowGroup>();
        public List<TalleRex.EnterpriseServer.Base.Azure.PamRequestEntraRole> EntraRoles { get; set; } = new List<TalleRex.EnterpriseServer.Base.Azure.PamRequestEntraRole>();
        public List<TalleRex.EnterpriseServer.Base.Azure.PamRequestEntraGroup> EntraGroups { get; set; } = new List<TalleRex.EnterpriseServer.Base.Azure.PamRequestEntraGroup>();
        public TalleRex.EnterpriseServer.Base.Servers.IPGeolocationData Location { get; set; }
    }

    /// <summary>
    /// What a user may ask privileged access for (the shadow groups, Entra roles and groups the user is eligible for),
    /// the user's identity there, the last request and the default time to live (hours) of the customer's policy.
    /// </summary>
    public class PrivilegedAccessManagementUserData
    {
        public int AccessUserId { get; set; }
        public string PAMIdentity { get; set; }
        public List<TalleRex.EnterpriseServer.Base.Servers.ServicePAMShadowGroup> ShadowGroups { get; set; } = new List<TalleRex.EnterpriseServer.Base.Servers.ServicePAMShadowGroup>();
        public TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[] EntraRoles { get; set; } = new TalleRex.EnterpriseServer.Base.Users.UserPimEligibleRole[0];
        public TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[] EntraGroups { get; set; } = new TalleRex.EnterpriseServer.Base.Users.UserPimEligibleGroup[0];
        public PrivilegedAccessManagementRequest LastRequest { get; set; }
        public int DefaultTimeToLeaveHours { get; set; }
    }

    /// <summary>What the mailbox accounts maintenance task is asked to do for an organization.</summary>
    public class DisableMailboxesOptions
    {
        public int OrgItemId { get; set; }

        public bool DisableSharedMailboxes { get; set; }

        public bool DisableRoomMailboxes { get; set; }

        public bool DisableEquipmentMailboxes { get; set; }

        public bool ChangeAccountType { get; set; }

        public bool EnforceServiceLevel { get; set; }

        public int ServiceLevelId { get; set; }

        public string ServiceLevelName { get; set; }

        public bool LicenseVerification { get; set; }

        public bool IsTestMode { get; set; }

        public string MailTo { get; set; }
    }
}
