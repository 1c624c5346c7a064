/*
 * An Event subtype that adds the health statuses of the services the incident affects.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class Incident : Event
    {
        public ServiceHealthStatus[] AffectedServiceHealthStatus { get; set; }
    }
}
