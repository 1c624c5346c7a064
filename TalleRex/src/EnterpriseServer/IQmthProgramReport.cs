/*
 * Declares report building from a user id and three regex strings, plus conversion of the results
 * into byte arrays.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer
{
    public interface IQmthProgramReport
    {
        Dictionary<string, QmthProgramReport.ReportItem> QmthReportGenerate(int userId, string officeAppRegex, string projectAppRegex, string visioAppRegex);

        /// <summary>
        /// Hands licenses back through the out dictionary keyed by int, which
        /// GetAdditionalReportExcelData takes along with the returned list.
        /// </summary>
        List<OrganizationUser> GetAccountsWithoutCompliantLicenses(int userId, out Dictionary<int, O365UserLicense[]> accountsLicenses, string officeAppRegex);

        byte[] GetQmthReportExcelData(Dictionary<string, QmthProgramReport.ReportItem> reportData);

        byte[] GetAdditionalReportExcelData(List<OrganizationUser> accountsWithoutCompliantLicenses, Dictionary<int, O365UserLicense[]> accountsLicenses);
    }
}
