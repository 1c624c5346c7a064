using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise;

namespace TalleRex.EnterpriseServer.Base.TicketBoardRouting
{
    /// <summary>
    /// A routing rule with its board ids resolved to the ConnectWise boards (BotController.GetBoardRoutingSettings):
    /// DestinationBoard is null when no board has its id; source ids with no board are dropped.
    /// </summary>
    public class RoutingRuleExt
    {
        public int Id { get; set; }
        public string Request { get; set; }
        public string Validation { get; set; }
        public string CompanyIdentifier { get; set; }
        public ConnectWiseBoard DestinationBoard { get; set; }
        public List<ConnectWiseBoard> SourceBoards { get; set; }
        public bool SendToSocProcessor { get; set; }
    }
}
