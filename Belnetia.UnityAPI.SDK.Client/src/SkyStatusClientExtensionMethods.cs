/*
 * Extends UnityAPISDKClient with a getter that creates one SkyStatusClient per SDK client under a
 * fixed key and returns it from the SDK's client cache on later calls.
 */
using Belnetia.UnityAPI.SDK.Client.SkyStatus;
using Belnetia.UnityAPI.SDK.Logging;
namespace Belnetia.UnityAPI.SDK.Client
{
public static class SkyStatusClientExtensionMethods
{
    public static ISkyStatusClient GetSkyStatusClient(this UnityAPISDKClient sdkClient)
        {
            const string CLIENT_KEY = "skyStatus";
        // The client is bound to the SDK's API server base URI and to the SDK client.
        if (!sdkClient.HasClient(CLIENT_KEY))
        {
            sdkClient.AddClient(CLIENT_KEY, new SkyStatusClient(sdkClient.ApiServerBaseUri, sdkClient));
        }
        return sdkClient.GetClient<SkyStatusClient>(CLIENT_KEY);
        }
    }
}
