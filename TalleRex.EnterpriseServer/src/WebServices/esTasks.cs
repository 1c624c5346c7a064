/*
 * Exposes background task monitoring and control as ASMX methods and WCF REST endpoints. Task
 * lookup, per-user lists, counts, completion notice and stopping go to TaskManager. Log record
 * paging and the process task list go to TaskController. The class keeps nothing between calls,
 * and only GetProcessTaskNames adds logic of its own.
 */
namespace TalleRex.EnterpriseServer.WebServices
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;
    using System.Web.Services;
    using Microsoft.Web.Services3;
    using ServiceModel = System.ServiceModel;

    [WebService(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [ToolboxItem(false)]
    [PolicyAttribute("ServerPolicy")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class esTasks : WebService
    {
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public BackgroundTask GetTask(string taskId)
        {
            return TaskManager.GetTask(taskId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public BackgroundTask GetTaskWithLogRecords(string taskId, DateTime startLogTime)
        {
            // startLogTime goes to the manager unchanged, and the manager uses it to choose which
            // log records come back with the task.
            return TaskManager.GetTaskWithLogRecords(taskId, startLogTime);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public List<BackgroundTaskLogRecord> GetLogRecordsNext(string taskId, int lastLogId)
        {
            // Both log methods take a task id plus a log record id and return the controller's
            // list unchanged.
            return TaskController.GetLogRecordsNext(taskId, lastLogId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public List<BackgroundTaskLogRecord> GetLogRecordsOldPage(string taskId, int logId)
        {
            return TaskController.GetLogRecordsOldPage(taskId, logId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public int GetTasksNumber()
        {
            return TaskManager.GetTasksNumber();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public List<BackgroundTask> GetUserTasks(int userId)
        {
            return TaskManager.GetUserTasks(userId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public List<string> GetProcessTaskNames(BackgroundTaskStatus status)
        {
            // Each process task becomes one display string. For example, TaskName "Backup" with
            // ItemName "site1" gives "Backup - site1". An empty or null ItemName gives just
            // "Backup", and a null TaskName with no item gives "". If ItemName is set but TaskName
            // is null, concatenation treats the null as empty and yields " - site1".
            return TaskController.GetProcessTasks(status).Select(t =>
            {
                if (!string.IsNullOrEmpty(t.ItemName))
                    return t.TaskName + " - " + t.ItemName;
                else
                    return t.TaskName ?? "";
            }).ToList();
        }
        
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public List<BackgroundTask> GetUserCompletedTasks(int userId)
        {
            return TaskManager.GetUserCompletedTasks(userId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetTaskNotifyOnComplete(string taskId)
        {
            TaskManager.SetTaskNotifyOnComplete(taskId);
        }
        
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        [MethodAccess("UserTasks", RoleAccessType.Modify)]
        public void StopTask(string taskId)
        {
            // The second argument is always true on this endpoint, so callers cannot choose the
            // other behaviour of StopTask.
            TaskManager.StopTask(taskId, true);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public void ResetSyslog()
        {
            // Takes no task id; the reset applies to whatever syslog state TaskManager holds.
            TaskManager.ResetSyslog();
        }
    }
}
