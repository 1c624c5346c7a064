namespace TalleRex.Providers.MicrosoftOnline
{
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Core.Web;
    using TalleRex.Providers;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.Common;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MicrosoftOnlineServicesSoap", Namespace="http://smbsaas/TalleRex/server/")]
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365OffersDetail", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365Offer[] GetO365OffersDetail() {
            object[] results = this.Invoke("GetO365OffersDetail", new object[0]);
            return ((O365Offer[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365UserRoles", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365UserRoles GetO365UserRoles(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId) {
            object[] results = this.Invoke("GetO365UserRoles", new object[] {
                        orgSettings,
                        userPrincipalName,
                        azureObjectId});
            return ((O365UserRoles)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365UsersRoles", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationUser[] GetO365UsersRoles(OrganizationO365Settings orgSettings, ExchangeAccount[] accounts) {
            object[] results = this.Invoke("GetO365UsersRoles", new object[] {
                        orgSettings,
                        accounts});
            return ((OrganizationUser[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetO365UserRoles", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetO365UserRoles(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, O365UserRoles newRoles) {
            this.Invoke("SetO365UserRoles", new object[] {
                        orgSettings,
                        userPrincipalName,
                        azureObjectId,
                        newRoles});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAllO365Users", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeAccount[] GetAllO365Users(OrganizationO365Settings orgSettings) {
            object[] results = this.Invoke("GetAllO365Users", new object[] {
                        orgSettings});
            return ((ExchangeAccount[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAllO365OrgUsers", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationUser[] GetAllO365OrgUsers(OrganizationO365Settings orgSettings) {
            object[] results = this.Invoke("GetAllO365OrgUsers", new object[] {
                        orgSettings});
            return ((OrganizationUser[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SyncGroupWithO365", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SyncGroupWithO365Result SyncGroupWithO365(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync, ExchangeAccount[] members, ExchangeAccount[] oldMembers, bool deleteUnmatchedUsers, bool onlyChecking) {
            object[] results = this.Invoke("SyncGroupWithO365", new object[] {
                        orgSettings,
                        groupToSync,
                        members,
                        oldMembers,
                        deleteUnmatchedUsers,
                        onlyChecking});
            return ((SyncGroupWithO365Result)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/UnSyncGroupWithO365", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UnSyncGroupWithO365(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync) {
            this.Invoke("UnSyncGroupWithO365", new object[] {
                        orgSettings,
                        groupToSync});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAllO365Groups", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationSecurityGroup[] GetAllO365Groups(OrganizationO365Settings orgSettings) {
            object[] results = this.Invoke("GetAllO365Groups", new object[] {
                        orgSettings});
            return ((OrganizationSecurityGroup[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365SecurityGroups", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationSecurityGroup[] GetO365SecurityGroups(HostedSolution.OrganizationO365Settings orgSettings) {
            object[] results = this.Invoke("GetO365SecurityGroups", new object[] {
                        orgSettings});
            return ((OrganizationSecurityGroup[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365GroupMembers", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeAccount[] GetO365GroupMembers(OrganizationO365Settings orgSettings, string groupDisplayName) {
            object[] results = this.Invoke("GetO365GroupMembers", new object[] {
                        orgSettings,
                        groupDisplayName});
            return ((ExchangeAccount[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365DistributionListGroups", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public OrganizationSecurityGroup[] GetO365DistributionListGroups(OrganizationO365Settings orgSettings) {
            object[] results = this.Invoke("GetO365DistributionListGroups", new object[] {
                        orgSettings});
            return ((OrganizationSecurityGroup[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/RemoveUserFromO365Group", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveUserFromO365Group(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync, ExchangeAccount account) {
            this.Invoke("RemoveUserFromO365Group", new object[] {
                        orgSettings,
                        groupToSync,
                        account});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddUserToO365Group", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddUserToO365Group(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync, ExchangeAccount account) {
            this.Invoke("AddUserToO365Group", new object[] {
                        orgSettings,
                        groupToSync,
                        account});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAllAssignedLicenses", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MsolAccountLicense[] GetAllAssignedLicenses(OrganizationO365Settings settings) {
            object[] results = this.Invoke("GetAllAssignedLicenses", new object[] {
                        settings});
            return ((MsolAccountLicense[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CheckAccountCredentials", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckAccountCredentials(string username, string password) {
            object[] results = this.Invoke("CheckAccountCredentials", new object[] {
                        username,
                        password});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetExchangeOnlineMailBoxes", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials) {
            object[] results = this.Invoke("GetExchangeOnlineMailBoxes", new object[] {
                        credentials});
            return ((ExchangeOnlineMailboxTableItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetExchangeOnlinePublicFolders", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlinePublicFolder[] GetExchangeOnlinePublicFolders(ExchangeOnlineCredentials credentials) {
            object[] results = this.Invoke("GetExchangeOnlinePublicFolders", new object[] {
                        credentials});
            return ((ExchangeOnlinePublicFolder[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetMailboxGeneralInformation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = this.Invoke("GetMailboxGeneralInformation", new object[] {
                        credentials,
                        mailboxName});
            return ((ExchangeOnlineMailboxGeneral)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CreateMailbox", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject CreateMailbox(ExchangeOnlineCredentials credentials, string mailboxName, string password, ExchangeOnlineMailboxShortGeneral generalInformation) {
            object[] results = this.Invoke("CreateMailbox", new object[] {
                        credentials,
                        mailboxName,
                        password,
                        generalInformation});
            return ((ResultObject)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailboxGeneralInformation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxShortGeneral generalInformation) {
            this.Invoke("SetMailboxGeneralInformation", new object[] {
                        credentials,
                        mailboxName,
                        generalInformation});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetMailBoxContactInformation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = this.Invoke("GetMailBoxContactInformation", new object[] {
                        credentials,
                        mailboxName});
            return ((ExchangeOnlineMailboxContactInformation)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailBoxContactInformation", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxContactInformation contactInformation) {
            this.Invoke("SetMailBoxContactInformation", new object[] {
                        credentials,
                        mailboxName,
                        contactInformation});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailBoxCustomAttributes", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailBoxCustomAttributes(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes) {
            this.Invoke("SetMailBoxCustomAttributes", new object[] {
                        credentials,
                        mailboxName,
                        attributes});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetMailBoxMailTip", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineMailboxMailTips GetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName) {
            object[] results = this.Invoke("GetMailBoxMailTip", new object[] {
                        credentials,
                        mailboxName});
            return ((ExchangeOnlineMailboxMailTips)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailBoxMailTip", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMailTips mailtip) {
            this.Invoke("SetMailBoxMailTip", new object[] {
                        credentials,
                        mailboxName,
                        mailtip});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailboxType", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailboxType(string identity, string accountType, ExchangeOnlineCredentials credentials) {
            this.Invoke("SetMailboxType", new object[] {
                        identity,
                        accountType,
                        credentials});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetForwardingAddress", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, ExchangeOnlineCredentials credentials) {
            this.Invoke("SetForwardingAddress", new object[] {
                        accountName,
                        enableForwarding,
                        forwardingAccountName,
                        forwardToBoth,
                        credentials});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetMailboxEmailAddress", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ExchangeOnlineEmailAddress[] GetMailboxEmailAddress(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetMailboxEmailAddress", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineEmailAddress[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailBoxAddresses", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailBoxAddresses(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses) {
            this.Invoke("SetMailBoxAddresses", new object[] {
                        credentials,
                        identity,
                        addresses});
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AddMailBoxAddress", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddMailBoxAddress(ExchangeOnlineCredentials credentials, string identity, string address, ExchangeOnlineRecipientType recipientType) {
            this.Invoke("AddMailBoxAddress", new object[] {
                        credentials,
                        identity,
                        address,
                        recipientType});
        }
    }
}
