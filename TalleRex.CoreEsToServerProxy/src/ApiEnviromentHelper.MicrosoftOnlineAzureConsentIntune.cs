using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.AzureConsentIntune.cs.
    public partial class ApiEnviromentHelper {
        public Uri GrantAdminConsent => new Uri(_baseUri, "MicrosoftOnlineServices/GrantAdminConsent");
        public Uri GetAdvisorRecommendations => new Uri(_baseUri, "MicrosoftOnlineServices/GetAdvisorRecommendations");
        public Uri CreateSubscriptionInAzurePlan => new Uri(_baseUri, "MicrosoftOnlineServices/CreateSubscriptionInAzurePlan");
        public Uri CreateIntuneWinApp => new Uri(_baseUri, "MicrosoftOnlineServices/CreateIntuneWinApp");
        public Uri UpdateIntuneWinApp => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateIntuneWinApp");
        public Uri CreateIntuneMicrosoft365App => new Uri(_baseUri, "MicrosoftOnlineServices/CreateIntuneMicrosoft365App");
        public Uri UpdateIntuneMicrosoft365App => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateIntuneMicrosoft365App");
        public Uri AddMemberToGroup => new Uri(_baseUri, "MicrosoftOnlineServices/AddMemberToGroup");
        public Uri RemoveMemberFromGroup => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveMemberFromGroup");
        public Uri GetUserAuthMethods => new Uri(_baseUri, "MicrosoftOnlineServices/GetUserAuthMethodsAsync");
        public Uri CreateEmailAuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/CreateEmailAuthMethodAsync");
        public Uri DeleteEmailAuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteEmailAuthMethodAsync");
        public Uri CreatePhoneAuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/CreatePhoneAuthMethodAsync");
        public Uri DeletePhoneAuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeletePhoneAuthMethodAsync");
        public Uri PhoneAuthMethodEnableSmsSignIn => new Uri(_baseUri, "MicrosoftOnlineServices/PhoneAuthMethodEnableSmsSignInAsync");
        public Uri PhoneAuthMethodDisableSmsSignIn => new Uri(_baseUri, "MicrosoftOnlineServices/PhoneAuthMethodDisableSmsSignInAsync");
        public Uri CreateTemporaryAccessPassAuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/CreateTemporaryAccessPassAuthMethodAsync");
        public Uri DeleteTemporaryAccessPassAuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteTemporaryAccessPassAuthMethodAsync");
        public Uri DeleteFido2AuthMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteFido2AuthMethodAsync");
        public Uri DeleteMicrosoftAuthenticatorMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteMicrosoftAuthenticatorMethodAsync");
        public Uri DeleteSoftwareOathMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteSoftwareOathMethodAsync");
        public Uri DeleteWindowsHelloForBusinessMethod => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteWindowsHelloForBusinessMethodAsync");
        public Uri AddOrUpdateMfaClientPassword => new Uri(_baseUri, "MicrosoftOnlineServices/AddOrUpdateMfaClientPassword");
        public Uri BeginTwoWayAuthentication => new Uri(_baseUri, "MicrosoftOnlineServices/BeginTwoWayAuthentication");
        public Uri SetGuestUserDisplayName => new Uri(_baseUri, "MicrosoftOnlineServices/SetGuestUserDisplayName");
        public Uri GetGuestUsersExt => new Uri(_baseUri, "MicrosoftOnlineServices/GetGuestUsersExt");
        public Uri CreateVerifiedIdIssuanceRequest => new Uri(_baseUri, "MicrosoftOnlineServices/CreateVerifiedIdIssuanceRequest");
        public Uri CreateVerifiedIdPresentationRequest => new Uri(_baseUri, "MicrosoftOnlineServices/CreateVerifiedIdPresentationRequest");
    }
}
