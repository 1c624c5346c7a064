using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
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

        [Fact]
        public void AnImpactFromTheLowThresholdUpToMediumIsLow()
        {
            var controller = new MicrosoftOnlineServicesController(null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null);
            var thresholds = new EMSSecurityRecommendationsSeverityThresholds { High = 7, Medium = 4, Low = 2 };

            var built = controller.BuildEMSSecurityRecommendations(new List<WindowsDefenderRecommendation>
            {
                new WindowsDefenderRecommendation { Id = "a", ExposureImpact = 8 },
                new WindowsDefenderRecommendation { Id = "b", ExposureImpact = 5 },
                new WindowsDefenderRecommendation { Id = "c", ExposureImpact = 3 },
                new WindowsDefenderRecommendation { Id = "d", ExposureImpact = 2 },
                new WindowsDefenderRecommendation { Id = "e", ExposureImpact = 1 },
            }, thresholds);

            Assert.Equal(new[]
            {
                EMSSecurityRecommendationSeverityEnum.High, EMSSecurityRecommendationSeverityEnum.Medium,
                EMSSecurityRecommendationSeverityEnum.Low, EMSSecurityRecommendationSeverityEnum.Low,
                EMSSecurityRecommendationSeverityEnum.Unknown,
            }, built.ConvertAll(r => r.Severity));
        }
    }
}
