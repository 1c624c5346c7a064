/*
 * Carries one application's requested permissions, keyed by AppId, together with a flag for
 * whether admin consent is required.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AppConsentSignalItem
    {
        public string AppId { get; set; }
        public string DisplayName { get; set; }
        public string[] RequestedPermissions { get; set; }
        public bool RequiresAdminConsent { get; set; }
    }
}
