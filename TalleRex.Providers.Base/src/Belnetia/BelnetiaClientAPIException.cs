using System;

// TalleRex.Providers.Belnetia throws it, TalleRex.EnterpriseServer.Code catches it.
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
