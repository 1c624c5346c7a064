/*
 * Declares an Excel report of distribution lists: GetDistributionListsReportData gathers named
 * lists of DistributionListItem, GenerateReport turns them into sheet data, and GetReportExcelData
 * returns file bytes.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Reports;


namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
    public interface IDistributionListsExcelReportManager
    {
        List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId);

        byte[] GetReportExcelData(int itemId);

        IEnumerable<ExcelSheetReportData> GenerateReport(List<KeyValuePair<string, List<DistributionListItem>>> reportData);
    }
}
