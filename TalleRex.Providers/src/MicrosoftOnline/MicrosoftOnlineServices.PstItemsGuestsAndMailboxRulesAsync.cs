#pragma warning disable 1591

namespace TalleRex.Providers.MicrosoftOnline {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using CSP = TalleRex.Core;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MicrosoftOnlineServicesSoap", Namespace="http://elvilio/TalleRex/server/")]
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="3")]
        public async System.Threading.Tasks.Task AddContactToPstFolderAsync(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact) {
            await this.InvokeTaskAsync("AddContactToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        contact});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="3")]
        public async System.Threading.Tasks.Task AddTaskToPstFolderAsync(string pstFileName, string folderIdFromPst, string folderClass, byte[] task) {
            await this.InvokeTaskAsync("AddTaskToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        task});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="1")]
        public async System.Threading.Tasks.Task AddItemsToPstAsync(string pstFileName, TalleRex.Providers.MicrosoftOnlineServices.MessageForSavingToPst[] mapiMessages) {
            #pragma warning disable 1634, 1691
            await this.InvokeTaskAsync("AddItemsToPst", new object[] {
                        pstFileName,
                        mapiMessages});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task WriteExportMailboxProcessItemAsync(TalleRex.Providers.Common.FileNameContainer processInfoFile, string uidOfItem) {
            #pragma warning disable 1634, 1691
            await this.InvokeTaskAsync("WriteExportMailboxProcessItem", new object[] {
                        processInfoFile,
                        uidOfItem});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="3")]
        public async System.Threading.Tasks.Task ChangePstFolderClassAsync(string pstFileName, string folderIdFromPst, string folderClass) {
            await this.InvokeTaskAsync("ChangePstFolderClass", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[]> GetGuestUsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            #pragma warning disable 1634, 1691
            object[] end = await this.InvokeTaskAsync("GetGuestUsers", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[])(end[0]));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser> GetGuestUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId) {
            #pragma warning disable 1634, 1691
            object[] end = await this.InvokeTaskAsync("GetGuestUser", new object[] {
                        o365Settings,
                        objectId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser)(end[0]));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task RemoveGuestUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId) {
            #pragma warning disable 1634, 1691
            await this.InvokeTaskAsync("RemoveGuestUser", new object[] {
                        o365Settings,
                        objectId});
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task<string> InviteGuestUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl) {
            #pragma warning disable 1634, 1691
            object[] end = await this.InvokeTaskAsync("InviteGuestUser", new object[] {
                        o365Settings,
                        email,
                        inviteMessage,
                        redirectUrl});
            return ((string)(end[0]));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="1")]
        public async System.Threading.Tasks.Task<bool> IsMfaEnabledAsync(string userPrincipalName) {
            object[] end = await this.InvokeTaskAsync("IsMfaEnabled", new object[] {
                        userPrincipalName});
            return ((bool)(end[0]));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RemoveMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity) {
            #pragma warning disable 1634, 1691
            object[] end = await this.InvokeTaskAsync("RemoveMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        identity});
            return ((TalleRex.Providers.Common.ResultObject)(end[0]));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> UpdateMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule, string identity) {
            #pragma warning disable 1634, 1691
            object[] end = await this.InvokeTaskAsync("UpdateMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        rule,
                        identity});
            return ((TalleRex.Providers.Common.ResultObject)(end[0]));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> MoveMailboxRuleAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp) {
            #pragma warning disable 1634, 1691
            object[] end = await this.InvokeTaskAsync("MoveMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        identity,
                        moveUp});
            return ((TalleRex.Providers.Common.ResultObject)(end[0]));
        }
        #pragma warning restore 1591
    }
}
