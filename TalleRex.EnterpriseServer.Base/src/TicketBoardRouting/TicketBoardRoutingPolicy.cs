using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.TicketBoardRouting
{
    /// <summary>
    /// A user's ticket board routing settings: the routing rules.
    /// </summary>
    public class TicketBoardRoutingPolicy
    {
        public List<RoutingRule> RoutingRules { get; set; }
    }
}
