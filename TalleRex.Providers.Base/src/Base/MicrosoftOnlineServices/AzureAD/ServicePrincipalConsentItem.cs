namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Consent summary for one client service principal.
    /// </summary>
    public class ServicePrincipalConsentItem
    {
        /// <summary>Application ID (appId) of the client service principal to which the permission is granted.</summary>
        public string AppId { get; set; }

        /// <summary>Display name of the client service principal to which the permission is granted.</summary>
        public string DisplayName { get; set; }

        /// <summary>True when admin consent has been granted for all user accounts for the client service principal.</summary>
        public bool AdminConsented { get; set; }
    }
}
