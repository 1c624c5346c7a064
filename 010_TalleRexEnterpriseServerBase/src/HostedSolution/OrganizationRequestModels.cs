using System;
using System.Collections.Generic;

// Models that the enterprise server's organization controller takes and returns: declared by no
// folder, written with the members that its callers read and set (none, for those handed through
// by the web API only).
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EmailSignatureGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int OrgItemId { get; set; }
    }

    public class LicenseRestoreMatch
    {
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

        // Guess (no line gives the margin): renewed when no key is set or less than 30 days are left.
        public bool IsUserlessAlmostExpired => string.IsNullOrEmpty(UserlessKey) || !UserlessExpirationUtc.HasValue
            || DateTime.UtcNow.AddDays(30) > UserlessExpirationUtc.Value;

        // A new random key for the domain, as DeviceUserlessCredentials makes it; guess: it lives one year,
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

    public class CreatePAMRequestData
    {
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

    public class PrivilegedAccessManagementRequestData
    {
    }

    public class PrivilegedAccessManagementUserData
    {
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
