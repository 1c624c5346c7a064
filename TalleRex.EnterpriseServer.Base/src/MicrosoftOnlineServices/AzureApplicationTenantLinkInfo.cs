using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// An Azure application as linked to one customer tenant: its permissions, consent and the
    /// last consent decision.
    /// </summary>
    public class AzureApplicationTenantLinkInfo
    {
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string HomePageUrl { get; set; }

        /// <summary>
        /// The application permissions, formatted for display.
        /// </summary>
        public string ConfiguredPermissions { get; set; }

        /// <summary>
        /// The delegated scopes granted, formatted for display.
        /// </summary>
        public string GrantedPermissions { get; set; }

        /// <summary>
        /// The users who consented, by name.
        /// </summary>
        public string ConsentedUsers { get; set; }

        public bool AdminConsented { get; set; }
        public DateTime? CredentialExpirationUtc { get; set; }

        /// <summary>
        /// An AzureApplicationRiskLevel value.
        /// </summary>
        public int RiskLevel { get; set; }

        public List<string> GroupNames { get; set; }

        /// <summary>
        /// An AzureApplicationStatus value.
        /// </summary>
        public int Status { get; set; }

        public string Justification { get; set; }
        public int? DecidedByUserId { get; set; }
        public string DecidedByName { get; set; }
        public DateTime? DecidedDateUtc { get; set; }

        /// <summary>
        /// An AzureAppConsentApprovalStatus value; null when no decision was made.
        /// </summary>
        public int? LastConsentDecision { get; set; }
    }
}
