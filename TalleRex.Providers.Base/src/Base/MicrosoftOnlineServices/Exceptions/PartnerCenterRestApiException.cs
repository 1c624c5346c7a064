/*
 * Exception that keeps a numeric Code and a string ErrorCode beside the message of a failed
 * Partner Center REST call. Both remain settable.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Exceptions
{
    public class PartnerCenterRestApiException : Exception
    {
        public PartnerCenterRestApiException(int code, string errorCode, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }

        public int Code { get; set; }

        public string ErrorCode { get; set; }
    }
}
