#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esSharePointOnlineSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [SecurityPolicy("ServerPolicy")]
    public class esSharePointOnline : TalleRex.Core.Web.ServiceProxy, IesSharePointOnlineContract {
        
        public esSharePointOnline() {
            this.Url = "http://localhost/esSharePointOnline.asmx";    
            this.Configure(null);
        }
        
        public esSharePointOnline(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esSharePointOnline.asmx";            
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CheckAccessToDefaultSite", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckAccessToDefaultSite(int itemId) {
            object[] results = this.Invoke("CheckAccessToDefaultSite", new object[] {
                        itemId});
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSharePointOnlineSiteCollectionsPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetSharePointOnlineSiteCollectionsPaged", new object[] {
                        packageId,
                        organizationId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollectionListPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSharePointOnlineSiteCollection", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection GetSharePointOnlineSiteCollection(int itemId, int siteId) {
            object[] results = this.Invoke("GetSharePointOnlineSiteCollection", new object[] {
                        itemId,
                        siteId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddSharePointOnlineSiteCollection", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddSharePointOnlineSiteCollection(int itemId, TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps) {
            object[] results = this.Invoke("AddSharePointOnlineSiteCollection", new object[] {
                        itemId,
                        siteProps});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/RemoveSharePointOnlineSiteCollection", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RemoveSharePointOnlineSiteCollection(int itemId, TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps) {
            object[] results = this.Invoke("RemoveSharePointOnlineSiteCollection", new object[] {
                        itemId,
                        siteProps});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCompanyAdministrators", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[] GetCompanyAdministrators(int itemId) {
            object[] results = this.Invoke("GetCompanyAdministrators", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSharePointOnlineSupportedLanguages", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int[] GetSharePointOnlineSupportedLanguages(int itemId) {
            object[] results = this.Invoke("GetSharePointOnlineSupportedLanguages", new object[] {
                        itemId});
            return ((int[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAllSharePointOnlineSiteCollections", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId) {
            object[] results = this.Invoke("GetAllSharePointOnlineSiteCollections", new object[] {
                        itemId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetSharePpointOnlineStorageSettings", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetSharePpointOnlineStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections) {
            object[] results = this.Invoke("SetSharePpointOnlineStorageSettings", new object[] {
                        itemId,
                        maxStorage,
                        warningStorage,
                        applyToSiteCollections});
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetSharePointOnlineSitesDiskSpace", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpace(int itemId, out int errorCode) {
            object[] results = this.Invoke("GetSharePointOnlineSitesDiskSpace", new object[] {
                        itemId});
            errorCode = ((int)(results[1]));
            return ((TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateQuotas", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateQuotas(int itemId, int siteCollectionId, int maxStorage, int warningStorage) {
            this.Invoke("UpdateQuotas", new object[] {
                        itemId,
                        siteCollectionId,
                        maxStorage,
                        warningStorage});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAvailableUsage", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public double GetAvailableUsage(int itemId) {
            object[] results = this.Invoke("GetAvailableUsage", new object[] {
                        itemId});
            return ((double)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetTenantStorageQuota", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public double GetTenantStorageQuota(int itemId) {
            object[] results = this.Invoke("GetTenantStorageQuota", new object[] {
                        itemId});
            return ((double)(results[0]));
        }

        public async System.Threading.Tasks.Task<bool> CheckAccessToDefaultSiteAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "CheckAccessToDefaultSite", 
                new object[] { itemId });
            return (bool)results[0];
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollectionListPaged> GetSharePointOnlineSiteCollectionsPagedAsync(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await this.InvokeTaskAsync(
                "GetSharePointOnlineSiteCollectionsPaged", 
                new object[] { packageId, organizationId, filterColumn, filterValue, sortColumn, startRow, maximumRows });
            return (TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollectionListPaged)results[0];
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection> GetSharePointOnlineSiteCollectionAsync(int itemId, int siteId) {
            object[] results = await this.InvokeTaskAsync(
                "GetSharePointOnlineSiteCollection", 
                new object[] { itemId, siteId });
            return (TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection)results[0];
        }

        public async System.Threading.Tasks.Task<int> AddSharePointOnlineSiteCollectionAsync(int itemId, TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps) {
            object[] results = await this.InvokeTaskAsync(
                "AddSharePointOnlineSiteCollection", 
                new object[] { itemId, siteProps });
            return (int)results[0];
        }

        public async System.Threading.Tasks.Task<int> RemoveSharePointOnlineSiteCollectionAsync(int itemId, TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps) {
            object[] results = await this.InvokeTaskAsync(
                "RemoveSharePointOnlineSiteCollection", 
                new object[] { itemId, siteProps });
            return (int)results[0];
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[]> GetCompanyAdministratorsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "GetCompanyAdministrators", 
                new object[] { itemId });
            return (TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[])results[0];
        }

        public async System.Threading.Tasks.Task<int[]> GetSharePointOnlineSupportedLanguagesAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "GetSharePointOnlineSupportedLanguages", 
                new object[] { itemId });
            return (int[])results[0];
        }

        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection[]> GetAllSharePointOnlineSiteCollectionsAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "GetAllSharePointOnlineSiteCollections", 
                new object[] { itemId });
            return (TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection[])results[0];
        }

        public async System.Threading.Tasks.Task<int> SetSharePpointOnlineStorageSettingsAsync(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections) {
            object[] results = await this.InvokeTaskAsync(
                "SetSharePpointOnlineStorageSettings", 
                new object[] { itemId, maxStorage, warningStorage, applyToSiteCollections });
            return (int)results[0];
        }

        public async System.Threading.Tasks.Task<GetSharePointOnlineSitesDiskSpaceResult> GetSharePointOnlineSitesDiskSpaceAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "GetSharePointOnlineSitesDiskSpace", 
                new object[] { itemId });
            return new GetSharePointOnlineSitesDiskSpaceResult {
                    Result = (TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[])results[0],
                    errorCode = (int)results[1]
                };
        }

        public async System.Threading.Tasks.Task UpdateQuotasAsync(int itemId, int siteCollectionId, int maxStorage, int warningStorage) {
            await this.InvokeTaskAsync(
                "UpdateQuotas", 
                new object[] { itemId, siteCollectionId, maxStorage, warningStorage });
        }

        public async System.Threading.Tasks.Task<double> GetAvailableUsageAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "GetAvailableUsage", 
                new object[] { itemId });
            return (double)results[0];
        }

        public async System.Threading.Tasks.Task<double> GetTenantStorageQuotaAsync(int itemId) {
            object[] results = await this.InvokeTaskAsync(
                "GetTenantStorageQuota", 
                new object[] { itemId });
            return (double)results[0];
        }

        public struct GetSharePointOnlineSitesDiskSpaceResult {
            
            public TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[] Result;
            
            public int errorCode;
        }
    }
}

#pragma warning restore 1591
