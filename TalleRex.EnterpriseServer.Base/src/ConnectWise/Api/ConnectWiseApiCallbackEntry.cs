using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// A callback registered with the ticketing system.
    /// </summary>
    public class ConnectWiseApiCallbackEntry
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public int ObjectId { get; set; }
        public string Type { get; set; }
        public string Level { get; set; }

        // The ticket the callback reports on, attached by the caller (EsMapper.ToConnectWiseApiCallbackEntry leaves it unset).
        public ConnectWiseApiTicket ConnectWiseTicket { get; set; }
    }
}
