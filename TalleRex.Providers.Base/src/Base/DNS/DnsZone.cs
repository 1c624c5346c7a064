using System;

namespace TalleRex.Providers.Base.DNS
{
    /// <summary>
    /// A DNS zone held for a hosting space on a DNS service: the service item whose Name is the zone
    /// name (a domain's ZoneItemId points at it).
    /// </summary>
    [Serializable]
    public class DnsZone : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }
}
