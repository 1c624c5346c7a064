namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Implicit values from 0; append only, or stored numbers shift.
    /// </summary>
    public enum ConnectWiseApiTicketScores
    {
        Net, AvgTPH, MaxLoad, Tickets, Created, Resolved, ResolvedUnassigned, Scheduled,
        Emergency, NotAssigned, HighPriority, EmergencyOver48h, HighPriorityOver48h
    }
}
