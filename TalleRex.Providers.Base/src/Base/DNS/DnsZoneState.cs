/*
 * Serializable DNS zone states; Unknown is the default zero value.
 */
using System;


namespace TalleRex.Providers.Base.DNS
{
    [Serializable()]
    public enum DnsZoneState
    {
        Unknown,
        Running,
        Paused,
        Unsupported
    }
}
