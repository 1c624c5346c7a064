namespace TalleRex.EnterpriseServer.WebServices {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Web.Http;
    using TalleRex.Core.Web;

    
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DesignerCategoryAttribute("")]
    [ToolboxItemAttribute(false)]
    [DebuggerStepThroughAttribute]
    [System.Web.Http.RoutePrefixAttribute("esTasks")]
    [SecurityPolicy("ServerPolicy")]
    public class esTasksController : ApiController {
        private esTasks _service = new esTasks();


        [HttpGetAttribute()]
        [RouteAttribute("GetTask/{taskId}")]
        public TalleRex.EnterpriseServer.BackgroundTask GetTask(string taskId) {
            return _service.GetTask(taskId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetTaskWithLogRecords/{taskId}/{startLogTime}")]
        public TalleRex.EnterpriseServer.BackgroundTask GetTaskWithLogRecords(string taskId, DateTime startLogTime) {
            return _service.GetTaskWithLogRecords(taskId, startLogTime);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetLogRecordsNext/{taskId}/{lastLogId}")]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.BackgroundTaskLogRecord> GetLogRecordsNext(string taskId, int lastLogId) {
            return _service.GetLogRecordsNext(taskId, lastLogId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetLogRecordsOldPage/{taskId}/{logId}")]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.BackgroundTaskLogRecord> GetLogRecordsOldPage(string taskId, int logId) {
            return _service.GetLogRecordsOldPage(taskId, logId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetTasksNumber")]
        public int GetTasksNumber() {
            return _service.GetTasksNumber();
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetUserTasks/{userId}")]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.BackgroundTask> GetUserTasks(int userId) {
            return _service.GetUserTasks(userId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetProcessTaskNames/{status}")]
        public System.Collections.Generic.List<string> GetProcessTaskNames(TalleRex.EnterpriseServer.BackgroundTaskStatus status) {
            return _service.GetProcessTaskNames(status);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetUserCompletedTasks/{userId}")]
        public System.Collections.Generic.List<TalleRex.EnterpriseServer.BackgroundTask> GetUserCompletedTasks(int userId) {
            return _service.GetUserCompletedTasks(userId);
        }


        [HttpPatchAttribute()]
        [RouteAttribute("SetTaskNotifyOnComplete/{taskId}")]
        public void SetTaskNotifyOnComplete(string taskId) {
            _service.SetTaskNotifyOnComplete(taskId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("StopTask/{taskId}")]
        [TalleRex.EnterpriseServer.MethodAccess(TalleRex.EnterpriseServer.SecureResource.UserTasks, TalleRex.EnterpriseServer.RoleAccessType.Update)]
        public void StopTask(string taskId) {
            _service.StopTask(taskId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("ResetSyslog")]
        public void ResetSyslog() {
            _service.ResetSyslog();
        }
    }
}
