/*
 * Holds the security recommendations for a report and recomputes summary counts from them on every
 * read. Each item wraps a Defender recommendation with a severity band chosen by the caller. The
 * counts group items by status or by that band, so they always reflect the current list, and a
 * null list gives zero for each count.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSSecurityRecommendationsReportData
    {
        /// <summary>
        /// Starts as an empty list, but the property can be set to null, which the counts below
        /// allow for.
        /// </summary>
        public List<EMSSecurityRecommendation> Recommendations { get; set; } = new List<EMSSecurityRecommendation>();
        /// <summary>
        /// Compares the Status text with the name of the Active enum value, ignoring case, so
        /// "active" and "ACTIVE" both count. A null Status never matches.
        /// </summary>
        public int UnresolvedRecommendationsCount => Recommendations?.Count(x => string.Equals(x.Status, WindowsDefenderRecommendationStatusEnum.Active.ToString(), global::System.StringComparison.InvariantCultureIgnoreCase)) ?? 0;
        /// <summary>
        /// Severity counts use the assigned band, not SeverityScore. For items banded High, High
        /// and Low, the counts are High 2, Medium 0 and Low 1. An item whose band is none of these
        /// three is counted in none.
        /// </summary>
        public int HighSeverityRecommendationsCount => Recommendations?.Count(x => x.Severity == EMSSecurityRecommendationSeverityEnum.High) ?? 0;
        public int MediumSeverityRecommendationsCount => Recommendations?.Count(x => x.Severity == EMSSecurityRecommendationSeverityEnum.Medium) ?? 0;
        public int LowSeverityRecommendationsCount => Recommendations?.Count(x => x.Severity == EMSSecurityRecommendationSeverityEnum.Low) ?? 0;

    }

    public class EMSSecurityRecommendation : WindowsDefenderRecommendation
    {
        /// <summary>
        /// Copies the source fields one by one and takes the severity band from the caller rather
        /// than deriving it from SeverityScore. Passing a null recommendation throws on the first
        /// read.
        /// </summary>
        public EMSSecurityRecommendation(WindowsDefenderRecommendation recommendation, EMSSecurityRecommendationSeverityEnum severity)
        {
            Id = recommendation.Id;
            ProductName = recommendation.ProductName;
            RecommendationName = recommendation.RecommendationName;
            Weaknesses = recommendation.Weaknesses;
            Vendor = recommendation.Vendor;
            RecommendedVersion = recommendation.RecommendedVersion;
            RecommendedProgram = recommendation.RecommendedProgram;
            RecommendedVendor = recommendation.RecommendedVendor;
            RecommendationCategory = recommendation.RecommendationCategory;
            SubCategory = recommendation.SubCategory;
            SeverityScore = recommendation.SeverityScore;
            PublicExploit = recommendation.PublicExploit;
            ActiveAlert = recommendation.ActiveAlert;
            AssociatedThreats = recommendation.AssociatedThreats;
            RemediationType = recommendation.RemediationType;
            Status = recommendation.Status;
            ConfigScoreImpact = recommendation.ConfigScoreImpact;
            ExposureImpact = recommendation.ExposureImpact;
            TotalMachineCount = recommendation.TotalMachineCount;
            ExposedMachinesCount = recommendation.ExposedMachinesCount;
            NonProductivityImpactedAssets = recommendation.NonProductivityImpactedAssets;
            RelatedComponent = recommendation.RelatedComponent;
            Severity = severity;
        }
        /// <summary>
        /// Band set at construction, and all three severity counts depend on it.
        /// </summary>
        public EMSSecurityRecommendationSeverityEnum Severity { get; set; }
        /// <summary>
        /// Null when no ticket number is set.
        /// </summary>
        public int? ConnectWiseTicketNumber { get; set; }
        public string ConnectWiseTicketStatus { get; set; }

    }
}
