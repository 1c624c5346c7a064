/*
 * Declares a report task that runs on an input model and a LogVersion, and a generator that turns
 * report rows into bytes, given isAdminReport and the same LogVersion type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;

namespace TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;

public interface IUnifiedAuditLogReportTaskLogic
{
	Task Run(UnifiedAuditLogReportInputDataModel inputData, LogVersion logVersion);

	byte[] GenerateReport(List<UnifiedAuditLogReportData> reportData, bool isAdminReport, LogVersion logVersion);
}
