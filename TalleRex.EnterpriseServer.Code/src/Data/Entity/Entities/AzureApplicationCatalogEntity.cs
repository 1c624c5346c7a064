using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureApplicationCatalog (Migration 4812): one Entra ID application, known across tenants by its AppId.
    /// </summary>
    public partial class AzureApplicationCatalogEntity
    {
        [Key]
        public int Id { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string Publisher { get; set; }
        public string HomePageUrl { get; set; }
        public string SignInAudience { get; set; }
        public bool IsMultiTenant { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }
        public byte? RiskLevel { get; set; }
        public DateTime? AppCreatedDateUtc { get; set; }
        public int? OwnerCount { get; set; }
        public string OwnersJson { get; set; }
        public string RedirectUrisJson { get; set; }
        public bool HasInsecureRedirectUri { get; set; }
        public bool ImplicitAccessTokenIssuanceEnabled { get; set; }
        public bool ImplicitIdTokenIssuanceEnabled { get; set; }
        public bool IsFallbackPublicClient { get; set; }
        public int? MaxCredentialLifetimeDays { get; set; }
        public string PublisherDomain { get; set; }
        public bool IsPublisherVerified { get; set; }

        public virtual ICollection<AzureApplicationTenantLinkEntity> AzureApplicationTenantLink { get; set; } = new List<AzureApplicationTenantLinkEntity>();
        public virtual ICollection<AzureApplicationGroupMemberEntity> AzureApplicationGroupMember { get; set; } = new List<AzureApplicationGroupMemberEntity>();
    }
}
