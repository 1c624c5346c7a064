using System;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// A failed API call: ErrorCode is the HTTP status (0 when no response came back) and
    /// ErrorContent the body the server sent.
    /// </summary>
    public class ApiException : Exception
    {
        public int ErrorCode { get; set; }

        public object ErrorContent { get; private set; }

        public ApiException() { }

        public ApiException(int errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public ApiException(int errorCode, string message, object errorContent = null) : base(message)
        {
            this.ErrorCode = errorCode;
            this.ErrorContent = errorContent;
        }
    }
}
