namespace TalleRex.Providers.MicrosoftOnline {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.Common;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MicrosoftOnlineServicesSoap", Namespace="http://smbsaas/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        public MicrosoftOnlineServices() {
            this.Url = "http://localhost/MicrosoftOnlineServices.asmx";
            this.Configure((TalleRex.Core.Web.IServiceProxyConfiguration)null);
        }

        /// <remarks/>
        public MicrosoftOnlineServices(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/MicrosoftOnlineServices.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/PersonalStorageTryOpen", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PersonalStorageTryOpen(TalleRex.Providers.Common.FileNameContainer pstFile) {
            this.Invoke("PersonalStorageTryOpen", new object[] {
                        pstFile});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetExportMailboxProcessStateHash", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetExportMailboxProcessStateHash(string processInfoFilePath, int processState) {
            object[] results = this.Invoke("GetExportMailboxProcessStateHash", new object[] {
                        processInfoFilePath,
                        processState});
            return ((string[])(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/PersonalStorageCreate", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PersonalStorageCreate(TalleRex.Providers.Common.FileNameContainer pstFile) {
            this.Invoke("PersonalStorageCreate", new object[] {
                        pstFile});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/PersonalStorageRootFolderAddSubFolder", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PersonalStorageRootFolderAddSubFolder(string pstFile, string folder) {
            this.Invoke("PersonalStorageRootFolderAddSubFolder", new object[] {
                        pstFile,
                        folder});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CreateFoldersInPst", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateFoldersInPst(string pstFileName, EwsFolder[] folders, EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder) {
            this.Invoke("CreateFoldersInPst", new object[] {
                        pstFileName,
                        folders,
                        foldersChanges,
                        primaryPstMailboxFolder});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetFolderIdFromPst", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetFolderIdFromPst(string pstFileName, string primaryPstMailboxFolder, EwsFolderChange[] foldersChanges, EwsFolder fcFolder) {
            object[] results = this.Invoke("GetFolderIdFromPst", new object[] {
                        pstFileName,
                        primaryPstMailboxFolder,
                        foldersChanges,
                        fcFolder});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddMessageToPstFolder", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddMessageToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage) {
            this.Invoke("AddMessageToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        mapiMessage});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddCalendarToPstFolder", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddCalendarToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar) {
            this.Invoke("AddCalendarToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        calendar});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddContactToPstFolder", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddContactToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact) {
            this.Invoke("AddContactToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        contact});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddTaskToPstFolder", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddTaskToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] task) {
            this.Invoke("AddTaskToPstFolder", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        task});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddItemsToPst", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddItemsToPst(string pstFileName, MessageForSavingToPst[] mapiMessages) {
            this.Invoke("AddItemsToPst", new object[] {
                        pstFileName,
                        mapiMessages});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/WriteExportMailboxProcessItem", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void WriteExportMailboxProcessItem(TalleRex.Providers.Common.FileNameContainer processInfoFile, string uidOfItem) {
            this.Invoke("WriteExportMailboxProcessItem", new object[] {
                        processInfoFile,
                        uidOfItem});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/ChangePstFolderClass", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ChangePstFolderClass(string pstFileName, string folderIdFromPst, string folderClass) {
            this.Invoke("ChangePstFolderClass", new object[] {
                        pstFileName,
                        folderIdFromPst,
                        folderClass});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetGuestUsers", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[] GetGuestUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("GetGuestUsers", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetGuestUser", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser GetGuestUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId) {
            object[] results = this.Invoke("GetGuestUser", new object[] {
                        o365Settings,
                        objectId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/RemoveGuestUser", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveGuestUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId) {
            this.Invoke("RemoveGuestUser", new object[] {
                        o365Settings,
                        objectId});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/InviteGuestUser", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InviteGuestUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl) {
            object[] results = this.Invoke("InviteGuestUser", new object[] {
                        o365Settings,
                        email,
                        inviteMessage,
                        redirectUrl});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/IsMfaEnabled", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsMfaEnabled(string userPrincipalName) {
            object[] results = this.Invoke("IsMfaEnabled", new object[] {
                        userPrincipalName});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/RemoveMailboxRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject RemoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity) {
            object[] results = this.Invoke("RemoveMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        identity});
            return ((ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/UpdateMailboxRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject UpdateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule, string identity) {
            object[] results = this.Invoke("UpdateMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        rule,
                        identity});
            return ((ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/MoveMailboxRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject MoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp) {
            object[] results = this.Invoke("MoveMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        identity,
                        moveUp});
            return ((ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CreateMailboxRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule) {
            object[] results = this.Invoke("CreateMailboxRule", new object[] {
                        credentials,
                        organizationId,
                        accountName,
                        rule});
            return ((string)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetMessageClassification", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(ExchangeOnlineCredentials credentials) {
            object[] results = this.Invoke("GetMessageClassification", new object[] {
                        credentials});
            return ((ExchangeOnlineMailboxRuleMessageClassification[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetMailboxRules", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity) {
            object[] results = this.Invoke("GetMailboxRules", new object[] {
                        credentials,
                        organizationid,
                        accountName,
                        identity});
            return ((ExchangeOnlineMailboxRuleInstance[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/EnableMailboxRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool EnableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity) {
            object[] results = this.Invoke("EnableMailboxRule", new object[] {
                        credentials,
                        accountName,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/DisableMailboxRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DisableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity) {
            object[] results = this.Invoke("DisableMailboxRule", new object[] {
                        credentials,
                        accountName,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetTransportRules", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineTransportRule[] GetTransportRules(ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo = false) {
            object[] results = this.Invoke("GetTransportRules", new object[] {
                        credentials,
                        identity,
                        getOnlyBasicInfo});
            return ((ExchangeOnlineTransportRule[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CreateTransportRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule) {
            object[] results = this.Invoke("CreateTransportRule", new object[] {
                        credentials,
                        rule});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/UpdateTransportRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule) {
            object[] results = this.Invoke("UpdateTransportRule", new object[] {
                        credentials,
                        rule});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/RemoveTransportRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveTransportRule(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("RemoveTransportRule", new object[] {
                        credentials,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/EnableTransportRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool EnableTransportRule(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("EnableTransportRule", new object[] {
                        credentials,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/DisableTransportRule", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DisableTransportRule(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("DisableTransportRule", new object[] {
                        credentials,
                        identity});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/UpdateTransportRulePriority", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UpdateTransportRulePriority(ExchangeOnlineCredentials credentials, string identity, int priority) {
            object[] results = this.Invoke("UpdateTransportRulePriority", new object[] {
                        credentials,
                        identity,
                        priority});
            return ((bool)(results[0]));
        }
    }
}
