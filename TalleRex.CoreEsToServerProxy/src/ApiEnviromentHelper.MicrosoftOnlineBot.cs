using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.Bot.cs.
    public partial class ApiEnviromentHelper {
        public Uri GetTeamsAppInstallationStatus => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsAppInstallationStatus");
        public Uri AddTeamsAppForUser => new Uri(_baseUri, "MicrosoftOnlineServices/AddTeamsAppForUser");
        public Uri AddOrUpdateTeamsAppConsentForUser => new Uri(_baseUri, "MicrosoftOnlineServices/AddOrUpdateTeamsAppConsentForUser");
        public Uri AddOrUpdateTeamsAppApplicationPermisionForOrganization => new Uri(_baseUri, "MicrosoftOnlineServices/AddOrUpdateTeamsAppApplicationPermisionForOrganization");
        public Uri GetSignInLogsBeta => new Uri(_baseUri, "MicrosoftOnlineServices/GetSignInLogsBeta");
    }
}
