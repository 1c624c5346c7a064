/*
 * Base record for a service communication event, with an id, title, times, status and messages.
 * The KnownType attributes list the four derived event kinds, so a data contract serializer that
 * meets an Event-typed member can handle instances of those subclasses.
 */
using TalleRex.Core.Common.Attributes;
using System;
using System.Runtime.Serialization;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    [KnownType(typeof(MessageCenterMessage))]
    [KnownType(typeof(InternalMessageCenterMessage))]
    [KnownType(typeof(PlannedMaintenance))]
    [KnownType(typeof(Incident))]
    public class Event
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Nullable, unlike StartTime; null means the event has no recorded end.
        /// </summary>
        public DateTime? EndTime { get; set; }

        public string Status { get; set; }

        public Message[] Messages { get; set; }

        public DateTime LastUpdatedTime { get; set; }

        /// <summary>
        /// Internal, so it is visible only inside this assembly.
        /// </summary>
        internal bool OutOfScope { get; set; }
    }
}
