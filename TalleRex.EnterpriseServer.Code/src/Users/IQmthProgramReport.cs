/*
 * Declares the Qmth report: a per-user report keyed by string and built from office, project and
 * visio app regexes, plus the accounts lacking compliant licences, and Excel byte exports of both.
 */
using System.Collections.Generic;
using static TalleRex.EnterpriseServer.Code.Users.QmthProgramReport;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Users;
public interface IQmthProgramReport
{
	Dictionary<string, ReportItem> QmthReportGenerate(
		int userId,
		string officeAppRegex,
		string projectAppRegex,
		string visioAppRegex);

	/// <summary>
	/// Besides the account list, this hands back each account's O365UserLicense array through the
	/// out dictionary keyed by int, the same type GetAdditionalReportExcelData takes as its second
	/// argument.
	/// </summary>
	List<OrganizationUser> GetAccountsWithoutCompliantLicenses(
		int userId,
		out Dictionary<int, O365UserLicense[]> accountsLicenses,
		string officeAppRegex
	);

	byte[] GetQmthReportExcelData(Dictionary<string, ReportItem> reportData);
	byte[] GetAdditionalReportExcelData(
		List<OrganizationUser> accountsWithoutCompliantLicenses,
		Dictionary<int, O365UserLicense[]> accountsLicenses
	);
}
