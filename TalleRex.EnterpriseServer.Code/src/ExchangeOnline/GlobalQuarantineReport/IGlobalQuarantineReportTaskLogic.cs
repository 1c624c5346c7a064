/*
 * Declares one asynchronous run of the global quarantine report task from its input data model.
 */
using TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport.Models;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport
{
	public interface IGlobalQuarantineReportTaskLogic
	{
		Task Run(GlobalQuarantineReportTaskInputDataModel inputData);
	}
}
