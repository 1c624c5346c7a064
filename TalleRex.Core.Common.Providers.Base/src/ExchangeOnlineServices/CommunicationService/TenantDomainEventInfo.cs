/*
 * Extends EventInfoBase with events grouped into arrays keyed by tenant domain name.
 */
using TalleRex.Core.Common.Attributes;
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class TenantDomainEventInfo : EventInfoBase
    {
        public Dictionary<string, Event[]> EventsByTenantDomain { get; set; }
    }
}
