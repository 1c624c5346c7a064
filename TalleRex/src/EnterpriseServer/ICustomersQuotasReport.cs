/*
 * Builds a customers quotas report as a list of items, then turns that list into bytes.
 */
using TalleRex.CoreEnterpriseServer.Base.Users;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    public interface ICustomersQuotasReport
    {
        List<CustomersQuotasReportItem> ReportGenerate();
        byte[] GetReportExcelData(List<CustomersQuotasReportItem> reportData);
    }
}
