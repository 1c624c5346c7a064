namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// A single application (service principal) as the consent audit
    /// enumerated it from the tenant, with its delegated and application consent.
    /// </summary>
    public class AppConsentAuditItem
    {
        /// <summary>
        /// ServicePrincipalId and AppId are different identifiers.
        /// </summary>
        public string ServicePrincipalId { get; set; }
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string AppOwnerOrganizationId { get; set; }
        public bool IsThirdParty { get; set; }
        /// <summary>
        /// Null when the enabled state was not read.
        /// </summary>
        public bool? AccountEnabled { get; set; }
        public AppDelegatedGrant[] DelegatedGrants { get; set; }
        /// <summary>
        /// The application permissions (roles) it holds.
        /// </summary>
        public string[] ApplicationPermissions { get; set; }
        /// <summary>
        /// The high-risk permissions it holds, by value.
        /// </summary>
        public string[] HighRiskPermissions { get; set; }
        /// <summary>
        /// The resulting risk classification.
        /// </summary>
        public string RiskLevel { get; set; }
        public string PublisherDisplayName { get; set; }
        public bool IsPublisherVerified { get; set; }
        public string HomePageUrl { get; set; }
    }

    /// <summary>
    /// A delegated permission grant on the application - who consented to it and what
    /// scopes - as returned by https://learn.microsoft.com/en-us/graph/api/oauth2permissiongrant-list?view=graph-rest-beta
    /// </summary>
    public class AppDelegatedGrant
    {
        /// <summary>
        /// A delegated grant. Scope holds the granted scopes as a single string.
        /// </summary>
        public string ConsentType { get; set; }
        public string PrincipalId { get; set; }
        public string Scope { get; set; }
    }
}
