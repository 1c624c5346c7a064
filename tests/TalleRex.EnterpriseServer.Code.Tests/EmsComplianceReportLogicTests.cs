using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class EmsComplianceReportLogicTests
    {
        private static EmsComplianceReportLogic Logic() =>
            new EmsComplianceReportLogic(null, null, null, null, null, null, null, null, null, null, null, null, null);

        private static EmsComplianceReportData Org(OrganizationAzureSecuritySettings settings, params EMSSecurityRecommendationSeverityEnum[] severities) =>
            new EmsComplianceReportData
            {
                AzureSecuritySettings = settings,
                SecurityRecommendationsReportData = new EMSSecurityRecommendationsReportData
                {
                    Recommendations = severities.Select(s => new EMSSecurityRecommendation(new WindowsDefenderRecommendation { Id = s.ToString() }, s)).ToList()
                }
            };

        [Fact]
        public void AdminSecurityRecommendationsKeepOnlyShownSeveritiesAndDropEmptyOrganizations()
        {
            var highOnly = new OrganizationAzureSecuritySettings
            {
                EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled = true,
                EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled = true
            };
            var data = new List<EmsComplianceReportData>
            {
                Org(highOnly, EMSSecurityRecommendationSeverityEnum.High, EMSSecurityRecommendationSeverityEnum.Low),
                Org(highOnly, EMSSecurityRecommendationSeverityEnum.Medium),
                Org(new OrganizationAzureSecuritySettings
                {
                    EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled = true,
                    EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled = true,
                    EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled = true
                }, EMSSecurityRecommendationSeverityEnum.High)
            };

            var result = Logic().FilterSecurityReommendationsReportDataForAdmins(data);

            var org = Assert.Single(result);
            Assert.Equal(new[] { "High" }, org.SecurityRecommendationsReportData.Recommendations.Select(r => r.Id));
        }
    }
}
