#pragma warning disable 1591

namespace TalleRex.Providers.MicrosoftOnline {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using TalleRex.Core.Web;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MicrosoftOnlineServicesSoap", Namespace="http://smbsaas/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task PersonalStorageTryOpenAsync(TalleRex.Providers.Common.FileNameContainer pstFile) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("PersonalStorageTryOpen", new object[] {
                        pstFile}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string[]> GetExportMailboxProcessStateHashAsync(string processInfoFilePath, int processState) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<string[]>("GetExportMailboxProcessStateHash", new object[] {
                        processInfoFilePath,
                        processState}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task PersonalStorageCreateAsync(TalleRex.Providers.Common.FileNameContainer pstFile) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("PersonalStorageCreate", new object[] {
                        pstFile}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task PersonalStorageRootFolderAddSubFolderAsync(string pstFile, string folder) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("PersonalStorageRootFolderAddSubFolder", new object[] {
                        pstFile,
                        folder}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CreateFoldersInPstAsync(string pstFileName, TalleRex.Providers.MicrosoftOnlineServices.EwsFolder[] folders, TalleRex.Providers.MicrosoftOnlineServices.EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("CreateFoldersInPst", new object[] {
                        pstFileName,
                        folders,
                        foldersChanges,
                        primaryPstMailboxFolder}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string> GetFolderIdFromPstAsync(string pstFileName, string primaryPstMailboxFolder, TalleRex.Providers.MicrosoftOnlineServices.EwsFolderChange[] foldersChanges, TalleRex.Providers.MicrosoftOnlineServices.EwsFolder fcFolder) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<string>("GetFolderIdFromPst", new object[] {
                        pstFileName,
                        primaryPstMailboxFolder,
                        foldersChanges,
                        fcFolder}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AddMessageToPstFolderAsync(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("AddMessageToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        mapiMessage}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AddCalendarToPstFolderAsync(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("AddCalendarToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        calendar}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AddContactToPstFolderAsync(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("AddContactToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        contact}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AddTaskToPstFolderAsync(string pstFileName, string folderIdFromPst, string folderClass, byte[] task) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("AddTaskToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        task}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AddItemsToPstAsync(string pstFileName, TalleRex.Providers.MicrosoftOnlineServices.MessageForSavingToPst[] mapiMessages) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("AddItemsToPst", new object[] {
                        pstFileName,
                        mapiMessages}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task WriteExportMailboxProcessItemAsync(TalleRex.Providers.Common.FileNameContainer processInfoFile, string uidOfItem) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("WriteExportMailboxProcessItem", new object[] {
                        processInfoFile,
                        uidOfItem}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task ChangePstFolderClassAsync(string pstFileName, string folderIdFromPst, string folderClass) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("ChangePstFolderClass", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[]> GetGuestUsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[]>("GetGuestUsers", new object[] {
                        o365Settings}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser> GetGuestUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser>("GetGuestUser", new object[] {
                        o365Settings,
                        objectId}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task RemoveGuestUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync("RemoveGuestUser", new object[] {
                        o365Settings,
                        objectId}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string> InviteGuestUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<string>("InviteGuestUser", new object[] {
                        o365Settings,
                        email,
                        inviteMessage,
                        redirectUrl}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> IsMfaEnabledAsync(string userPrincipalName) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("IsMfaEnabled", new object[] {
                        userPrincipalName}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RemoveMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.Common.ResultObject>("RemoveMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.Common.ResultObject>("UpdateMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        rule,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> MoveMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.Common.ResultObject>("MoveMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        identity,
                        moveUp}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string> CreateMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<string>("CreateMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        rule}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]> GetMessageClassificationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]>("GetMessageClassification", new object[] {
                        credentials}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]> GetMailboxRulesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]>("GetMailboxRules", new object[] {
                        credentials,
                        organizationid,
                        accountName,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> EnableMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("EnableMailboxRule", new object[] {
                        credentials,
                        accountName,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> DisableMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("DisableMailboxRule", new object[] {
                        credentials,
                        accountName,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[]> GetTransportRulesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo=false) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[]>("GetTransportRules", new object[] {
                        credentials,
                        identity,
                        getOnlyBasicInfo}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string> CreateTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<string>("CreateTransportRule", new object[] {
                        credentials,
                        rule}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> UpdateTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("UpdateTransportRule", new object[] {
                        credentials,
                        rule}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> RemoveTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("RemoveTransportRule", new object[] {
                        credentials,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> EnableTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("EnableTransportRule", new object[] {
                        credentials,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> DisableTransportRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("DisableTransportRule", new object[] {
                        credentials,
                        identity}, parameterAnnotations);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> UpdateTransportRulePriorityAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, int priority) {
            TalleRex.Core.Web.ParameterAnnotations parameterAnnotations = default(TalleRex.Core.Web.ParameterAnnotations);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            parameterAnnotations.Add(null);
            return this.InvokeAsync<bool>("UpdateTransportRulePriority", new object[] {
                        credentials,
                        identity,
                        priority}, parameterAnnotations);
        }
    }
}

#pragma warning restore 1591
