/*
 * Same shape as the other API exceptions: numeric code, error code text and message. Here Code and
 * ErrorCode are data members, so they serialize with the contract.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Exceptions
{
    [DataContract]
    [AutoDataContract]
    public class CrestApiException : Exception
    {
        [DataMember]
        public int Code { get; set; }

        [DataMember]
        public string ErrorCode { get; set; }

        public CrestApiException(int code, string errorCode, string message) : base(message)
        {
            Code = code;
            ErrorCode = errorCode;
        }
    }
}
