/*
 * Exception whose constructor sets a numeric code and error code text; the message goes to the
 * base Exception.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnlineServices.Exceptions
{
    public class PartnerCenterRestApiException : Exception
    {
        public int Code { get; set; }

        public string ErrorCode { get; set; }

        public PartnerCenterRestApiException(int code, string errorCode, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }
    }
}
