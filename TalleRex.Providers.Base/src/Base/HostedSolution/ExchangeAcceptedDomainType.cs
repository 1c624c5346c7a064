/*
 * Accepted domain kinds with implicit values, so Authoritative is 0 and order matters.
 */
using System.Text.Json.Serialization;

namespace TalleRex.Providers.Base.HostedSolution
{
    #region Accepted

    public enum ExchangeAcceptedDomainType
    {
        Authoritative,
        InternalRelay,
        ExternalRelay
    }

    #endregion
}
