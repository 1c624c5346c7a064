/*
 * Describes a named service level with one flag per ConnectWise ticket kind and one for contact
 * sync. It also records whether this level is the default and how many organizations use it.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationServiceLevel
    {
        public int Id { get; set; }
        /// <summary>
        /// Name and Description start as empty strings, so a new instance holds no null there
        /// unless a caller sets one; every flag starts false.
        /// </summary>
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public bool IsDefault { get; set; }
        /// <summary>
        /// Nullable, so an unknown count stays distinct from zero.
        /// </summary>
        public int? AssignedOrganizationsCount { get; set; }

        public bool CwTicketIncidentsEnabled { get; set; }
        public bool CwTicketRecsHighEnabled { get; set; }
        public bool CwTicketRecsMediumEnabled { get; set; }
        public bool CwTicketRecsLowEnabled { get; set; }
        public bool CwTicketRiskyUsersEnabled { get; set; }
        public bool CwTicketRiskySignInsEnabled { get; set; }
        public bool CwTicketRiskDetectionsEnabled { get; set; }
        public bool CwTicketAppleCertsEnabled { get; set; }
        public bool CwTicketAppleVppTokensEnabled { get; set; }
        public bool CwTicketBaselinePolicyEnabled { get; set; }
        public bool CwTicketBaselineUserConsentEnabled { get; set; }
        public bool CwTicketBaselineStdProtectionEnabled { get; set; }
        public bool CwTicketEmailSecurityAlertsEnabled { get; set; }
        public bool CwTicketDomainsDkimEnabled { get; set; }
        public bool CwTicketGlobalAdminsNoMfaEnabled { get; set; }
        public bool CwTicketIntuneSettingsEnabled { get; set; }
        public bool CwSyncContactsEnabled { get; set; }
    }
}
