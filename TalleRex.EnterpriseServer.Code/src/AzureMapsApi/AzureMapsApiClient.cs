/*
 * Renders a 512 by 512 static map image with a red pushpin at the given coordinates using the
 * Azure Maps rendering client. The API key is read once in the constructor from the IP geolocation
 * policy settings and reused on every call. Any failure while building the client or fetching the
 * image is logged and yields an empty byte array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

using Azure;
using Azure.Core.GeoJson;
using Azure.Maps.Rendering;

using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.AzureMapsApi
{
    public class AzureMapsApiClient : IAzureMapsApiClient
    {
        private readonly string _azureMapsApiKey;
        private readonly ITaskManager _taskManager;


        public AzureMapsApiClient(ITaskManager taskManager,
            Defer<ISystemController> systemController, Defer<IUserController> userController)
        {
            ArgumentNullException.ThrowIfNull(systemController, nameof(systemController));
            ArgumentNullException.ThrowIfNull(userController, nameof(userController));

            _taskManager = taskManager;

            var azureApSettings = userController.Value.GetUserSettingsBehalfOfUserWithCache(1, 
                UserSettings.IP_GEOLOCATION_POLICY);


            // If the settings lookup returns null, the key stays null; the credential built from
            // it is inside GetMapImage's try block, so any resulting failure ends in the
            // empty-array path.
            _azureMapsApiKey = azureApSettings?[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_API_KEY];
        }


        public byte[] GetMapImage(double latitude, double longitude)
        {
            _taskManager.Write($"AzureMapsApiClient. Get map image for latitude: '{latitude}', longitude: '{longitude}'.");

            try
            {
                //https://github.com/Azure/azure-sdk-for-net/tree/main/sdk/maps/Azure.Maps.Rendering
                AzureKeyCredential credential = new AzureKeyCredential(_azureMapsApiKey);

                var client = new MapsRenderingClient(credential);

                // Both the pushpin and the map center take longitude first, then latitude.
                var pushpinSet = new ImagePushpinStyle(new List<PushpinPosition>
                {
                    new PushpinPosition(longitude, latitude)
                });

                pushpinSet.PushpinColor = Color.Red;


                // Runs the async call on the thread pool and blocks until it finishes, so the
                // method stays synchronous. GetAwaiter().GetResult() rethrows the original
                // exception rather than an AggregateException.
                var result = Task.Run(async () => await client.GetMapStaticImageAsync(
                    new GetMapStaticImageOptions(new GeoPosition(longitude, latitude), 512, 512,
                        new List<ImagePushpinStyle> { pushpinSet })
                    {
                        Language = RenderingLanguage.EnglishUsa
                    })).GetAwaiter().GetResult();


                return result.Value.ReadBytes();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"AzureMapsApiClient. Error on get map image for latitude: '{latitude}', longitude: '{longitude}'.");

                // Callers get a zero-length array, never null, on failure.
                return Array.Empty<byte>();
            }
        }
    }
}
