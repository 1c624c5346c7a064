/*
 * Carries a caller's choices for one compliance report request: the package and organization it
 * targets, a flag per report section to include, and settings for some of those sections.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EmsComplianceReportInputDataModel
    {
        public int PackageId { get; set; }
        public bool IncludeUsersMFAReport { get; set; }
        public bool IncludeUsersMFAReportAllUsers { get; set; }
        public bool IncludeIntuneNotJoinedReport { get; set; }
        public bool IncludeIntuneNotCompliantReport { get; set; }
        public bool IncludeNotJoinedOfAzureAdReport { get; set; }
        public bool IncludeEmsComplianceReport { get; set; }
        public bool IncludeRiskyUsersReport { get; set; }
        /// <summary>
        /// This is a plain int with no range check here, and its name ties it to the risky users
        /// section.
        /// </summary>
        public int GetRiskyDataStartWithinLastXDays { get; set; }
        public bool IncludeSecurityRecommendationsReport { get; set; }
        public bool IncludeIncidentsReport { get; set; }
        public bool BaselinePolicySyncEnabled { get; set; }
        /// <summary>
        /// This is a reference type, so it stays null unless set, even when
        /// IncludeSecurityRecommendationsReport is true.
        /// </summary>
        public EMSSecurityRecommendationsSeverityThresholds SecurityRecommendationsSeverityThresholds { get; set; }
        public int OrganizationId { get; set; }
        public bool IsCustomerLevelReport { get; set; }
    }

}
