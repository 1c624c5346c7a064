/*
 * Builds customer quota report rows for everyone or for one actorId, and turns a row list into
 * Excel data as a byte array.
 */
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Users;
public interface ICustomersQuotasReport
{
	List<CustomersQuotasReportItem> ReportGenerate();

	List<CustomersQuotasReportItem> ReportGenerate(int actorId);

	byte[] GetReportExcelData(List<CustomersQuotasReportItem> reportData);
}
