/*
 * Serves the task details view. Its endpoints return newer log records after a known id, return an
 * older page of records, and stop a task through the tasks proxy. Both log endpoints shape records
 * the same way, adding the elapsed time since task start and a display color based on severity.
 * They also return the task together with its overall elapsed time.
 */
using System;
using System.Linq;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.Portal.Modules.ScheduleTasks
{
	[Authorize]
	public class TasksTaskDetailsV2Controller : BaseController
	{
		[HttpGet, Route("api/TasksTaskDetails/GetTaskLogRecords")]
		public IHttpActionResult GetTaskLogRecords(string taskId, int lastLogId)
		{
            try
            {
                var task = EsTasks.GetTask(taskId);

                // A task that no longer exists is reported as completed with an empty log list, in
                // the same shape as a normal reply.
                if (task == null)
                {
                    return JsonResultData<object>.Build(new
                    {
                        logs = new BackgroundTaskLogRecord[0],
                        task = new BackgroundTask { Completed = true }
                    }, Request);
                }

                // Elapsed time is shown as days, hours, minutes and seconds; for example, 1 day 2
                // h 3 min 4 s formats as "01.02:03:04".
                var taskModel = new { elapsedTime = (DateTime.Now.Subtract(task.StartDate)).ToString(@"dd\.hh\:mm\:ss"), task };
                // Records come back in ascending LogId order. Severity 2 maps to red, 1 to orange
                // and any other value to black.
                return JsonResultData<object>.Build(new
                {
                    logs = EsTasks.GetLogRecordsNext(taskId, lastLogId).OrderBy(l => l.LogId).Select(r => new
                    {
                        logId = r.LogId,
                        date = r.Date,
                        text = r.Text,
                        severity = r.Severity,
                        elapsedTime = (r.Date.Subtract(task.StartDate)).ToString(@"dd\.hh\:mm\:ss"),
                        color = r.Severity == 2 ? "red" : (r.Severity == 1 ? "orange" : "black")
                    }).OrderBy(r => r.logId).ToArray(),
                    task = taskModel
                }, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
		}

		[HttpGet, Route("api/TasksTaskDetails/GetTaskOldLogRecords")]
		public IHttpActionResult GetTaskOldLogRecords(string taskId, int logId, int pageSize)
		{
            try
            {
                var task = EsTasks.GetTask(taskId);

                if (task == null)
                {
                    return JsonResultData<object>.Build(new
                    {
                        logs = new BackgroundTaskLogRecord[0],
                        task = new BackgroundTask { Completed = true }
                    }, Request);
                }

                var taskModel = new { elapsedTime = (DateTime.Now.Subtract(task.StartDate)).ToString(@"dd\.hh\:mm\:ss"), task };
                // The older page is sorted newest first and cut to pageSize records, so a pageSize
                // of 0 or less returns none. Only logId is passed to the service; pageSize is
                // applied here.
                return JsonResultData<object>.Build(new
                {
                    logs = EsTasks.GetLogRecordsOldPage(taskId, logId).OrderBy(l => l.LogId).Select(r => new
                    {
                        logId = r.LogId,
                        date = r.Date,
                        text = r.Text,
                        severity = r.Severity,
                        elapsedTime = (r.Date.Subtract(task.StartDate)).ToString(@"dd\.hh\:mm\:ss"),
                        color = r.Severity == 2 ? "red" : (r.Severity == 1 ? "orange" : "black")
                    }).OrderByDescending(r => r.logId).Take(pageSize).ToArray(),
                    task = taskModel
                }, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
		}

		[HttpPost, Route("api/TasksTaskDetails/StopTask")]
		public IHttpActionResult StopTask(string taskId)
		{
            try
            {
                // Success is signalled with the plain string "ok", and a failure returns the
                // exception message.
                EsTasks.StopTask(taskId);
                return JsonResultData<object>.Build("ok", Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
		}
	}
}
