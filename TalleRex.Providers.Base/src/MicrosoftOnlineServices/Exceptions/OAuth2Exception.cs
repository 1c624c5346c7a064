/*
 * Exception holding an HTTP status code and an error string, alongside the message passed to the
 * base constructor.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnlineServices.Exceptions
{
    public class OAuth2Exception : Exception
    {
        public int HttpCode { get; set; }

        public string Error { get; set; }

        public OAuth2Exception(int httpCode, string error, string message) : base(message)
        {
            Error = error;
            HttpCode = httpCode;
        }
    }
}
