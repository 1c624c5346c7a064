/*
 * Sends a device id by POST to the esTelemetryRelay/StreamDevice route and returns nothing, so a
 * call that returns normally means success. The blocking method runs the same request as the async
 * one through AsyncHelpers.RunSync.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public class esTelemetryRelay : ServiceProxy
    {
        /// <summary>
        /// Direct request method
        /// </summary>
        public void StreamDevice(Int32 deviceId)
        {
            // Blocks the calling thread until the POST completes, so failures surface here as
            // thrown exceptions, just as in the async method.
            var apiResponse = AsyncHelpers.RunSync(
                () => SendPostRequestAsync(EnviromentHelper.GetUri("esTelemetryRelay/StreamDevice"), deviceId, true));

            // The response is cast to ApiResponse to read IsSuccess, and a failure is thrown
            // rather than returned.
            if (!((ApiResponse)apiResponse).IsSuccess)
            {
                throw ((ApiResponse)apiResponse).GetException();
            }
        }

        /// <summary>
        /// Direct request async method
        /// </summary>
        public async Task StreamDeviceAsync(Int32 deviceId)
        {
            var apiResponse = await SendPostRequestAsync(EnviromentHelper.GetUri("esTelemetryRelay/StreamDevice"), deviceId, true);

            if (!((ApiResponse)apiResponse).IsSuccess)
            {
                throw ((ApiResponse)apiResponse).GetException();
            }
        }
    }
}
