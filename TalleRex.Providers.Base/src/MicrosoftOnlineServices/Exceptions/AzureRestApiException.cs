/*
 * Exception that carries a numeric code and an error code string; the constructor passes the
 * message to the base Exception.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnlineServices.Exceptions
{
    public class AzureRestApiException : Exception
    {
        public int Code { get; set; }

        public string ErrorCode { get; set; }

        public AzureRestApiException(int code, string errorCode, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }
    }
}
