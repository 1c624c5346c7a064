/*
 * A RestRequestManager aimed at a fixed Partner Center root address. It reports every failed reply
 * as PartnerCenterRestApiException, using the typed error body when it can be read and the raw
 * text when it cannot.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;

namespace TalleRex.Providers.o365.Api.Http
{
    public class PartnerCenterRestApiRequestManager : RestRequestManager
    {
        private const string BaseUrl =  "https://api.partnercenter.microsoft.com";

        public PartnerCenterRestApiRequestManager() : base(new Uri(BaseUrl))
        {
        }

        protected override void HandleErrorResponse(HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;

            AzureRestApiErrorResult errorResult = null;

            // Any failure while reading the typed body is swallowed, leaving errorResult null so
            // that the raw-text path below is used.
            try
            {
                errorResult = Task.Run(async () => await response.Content.ReadAsAsync<AzureRestApiErrorResult>()).Result;
            }
            catch (Exception)
            {
            }

            if (errorResult != null)
            {
                // Without an Error part, the message falls back to the status, for example "403
                // Forbidden".
                throw new PartnerCenterRestApiException((int)statusCode, errorResult.Error?.Code,
                    errorResult.Error?.Message ?? $"{(int)statusCode} {statusCode}");
            }

            var content = Task.Run(async () => await response.Content.ReadAsStringAsync()).Result;

            // Here the code is the status name and the message includes the raw body, for example
            // "500 InternalServerError {body}".
            throw new PartnerCenterRestApiException((int)statusCode, statusCode.ToString(),
                $"{(int)statusCode} {statusCode} {content}");
        }
    }
}
