/*
 * Declares distribution list reporting: gather string-keyed groups of DistributionListItem for an
 * organization, map them to Excel sheet data, and return files as byte arrays.
 */
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
	public interface IDistributionListsExcelReportManager
	{
		List<KeyValuePair<string, List<DistributionListItem>>> GetDistributionListsReportData(int organizationItemId);
		/// <summary>
		/// sheetsPerFile defaults to 100.
		/// </summary>
		List<byte[]> GetReportExcelData(int itemId, int sheetsPerFile = 100);
		IEnumerable<ExcelSheetReportData> GenerateReport(List<KeyValuePair<string, List<DistributionListItem>>> reportData);
	}
}
