using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The time entries of a period from every source: own check-ins, ConnectWise work and PTO entries (split by
    /// work type) and locally approved PTO.
    /// </summary>
    public class CheckInPeriodTotal
    {
        public TimeEntry[] TimeEntries { get; set; }
        public ConnectWiseApiTicketTimeEntry[] ConnectWiseTimeEntries { get; set; }
        public ConnectWiseApiTicketTimeEntry[] ConnectWisePTOTimeEntries { get; set; }
        public ApprovedPtoSpan[] LocalApprovedPto { get; set; }
    }
}
