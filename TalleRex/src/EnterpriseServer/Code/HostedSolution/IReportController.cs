/*
 * Declares the building of hosted-solution statistics reports and their rendering to Excel.
 * GenerateEnterpriseSolutionStatisticsReport takes one flag per report section, and each section
 * has its own Excel method returning file bytes. The Add methods fill collections the caller
 * supplies rather than returning data. The organization data goes into a ConcurrentDictionary
 * keyed by int.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution.ExchangeUsersReport;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public interface IReportController
    {
        void AddInitialUsersDataFromOrganization(int itemId, List<InitialUserData> initialUserDatas, bool checkIfExchangeOrganization = true);

        void AddInitialOrganizationDataForOrganization(int itemId, string topReseller, ConcurrentDictionary<int, InitialOrganizationData> initialOrganizationDatas);

        EnterpriseSolutionStatisticsReport GenerateEnterpriseSolutionStatisticsReport(int userId, bool generateUsersReport, bool generateSharePointReport, bool generateCRMReport, bool generateOrganizationReport, bool generateLyncReport);

        byte[] GenerateOrganizationsUsersReportExcel(List<OrganizationUsersReport> organizationUsersReportData);

        byte[] GenerateSharePointReportExcel(SharePointStatisticsReport SharePointReport);

        byte[] GenerateLyncReportExcel(LyncStatisticsReport LyncReport);

        byte[] GenerateCMRReportExcel(CRMStatisticsReport CRMReport);

        byte[] GenerateOrganizationsReportExcel(OrganizationStatisticsReport OrganizationsReport);

        OrganizationUsersReport UsersWithoutManagerReport(Organization organization, UserInfo customer);
    }
}
