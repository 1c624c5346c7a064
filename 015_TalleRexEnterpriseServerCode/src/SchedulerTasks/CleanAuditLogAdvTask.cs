using System;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Deletes audit log records older than NUMBER_OF_DAYS, filtered by item, source and task
    /// names, and optionally by severity.
    /// </summary>
    public class CleanAuditLogAdvTask : SchedulerTask
    {
        public override void DoWork()
        {
            int numberOfDays;
            // The lower bound lies far in the past, so every record up to dateTo qualifies.
            var dateFrom = new DateTime(1900, 1, 1);
            var dateTo = DateTime.Now;
            var maximumExecutionTime = 0;
            var sourceName = string.Empty;
            var taskName = string.Empty;
            var itemName = string.Empty;
            bool includeInfo, includeWarn, includeError;

            // Any missing or malformed parameter ends the task here, before anything is deleted.
            try
            {
                numberOfDays = Convert.ToInt32(TaskManager.TopTask.GetParamValue("NUMBER_OF_DAYS"));
                // The cut-off keeps the time of day. With 30 days at 14:00, records up to 14:00
                // thirty days ago go.
                dateTo = dateTo.AddDays(-1 * numberOfDays);
                maximumExecutionTime = TaskManager.TopTask.MaximumExecutionTime;
                sourceName = (string)TaskManager.TopTask.GetParamValue("SOURCE_NAME");
                taskName = (string)TaskManager.TopTask.GetParamValue("TASK_NAME");
                itemName = (string)TaskManager.TopTask.GetParamValue("ITEM_NAME");
                includeInfo = Convert.ToBoolean(TaskManager.TopTask.GetParamValue("INCLUDE_INFORMATION"));
                includeWarn = Convert.ToBoolean(TaskManager.TopTask.GetParamValue("INCLUDE_WARNING"));
                includeError = Convert.ToBoolean(TaskManager.TopTask.GetParamValue("INCLUDE_ERROR"));
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Some parameters are absent or have incorrect value.");
                return;
            }

            var success = 0;
            try
            {
                TaskManager.ItemName = TaskManager.TopTask.ItemName + " (CLEAN AUDIT LOG ADVANCED)";
                // With no severity selected, one call passes -1, which is logged as without
                // severity level.
                if (!includeInfo && !includeWarn && !includeError)
                {
                    success = AuditLog.DeleteAuditLogRecords(1, 0, itemName, dateFrom, dateTo, -1, sourceName, taskName, maximumExecutionTime);
                    TaskManager.Write(
                        string.Format("Clean Audit Log Advanced without Severity Level task finished successfully. {0} records removed",
                            success));
                }
                else
                {
                    // Otherwise there is one call per selected level: 0 information, 1 warning, 2
                    // error. Each count is logged right after its call.
                    if (includeInfo)
                    {
                        success = AuditLog.DeleteAuditLogRecords(1, 0, itemName, dateFrom, dateTo, 0, sourceName, taskName, maximumExecutionTime);
                        TaskManager.Write(
                            string.Format("Clean Audit Log Advanced Information Level task finished successfully. {0} records removed",
                                success));
                    }
                    if (includeWarn)
                    {
                        success = AuditLog.DeleteAuditLogRecords(1, 0, itemName, dateFrom, dateTo, 1, sourceName, taskName, maximumExecutionTime);
                        TaskManager.Write(
                            string.Format("Clean Audit Log Advanced Warning Level task finished successfully. {0} records removed",
                                success));
                    }
                    if (includeError)
                    {
                        success = AuditLog.DeleteAuditLogRecords(1, 0, itemName, dateFrom, dateTo, 2, sourceName, taskName, maximumExecutionTime);
                        TaskManager.Write(
                            string.Format("Clean Audit Log Advanced Error level task finished successfully. {0} records removed",
                                success));
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Failed to clean audit log advanced.");
            }
        }
    }
}
