using System;

// 035 throws it, 015 catches it.
namespace TalleRex.Providers.Belnetia
{
    /// <summary>
    /// Wraps a client API failure and keeps the original exception as InnerException.
    /// </summary>
    [Serializable]
    public class BelnetiaClientAPIException : Exception
    {
        public BelnetiaClientAPIException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
