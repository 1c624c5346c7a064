using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureApplicationTenantLink (Migrations 4812, 4911): an application as seen in one organization's tenant.
    /// </summary>
    public partial class AzureApplicationTenantLinkEntity
    {
        [Key]
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public int ItemId { get; set; }
        public byte ResourceType { get; set; }
        public string ConfiguredPermissions { get; set; }
        public string GrantedPermissions { get; set; }
        public bool AdminConsented { get; set; }
        public DateTime? EarliestCredentialExpirationUtc { get; set; }
        public string InternalNotes { get; set; }
        public byte Status { get; set; }
        public string Justification { get; set; }
        public DateTime FirstSeenUtc { get; set; }
        public DateTime LastSeenUtc { get; set; }
        public byte? LastConsentDecision { get; set; }
        public int? LastConsentDecidedByUserId { get; set; }
        public DateTime? LastConsentDecidedDateUtc { get; set; }
        public string LastConsentDecisionComment { get; set; }
        public int? LastConsentRequestId { get; set; }
        public byte? ConsentRiskLevel { get; set; }
        public string HighRiskPermissionsJson { get; set; }
        public bool IsThirdParty { get; set; }
        public string AppOwnerOrganizationId { get; set; }
        public bool? AccountEnabled { get; set; }
        public bool HasAllPrincipalsGrant { get; set; }
        public DateTime? LastSignInDateUtc { get; set; }
        public bool SignInActivityKnown { get; set; }
        public string RequestedPermissionsJson { get; set; }
        public bool RequiresAdminConsent { get; set; }
        public DateTime? LastSignInOverallDateUtc { get; set; }
        public DateTime? LastSignInDelegatedDateUtc { get; set; }
        public DateTime? LastSignInAppAuthDateUtc { get; set; }

        [ForeignKey(nameof(ApplicationId))]
        public virtual AzureApplicationCatalogEntity Application { get; set; }
    }
}
