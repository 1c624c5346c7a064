namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Providers.Common;
    using TalleRex.Core.Web;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.ResultObjects;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esMicrosoftOnlineServicesSoap", Namespace="http://elvilio/TalleRex/enterpriseserver/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365OfferAddons", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] GetO365OfferAddons(string offerId) {
            object[] results = this.Invoke("GetO365OfferAddons", new object[] {
                        offerId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ExcludeOfferAddonsAndNotAvailableIds" +
            "", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds) {
            object[] results = this.Invoke("ExcludeOfferAddonsAndNotAvailableIds", new object[] {
                        offersIds});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365OfferById", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferById(string offerId) {
            object[] results = this.Invoke("GetO365OfferById", new object[] {
                        offerId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365OfferWithPrerequisiteOffers", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferWithPrerequisiteOffers(string offerId) {
            object[] results = this.Invoke("GetO365OfferWithPrerequisiteOffers", new object[] {
                        offerId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddO365Offer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject AddO365Offer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            object[] results = this.Invoke("AddO365Offer", new object[] {
                        offer});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateO365Offer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UpdateO365Offer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer) {
            object[] results = this.Invoke("UpdateO365Offer", new object[] {
                        offer});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteO365Offer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject DeleteO365Offer(string offerId) {
            object[] results = this.Invoke("DeleteO365Offer", new object[] {
                        offerId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddOrUpdateFullQuotaSubscriptionForAdd" +
            "on", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject AddOrUpdateFullQuotaSubscriptionForAddon(int itemId, string offerIdChain, int quantity) {
            object[] results = this.Invoke("AddOrUpdateFullQuotaSubscriptionForAddon", new object[] {
                        itemId,
                        offerIdChain,
                        quantity});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddO365LicenseToUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject AddO365LicenseToUser(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, bool isUserNew) {
            object[] results = this.Invoke("AddO365LicenseToUser", new object[] {
                        license,
                        isUserNew});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddO365LicenseToUsers", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResultItem[] AddO365LicenseToUsers(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds, UserInfo selectedUser) {
            object[] results = this.Invoke("AddO365LicenseToUsers", new object[] {
                        license,
                        accountIds,
                        selectedUser});
            return ((TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResultItem[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunAssignO365LicenseTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunAssignO365LicenseTask(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense license, int[] accountIds, UserInfo selectedUser) {
            object[] results = this.Invoke("RunAssignO365LicenseTask", new object[] {
                        itemId,
                        license,
                        accountIds,
                        selectedUser});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunChangeO365ServicePlansTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunChangeO365ServicePlansTask(int itemId, string[] actionsData) {
            object[] results = this.Invoke("RunChangeO365ServicePlansTask", new object[] {
                        itemId,
                        actionsData});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunSyncUsersWithO365Task", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus) {
            object[] results = this.Invoke("RunSyncUsersWithO365Task", new object[] {
                        itemId,
                        accountIds,
                        syncStatus});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserO365Licenses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUserO365Licenses(int itemId, int accountId, bool useExtraData, bool withFullOfferPath) {
            object[] results = this.Invoke("GetUserO365Licenses", new object[] {
                        itemId,
                        accountId,
                        useExtraData,
                        withFullOfferPath});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteUserO365License", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject DeleteUserO365License(int itemId, int licenseId) {
            object[] results = this.Invoke("DeleteUserO365License", new object[] {
                        itemId,
                        licenseId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateO365UserAttributes", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UpdateO365UserAttributes(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, int itemId, int accountId, string managerAccountName) {
            object[] results = this.Invoke("UpdateO365UserAttributes", new object[] {
                        orgUser,
                        itemId,
                        accountId,
                        managerAccountName});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateAzureADUserMobilePhone", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone) {
            object[] results = this.Invoke("UpdateAzureADUserMobilePhone", new object[] {
                        itemId,
                        accountId,
                        mobilePhone});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeUserO365License", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject ChangeUserO365License(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense licenseToAdd, int licenseToRemoveId) {
            object[] results = this.Invoke("ChangeUserO365License", new object[] {
                        licenseToAdd,
                        licenseToRemoveId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/StartSetFullQuotaTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void StartSetFullQuotaTask(int packageId) {
            this.Invoke("StartSetFullQuotaTask", new object[] {
                        packageId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateUserO365Licenses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UpdateUserO365Licenses(int itemId, int accountId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses) {
            object[] results = this.Invoke("UpdateUserO365Licenses", new object[] {
                        itemId,
                        accountId,
                        licenses});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SyncUserO365Licenses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SyncUserO365Licenses(int itemId, int accountId) {
            object[] results = this.Invoke("SyncUserO365Licenses", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetLocalO365UserLicenses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetLocalO365UserLicenses(int itemId, int accountId) {
            object[] results = this.Invoke("GetLocalO365UserLicenses", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRemoteO365UserLicenses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetRemoteO365UserLicenses(int itemId, int accountId) {
            object[] results = this.Invoke("GetRemoteO365UserLicenses", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRemoteO365UserLicensesByUpn", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetRemoteO365UserLicensesByUpn(int itemId, string userPrincipalName) {
            object[] results = this.Invoke("GetRemoteO365UserLicensesByUpn", new object[] {
                        itemId,
                        userPrincipalName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetUserO365Roles", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetUserO365Roles(int itemId, int accountId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles roles) {
            this.Invoke("SetUserO365Roles", new object[] {
                        itemId,
                        accountId,
                        roles});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserO365Roles", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles GetUserO365Roles(int itemId, int accountId) {
            object[] results = this.Invoke("GetUserO365Roles", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SyncUserO365Roles", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRolesResult SyncUserO365Roles(int itemId, int accountId) {
            object[] results = this.Invoke("SyncUserO365Roles", new object[] {
                        itemId,
                        accountId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRolesResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365UsersForImport", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.ExchangeAccount[] GetO365UsersForImport(int itemId) {
            object[] results = this.Invoke("GetO365UsersForImport", new object[] {
                        itemId});
            return ((TalleRex.Providers.HostedSolution.ExchangeAccount[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365Users", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetO365Users(int itemId, string tenantId) {
            object[] results = this.Invoke("GetO365Users", new object[] {
                        itemId,
                        tenantId});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetO365GroupsForImport", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[] GetO365GroupsForImport(int itemId) {
            object[] results = this.Invoke("GetO365GroupsForImport", new object[] {
                        itemId});
            return ((TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ImportO365Users", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ResultObjects.IntResult ImportO365Users(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser) {
            object[] results = this.Invoke("ImportO365Users", new object[] {
                        itemId,
                        accounts,
                        locationId,
                        serviceLevelId,
                        selectedUser});
            return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunImportAADUsersTask", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunImportAADUsersTask(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts, int locationId, int serviceLevelId, UserInfo selectedUser) {
            object[] results = this.Invoke("RunImportAADUsersTask", new object[] {
                        itemId,
                        accounts,
                        locationId,
                        serviceLevelId,
                        selectedUser});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ImportO365Groups", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ResultObjects.IntResult ImportO365Groups(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts, int locationId) {
            object[] results = this.Invoke("ImportO365Groups", new object[] {
                        itemId,
                        accounts,
                        locationId});
            return ((TalleRex.Providers.ResultObjects.IntResult)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SyncGroupWithO365", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject SyncGroupWithO365(int itemId, int accountId, TalleRex.Providers.HostedSolution.ExchangeAccount[] usersToDelete) {
            object[] results = this.Invoke("SyncGroupWithO365", new object[] {
                        itemId,
                        accountId,
                        usersToDelete});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }
    }
}
