using System;
using System.Net;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.Base.BaseProxy.Exceptions
{
    /// <summary>
    /// The service answered with an exception; its type and text as the service reported them.
    /// </summary>
    public class GeneralServiceException : ApiException
    {
        public GeneralServiceException(string message, string exceptionType, string exceptionMessage, HttpStatusCode statusCode)
            : base((int)statusCode, message)
        {
            ExceptionType = exceptionType;
            ExceptionMessage = exceptionMessage;
        }

        public string ExceptionType { get; }

        public string ExceptionMessage { get; }
    }

    /// <summary>
    /// The server answered with a status the proxy does not handle.
    /// </summary>
    public class ProtocolException : ApiException
    {
        public ProtocolException(HttpStatusCode statusCode, string message)
            : base((int)statusCode, $"Unexpected HTTP status {(int)statusCode} ({statusCode}): {message}")
        {
        }
    }
}
