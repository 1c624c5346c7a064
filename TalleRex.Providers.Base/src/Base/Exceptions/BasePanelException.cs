using System;

namespace TalleRex.Providers.Base.Exceptions
{
    /// <summary>
    /// An error whose message is meant for the panel user (a refused request, a failed step),
    /// rather than an unexpected fault.
    /// </summary>
    [Serializable]
    public class BasePanelException : Exception
    {
        public BasePanelException(string message)
            : base(message)
        {
        }

        public BasePanelException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
