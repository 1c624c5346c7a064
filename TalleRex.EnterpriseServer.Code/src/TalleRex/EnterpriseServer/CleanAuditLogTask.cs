/*
 * Deletes System-category audit log records from a fixed early start date up to NUMBER_OF_DAYS
 * days before now, limited by the task's maximum execution time. Bad parameters stop the run
 * before any deletion.
 */
using System;

namespace TalleRex.EnterpriseServer
{
    public class CleanAuditLogTask : SchedulerTask
    {
        public override void DoWork()
        {
            int daysOlder;

            DateTime startDate = new DateTime(1900, 1, 1);
            DateTime endDate = DateTime.Now;
            int executionMaximumMinutes = 0;

            try
            {
                daysOlder = Convert.ToInt32(TaskManager.TopTask.GetParamValue("NUMBER_OF_DAYS"));

                // E.g. NUMBER_OF_DAYS 30 keeps the last 30 days and removes everything older.
                endDate = endDate.AddDays(-1 * daysOlder);

                executionMaximumMinutes = TaskManager.TopTask.MaximumExecutionTime;
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Some parameters are absent or have incorrect value.");
                return;
            }

            int deletedRecords = 0;

            try
            {
                TaskManager.ItemName = TaskManager.TopTask.ItemName + " (CLEAN AUDIT LOG)";

                // The task's maximum execution minutes are passed on so the deletion is bounded by
                // them; the result is the number of records removed.
                deletedRecords = AuditLog.DeleteAuditLogRecords(
                    (int)ActionCategories.System,
                    0,
                    "",
                    startDate,
                    endDate,
                    -1,
                    "",
                    "",
                    executionMaximumMinutes);

                TaskManager.Write(string.Format("Clean Audit Log task finished successfully. {0} records removed", deletedRecords));
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex, "Failed to clean audit log.");
            }
        }
    }
}
