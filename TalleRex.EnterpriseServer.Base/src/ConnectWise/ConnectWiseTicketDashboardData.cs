using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// The ticket figures of the bot's dashboard, each read from one ConnectWise ticket score (zero when absent).
    /// </summary>
    public class ConnectWiseTicketDashboardData
    {
        public double Tickets { get; set; }
        public double Created { get; set; }
        public double Resolved { get; set; }
        public double Net { get; set; }
        public double NotAssigned { get; set; }
        public double Scheduled { get; set; }
        public double AvgTPH { get; set; }
        public double MaxLoad { get; set; }
        public double Emergency { get; set; }
        public double EmergencyOver48h { get; set; }
        public double HighPriority { get; set; }
        public double HighPriorityOver48h { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
