namespace TalleRex.EnterpriseServer {
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver", Name="esTasks")]
    public interface IesTasksContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        BackgroundTask GetTask(string taskId);
        
        [System.ServiceModel.OperationContractAttribute()]
        BackgroundTask GetTaskWithLogRecords(string taskId, System.DateTime startLogTime);
        
        [System.ServiceModel.OperationContractAttribute()]
        BackgroundTaskLogRecord[] GetLogRecordsNext(string taskId, int lastLogId);
        
        [System.ServiceModel.OperationContractAttribute()]
        BackgroundTaskLogRecord[] GetLogRecordsOldPage(string taskId, int logId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int GetTasksNumber();
        
        [System.ServiceModel.OperationContractAttribute()]
        BackgroundTask[] GetUserTasks(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        string[] GetProcessTaskNames(BackgroundTaskStatus status);
        
        [System.ServiceModel.OperationContractAttribute()]
        BackgroundTask[] GetUserCompletedTasks(int userId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SetTaskNotifyOnComplete(string taskId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void StopTask(string taskId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void ResetSyslog();
    }
}
