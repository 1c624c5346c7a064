namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;
    using TalleRex.EnterpriseServer.Base.Scheduling;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esSchedulerSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
	[System.ComponentModel.ToolboxItem(false)]
    public class esScheduler : TalleRex.Core.Web.ServiceProxy, IesSchedulerContract {
        
        public esScheduler() {
            this.Url = "http://localhost/esScheduler.asmx";
            this.Configure(null);
        }
        
        public esScheduler(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esScheduler.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSchedulerTime", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.DateTime GetSchedulerTime() {
            object[] results = this.Invoke("GetSchedulerTime", new object[0]);
            return ((System.DateTime)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScheduleTasks", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduleTaskInfo[] GetScheduleTasks(int userID) {
            object[] results = this.Invoke("GetScheduleTasks", new object[] {
                        userID});
            return ((ScheduleTaskInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScheduleByTask", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduleInfo GetScheduleByTask(string taskId) {
            object[] results = this.Invoke("GetScheduleByTask", new object[] {
                        taskId});
            return ((ScheduleInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSchedulesByTask", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduleInfo[] GetSchedulesByTask(string taskId) {
            object[] results = this.Invoke("GetSchedulesByTask", new object[] {
                        taskId});
            return ((ScheduleInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSchedules", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSchedules(int userId) {
            object[] results = this.Invoke("GetSchedules", new object[] {
                        userId});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSchedulesPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetSchedulesPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetSchedulesPaged", new object[] {
                        packageId,
                        recursive,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSchedule", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduleInfo GetSchedule(int scheduleId) {
            object[] results = this.Invoke("GetSchedule", new object[] {
                        scheduleId});
            return ((ScheduleInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScheduleParameters", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduleTaskParameterInfo[] GetScheduleParameters(string taskId, int scheduleId) {
            object[] results = this.Invoke("GetScheduleParameters", new object[] {
                        taskId,
                        scheduleId});
            return ((ScheduleTaskParameterInfo[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScheduleTaskViewConfigurations", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration[] GetScheduleTaskViewConfigurations(string taskId) {
            object[] results = this.Invoke("GetScheduleTaskViewConfigurations", new object[] {
                        taskId});
            return ((TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetScheduleTaskViewConfiguration", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration GetScheduleTaskViewConfiguration(string taskId, string environment) {
            object[] results = this.Invoke("GetScheduleTaskViewConfiguration", new object[] {
                        taskId,
                        environment});
            return ((TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/StartSchedule", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int StartSchedule(int scheduleId) {
            object[] results = this.Invoke("StartSchedule", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/StopSchedule", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int StopSchedule(int scheduleId) {
            object[] results = this.Invoke("StopSchedule", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddSchedule", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddSchedule(ScheduleInfo schedule) {
            object[] results = this.Invoke("AddSchedule", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddScheduleWithNoRestrictions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddScheduleWithNoRestrictions(ScheduleInfo schedule) {
            object[] results = this.Invoke("AddScheduleWithNoRestrictions", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateSchedule", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateSchedule(ScheduleInfo schedule) {
            object[] results = this.Invoke("UpdateSchedule", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateScheduleWithNoRestrictions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateScheduleWithNoRestrictions(ScheduleInfo schedule) {
            object[] results = this.Invoke("UpdateScheduleWithNoRestrictions", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteSchedule", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteSchedule(int scheduleId) {
            object[] results = this.Invoke("DeleteSchedule", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteScheduleWithNoRestrictions", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteScheduleWithNoRestrictions(int scheduleId) {
            object[] results = this.Invoke("DeleteScheduleWithNoRestrictions", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }

        /// <remarks/>
        public async System.Threading.Tasks.Task<System.DateTime> GetSchedulerTimeAsync() {
            object[] results = await base.InvokeTaskAsync("GetSchedulerTime", new object[0]);
            return ((System.DateTime)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ScheduleTaskInfo[]> GetScheduleTasksAsync(int userID) {
            object[] results = await base.InvokeTaskAsync("GetScheduleTasks", new object[] {
                        userID});
            return ((ScheduleTaskInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ScheduleInfo> GetScheduleByTaskAsync(string taskId) {
            object[] results = await base.InvokeTaskAsync("GetScheduleByTask", new object[] {
                        taskId});
            return ((ScheduleInfo)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ScheduleInfo[]> GetSchedulesByTaskAsync(string taskId) {
            object[] results = await base.InvokeTaskAsync("GetSchedulesByTask", new object[] {
                        taskId});
            return ((ScheduleInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<System.Data.DataSet> GetSchedulesAsync(int userId) {
            object[] results = await base.InvokeTaskAsync("GetSchedules", new object[] {
                        userId});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<System.Data.DataSet> GetSchedulesPagedAsync(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await base.InvokeTaskAsync("GetSchedulesPaged", new object[] {
                        packageId,
                        recursive,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ScheduleInfo> GetScheduleAsync(int scheduleId) {
            object[] results = await base.InvokeTaskAsync("GetSchedule", new object[] {
                        scheduleId});
            return ((ScheduleInfo)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<ScheduleTaskParameterInfo[]> GetScheduleParametersAsync(string taskId, int scheduleId) {
            object[] results = await base.InvokeTaskAsync("GetScheduleParameters", new object[] {
                        taskId,
                        scheduleId});
            return ((ScheduleTaskParameterInfo[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration[]> GetScheduleTaskViewConfigurationsAsync(string taskId) {
            object[] results = await base.InvokeTaskAsync("GetScheduleTaskViewConfigurations", new object[] {
                        taskId});
            return ((TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration> GetScheduleTaskViewConfigurationAsync(string taskId, string environment) {
            object[] results = await base.InvokeTaskAsync("GetScheduleTaskViewConfiguration", new object[] {
                        taskId,
                        environment});
            return ((TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskViewConfiguration)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> StartScheduleAsync(int scheduleId) {
            object[] results = await base.InvokeTaskAsync("StartSchedule", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> StopScheduleAsync(int scheduleId) {
            object[] results = await base.InvokeTaskAsync("StopSchedule", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> AddScheduleAsync(ScheduleInfo schedule) {
            object[] results = await base.InvokeTaskAsync("AddSchedule", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> AddScheduleWithNoRestrictionsAsync(ScheduleInfo schedule) {
            object[] results = await base.InvokeTaskAsync("AddScheduleWithNoRestrictions", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> UpdateScheduleAsync(ScheduleInfo schedule) {
            object[] results = await base.InvokeTaskAsync("UpdateSchedule", new object[] {
                        schedule});
            return ((int)(results[0]));
        }

        /// <remarks/>
        public async System.Threading.Tasks.Task<int> UpdateScheduleWithNoRestrictionsAsync(ScheduleInfo schedule) {
            object[] results = await base.InvokeTaskAsync("UpdateScheduleWithNoRestrictions", new object[] {
                        schedule});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> DeleteScheduleAsync(int scheduleId) {
            object[] results = await base.InvokeTaskAsync("DeleteSchedule", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }

        /// <remarks/>
        public async System.Threading.Tasks.Task<int> DeleteScheduleWithNoRestrictionsAsync(int scheduleId) {
            object[] results = await base.InvokeTaskAsync("DeleteScheduleWithNoRestrictions", new object[] {
                        scheduleId});
            return ((int)(results[0]));
        }
    }
}
