/*
 * An upcoming schedule slot on a ticket for a member; either date may be null.
 */
using TalleRex.EnterpriseServer.Base.Common;

using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiUpcomingSchedule
    {
        public int TicketId { get; set; }
        public string Summary { get; set; }
        public DateTimeOffset? DateStart { get; set; }
        public DateTimeOffset? DateEnd { get; set; }
        public string MemberIdentifier { get; set; }
    }
}
