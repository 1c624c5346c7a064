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
    }

    public class CreatePAMRequestData
    {
    }

    public class PrivilegedAccessManagementRequest
    {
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
