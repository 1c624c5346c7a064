/*
 * Status-transition counts per member (missed, follow-ups, escalations), each list empty by
 * default, with company-wide totals.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public sealed class StatusTransitionMetrics
    {
        public IReadOnlyList<MemberCountMetric> MissedByAssignedTech { get; set; } = new List<MemberCountMetric>();

        public IReadOnlyList<MemberCountMetric> FollowUpsByAssignedTech { get; set; } = new List<MemberCountMetric>();

        public IReadOnlyList<MemberCountMetric> EscalationsByActor { get; set; } = new List<MemberCountMetric>();

        /// <summary>
        /// Stored separately from the per-member lists, so nothing here keeps it equal to their
        /// sum.
        /// </summary>
        public int MissedCompanyTotal { get; set; }

        public int FollowUpsCompanyTotal { get; set; }

        public int EscalationsCompanyTotal { get; set; }
    }
}
