/*
 * Turns a generic REST call failure into a Mailchimp exception. It passes all of the original's
 * data to the base class and adds a typed view of the raw error JSON.
 */
using TalleRex.EnterpriseServer.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public class MailChimpApiException : RestApiCallsException
    {
        public MailChimpApiException(RestApiCallsException restApiCallsException)
            : base(restApiCallsException.ErrorResponse, restApiCallsException.Message, restApiCallsException.InnerException, restApiCallsException.Status, restApiCallsException.Response)
        {
            // When the base JSON is null, the string fields become null and Status becomes 0.
            // Detail falls back to the original message whenever DescribeErrorResponse yields
            // null.
            this.ErrorResponse = new ErrorResponse
            {
                Type = base.ErrorResponse?.Value<string>("type"),
                Title = base.ErrorResponse?.Value<string>("title"),
                Status = base.ErrorResponse?.Value<int>("status") ?? 0,
                Detail = RestApiCalls.DescribeErrorResponse(base.ErrorResponse) ?? restApiCallsException.Message,
                Instance = base.ErrorResponse?.Value<string>("instance")
            };
        }

        /// <summary>
        /// Hides the base ErrorResponse, which is a JSON object; base.ErrorResponse still holds the
        /// raw JSON.
        /// </summary>
        public ErrorResponse ErrorResponse { get; }
    }
}
