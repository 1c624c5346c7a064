/*
 * Holds, in one mutable object, everything gathered for an organization's EMS compliance report:
 * organization and security settings, service level, package owner, two flags saying whether the
 * Azure and Exchange Online parts apply, and one data model per report section. The constructor
 * creates three of the section models up front and leaves the others null until something assigns
 * them.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;


namespace  TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EmsComplianceReportData
    {
        public EmsComplianceReportData()
        {
            UsersMFAReportData = new EMSReportUsersMFAReportData();
            DevicesReportData = new EMSReportDevicesData();
            EmsComplianceReportAdditionalData = new EmsComplianceAdditionalReportData();

        }


        public Organization Organization { get; set; }
        public OrganizationGeneralSettings OrganizationGeneralSettings { get; set; }

        public OrganizationAzureSecuritySettings AzureSecuritySettings { get; set; }

        public EsOrganizationMicrosoft365SecuritySettingsModel Microsoft365SecuritySettings { get; set; }

        public OrganizationServiceLevel OrganizationServiceLevel { get; set; }

        public SecurityCompliancePolicySettingsModel SecurityCompliancePolicySettings { get; set; }
        public UserInfo PackageOwner { get; set; }

        //boolean flags to determine if an report should be generated or not
        public bool IsAzureSubscriptionExists { get; set; }
        public bool IsExchangeOnlineExists { get; set; }

        //report data models
        public EMSReportUsersMFAReportData UsersMFAReportData { get; set; }
        public EMSReportDevicesData DevicesReportData { get; set; }
        public EmsComplianceAdditionalReportData EmsComplianceReportAdditionalData { get; set; }
        /// <summary>
        /// Unlike the three models the constructor creates, this one and the two below start out
        /// null, so code that reads them must check for null first.
        /// </summary>
        public EMSRiskyUsersReportData RiskyUsersReportData { get; set; }
        public EMSSecurityRecommendationsReportData SecurityRecommendationsReportData { get; set; }
        public EMSIncidentsReportData IncidentsReportData { get; set; }

        /// <summary>
        /// The setters of these two properties are internal, so only code in this assembly can
        /// assign them, while outside code can only read them.
        /// </summary>
        public WindowsAgentIntuneDeploySettings UserlessLongExpKeySetting { get; internal set; }
        public string IntuneAutopilotDeploymentStatus { get; internal set; }
    }
}
