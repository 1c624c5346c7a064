using Belnetia.UnityAPI.SDK.Client.Console;

namespace Belnetia.UnityAPI.SDK.Client
{
    public static class ConsoleClientExtensionMethods
    {
        /// <summary>
        /// Returns the console client. This extension method registers and lazy loads the client on first use.
        /// </summary>
        /// <param name="sdkClient"></param>
        /// <returns>The console client for calling the console endpoints.</returns>
        public static IConsoleClient GetConsoleClient(this UnityAPISDKClient sdkClient)
        {
            // The key is the registry key on the SDK client; every call with it returns the same
            // cached instance.
            const string clientName = "console";
            if (!sdkClient.HasClient(clientName))
            {
                // The check and the add are not atomic, so concurrent first calls may both try to
                // register.
                sdkClient.AddClient(clientName, new ConsoleClient(sdkClient.ApiServerBaseUri, sdkClient));
            }
            return sdkClient.GetClient<ConsoleClient>(clientName);
        }
    }
}
