namespace TalleRex.Providers.Virtualization {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using TalleRex.Core.Web;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="VirtualizationServer2016Soap", Namespace="http://smbsaas/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class VirtualizationServer2016 : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IVirtualizationServer2016Contract {
        
        public async System.Threading.Tasks.Task WriteRemoteFileAsync(string server, string path, string content) {
            await this.InvokeTaskAsync("WriteRemoteFile", new object[] {
                        server,
                        path,
                        content});
        }
        
        public async System.Threading.Tasks.Task<ConcreteJob> GetJobAsync(string jobId) {
            object[] results = await this.InvokeTaskAsync("GetJob", new object[] {
                        jobId});
            return ((ConcreteJob)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<ConcreteJob[]> GetAllJobsAsync() {
            object[] results = await this.InvokeTaskAsync("GetAllJobs", new object[0]);
            return ((ConcreteJob[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<ChangeJobStateReturnCode> ChangeJobStateAsync(string jobId, ConcreteJobRequestedState newState) {
            object[] results = await this.InvokeTaskAsync("ChangeJobState", new object[] {
                        jobId,
                        newState});
            return ((ChangeJobStateReturnCode)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<int> GetProcessorCoresNumberAsync(string server) {
            object[] results = await this.InvokeTaskAsync("GetProcessorCoresNumber", new object[] {
                        server});
            return ((int)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<CertificateInfo[]> GetCertificatesAsync(string remoteServer) {
            object[] results = await this.InvokeTaskAsync("GetCertificates", new object[] {
                        remoteServer});
            return ((CertificateInfo[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task SetReplicaServerAsync(string remoteServer, string thumbprint, string storagePath) {
            await this.InvokeTaskAsync("SetReplicaServer", new object[] {
                        remoteServer,
                        thumbprint,
                        storagePath});
        }
        
        public async System.Threading.Tasks.Task UnsetReplicaServerAsync(string remoteServer) {
            await this.InvokeTaskAsync("UnsetReplicaServer", new object[] {
                        remoteServer});
        }
        
        public async System.Threading.Tasks.Task<ReplicationServerInfo> GetReplicaServerAsync(string remoteServer) {
            object[] results = await this.InvokeTaskAsync("GetReplicaServer", new object[] {
                        remoteServer});
            return ((ReplicationServerInfo)(results[0]));
        }
        
        public async System.Threading.Tasks.Task EnableVmReplicationAsync(string vmId, string replicaServer, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] VmReplication replication) {
            await this.InvokeTaskAsync("EnableVmReplication", new object[] {
                        vmId,
                        replicaServer,
                        replication});
        }
        
        public async System.Threading.Tasks.Task SetVmReplicationAsync(string vmId, string replicaServer, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] VmReplication replication) {
            await this.InvokeTaskAsync("SetVmReplication", new object[] {
                        vmId,
                        replicaServer,
                        replication});
        }
        
        public async System.Threading.Tasks.Task TestReplicationServerAsync(string vmId, string replicaServer, string localThumbprint) {
            await this.InvokeTaskAsync("TestReplicationServer", new object[] {
                        vmId,
                        replicaServer,
                        localThumbprint});
        }
        
        public async System.Threading.Tasks.Task StartInitialReplicationAsync(string vmId) {
            await this.InvokeTaskAsync("StartInitialReplication", new object[] {
                        vmId});
        }

        public async System.Threading.Tasks.Task<VmReplication> GetReplicationAsync(string vmId) {
            object[] results = await this.InvokeTaskAsync("GetReplication", new object[] {
                        vmId});
            return ((VmReplication)(results[0]));
        }
    }
}
