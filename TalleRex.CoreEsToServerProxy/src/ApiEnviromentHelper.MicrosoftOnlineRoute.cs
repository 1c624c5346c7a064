using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices route of a provider method, for the calls in Proxy/MicrosoftOnlineServices.ServicesController.cs.
    public partial class ApiEnviromentHelper {
        public Uri MicrosoftOnlineServicesRoute(string providerMethod) => new Uri(_baseUri, "MicrosoftOnlineServices/" + providerMethod);
    }
}
