/*
 * Adds to the usual WebException data the JSON error body parsed from a failed REST response, so
 * callers can read its fields.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Common
{
    public class RestApiCallsException : WebException
    {
        public RestApiCallsException(JObject errorResponse, string message, Exception innerException,
            WebExceptionStatus webExceptionStatus, WebResponse response)
            : base(message, innerException, webExceptionStatus, response)
        {
            ErrorResponse = errorResponse;
        }

        public JObject ErrorResponse { get; }
    }
}
