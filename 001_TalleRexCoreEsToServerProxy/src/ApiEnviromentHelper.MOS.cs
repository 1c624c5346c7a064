using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.MOS.cs.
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
    }
}
