/*
 * SLA snapshot figures for a customer, kept for proactive, reactive and other tickets and a total.
 */
using TalleRex.EnterpriseServer.Base.Common;


namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseCustomerSnapshotReportInfo
    {
        public CustomerSnapshotReportData Proactive { get; set; }
        public CustomerSnapshotReportData Reactive { get; set; }
        public CustomerSnapshotReportData Other { get; set; }
        public CustomerSnapshotReportData Total { get; set; }
    }

    /// <summary>
    /// One category's ticket count (SR), with responded, planned and resolved values, each set
    /// beside a goal value.
    /// </summary>
    public class CustomerSnapshotReportData
    {
        public int SR { get; set; }
        public double Responded { get; set; }
        public double RespondedGoals { get; set; }
        public double RespondedPlan { get; set; }
        public double RespondedPlanGoals { get; set; }
        public double Resolved { get; set; }
        public double ResolvedGoals { get; set; }
    }
}
