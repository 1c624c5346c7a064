/*
 * An Event subtype that adds a non-nullable scheduled end time, the names of the affected services
 * and a maintenance status.
 */
using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService
{
    [AutoDataContract]
    public class PlannedMaintenance : Event
    {
        public DateTime ScheduledEndTime { get; set; }

        public string[] AffectedServices { get; set; }

        public PlannedMaintenanceStatus PlannedMaintenanceStatus { get; set; }
    }
}
