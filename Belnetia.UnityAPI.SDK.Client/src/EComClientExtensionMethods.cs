using Belnetia.UnityAPI.SDK.Client.ECom;

namespace Belnetia.UnityAPI.SDK.Client
{
    public static class EComClientExtensionMethods
    {
        /// <summary>
        /// Returns the e-com console client. This extension method registers and lazy loads the client on first use.
        /// </summary>
        /// <param name="sdkClient"></param>
        /// <returns>The e-com console client for calling the console endpoints.</returns>
        public static IEComClient GetEComClient(this UnityAPISDKClient sdkClient)
        {
            // The key must not collide with the other extension keys, or GetClient would return
            // the wrong type.
            const string clientName = "eCom";
            if (!sdkClient.HasClient(clientName))
            {
                // The client is created from the base URI as it stands at first use; later changes
                // to it do not affect the cached instance.
                sdkClient.AddClient(clientName, new EComClient(sdkClient.ApiServerBaseUri, sdkClient));
            }
            return sdkClient.GetClient<EComClient>(clientName);
        }
    }
}
