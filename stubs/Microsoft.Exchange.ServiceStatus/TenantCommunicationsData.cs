// Stands in for the event classes of Microsoft's assembly Microsoft.Exchange.ServiceStatus
// (namespace Microsoft.Exchange.ServiceStatus.TenantCommunications.Data), which no registry serves.
// They derive from the provider contracts' Event (TalleRex.Providers.Base, TalleRex.Providers.MicrosoftOnlineServices.
// CommunicationService), which TenantDomainEventItem sorts by runtime type, so this file is compiled
// into TalleRex.Providers.Base itself rather than into an assembly of its own.
using System.Runtime.Serialization;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;

namespace Microsoft.Exchange.ServiceStatus.TenantCommunications.Data
{
    [DataContract]
    public class Incident : Event
    {
        [DataMember]
        public ServiceHealthStatus[] AffectedServiceHealthStatus { get; set; }
    }

    [DataContract]
    public class MessageCenterMessage : Event
    {
    }

    [DataContract]
    public class InternalMessageCenterMessage : MessageCenterMessage
    {
    }

    [DataContract]
    public class PlannedMaintenance : Event
    {
    }
}
