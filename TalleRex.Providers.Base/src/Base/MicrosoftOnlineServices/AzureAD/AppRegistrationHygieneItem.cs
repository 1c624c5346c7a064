namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// A single application registration enumerated for the hygiene report -
    /// https://learn.microsoft.com/en-us/graph/api/resources/application -
    /// with the redirect URI, implicit flow, credential, ownership, publisher
    /// findings and requested permissions resolved for the report rows.
    /// </summary>
    public class AppRegistrationHygieneItem
    {
        /// <summary>
        /// Hygiene row for one registration. The array members may be null.
        /// </summary>
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string SignInAudience { get; set; }
        public System.DateTime? CreatedDateTime { get; set; }
        public string[] RedirectUris { get; set; }
        public bool HasInsecureRedirectUri { get; set; }
        public bool ImplicitAccessTokenIssuanceEnabled { get; set; }
        public bool ImplicitIdTokenIssuanceEnabled { get; set; }
        public bool IsFallbackPublicClient { get; set; }
        public AppCredentialInfo[] Credentials { get; set; }
        /// <summary>
        /// Null when the owners were not counted, which is different from zero owners.
        /// </summary>
        public int? OwnerCount { get; set; }
        /// <summary>
        /// The owners as "displayName &lt;upn&gt;" - display only.
        /// </summary>
        public string[] Owners { get; set; }
        public string PublisherDomain { get; set; }
        public string PublisherDisplayName { get; set; }
        public bool IsPublisherVerified { get; set; }
        public string HomePageUrl { get; set; }
        /// <summary>
        /// The declared resourceAccess entries as "&lt;resource display name&gt; :
        /// &lt;permission value&gt; (Delegated|Application)" - display only.
        /// </summary>
        public string[] RequestedPermissions { get; set; }
        /// <summary>
        /// True when the application declares at least one permission requiring
        /// admin consent that has not been granted.
        /// </summary>
        public bool HasUngrantedAdminConsentPermission { get; set; }
    }
}
