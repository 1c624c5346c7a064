using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class MicrosoftOnlineRecommendationsTests
    {
        private static EMSSecurityRecommendation Recommendation(string status, EMSSecurityRecommendationSeverityEnum severity) =>
            new EMSSecurityRecommendation(new WindowsDefenderRecommendation { Id = status + severity, Status = status, SeverityScore = 7.5 }, severity);

        [Fact]
        public void TheReportCountsActiveRecommendationsAsUnresolvedAndEachSeverityApart()
        {
            var report = new EMSSecurityRecommendationsReportData
            {
                Recommendations = new List<EMSSecurityRecommendation>
                {
                    Recommendation("Active", EMSSecurityRecommendationSeverityEnum.High),
                    Recommendation("active", EMSSecurityRecommendationSeverityEnum.High),
                    Recommendation("Completed", EMSSecurityRecommendationSeverityEnum.Medium),
                    Recommendation("Exception", EMSSecurityRecommendationSeverityEnum.Unknown),
                }
            };

            Assert.Equal(2, report.UnresolvedRecommendationsCount);
            Assert.Equal(2, report.HighSeverityRecommendationsCount);
            Assert.Equal(1, report.MediumSeverityRecommendationsCount);
            Assert.Equal(0, report.LowSeverityRecommendationsCount);
            Assert.Equal(7.5, report.Recommendations[0].SeverityScore);

            report.Recommendations = null;
            Assert.Equal(0, report.UnresolvedRecommendationsCount);
        }
    }
}
