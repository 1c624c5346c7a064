/*
 * The email message facts and note texts gathered for one ticket; both lists start empty rather
 * than null.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class TicketEmailHeaders
    {
        public int TicketId { get; set; }
        public int OrgItemId { get; set; }
        public List<TicketEmailHeaderFacts> Messages { get; set; } = new();
        public List<string> Notes { get; set; } = new();
    }

}
