namespace TalleRex.EnterpriseServer
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "esMicrosoftOnlineServicesSoap", Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [ToolboxItem(false)]
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract
    {
        public esMicrosoftOnlineServices()
            : base()
        {
            this.Url = "http://localhost/esMicrosoftOnlineServices.asmx";
            this.Configure(null);
        }

        public esMicrosoftOnlineServices(IServiceProxyConfiguration config)
            : base()
        {
            this.Url = "http://localhost/esMicrosoftOnlineServices.asmx";
            this.Configure(config);
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckPublishingOfAzureAlertTemplate", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PublishingResult CheckPublishingOfAzureAlertTemplate(int userId, int itemId, int templateId, bool onlyActiveUsers)
        {
            object[] results = this.Invoke("CheckPublishingOfAzureAlertTemplate", new object[] {
                        userId,
                        itemId,
                        templateId,
                        onlyActiveUsers});
            return ((PublishingResult)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAllAzureResourcesTypesOfTenants", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetAllAzureResourcesTypesOfTenants(int userId, int itemId)
        {
            object[] results = this.Invoke("GetAllAzureResourcesTypesOfTenants", new object[] {
                        userId,
                        itemId});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureTenants", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetAzureTenants(int userId)
        {
            object[] results = this.Invoke("GetAzureTenants", new object[] {
                        userId});
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddOrUpdateAzureActivityLogAlertTemplate", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertTemplate AddOrUpdateAzureActivityLogAlertTemplate(
            int userId,
            int templateId,
            bool enable,
            bool disablingAlertOnCustomerLevel,
            string resourceType,
            string name,
            string description,
            string emailAddresses,
            string category,
            string operationName,
            string eventLevel,
            string status,
            string caller)
        {
            object[] results = this.Invoke("AddOrUpdateAzureActivityLogAlertTemplate", new object[] {
                        userId,
                        templateId,
                        enable,
                        disablingAlertOnCustomerLevel,
                        resourceType,
                        name,
                        description,
                        emailAddresses,
                        category,
                        operationName,
                        eventLevel,
                        status,
                        caller});
            return ((AlertTemplate)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddOrUpdateAzureMetricAlertTemplate", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertTemplate AddOrUpdateAzureMetricAlertTemplate(
            int userId,
            int templateId,
            bool enable,
            bool disablingAlertOnCustomerLevel,
            string resourceType,
            string name,
            string description,
            string emailAddresses,
            int severity,
            string evaluationFrequency,
            string windowSize,
            MetricCriteriaEntity[] metricCriterias)
        {
            object[] results = this.Invoke("AddOrUpdateAzureMetricAlertTemplate", new object[] {
                        userId,
                        templateId,
                        enable,
                        disablingAlertOnCustomerLevel,
                        resourceType,
                        name,
                        description,
                        emailAddresses,
                        severity,
                        evaluationFrequency,
                        windowSize,
                        metricCriterias});
            return ((AlertTemplate)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateOrUpdateAzureAlertRules", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateOrUpdateAzureAlertRules(int itemId, string resourceGroup, string locationForNewResourceGroup, int alertTemplateId)
        {
            this.Invoke("CreateOrUpdateAzureAlertRules", new object[] {
                        itemId,
                        resourceGroup,
                        locationForNewResourceGroup,
                        alertTemplateId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureActivityLogOperations", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ActivityLogOperation[] GetAzureActivityLogOperations(int userId, string resourceType)
        {
            object[] results = this.Invoke("GetAzureActivityLogOperations", new object[] {
                        userId,
                        resourceType});
            return ((ActivityLogOperation[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureMetricDefinitions", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MetricDefinition[] GetAzureMetricDefinitions(int userId, int itemId, string resourceType)
        {
            object[] results = this.Invoke("GetAzureMetricDefinitions", new object[] {
                        userId,
                        itemId,
                        resourceType});
            return ((MetricDefinition[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureSavedSearches", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SavedSearch[] GetAzureSavedSearches(int userId)
        {
            object[] results = this.Invoke("GetAzureSavedSearches", new object[] {
                        userId});
            return ((SavedSearch[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddOrUpdateAzureLogAlertActionTemplate", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertTemplate AddOrUpdateAzureLogAlertActionTemplate(
            int userId,
            int templateId,
            bool enable,
            bool disablingAlertOnCustomerLevel,
            string name,
            string description,
            string emailAddresses,
            string savedSearchQuery,
            string savedSearchId,
            string thresholdOperator,
            int thresholdValue,
            string customEmailSubject,
            string severity,
            int scheduleInterval,
            int scheduleQueryTimeSpan)
        {
            object[] results = this.Invoke("AddOrUpdateAzureLogAlertActionTemplate", new object[] {
                        userId,
                        templateId,
                        enable,
                        disablingAlertOnCustomerLevel,
                        name,
                        description,
                        emailAddresses,
                        savedSearchQuery,
                        savedSearchId,
                        thresholdOperator,
                        thresholdValue,
                        customEmailSubject,
                        severity,
                        scheduleInterval,
                        scheduleQueryTimeSpan});
            return ((AlertTemplate)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCloudAgreementAcceptanceForOrganization", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId)
        {
            object[] results = this.Invoke("GetCloudAgreementAcceptanceForOrganization", new object[] {
                        itemId});
            return ((TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AcceptCloudAgreement", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]
        public byte[] AcceptCloudAgreement(TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement.CloudAgreementAcceptance acceptance)
        {
            object[] results = this.Invoke("AcceptCloudAgreement", new object[] {
                        acceptance});
            return ((byte[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ResetCloudAgreementAcceptance", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ResetCloudAgreementAcceptance(int itemId)
        {
            this.Invoke("ResetCloudAgreementAcceptance", new object[] {
                        itemId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckCustomerAgreementsExistanse", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckCustomerAgreementsExistanse(int itemId)
        {
            object[] results = this.Invoke("CheckCustomerAgreementsExistanse", new object[] {
                        itemId});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SendMSCloudAgreementMessages", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SendMSCloudAgreementMessages(int itemId, string webPortalUrl, string email)
        {
            this.Invoke("SendMSCloudAgreementMessages", new object[] {
                        itemId,
                        webPortalUrl,
                        email});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetGuestUsersPaged", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            object[] results = this.Invoke("GetGuestUsersPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.EnterpriseServer.Base.Azure.GuestUsersPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveGuestUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveGuestUser(int itemId, string userPrincipalName, string objectId)
        {
            this.Invoke("RemoveGuestUser", new object[] {
                        itemId,
                        userPrincipalName,
                        objectId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetGuestUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser GetGuestUser(int itemId, string objectId)
        {
            object[] results = this.Invoke("GetGuestUser", new object[] {
                        itemId,
                        objectId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/InviteGuestUser", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl)
        {
            this.Invoke("InviteGuestUser", new object[] {
                        itemId,
                        emailAddress,
                        inviteMessage,
                        expirationTimeInDays,
                        redirectUrl});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateGuestUserExpirationTime", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays)
        {
            this.Invoke("UpdateGuestUserExpirationTime", new object[] {
                        itemId,
                        objectId,
                        expirationTimeInDays});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetCustomerAzureSubscription", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription GetCustomerAzureSubscription(int itemId)
        {
            object[] results = this.Invoke("GetCustomerAzureSubscription", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateAzureSubscriptionFriendlyName", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
        {
            this.Invoke("UpdateAzureSubscriptionFriendlyName", new object[] {
                        itemId,
                        newFriendlyName});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureADDomainService", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource GetAzureADDomainService(int itemId)
        {
            object[] results = this.Invoke("GetAzureADDomainService", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveAzureADDomainService", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            object[] results = this.Invoke("RemoveAzureADDomainService", new object[] {
                        itemId,
                        removeVirtualNetwotkAndResourceGroup});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureDomainServiceLocations", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureDomainServiceLocations(int itemId)
        {
            object[] results = this.Invoke("GetAzureDomainServiceLocations", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureLocations", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName)
        {
            object[] results = this.Invoke("GetAzureLocations", new object[] {
                        itemId,
                        providerNameSpace,
                        resourceTypeName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureResourceGroups", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[] GetAzureResourceGroups(int itemId)
        {
            object[] results = this.Invoke("GetAzureResourceGroups", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAzureVirtualNetworks", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
        {
            object[] results = this.Invoke("GetAzureVirtualNetworks", new object[] {
                        itemId,
                        resourceGroupName});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunAzureADDomainServiceCreateTask", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            object[] results = this.Invoke("RunAzureADDomainServiceCreateTask", new object[] {
                        itemId,
                        azureLocation,
                        managedDomain,
                        resourceGroupName,
                        virtualNetworkName,
                        virtualNetworkAddressSpace,
                        domainServiceSubnetName,
                        domainServiceSubnetAddressRange,
                        workloadSubnetAddressRange});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RunAzureADDomainServiceRemoveTask", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            object[] results = this.Invoke("RunAzureADDomainServiceRemoveTask", new object[] {
                        itemId,
                        managedDomain,
                        removeVirtualNetwotkAndResourceGroup});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateExchangeAccountAzureObjectId", RequestNamespace = "http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace = "http://elvilio/TalleRex/enterpriseserver/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateExchangeAccountAzureObjectId(int accountId, string azureObjectId)
        {
            this.Invoke("UpdateExchangeAccountAzureObjectId", new object[] {
                        accountId,
                        azureObjectId});
        }
    }
}
