/*
 * Fetches TicketEmailHeaders for one ticket by POSTing the item and ticket ids to
 * esTicketEmail/GetTicketEmailHeaders. Both methods send the same anonymous object and check
 * success through ApiResponse. On failure they throw the exception it supplies; otherwise they
 * return its Data.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Client
{
    public class esTicketEmail : ServiceProxy
    {
        /// <summary>
        /// Direct request method
        /// </summary>
        public TicketEmailHeaders GetTicketEmailHeaders(Int32 itemId, Int32 ticketId)
        {
            // The posted body's property names, itemId and ticketId, are taken from the parameter
            // names, so renaming a parameter changes the request body.
            var apiResponse = AsyncHelpers.RunSync(
                () => SendPostRequestAsync<TicketEmailHeaders, object>(EnviromentHelper.GetUri("esTicketEmail/GetTicketEmailHeaders"), new { itemId, ticketId }, true));

            if (!((ApiResponse)apiResponse).IsSuccess)
            {
                throw ((ApiResponse)apiResponse).GetException();
            }
            // Data is read only after the success check, so a caller never receives Data from a
            // failed response.
            return apiResponse.Data;
        }

        /// <summary>
        /// Direct request async method
        /// </summary>
        public async Task<TicketEmailHeaders> GetTicketEmailHeadersAsync(Int32 itemId, Int32 ticketId)
        {
            var apiResponse = await SendPostRequestAsync<TicketEmailHeaders, object>(EnviromentHelper.GetUri("esTicketEmail/GetTicketEmailHeaders"), new { itemId, ticketId }, true);

            if (!((ApiResponse)apiResponse).IsSuccess)
            {
                throw ((ApiResponse)apiResponse).GetException();
            }
            return apiResponse.Data;
        }
    }
}
