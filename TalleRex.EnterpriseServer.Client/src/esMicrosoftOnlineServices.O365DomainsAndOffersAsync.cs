using System;
using System.Diagnostics;
using System.ComponentModel;
using TalleRex.Core.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;


namespace TalleRex.EnterpriseServer {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esMicrosoftOnlineServicesSoap", Namespace="http://elvilio/TalleRex/enterpriseserver/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class esMicrosoftOnlineServices : TalleRex.Core.Web.ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.AzureAlertTemplatesPaged> GetAzureAlertTemplatesPagedAsync(int userId, int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Azure.AzureAlertTemplatesPaged>("GetAzureAlertTemplatesPaged", new object[] {
                        userId,
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
        }

        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.CloudSolutionPartnerType> GetCloudSolutionPartnerTypeAsync(int userId) {
            return base.InvokeAsync<TalleRex.EnterpriseServer.Base.Azure.CloudSolutionPartnerType>("GetCloudSolutionPartnerType", new object[] {
                        userId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<BoolResult> O365CustomerExistAsync(int itemId, System.Guid tenantId) {
            return base.InvokeAsync<BoolResult>("O365CustomerExist", new object[] {
                        itemId,
                        tenantId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365CustomerCreateResult> O365CreateCustomerAsync(int itemId, O365CreateCustomer profile) {
            return base.InvokeAsync<O365CustomerCreateResult>("O365CreateCustomer", new object[] {
                        itemId,
                        profile});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> O365UpdateProfileAsync(int itemId, System.Guid tenantId, O365Profile profile) {
            return base.InvokeAsync<ResultObject>("O365UpdateProfile", new object[] {
                        itemId,
                        tenantId,
                        profile});
        }

        public System.Threading.Tasks.Task<ProfileResult> O365GetProfileByTenantIdAsync(int itemId, System.Guid tenantId) {
            return base.InvokeAsync<ProfileResult>("O365GetProfileByTenantId", new object[] {
                        itemId,
                        tenantId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365DomainInfoResult> AddO365DomainAsync(int itemId, int domainId) {
            return base.InvokeAsync<O365DomainInfoResult>("AddO365Domain", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> ChangeO365DomainTypeAsync(int itemId, int domainId, TalleRex.Providers.MicrosoftOnlineServices.MosDomainTypes type) {
            return base.InvokeAsync<ResultObject>("ChangeO365DomainType", new object[] {
                        itemId,
                        domainId,
                        type});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365DomainInfo> GetO365DomainAsync(int itemId, int domainId) {
            return base.InvokeAsync<O365DomainInfo>("GetO365Domain", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.DNS.DnsRecord[]> GetO365DomainDnsRecordsAsync(int itemId, int domainId) {
            return base.InvokeAsync<TalleRex.Providers.DNS.DnsRecord[]>("GetO365DomainDnsRecords", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365DomainVerificationDns> GetO365DomainVerificationDnsAsync(int itemId, int domainId) {
            return base.InvokeAsync<O365DomainVerificationDns>("GetO365DomainVerificationDns", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> VerifyO365DomainAsync(int itemId, int domainId) {
            return base.InvokeAsync<ResultObject>("VerifyO365Domain", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> SetUserSynchronizationWithO365Async(int itemId, int accountId, bool syncStatus) {
            return base.InvokeAsync<TalleRex.Providers.ResultObjects.IntResult>("SetUserSynchronizationWithO365", new object[] {
                        itemId,
                        accountId,
                        syncStatus});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> RecreateO365AccountAsync(int itemId, int accountId) {
            return base.InvokeAsync<TalleRex.Providers.ResultObjects.IntResult>("RecreateO365Account", new object[] {
                        itemId,
                        accountId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> RegenerateO365ApiClientCredentialAsync(int itemId) {
            return base.InvokeAsync<ResultObject>("RegenerateO365ApiClientCredential", new object[] {
                        itemId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365RegisterNewApiClientResult> O365RegisterNewApiClientAsync(int itemId) {
            return base.InvokeAsync<O365RegisterNewApiClientResult>("O365RegisterNewApiClient", new object[] {
                        itemId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> RemoveO365DomainAsync(int itemId, int domainId) {
            return base.InvokeAsync<ResultObject>("RemoveO365Domain", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> SetO365UserPasswordAsync(int itemId, int accountId, string password) {
            return base.InvokeAsync<ResultObject>("SetO365UserPassword", new object[] {
                        itemId,
                        accountId,
                        password});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<TalleRex.Providers.ResultObjects.IntResult> VerifyServiceSettingsAsync(int serviceId) {
            return base.InvokeAsync<TalleRex.Providers.ResultObjects.IntResult>("VerifyServiceSettings", new object[] {
                        serviceId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> SyncOrgDomainsWithO365DomainsAsync(int itemId) {
            return base.InvokeAsync<ResultObject>("SyncOrgDomainsWithO365Domains", new object[] {
                        itemId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<int> IsO365DomainAsync(int itemId, int domainId) {
            return base.InvokeAsync<int>("IsO365Domain", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> SetO365CustomerPasswordAsync(int itemId, string upn, string password, bool isNewCustomer) {
            return base.InvokeAsync<ResultObject>("SetO365CustomerPassword", new object[] {
                        itemId,
                        upn,
                        password,
                        isNewCustomer});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> ChangeTenantAzureAdminAsync(int itemId, string upn, string password) {
            return base.InvokeAsync<ResultObject>("ChangeTenantAzureAdmin", new object[] {
                        itemId,
                        upn,
                        password});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> AutoVerifyO365DomainAsync(int itemId, int domainId) {
            return base.InvokeAsync<ResultObject>("AutoVerifyO365Domain", new object[] {
                        itemId,
                        domainId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365ContractsResult> GetResellerFreeContractsAsync(int itemId) {
            return base.InvokeAsync<O365ContractsResult>("GetResellerFreeContracts", new object[] {
                        itemId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<AzureOffer[]> GetAzureOffersAsync() {
            return base.InvokeAsync<AzureOffer[]>("GetAzureOffers", new object[0]);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<AzureOffer> GetAzureOfferByIdAsync(string offerId) {
            return base.InvokeAsync<AzureOffer>("GetAzureOfferById", new object[] {
                        offerId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> UpdateAzureOfferAsync(AzureOffer offer, string offerIdBefore) {
            return base.InvokeAsync<ResultObject>("UpdateAzureOffer", new object[] {
                        offer,
                        offerIdBefore});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<ResultObject> ImportO365OffersAsync(O365Offer[] offers) {
            return base.InvokeAsync<ResultObject>("ImportO365Offers", new object[] {
                        offers});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365Offer[]> GetO365OffersAsync() {
            return base.InvokeAsync<O365Offer[]>("GetO365Offers", new object[0]);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<O365Offer[]> GetO365OfferAddonsAsync(string offerId) {
            return base.InvokeAsync<O365Offer[]>("GetO365OfferAddons", new object[] {
                        offerId});
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<string[]> ExcludeOfferAddonsAndNotAvailableIdsAsync(string[] offersIds) {
            return base.InvokeAsync<string[]>("ExcludeOfferAddonsAndNotAvailableIds", new object[] {
                        offersIds});
        }
    }
}
