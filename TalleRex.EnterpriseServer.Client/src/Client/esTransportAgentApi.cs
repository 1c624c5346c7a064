/*
 * Retrieves a string array from esTransportAgentApi/GetSbrAddresses with a POST that carries an
 * empty object. The blocking and async methods send the same request and apply the same rule: an
 * unsuccessful ApiResponse is thrown as its exception, otherwise its Data is returned.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public class esTransportAgentApi : ServiceProxy
    {
        /// <summary>
        /// Direct request method
        /// </summary>
        public String[] GetSbrAddresses()
        {
            // The anonymous object new { } has no properties, because this request takes no
            // arguments.
            var apiResponse = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<String[], object>(EnviromentHelper.GetUri("esTransportAgentApi/GetSbrAddresses"), new { }, true));

            if (!((ApiResponse)apiResponse).IsSuccess)
            {
                throw ((ApiResponse)apiResponse).GetException();
            }
            return apiResponse.Data;
        }

        /// <summary>
        /// Direct request async method
        /// </summary>
        public async Task<String[]> GetSbrAddressesAsync()
        {
            var apiResponse = await SendPostRequestAsync<String[], object>(EnviromentHelper.GetUri("esTransportAgentApi/GetSbrAddresses"), new { }, true);

            if (!((ApiResponse)apiResponse).IsSuccess)
            {
                throw ((ApiResponse)apiResponse).GetException();
            }
            return apiResponse.Data;
        }
    }
}
