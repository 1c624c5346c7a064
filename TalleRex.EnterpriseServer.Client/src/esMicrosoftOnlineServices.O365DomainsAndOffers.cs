/*
 * Client-side SOAP calls to the enterprise server for Azure alert templates, Office 365 customers,
 * profiles, domains and DNS verification, account sync and passwords, partner type, reseller
 * contracts, and Azure and Office 365 offers. Each public method packs its parameters, in
 * declaration order, into an object array and passes it to the inherited Invoke under a name equal
 * to its own method name. No method checks, trims or converts an argument first. Every method
 * except DeleteAzureAlertTemplate reads the first element of the array Invoke returns and casts it
 * to its declared return type. The methods keep no state of their own, so this code imposes no
 * call order.
 */
namespace TalleRex.EnterpriseServer
{
    using TalleRex.Core.Web;
    using TalleRex.Providers;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.DNS;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.ResultObjects;
    using TalleRex.EnterpriseServer;
    using TalleRex.EnterpriseServer.Base.Azure;
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {
        /// <summary>
        /// The SoapDocumentMethod attribute on each method here uses literal use and wrapped
        /// parameter style, so the request body is one element named after the operation, with each
        /// parameter as a child element in the shared request namespace. This is the only method
        /// here with a void return: nothing Invoke returns is read, so callers get no result object
        /// to inspect.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteAzureAlertTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteAzureAlertTemplate(int userId, int id) {
            // Both arguments are int, so the compiler cannot catch them swapped at a call site;
            // userId must come first and the template id second.
            this.Invoke("DeleteAzureAlertTemplate", new object[] {
                        userId,
                        id});
        }
        
        /// <summary>
        /// The name is forwarded exactly as given; a null or differently cased string goes into the
        /// argument array unchanged.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureAlertTemplateByName", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AlertTemplate GetAzureAlertTemplateByName(int userId, string name) {
            object[] results = this.Invoke("GetAzureAlertTemplateByName", new object[] {
                        userId,
                        name});
            // The cast throws InvalidCastException if the first result element is some other type;
            // the same holds for every cast of results[0] below.
            return ((AlertTemplate)(results[0]));
        }
        
        /// <summary>
        /// Unlike the delete and by-name lookups above, this and the next two template getters take
        /// only the template id, with no userId.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureActivityLogAlertTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ActivityLogAlertTemplate GetAzureActivityLogAlertTemplate(int id) {
            // The single id is boxed into a one-element array.
            object[] results = this.Invoke("GetAzureActivityLogAlertTemplate", new object[] {
                        id});
            return ((ActivityLogAlertTemplate)(results[0]));
        }
        
        /// <summary>
        /// Same shape as the activity-log getter: one int id in, one template object out, told
        /// apart only by the operation name string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureMetricAlertTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MetricAlertTemplate GetAzureMetricAlertTemplate(int id) {
            object[] results = this.Invoke("GetAzureMetricAlertTemplate", new object[] {
                        id});
            return ((MetricAlertTemplate)(results[0]));
        }
        
        /// <summary>
        /// A third getter with the same one-int shape; calling the wrong one of the three still
        /// compiles, so the operation name is the only thing that separates them.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureLogAlertActionTemplate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LogAlertActionTemplate GetAzureLogAlertActionTemplate(int id) {
            object[] results = this.Invoke("GetAzureLogAlertActionTemplate", new object[] {
                        id});
            return ((LogAlertActionTemplate)(results[0]));
        }
        
        /// <summary>
        /// Seven values are forwarded in order, and none is validated here. For example, startRow
        /// 20 and maximumRows 10 are sent as exactly 20 and 10; zero, negative or null filter and
        /// sort values also pass through untouched.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureAlertTemplatesPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AzureAlertTemplatesPaged GetAzureAlertTemplatesPaged(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            // The array order must track the parameter list: userId, itemId, the three strings,
            // then the two paging ints.
            object[] results = this.Invoke("GetAzureAlertTemplatesPaged", new object[] {
                        userId,
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((AzureAlertTemplatesPaged)(results[0]));
        }
        
        /// <summary>
        /// The partner type is keyed only by the user, with no item id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCloudSolutionPartnerType", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId) {
            object[] results = this.Invoke("GetCloudSolutionPartnerType", new object[] {
                        userId});
            return ((CloudSolutionPartnerType)(results[0]));
        }
        
        /// <summary>
        /// Guid is a struct, so tenantId can never be null here; any Guid value is sent as given.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/O365CustomerExist", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public BoolResult O365CustomerExist(int itemId, System.Guid tenantId) {
            object[] results = this.Invoke("O365CustomerExist", new object[] {
                        itemId,
                        tenantId});
            return ((BoolResult)(results[0]));
        }
        
        /// <summary>
        /// The parameter type has the same name as this method. In a parameter's type position, C#
        /// resolves the name to a type and not to the method, so it binds to the O365CreateCustomer
        /// type from the imported namespaces.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/O365CreateCustomer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365CustomerCreateResult O365CreateCustomer(int itemId, O365CreateCustomer profile) {
            // The profile object is placed in the array by reference, next to itemId.
            object[] results = this.Invoke("O365CreateCustomer", new object[] {
                        itemId,
                        profile});
            return ((O365CustomerCreateResult)(results[0]));
        }
        
        /// <summary>
        /// Three arguments, in the order item, tenant, then profile; the result is the general
        /// ResultObject and not a profile.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/O365UpdateProfile", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject O365UpdateProfile(int itemId, System.Guid tenantId, O365Profile profile) {
            object[] results = this.Invoke("O365UpdateProfile", new object[] {
                        itemId,
                        tenantId,
                        profile});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Takes the same (itemId, tenantId) pair as O365CustomerExist but returns a ProfileResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/O365GetProfileByTenantId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProfileResult O365GetProfileByTenantId(int itemId, System.Guid tenantId) {
            object[] results = this.Invoke("O365GetProfileByTenantId", new object[] {
                        itemId,
                        tenantId});
            return ((ProfileResult)(results[0]));
        }
        
        /// <summary>
        /// AddO365Domain returns the result wrapper O365DomainInfoResult, while GetO365Domain below
        /// returns a bare O365DomainInfo; callers handle the two shapes differently.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddO365Domain", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365DomainInfoResult AddO365Domain(int itemId, int domainId) {
            object[] results = this.Invoke("AddO365Domain", new object[] {
                        itemId,
                        domainId});
            return ((O365DomainInfoResult)(results[0]));
        }
        
        /// <summary>
        /// The domain type value goes third, after the two int ids.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ChangeO365DomainType", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type) {
            object[] results = this.Invoke("ChangeO365DomainType", new object[] {
                        itemId,
                        domainId,
                        type});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Same (itemId, domainId) argument shape as the add, verify, auto-verify and remove calls;
        /// only the operation name decides which one runs.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetO365Domain", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365DomainInfo GetO365Domain(int itemId, int domainId) {
            object[] results = this.Invoke("GetO365Domain", new object[] {
                        itemId,
                        domainId});
            return ((O365DomainInfo)(results[0]));
        }
        
        /// <summary>
        /// The array cast succeeds only if the element is a DnsRecord array, or an array of a type
        /// derived from DnsRecord. An object array holding DnsRecord items still throws
        /// InvalidCastException.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetO365DomainDnsRecords", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DnsRecord[] GetO365DomainDnsRecords(int itemId, int domainId) {
            object[] results = this.Invoke("GetO365DomainDnsRecords", new object[] {
                        itemId,
                        domainId});
            return ((DnsRecord[])(results[0]));
        }
        
        /// <summary>
        /// Returns the verification DNS data as its own object, apart from the general record list
        /// above.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetO365DomainVerificationDns", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId) {
            object[] results = this.Invoke("GetO365DomainVerificationDns", new object[] {
                        itemId,
                        domainId});
            return ((O365DomainVerificationDns)(results[0]));
        }
        
        /// <summary>
        /// Manual verification; AutoVerifyO365Domain further down takes the same two ids and
        /// returns the same ResultObject type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/VerifyO365Domain", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject VerifyO365Domain(int itemId, int domainId) {
            object[] results = this.Invoke("VerifyO365Domain", new object[] {
                        itemId,
                        domainId});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// The bool is boxed as the third element; both true and false go through the same call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetUserSynchronizationWithO365", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus) {
            object[] results = this.Invoke("SetUserSynchronizationWithO365", new object[] {
                        itemId,
                        accountId,
                        syncStatus});
            return ((IntResult)(results[0]));
        }
        
        /// <summary>
        /// Takes the same item and account pair as the sync call above, but with no flag, and also
        /// returns IntResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/RecreateO365Account", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public IntResult RecreateO365Account(int itemId, int accountId) {
            object[] results = this.Invoke("RecreateO365Account", new object[] {
                        itemId,
                        accountId});
            return ((IntResult)(results[0]));
        }
        
        /// <summary>
        /// Takes only itemId and returns the general ResultObject, unlike the registration call
        /// below, which returns its own result type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/RegenerateO365ApiClientCredential", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject RegenerateO365ApiClientCredential(int itemId) {
            object[] results = this.Invoke("RegenerateO365ApiClientCredential", new object[] {
                        itemId});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Same single-int input as the regeneration call; the two differ only by operation name
        /// and return type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/O365RegisterNewApiClient", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365RegisterNewApiClientResult O365RegisterNewApiClient(int itemId) {
            object[] results = this.Invoke("O365RegisterNewApiClient", new object[] {
                        itemId});
            return ((O365RegisterNewApiClientResult)(results[0]));
        }
        
        /// <summary>
        /// Forwards the same (itemId, domainId) pair as AddO365Domain, so a call site that mixes up
        /// the two still compiles.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/RemoveO365Domain", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject RemoveO365Domain(int itemId, int domainId) {
            object[] results = this.Invoke("RemoveO365Domain", new object[] {
                        itemId,
                        domainId});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// The password string goes into the argument array exactly as received, with no length
        /// check, trimming or encoding here.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetO365UserPassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject SetO365UserPassword(int itemId, int accountId, string password) {
            object[] results = this.Invoke("SetO365UserPassword", new object[] {
                        itemId,
                        accountId,
                        password});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// The only method here keyed by serviceId instead of an item, user or domain id.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/VerifyServiceSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public IntResult VerifyServiceSettings(int serviceId) {
            object[] results = this.Invoke("VerifyServiceSettings", new object[] {
                        serviceId});
            return ((IntResult)(results[0]));
        }
        
        /// <summary>
        /// Takes just the item id; everything else the sync needs is left to the server side of the
        /// call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SyncOrgDomainsWithO365Domains", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject SyncOrgDomainsWithO365Domains(int itemId) {
            object[] results = this.Invoke("SyncOrgDomainsWithO365Domains", new object[] {
                        itemId});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Unlike most methods here, this returns a plain int, not a result object.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/IsO365Domain", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int IsO365Domain(int itemId, int domainId) {
            object[] results = this.Invoke("IsO365Domain", new object[] {
                        itemId,
                        domainId});
            // The cast is an unbox, so a null first element throws NullReferenceException, and a
            // boxed non-int value, even a long, throws InvalidCastException.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Four values in the order itemId, upn, password, isNewCustomer; both strings are
        /// forwarded unchanged and may be null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetO365CustomerPassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject SetO365CustomerPassword(int itemId, string upn, string password, bool isNewCustomer) {
            object[] results = this.Invoke("SetO365CustomerPassword", new object[] {
                        itemId,
                        upn,
                        password,
                        isNewCustomer});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Shares the (itemId, upn, password) prefix of the call above but has no new-customer flag
        /// and uses a different operation name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ChangeTenantAzureAdmin", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject ChangeTenantAzureAdmin(int itemId, string upn, string password) {
            object[] results = this.Invoke("ChangeTenantAzureAdmin", new object[] {
                        itemId,
                        upn,
                        password});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Same argument shape as VerifyO365Domain; only the operation name string separates the
        /// two.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AutoVerifyO365Domain", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject AutoVerifyO365Domain(int itemId, int domainId) {
            object[] results = this.Invoke("AutoVerifyO365Domain", new object[] {
                        itemId,
                        domainId});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// The contracts are keyed by item id alone and come back wrapped in O365ContractsResult.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetResellerFreeContracts", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365ContractsResult GetResellerFreeContracts(int itemId) {
            object[] results = this.Invoke("GetResellerFreeContracts", new object[] {
                        itemId});
            return ((O365ContractsResult)(results[0]));
        }
        
        /// <summary>
        /// One of two parameterless operations here; the other is GetO365Offers at the end.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureOffers", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AzureOffer[] GetAzureOffers() {
            // A zero-length array means no parameters, so the wrapped request element carries no
            // child elements.
            object[] results = this.Invoke("GetAzureOffers", new object[0]);
            // The cast needs the first element to be an AzureOffer array at runtime.
            return ((AzureOffer[])(results[0]));
        }
        
        /// <summary>
        /// The offer id is a string here, unlike the int ids used by every other lookup in this
        /// class.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAzureOfferById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AzureOffer GetAzureOfferById(string offerId) {
            object[] results = this.Invoke("GetAzureOfferById", new object[] {
                        offerId});
            return ((AzureOffer)(results[0]));
        }
        
        /// <summary>
        /// The updated offer goes first and offerIdBefore second; both go through in one request.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateAzureOffer", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject UpdateAzureOffer(AzureOffer offer, string offerIdBefore) {
            // The order of offer and offerIdBefore in the array must match the parameter order.
            object[] results = this.Invoke("UpdateAzureOffer", new object[] {
                        offer,
                        offerIdBefore});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// The whole offer array is sent as a single argument in one call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ImportO365Offers", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ResultObject ImportO365Offers(O365Offer[] offers) {
            // Wrapping offers in a new object array keeps it as one argument. Passing offers
            // directly would also compile, because of array covariance, but each offer would then
            // become a separate argument.
            object[] results = this.Invoke("ImportO365Offers", new object[] {
                        offers});
            return ((ResultObject)(results[0]));
        }
        
        /// <summary>
        /// Parameterless, like GetAzureOffers, and returns the offers as an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetO365Offers", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver/", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public O365Offer[] GetO365Offers() {
            // The empty argument array gives a request with no parameter elements.
            object[] results = this.Invoke("GetO365Offers", new object[0]);
            // The result must be an O365Offer array at runtime, or the cast throws.
            return ((O365Offer[])(results[0]));
        }
    }
}
