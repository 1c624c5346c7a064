/*
 * Declares the same three report steps as the distribution list manager over DistributionListItem
 * groups: gather, map to Excel sheet data, and return byte-array files. sheetsPerFile defaults to
 * 100.
 */
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
	public interface IMesgExcelReportManager
	{
		List<KeyValuePair<string, List<DistributionListItem>>> GetMesgReportData(int organizationItemId);
		List<byte[]> GetReportExcelData(int itemId, int sheetsPerFile = 100);
		IEnumerable<ExcelSheetReportData> GenerateReport(List<KeyValuePair<string, List<DistributionListItem>>> reportData);
	}
}
