using System;

namespace TalleRex.Desktop.Agent.Common.Exceptions.Helpers
{
    /// <summary>
    /// A process the helper started could not be run.
    /// </summary>
    public class ProcessHelperException : Exception
    {
        public ProcessHelperException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace TalleRex.Desktop.Agent.Common.Exceptions.Services
{
    /// <summary>
    /// The server cannot be reached or is in maintenance; the message is meant for the user.
    /// </summary>
    public class ServiceUnavailableException : Exception
    {
        public ServiceUnavailableException(string message) : base(message)
        {
        }
    }
}
