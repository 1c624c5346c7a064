using System;
using System.Net;
using System.Net.Http;
using TalleRex.Base.BaseProxy.Exceptions;

namespace TalleRex.Base.BaseProxy.Base.Models
{
    /// <summary>
    /// The outcome of one REST call: success (a 2xx status), or the error the server or the
    /// transport gave.
    /// </summary>
    public class ApiResponse
    {
        public bool IsSuccess { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// The error text: the server's failure message, else the raw body, else the status.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// The failure body the server sent, when it sent one.
        /// </summary>
        public FailedApiResponse Failure { get; set; }

        /// <summary>
        /// The transport failure (no answer, timeout), when there was one.
        /// </summary>
        public Exception TransportException { get; set; }

        /// <summary>
        /// The exception that stands for this failure; null on success. A failure body from the
        /// service gives <see cref="GeneralServiceException"/>, a status the proxy does not handle
        /// (informational or redirect) <see cref="ProtocolException"/>, any other failing status or a
        /// transport failure <see cref="HttpRequestException"/>.
        /// </summary>
        public Exception GetException()
        {
            if (IsSuccess)
                return null;
            if (TransportException != null)
                return TransportException as HttpRequestException ?? new HttpRequestException(Error, TransportException);
            if (Failure != null)
                return new GeneralServiceException(Error, Failure.ExceptionType, Failure.ExceptionMessage, StatusCode);
            var code = (int)StatusCode;
            if (code < 200 || (code >= 300 && code < 400))
                return new ProtocolException(StatusCode, Error);
            return new HttpRequestException($"The server returned {code} ({StatusCode}): {Error}");
        }
    }

    public class ApiResponse<T> : ApiResponse
    {
        public T Data { get; set; }
    }

    /// <summary>
    /// The body of a failed call on the enterprise server: the message the caller may see, and,
    /// when details are disclosed, the exception's type, text and trace, or the reference under
    /// which the failure was recorded.
    /// </summary>
    public class FailedApiResponse
    {
        public string Message { get; set; }

        public string ExceptionMessage { get; set; }

        public string ExceptionType { get; set; }

        public string StackTrace { get; set; }

        public string AuditReference { get; set; }
    }

    /// <summary>
    /// A server side error of a REST call, with the HTTP status it came with.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }

        public ApiException(int statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
