/*
 * Exception for an OAuth2 failure that holds the HTTP status and the error string. The constructor
 * takes httpCode first and message last.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Exceptions
{
    public class OAuth2Exception : Exception
    {
        public OAuth2Exception(int httpCode, string error, string message) : base(message)
        {
            Error = error;
            HttpCode = httpCode;
        }

        public int HttpCode { get; set; }

        public string Error { get; set; }
    }
}
