using System;

// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/Belnetia/BelnetiaProvider.cs), the older copy
// of these contracts, under the namespace its callers name (035 throws it, 015 catches
// Providers.Belnetia.BelnetiaClientAPIException).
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
