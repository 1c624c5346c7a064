using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// An Azure application of the catalog, with its risk flags and the groups it is in.
    /// </summary>
    public class AzureApplicationCatalogInfo
    {
        public int Id { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string Publisher { get; set; }
        public string HomePageUrl { get; set; }
        public bool IsMultiTenant { get; set; }

        /// <summary>
        /// The tenants the application is linked to.
        /// </summary>
        public int CustomerCount { get; set; }

        /// <summary>
        /// An AzureAppRiskLevel value; Unknown when not assessed.
        /// </summary>
        public int RiskLevel { get; set; }

        public List<string> GroupNames { get; set; }

        /// <summary>
        /// Null when the owners were never read.
        /// </summary>
        public int? OwnerCount { get; set; }

        public bool IsOrphaned { get; set; }
        public bool HasInsecureRedirectUri { get; set; }
        public bool IsLongLivedSecret { get; set; }
        public bool ImplicitGrant { get; set; }
        public bool IsFallbackPublicClient { get; set; }
        public bool IsPublisherVerified { get; set; }
    }
}
