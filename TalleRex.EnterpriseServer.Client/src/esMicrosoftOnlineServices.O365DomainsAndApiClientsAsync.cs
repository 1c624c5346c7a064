namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using DnsRecord = TalleRex.Providers.DNS.DnsRecord;
    using O365RegisterNewApiClientResult = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult;
    using O365DomainInfo = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo;
    using O365DomainVerificationDns = TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns;
    using IntResult = TalleRex.Providers.ResultObjects.IntResult;
    using ResultObject = TalleRex.Providers.Common.ResultObject;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [WebServiceBinding(Name="esMicrosoftOnlineServicesSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {

        public async System.Threading.Tasks.Task<O365RegisterNewApiClientResult> O365RegisterNewApiClientAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("O365RegisterNewApiClient",
                        itemId);
            return ((O365RegisterNewApiClientResult)(results[0]));
        }

        public async System.Threading.Tasks.Task<ResultObject> RegenerateO365ApiClientCredentialAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("RegenerateO365ApiClientCredential",
                        itemId);
            return ((ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<ResultObject> SyncOrgDomainsWithO365DomainsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync("SyncOrgDomainsWithO365Domains",
                        itemId);
            return ((ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<O365DomainInfo> GetO365DomainAsync(int itemId, int domainId) {
            object[] results = await this.InvokeTaskAsync("GetO365Domain",
                        itemId,
                        domainId);
            return ((O365DomainInfo)(results[0]));
        }

        public async System.Threading.Tasks.Task<O365DomainVerificationDns> GetO365DomainVerificationDnsAsync(int itemId, int domainId) {
            object[] results = await this.InvokeTaskAsync("GetO365DomainVerificationDns",
                        itemId,
                        domainId);
            return ((O365DomainVerificationDns)(results[0]));
        }

        public async System.Threading.Tasks.Task<ResultObject> VerifyO365DomainAsync(int itemId, int domainId) {
            object[] results = await this.InvokeTaskAsync("VerifyO365Domain",
                        itemId,
                        domainId);
            return ((ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<DnsRecord[]> GetO365DomainDnsRecordsAsync(int itemId, int domainId) {
            object[] results = await this.InvokeTaskAsync("GetO365DomainDnsRecords",
                        itemId,
                        domainId);
            return ((DnsRecord[])(results[0]));
        }

        public async System.Threading.Tasks.Task<ResultObject> RemoveO365DomainAsync(int itemId, int domainId) {
            object[] results = await this.InvokeTaskAsync("RemoveO365Domain",
                        itemId,
                        domainId);
            return ((ResultObject)(results[0]));
        }

        public async System.Threading.Tasks.Task<IntResult> SetUserSynchronizationWithO365Async(int itemId, int accountId, bool syncStatus) {
            object[] results = await this.InvokeTaskAsync("SetUserSynchronizationWithO365",
                        itemId,
                        accountId,
                        syncStatus);
            return ((IntResult)(results[0]));
        }

        public async System.Threading.Tasks.Task<IntResult> RecreateO365AccountAsync(int itemId, int accountId) {
            object[] results = await this.InvokeTaskAsync("RecreateO365Account",
                        itemId,
                        accountId);
            return ((IntResult)(results[0]));
        }

        public async System.Threading.Tasks.Task<IntResult> VerifyServiceSettingsAsync(int serviceId) {
            object[] results = await this.InvokeTaskAsync("VerifyServiceSettings",
                        serviceId);
            return ((IntResult)(results[0]));
        }

        public async System.Threading.Tasks.Task<int> CreateFolderMailboxAsync(int itemId, int domainId) {
            object[] results = await this.InvokeTaskAsync("CreateFolderMailbox",
                        itemId,
                        domainId);
            return ((int)(results[0]));
        }

        public async System.Threading.Tasks.Task<ResultObject> SetO365UserPasswordAsync(int itemId, int accountId, string password) {
            object[] results = await this.InvokeTaskAsync("SetO365UserPassword",
                        itemId,
                        accountId,
                        password);
            return ((ResultObject)(results[0]));
        }
    }
}
