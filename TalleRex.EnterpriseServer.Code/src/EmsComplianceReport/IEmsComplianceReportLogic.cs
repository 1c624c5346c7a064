/*
 * Contract for building EMS compliance data and rendering it into report files returned as byte
 * arrays. GenerateReportData yields the list of EmsComplianceReportData that the admin-side
 * generators and both filter methods take. Each filter returns a list of that same type, so its
 * result fits GenerateSecurityRecommendationsReport or GenerateIncidentsReport. The customer-side
 * generators take organization, per-user MFA or device data directly instead of that list.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public interface IEmsComplianceReportLogic
{
    List<EmsComplianceReportData> GenerateReportData(EmsComplianceReportInputDataModel inputData);


    byte[] GenerateUsersMFAReportForAdmin(List<EmsComplianceReportData> reportData);

    byte[] GenerateUsersMFAReportForCustomer(Organization organization,
        List<EMSReportUserMFAData> usersMFAReportData);


    /// <summary>
    /// Takes the package and organization ids, Azure security settings and compliance policy
    /// settings, with a flag for including all users, and returns the per-organization MFA data.
    /// </summary>
    EMSReportUsersMFAReportData GetStrongAuthenticationData(int packageId, int orgId,
        Base.HostedSolution.OrganizationAzureSecuritySettings azureSecuritySettings,
        bool includeAllUsers,
        Base.Azure.SecurityCompliancePolicySettingsModel securityCompliancePolicySettings);


    byte[] GenerateDevicesReportForAdmin(List<EmsComplianceReportData> reportData,
        Base.WindowsAgent.DevicesReportParametersTask deviceFilter);

    byte[] GenerateDevicesReportForCustomer(List<Base.WindowsAgent.DeviceInfo> devices,
        Base.WindowsAgent.DevicesReportParametersTask deviceFilter);


    byte[] GenerateEmsComplianceReport(List<EmsComplianceReportData> emsComplianceReportData, bool isAdminReport);


    byte[] GenerateRiskyUsersReport(List<EmsComplianceReportData> emsComplianceReportData);


    List<EmsComplianceReportData> FilterSecurityReommendationsReportDataForAdmins(
        List<EmsComplianceReportData> emsComplianceReportData);

    byte[] GenerateSecurityRecommendationsReport(List<EmsComplianceReportData> emsComplianceReportData,
        bool includeConnectWiseColumns);


    List<EmsComplianceReportData> FilterIncidentsReportDataForAdmins(
        List<EmsComplianceReportData> emsComplianceReportData);

    byte[] GenerateIncidentsReport(List<EmsComplianceReportData> emsComplianceReportData, bool includeConnectWiseColumns);

    /// <summary>
    /// Takes severity thresholds alongside the package and organization ids and returns
    /// recommendations data.
    /// </summary>
    EMSSecurityRecommendationsReportData GetSecurityRecommendationsReportData(int packageId, int orgId,
        EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds);
}
