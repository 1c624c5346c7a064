/*
 * Lists a user's background tasks with localized names, start date and elapsed time for the portal
 * task list.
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
	public class TasksV2Controller : BaseController
	{
		[HttpGet, Route("api/Tasks/GetTasks")]
		public IHttpActionResult GetTasks(int userId)
		{
            try
            {
                // Each task name is looked up under the key "AuditLogTask." + Source + "_" +
                // TaskName, and falls back to the raw name when the lookup gives null. The start
                // date uses the current culture's general "G" format.
                return JsonResultData<object>.Build(new
            {
                tasks = EsTasks.GetUserTasks(userId).Select(t => new
                {
                    taskId = t.TaskId,
                    taskName = GetSharedLocalizedString("AuditLogTask." + t.Source + "_" + t.TaskName) ?? t.TaskName,
                    itemName = t.ItemName,
                    startDate = t.StartDate.ToString("G"),
                    elapsedTime = (DateTime.Now.Subtract(t.StartDate)).ToString(@"dd\.hh\:mm\:ss")
                }).ToArray()
            }, Request);
            }
            catch (Exception ex)
            {
                return JsonResultData<object>.Build(new { error = ex.Message }, Request);
            }
		}
	}
}
