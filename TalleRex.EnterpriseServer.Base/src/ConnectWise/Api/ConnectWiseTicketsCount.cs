using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Ticket ids per resource (member identifier): opened, scheduled within 48 hours, scheduled later, resolved.
    /// </summary>
    public class ConnectWiseTicketsCount
    {
        public Dictionary<string, List<int>> Opened { get; set; }

        public Dictionary<string, List<int>> Scheduled48h { get; set; }

        public Dictionary<string, List<int>> ScheduledOver48h { get; set; }

        public Dictionary<string, List<int>> Resolved { get; set; }
    }
}
