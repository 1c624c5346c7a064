/*
 * Runs a unified audit log report as a scheduled task. It reads the report settings from the top
 * task's parameters, echoes them to the task log, and turns the two filter texts into lists of
 * lines. It then passes everything to the report logic with LogVersion.GraphApi, along with the
 * schedule's type. Cancellation propagates to the caller, other exceptions are logged and
 * swallowed, and the end line is written either way.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class UnifiedAuditLogReportTask : SchedulerTask
{
    private readonly ITaskManager _taskManager;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly Defer<IUnifiedAuditLogReportTaskLogic> _unifiedAuditLogReportTaskLogic;

    public UnifiedAuditLogReportTask(ITaskManager taskManager, Defer<ISchedulerController> schedulerController, Defer<IUnifiedAuditLogReportTaskLogic> unifiedAuditLogReportTaskLogic)
    {
        _taskManager = taskManager;
        _schedulerController = schedulerController;
        _unifiedAuditLogReportTaskLogic = unifiedAuditLogReportTaskLogic;
    }

    public override async Task DoWorkAsync()
    {
        _taskManager.Write("Start UnifiedAuditLogReportTask");
        try
        {
            var task = _taskManager.TopTask;
            // The schedule is looked up by the top task's ScheduleId, and its ScheduleType is
            // passed on to the report logic.
            var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            task.ItemName.SetItemName(_taskManager);

            string emailToNotify = task.GetStringParameter("EMAIL_ADDRESS_TO_NOTIFY", _taskManager);
            // 7 is passed as the fallback value for this day count.
            int getDataStartWithinLastXDays = task.GetIntParameter("GET_DATA_START_WITHIN_LAST_X_DAYS", _taskManager, 7);
            string filterByOperations = task.GetStringParameter("FILTER_BY_OPERATIONS", _taskManager);
            string filterByKeywords = task.GetStringParameter("FILTER_BY_KEYWORDS", _taskManager);
            // true is passed as the fallback, so duplicate removal defaults to on.
            bool removeDuplicates = task.GetBoolParameter("REMOVE_DUPLICATES", _taskManager, true);
            string freeText = task.GetStringParameter("FREE_TEXT", _taskManager);

            // Logs the resolved values, including fallbacks, so each run's log shows the settings
            // it actually used.
            _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);
            _taskManager.WriteParameter("GET_DATA_START_WITHIN_LAST_X_DAYS", getDataStartWithinLastXDays);
            _taskManager.WriteParameter("FILTER_BY_OPERATIONS", filterByOperations);
            _taskManager.WriteParameter("FILTER_BY_KEYWORDS", filterByKeywords);
            _taskManager.WriteParameter("REMOVE_DUPLICATES", removeDuplicates);
            _taskManager.WriteParameter("FREE_TEXT", freeText);

            await _unifiedAuditLogReportTaskLogic.Value.Run(new UnifiedAuditLogReportInputDataModel()
            {
                ScheduleType = schedule.ScheduleType,
                ParentPackageId = task.PackageId,
                EmailToNotify = emailToNotify,
                GetDataStartWithinLastXDays = getDataStartWithinLastXDays,
                FilterByOperations = ParseListOfItemsSplittedByNewLine(filterByOperations),
                FilterByKeywords = ParseListOfItemsSplittedByNewLine(filterByKeywords),
                RemoveDuplicates = removeDuplicates,
                FreeText = freeText
            }, LogVersion.GraphApi);
        }
        catch (OperationCanceledException)
        {
            // Rethrown here so cancellation reaches the scheduler instead of being logged and
            // swallowed by the general handler below.
            throw;
        }
        catch (Exception ex)
        {
            // Other errors are only logged, so DoWorkAsync completes without throwing.
            _taskManager.WriteError(ex);
        }
        finally
        {
            _taskManager.Write("End UnifiedAuditLogReportTask");
        }
    }

    /// <summary>
    /// Turns multi-line text into trimmed entries and returns an empty list for null or whitespace
    /// input. Example: "a\r\n b \r\rc" becomes "a\n b \n\nc", splits to "a", " b ", "c" and trims
    /// to "a", "b", "c". A line of only spaces is not empty before trimming, so it stays as an
    /// empty string.
    /// </summary>
    private static List<string> ParseListOfItemsSplittedByNewLine(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return new List<string>();
        }

        return value
            .Replace("\r\n", "\n")
            .Replace("\r", "\n")
            .Split("\n", StringSplitOptions.RemoveEmptyEntries)
            .Select(x => x.Trim()).ToList();
    }
}
