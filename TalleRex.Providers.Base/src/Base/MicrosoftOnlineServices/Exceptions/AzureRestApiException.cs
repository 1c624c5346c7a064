/*
 * Exception that keeps a numeric Code and a string ErrorCode beside the message of a failed Azure
 * REST call. Both remain settable after construction.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Exceptions
{
    public class AzureRestApiException : Exception
    {
        public AzureRestApiException(int code, string errorCode, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }

        public int Code { get; set; }

        public string ErrorCode { get; set; }
    }
}
