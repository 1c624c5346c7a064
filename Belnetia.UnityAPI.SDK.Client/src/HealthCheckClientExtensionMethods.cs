using Belnetia.UnityAPI.SDK.Client.HealthCheck;

namespace Belnetia.UnityAPI.SDK.Client
{
    public static class HealthCheckClientExtensionMethods
    {
        /// <summary>
        /// Returns the health check client. This extension method registers and lazy loads the client on first use.
        /// </summary>
        /// <param name="sdkClient"></param>
        /// <returns>The health check client for calling the health check endpoints.</returns>
        public static IHealthCheckClient GetHealthCheckClient(this UnityAPISDKClient sdkClient)
        {
            // The key is fixed, so the health client is created once for each SDK client.
            const string clientName = "health";
            if (!sdkClient.HasClient(clientName))
            {
                // Lazy creation means a client for this endpoint is only built if something asks
                // for it.
                sdkClient.AddClient(clientName, new HealthCheckClient(sdkClient.ApiServerBaseUri, sdkClient));
            }
            return sdkClient.GetClient<HealthCheckClient>(clientName);
        }
    }
}
