/*
 * Reports a sync run for one organization: which sync kinds were enabled and, for each kind, how
 * many tickets were created or auto-closed, plus contact sync failures. Enabled flags and counters
 * are independent properties, so a disabled kind can still show a nonzero count if a caller sets
 * one.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ConnectWiseSyncTaskLetter : StatementModel
    {
        /// <summary>
        /// User and OrganizationName start non-null. The three contact counters are zeroed
        /// explicitly even though an int already defaults to zero, and every other counter and flag
        /// keeps its default of zero or false.
        /// </summary>
        public ConnectWiseSyncTaskLetter()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;
            NumberOfContactsItemsFailedToSync = 0;
            NumberOfContactsNotMatched = 0;
            NumberOfDuplicateContacts = 0;
        }

        /// <summary>
        /// Exposed under the lowercase name "user" through the Statement attribute, unlike the
        /// other properties here, which carry no attribute.
        /// </summary>
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// Enabled flags for each sync kind. The counters below have no link to them in this class.
        /// </summary>
        public bool SyncIncidentsEnabled { get; set; }
        public bool SyncSecurityRecommendationsEnabled { get; set; }
        public bool SyncContactsEnabled { get; set; }

        public bool SyncRiskyUsersEnabled { get; set; }
        public bool SyncRiskySignInsEnabled { get; set; }
        public bool SyncRiskDetectionsEnabled { get; set; }

        public bool SyncExpiringAppleCertificatesEnabled { get; set; }
        public bool SyncExpiringAppleVppTokensEnabled { get; set; }
        public bool SyncSecurityComplianceBaselinePolicyEnabled { get; set; }
        public bool SyncEmailSecurityAlertsEnabled { get; set; }
        public bool SyncDomainsDkimSignatureEnabled { get; set; }
        public bool SyncDomainsDkimRecordsDoesNotExistEnabled { get; set; }
        public bool SyncDomainsSpfRecordsDoesNotExistEnabled { get; set; }
        public bool SyncDomainsDmarcRecordsDoesNotExistEnabled { get; set; }
        public bool SyncGlobalAdminsWithoutMfaEnabled { get; set; }

        /// <summary>
        /// Ticket counts per kind. Only some kinds have an AutoClosed counterpart.
        /// </summary>
        public int NumberOfIncidentsTicketsCreated { get; set; }
        public int NumberOfIncidentsAutoClosed { get; set; }
        public int NumberOfSecurityRecommendationTicketsCreated { get; set; }

        public int NumberOfContactsItemsFailedToSync { get; set; }
        public int NumberOfContactsNotMatched { get; set; }
        public int NumberOfDuplicateContacts { get; set; }

        public int NumberOfRiskyUsersTicketsCreated { get; set; }

        public int NumberOfRiskySignInsTicketsCreated { get; set; }

        public int NumberOfRiskDetectionsTicketsCreated { get; set; }

        public int NumberOfExpiringAppleCertificatesTicketsCreated { get; set; }
        public int NumberOfExpiringAppleCertificatesTicketsAutoClosed { get; set; }

        public int NumberOfExpiringAppleVppTokensTicketsCreated { get; set; }
        public int NumberOfExpiringAppleVppTokensTicketsAutoClosed { get; set; }

        public int NumberOfSecurityComplianceBaselinePolicyTicketsCreated { get; set; }
        public int NumberOfSecurityComplianceBaselinePolicyTicketsAutoClosed { get; set; }

        public int NumberOfEmailSecurityAlertsTicketsCreated { get; set; }
        public int NumberOfEmailSecurityAlertsTicketsAutoClosed { get; set; }
        
        public int NumberOfDomainsDkimSignatureTicketsCreated { get; set; }
        public int NumberOfDomainsDkimRecordsDoesNotExistTicketsCreated { get; set; }
        public int NumberOfDomainsSpfRecordsDoesNotExistTicketsCreated { get; set; }
        public int NumberOfDomainsDmarcRecordsDoesNotExistTicketsCreated { get; set; }
        /// <summary>
        /// Sits alongside the Dmarc counter above but has no matching enabled flag in this class.
        /// </summary>
        public int NumberOfDomainsDmarcNonCompliantRecordsDoesNotExistTicketsCreated { get; set; }
        public int NumberOfGlobalAdminsWithoutMfaTicketsCreated { get; set; }
        public int NumberOfGlobalAdminsWithoutMfaTicketsAutoClosed { get; set; }
    }
}
