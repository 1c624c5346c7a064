/*
 * Turns a TenantDomainEventInfo into one TenantDomainEventItem per tenant domain.
 */
using TalleRex.Core.Common.Attributes;
using System.Linq;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class TenantDomainEventList
    {
        public TenantDomainEventList()
        {
        }

        public TenantDomainEventList(TenantDomainEventInfo tenantDomainEventInfo)
        {
            // A null info gives an empty array rather than null.
            if (tenantDomainEventInfo == null)
            {
                Events = new TenantDomainEventItem[] { };
                return;
            }
            // Order follows the dictionary's enumeration; a non-null info whose
            // EventsByTenantDomain is null makes Select throw ArgumentNullException.
            Events = tenantDomainEventInfo.EventsByTenantDomain
                .Select(d => new TenantDomainEventItem(d.Key, d.Value))
                .ToArray();
        }

        public TenantDomainEventItem[] Events { get; set; }
    }
}
