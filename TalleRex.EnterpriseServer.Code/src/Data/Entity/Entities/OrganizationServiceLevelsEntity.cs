using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of OrganizationServiceLevels (Migrations 4588, 4982, 4983): an organization service level, its default flag
    /// and the ConnectWise ticket and contact-sync switches organizations on it take.
    /// </summary>
    public partial class OrganizationServiceLevelsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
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
        public bool CwSyncContactsEnabled { get; set; }
    }
}
