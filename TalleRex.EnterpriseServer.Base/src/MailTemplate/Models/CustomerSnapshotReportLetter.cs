/*
 * Models a customer snapshot report email for one organization. It holds security and identity
 * scores with comparisons, incident counts by severity, goal and SLA figures, several rating and
 * response-rate values, and closed tickets. It also holds lists of incidents and recommendations
 * and a device summary. Every figure is a preformatted string, so the sender does all arithmetic
 * and formatting.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class CustomerSnapshotReportLetter : StatementModel
    {
        public string HeaderDate { get; set; }
        /// <summary>
        /// Score, points and percent are separate strings, and nothing here ties them together.
        /// </summary>
        public string Score { get; set; }
        public string ScorePoints { get; set; }
        public string ScorePercent { get; set; }
        public string ScoreRelation { get; set; }
        public string ComparisonRelation { get; set; }
        public string ComparisonScore { get; set; }
        public string IdentityScore { get; set; }
        public string SecureScoreLastUpdated { get; set; }
        public string OrganizationName { get; set; }

        public string IdentityScoreRelation { get; set; }

        public string IdentityComparisonRelation { get; set; }

        public string IdentityComparisonScore { get; set; }

        public string UnresolvedIncidents { get; set; }

        public string HighSeverity { get; set; }

        public string MediumSeverity { get; set; }

        public string LowSeverity { get; set; }

        /// <summary>
        /// Top counts are strings held apart from the list lengths, and nothing checks that they
        /// match Incidents or Recommendations.
        /// </summary>
        public string TopIncidentsCount { get; set; }

        public string TopRecommendationsCount { get; set; }

        /// <summary>
        /// A single string kept apart from the Incidents list. Nothing here derives one from the
        /// other.
        /// </summary>
        public string IncidentsDivs { get; set; }

        public string PR_SR { get; set; }

        public string RespondedGoals { get; set; }

        public string RespondedPlanGoals { get; set; }

        public string ResolvedGoal { get; set; }

        public string RE_SR { get; set; }

        public string RE_Responded { get; set; }

        public string RE_Resolved { get; set; }

        public string OT_SR { get; set; }

        public string TL_SR { get; set; }

        public string TL_Responded { get; set; }

        public string TL_Resolved { get; set; }

        public string SmileBackScore { get; set; }

        public string DateRange { get; set; }

        public string SmileBackReviews { get; set; }

        public string SmileBackResponseRate { get; set; }

        public string SmileBackResponseRateDetailed { get; set; }

        public string SlaCompliance { get; set; }

        public string SlaResponded { get; set; }

        public string SlaRespondedPlan { get; set; }

        public string SlaResolved { get; set; }

        public string ClosedTicketsCount { get; set; }

        /// <summary>
        /// Incidents and Recommendations have no initializer and stay null until assigned.
        /// </summary>
        public List<IncidentItem> Incidents { get; set; }

        public List<RecommendationItem> Recommendations { get; set; }

        public DevicesInfo DevicesInfo { get; set; }
    }

    /// <summary>
    /// One incident row. IncidentColor is a string set by the caller next to Severity.
    /// </summary>
    public class IncidentItem
    {
        public string IncidentName { get; set; }

        public string IncidentId { get; set; }

        public string IncidentColor { get; set; }

        public string Severity { get; set; }

        public string ImpactedAsset { get; set; }

        public string Date { get; set; }
    }

    /// <summary>
    /// One recommendation row with severity score, product, impact and devices, all as text.
    /// </summary>
    public class RecommendationItem
    {
        public string Name { get; set; }
        public string SeverityScore { get; set; }

        public string ProductName { get; set; }

        public string Impact { get; set; }

        public string Devices { get; set; }
    }

    /// <summary>
    /// Device totals and per-problem counts as strings. TotalCount is not computed from the parts,
    /// and WorkstationCount and ServerCount need not add up to it.
    /// </summary>
    public class DevicesInfo
    {
        public string TotalCount { get; set; }
        public string OrphanedCount { get; set; }
        public string AgentsNotUpToDateCount { get; set; }
        public string LowDriveSpaceCount { get; set; }
        public string AntiVirusNotOptimalCount { get; set; }
        public string MissingUpdatesCount { get; set; }

        public string WorkstationCount { get; set; }

        public string ServerCount { get; set; }

        public string NotAzureADJoinedCount { get; set; }

        public string NotLoggedInWithAzureADCredentialsCount { get; set; }

        public string DevicesNotIntuneJoinedCount { get; set; }

        public string FirewallNotOptimalCount { get; set; }

        public string NotMeetSlaForUpdatesCount { get; set; }

    }
}
