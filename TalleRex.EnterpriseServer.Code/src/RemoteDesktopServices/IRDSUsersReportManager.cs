/*
 * Declares one parameterless call that yields report columns as an IEnumerable of
 * ExcelSheetColumn.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices
{
    public interface IRDSUsersReportManager
    {
        IEnumerable<ExcelSheetColumn> GenerateReportExcelData();
    }
}
