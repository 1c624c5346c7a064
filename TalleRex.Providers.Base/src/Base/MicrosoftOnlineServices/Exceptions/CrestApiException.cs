/*
 * Exception that stores a numeric Code and a string ErrorCode next to its message. Both remain
 * settable after construction.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Exceptions
{
    public class CrestApiException : Exception
    {
        public CrestApiException(int code, string errorCode, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }

        public int Code { get; set; }

        public string ErrorCode { get; set; }
    }
}
