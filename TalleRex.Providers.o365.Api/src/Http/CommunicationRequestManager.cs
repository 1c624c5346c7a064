/*
 * A RestRequestManager that turns failed replies into CrestApiException, filling it from a
 * CrestErrorObject body. When that body cannot be read, it uses the status and reason phrase
 * instead.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.o365.Api.Entities.CrestApi;

namespace TalleRex.Providers.o365.Api.Http
{
    public class CommunicationRequestManager : RestRequestManager
    {
        public CommunicationRequestManager(Uri baseUrl) : base(baseUrl)
        {
        }

        protected override void HandleErrorResponse(HttpResponseMessage response)
        {
            CrestErrorObject errorResult;

            try
            {
                errorResult = Task.Run(async () => await response.Content.ReadAsAsync<CrestErrorObject>()).Result;
            }
            catch (Exception)
            {
                // An unreadable body still produces an exception, for example with the message
                // "BadRequest. Bad Request".
                errorResult = new CrestErrorObject
                {
                    Message = response.StatusCode + ". " +
                              response.ReasonPhrase
                };
            }

            if (errorResult == null)
            {
                // A null body, such as an empty one, falls back to the standard
                // HttpRequestException for non-success statuses.
                response.EnsureSuccessStatusCode();

                return;
            }

            var id = -1;

            // A numeric Code becomes the exception id; a Code such as "400" gives 400, while a
            // non-numeric or null Code gives -1.
            if (!int.TryParse(errorResult.Code, out id))
            {
                id = -1;
            }

            throw new CrestApiException(id, errorResult.ErrorCode, errorResult.Message);
        }
    }
}
