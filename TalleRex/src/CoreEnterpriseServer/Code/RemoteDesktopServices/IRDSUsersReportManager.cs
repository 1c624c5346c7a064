/*
 * Declares one argument-free method returning report data as Excel sheet columns.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.CoreEnterpriseServer.Code.RemoteDesktopServices
{
    public interface IRDSUsersReportManager
    {
        IEnumerable<ExcelSheetColumn> GenerateReportExcelData();
    }
}
