/*
 * Code-behind for a page about one background task. It exposes the web API URLs for new log
 * records, older pages of records and stopping the task, plus the task's title, start time and
 * running time. Page_Load binds all of these into the page. The task is fetched from the
 * enterprise server on first use and kept in _task for the rest of the request.
 */
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ScheduleTasks
{
    public class TasksTaskDetailsV2 : TalleRexModuleBase
    {
        private BackgroundTask _task;
        /// <summary>
        /// The URL ends with "LastLogId=" and no value, so the caller must append the last record
        /// id it has seen.
        /// </summary>
        public string GetTaskLogUrl =>
            BaseUrl + "/api/TasksTaskDetails/GetTaskLogRecords?TaskId=" + PanelRequest.TaskID + "&LastLogId=";

        public string GetTaskOldLogUrl =>
            BaseUrl + "/api/TasksTaskDetails/GetTaskOldLogRecords" +
            $"?TaskId={PanelRequest.TaskID}&pageSize={PageSize}&logId=";

        public string StopTaskUrl =>
            BaseUrl + "/api/TasksTaskDetails/StopTask?TaskId=" + PanelRequest.TaskID;
        public string BackUrl => BaseUrl + NavigateURL().Replace("~", "");
        /// <summary>
        /// A null result is not cached, so each later access calls the service again.
        /// </summary>
        private BackgroundTask Task => _task ?? (_task = ES.Services.Tasks.GetTask(PanelRequest.TaskID));
        public string TaskTitle =>
            Task != null ? GetAuditLogTaskName(Task?.Source, Task?.TaskName) + " &quot;" + Task?.ItemName + "&quot;" : "";
        public string TaskStartTime => Task != null ? Task.StartDate.ToString(System.Globalization.CultureInfo.CurrentCulture) : "";
        /// <summary>
        /// Duration is the current time minus the start time. For example, 1 day, 2 hours, 3
        /// minutes and 4 seconds formats as 01.02:03:04.
        /// </summary>
        public string TaskDuration => Task != null ? DateTime.Now.Subtract(Task.StartDate).ToString(@"dd\.hh\:mm\:ss") : "";
        public int PageSize { get; } = 100;
        public int MaxLogItems { get; } = 100;

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.DataBind();
        }
    }
}
