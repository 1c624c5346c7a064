/*
 * Holds secure score figures for a customer snapshot report: current and identity scores with
 * their comparison values, a score history, and two raw response strings.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.CustomerSnapshotReport
{
    public class CustomerSnapshotReportScoresModel
    {
        public SecureScoreInfo SecureScore { get; set; }

        public SecureScoreInfo IdentityScore { get; set; }

        public double ComparisonScore { get; set; }

        public double IdentityComparisonScore { get; set; }

        public SecureScoreInfo[] HistoryScores { get; set; }

        public string ScoreResponse { get; set; }

        public string ControlProfilesResponse { get; set; }
    }
    public class SecureScoreInfo
    {
        public double Score { get; set; }

        public double MaxScore { get; set; }

        /// <summary>
        /// Nullable, so a score without a creation date stays null.
        /// </summary>
        public DateTime? DateCreated { get; set; }
    }
}
