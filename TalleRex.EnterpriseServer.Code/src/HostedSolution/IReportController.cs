/*
 * Declares report generation for hosted organizations. It collects initial user and organization
 * data per itemId and builds an enterprise statistics report for a package owner, with one flag
 * per section. It renders report data to Excel byte arrays and produces an asynchronous report of
 * users without a manager.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
	public interface IReportController
	{
	    void AddInitialUsersDataFromOrganization(int itemId, List<ExchangeUsersReport.InitialUserData> initialUserDatas);
	    /// <summary>
	    /// The ConcurrentDictionary is keyed by int and is safe for concurrent adds, so one
	    /// dictionary can be shared by calls that run in parallel.
	    /// </summary>
	    void AddInitialOrganizationDataForOrganization(int itemId, string topReseller,
	        ConcurrentDictionary<int, ExchangeUsersReport.InitialOrganizationData> initialOrganizationDatas);
	    EnterpriseSolutionStatisticsReport GenerateEnterpriseSolutionStatisticsReport(UserInfo packageOwner, bool generateUsersReport,
			bool generateSharePointReport, bool generateOrganizationReport);
		/// <summary>
		/// The Excel generators return byte arrays, whereas the cloud folders and password reports
		/// return a MemoryStream.
		/// </summary>
		byte[] GenerateOrganizationsUsersReportExcel(List<OrganizationUsersReport> organizationUsersReportData);
		byte[] GenerateSharePointReportExcel(SharePointStatisticsReport SharePointReport);
		byte[] GenerateOrganizationsReportExcel(OrganizationStatisticsReport OrganizationsReport);
		byte[] GenerateCheckWebSitePointersReportExcel(List<CheckWebsitePointersReportData> reportDatas);
	    Task<OrganizationUsersReport> UsersWithoutManagerReport(Organization organization, UserInfo customer);
	}
}
