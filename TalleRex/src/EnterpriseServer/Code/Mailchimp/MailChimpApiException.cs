/*
 * Wraps a failed REST call in a Mailchimp-specific exception that keeps the original fields and
 * also parses the error body into typed fields.
 */
using System;
using TalleRex.EnterpriseServer.Code.Common;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public class MailChimpApiException : RestApiCallsException
    {
        /// <summary>
        /// Hides the base ErrorResponse, which stays reachable as base.ErrorResponse and holds the
        /// raw body.
        /// </summary>
        public ErrorResponse ErrorResponse { get; }

        public MailChimpApiException(RestApiCallsException restApiCallsException) : base(
            restApiCallsException.ErrorResponse, restApiCallsException.Message,
            restApiCallsException.InnerException, restApiCallsException.Status, restApiCallsException.Response)
        {
            // The raw body must be a JToken or null; a null body leaves every text field null and
            // Status 0.
            ErrorResponse = new ErrorResponse
            {
                Type = ((JToken)base.ErrorResponse)?.Value<string>("type"),
                Title = ((JToken)base.ErrorResponse)?.Value<string>("title"),
                Status = ((JToken)base.ErrorResponse)?.Value<int>("status") ?? 0,
                Detail = ((JToken)base.ErrorResponse)?.Value<string>("detail"),
                Instance = ((JToken)base.ErrorResponse)?.Value<string>("instance")
            };
        }


    }

    public class ErrorResponse
    {
        public string Type { get; set; }
        public string Title { get; set; }
        public int Status { get; set; }
        public string Detail { get; set; }
        public string Instance { get; set; }
    }
}
