#pragma warning disable 1591

namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using TalleRex.Core.Web;
    using TalleRex.Providers.Belnetia;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "esBelnetiaSoap", Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ComponentModel.ToolboxItem(false)]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    public class esBelnetia : ServiceProxy, IesBelnetiaContract {
        /// <remarks/>
        public esBelnetia() {
            this.Url = "http://localhost/esBelnetia.asmx";
            Configure(null);
        }
        
        /// <remarks/>
        public esBelnetia(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esBelnetia.asmx";
            Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ImportBelnetiaSitesAllowed", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ImportBelnetiaSitesAllowed(int packageId) {
            object[] results = this.Invoke("ImportBelnetiaSitesAllowed", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/BelnetiaTestSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void BelnetiaTestSettings(int serviceId, BelnetiaSettings settings) {
            this.Invoke("BelnetiaTestSettings", new object[] {
                        serviceId,
                        settings});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBelnetiaGSMSite", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GsmSite GetBelnetiaGSMSite(int packageId, string siteId) {
            object[] results = this.Invoke("GetBelnetiaGSMSite", new object[] {
                        packageId,
                        siteId});
            return ((GsmSite)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAllBelnetiaGSMSites", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GsmSite[] GetAllBelnetiaGSMSites(int packageId) {
            object[] results = this.Invoke("GetAllBelnetiaGSMSites", new object[] {
                        packageId});
            return ((GsmSite[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBelnetiaGSMSitesForImport", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GsmSite[] GetBelnetiaGSMSitesForImport(int packageId) {
            object[] results = this.Invoke("GetBelnetiaGSMSitesForImport", new object[] {
                        packageId});
            return ((GsmSite[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBelnetiaGSMSites", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetBelnetiaGSMSites", new object[] {
                        packageId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((GsmSitesPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBelnetiaGSMSiteAdmins", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId) {
            object[] results = this.Invoke("GetBelnetiaGSMSiteAdmins", new object[] {
                        packageId,
                        siteId});
            return ((GsmAdmin[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ChangeSiteAdminAccessLevel", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ChangeSiteAdminAccessLevel(int packageId, string siteId, GsmSiteAdminEditEntry[] admins) {
            this.Invoke("ChangeSiteAdminAccessLevel", new object[] {
                        packageId,
                        siteId,
                        admins});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateBelnetiaGSMSite", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateBelnetiaGSMSite(int packageId, GsmSite site) {
            object[] results = this.Invoke("CreateBelnetiaGSMSite", new object[] {
                        packageId,
                        site});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/EditBelnetiaGSMSite", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EditBelnetiaGSMSite(int packageId, GsmSite site) {
            this.Invoke("EditBelnetiaGSMSite", new object[] {
                        packageId,
                        site});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeactivateBelnetiaGSMSite", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia) {
            this.Invoke("DeactivateBelnetiaGSMSite", new object[] {
                        packageId,
                        siteId,
                        deactivateOnBelnetia});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ImportBelnetiaSites", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ImportBelnetiaSites(int packageId, GsmSite[] sites) {
            object[] results = this.Invoke("ImportBelnetiaSites", new object[] {
                        packageId,
                        sites});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBelnetiaSeatsAllowedForCustomer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetBelnetiaSeatsAllowedForCustomer(int packageId) {
            object[] results = this.Invoke("GetBelnetiaSeatsAllowedForCustomer", new object[] {
                        packageId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetBelnetiaAgentsBySite", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated) {
            object[] results = this.Invoke("GetBelnetiaAgentsBySite", new object[] {
                        packageId,
                        siteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        pageSize,
                        dispayNoContact,
                        displayDeactivated});
            return ((AgentsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeactivateAgents", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeactivateAgents(int packageId, string siteId, string[] agentIDs) {
            object[] results = this.Invoke("DeactivateAgents", new object[] {
                        packageId,
                        siteId,
                        agentIDs});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetNoContactDaysValue", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetNoContactDaysValue() {
            object[] results = this.Invoke("GetNoContactDaysValue", new object[0]);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetGSMSiteAgentDetails", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId) {
            object[] results = this.Invoke("GetGSMSiteAgentDetails", new object[] {
                        packageId,
                        siteId,
                        agentId});
            return ((AgentsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSiteGroups", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize) {
            object[] results = this.Invoke("GetSiteGroups", new object[] {
                        packageId,
                        siteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        pageSize});
            return ((SiteGroupsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSiteGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId) {
            object[] results = this.Invoke("GetSiteGroup", new object[] {
                        packageId,
                        siteId,
                        groupId});
            return ((SiteGroupsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/EditSiteGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance) {
            this.Invoke("EditSiteGroup", new object[] {
                        packageId,
                        siteId,
                        group,
                        inheritance});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateSiteGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateSiteGroup(int packageId, string siteId, SiteGroup group) {
            this.Invoke("CreateSiteGroup", new object[] {
                        packageId,
                        siteId,
                        group});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteSiteGroup", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteSiteGroup(int packageId, string siteId, string groupId) {
            this.Invoke("DeleteSiteGroup", new object[] {
                        packageId,
                        siteId,
                        groupId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSitePolicies", RequestNamespace="http://elvilio/TalleRex/enterpriseserver/", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SitePoliciesList GetSitePolicies(int packageId, string siteId) {
            object[] results = this.Invoke("GetSitePolicies", new object[] {
                        packageId,
                        siteId});
            return ((SitePoliciesList)(results[0]));
        }
        
        /// <remarks/>
        public async Task<bool> ImportBelnetiaSitesAllowedAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("ImportBelnetiaSitesAllowed", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public async Task BelnetiaTestSettingsAsync(int serviceId, BelnetiaSettings settings) {
            await this.InvokeTaskAsync("BelnetiaTestSettings", new object[] {
                        serviceId,
                        settings});
        }
        
        /// <remarks/>
        public async Task<GsmSite> GetBelnetiaGSMSiteAsync(int packageId, string siteId) {
            object[] results = await this.InvokeTaskAsync("GetBelnetiaGSMSite", new object[] {
                        packageId,
                        siteId});
            return ((GsmSite)(results[0]));
        }
        
        /// <remarks/>
        public async Task<GsmSite[]> GetAllBelnetiaGSMSitesAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetAllBelnetiaGSMSites", new object[] {
                        packageId});
            return ((GsmSite[])(results[0]));
        }
        
        /// <remarks/>
        public async Task<GsmSite[]> GetBelnetiaGSMSitesForImportAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetBelnetiaGSMSitesForImport", new object[] {
                        packageId});
            return ((GsmSite[])(results[0]));
        }
        
        /// <remarks/>
        public async Task<GsmSitesPaged> GetBelnetiaGSMSitesAsync(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await this.InvokeTaskAsync("GetBelnetiaGSMSites", new object[] {
                        packageId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((GsmSitesPaged)(results[0]));
        }
        
        /// <remarks/>
        public async Task<GsmAdmin[]> GetBelnetiaGSMSiteAdminsAsync(int packageId, string siteId) {
            object[] results = await this.InvokeTaskAsync("GetBelnetiaGSMSiteAdmins", new object[] {
                        packageId,
                        siteId});
            return ((GsmAdmin[])(results[0]));
        }
        
        /// <remarks/>
        public async Task ChangeSiteAdminAccessLevelAsync(int packageId, string siteId, GsmSiteAdminEditEntry[] admins) {
            await this.InvokeTaskAsync("ChangeSiteAdminAccessLevel", new object[] {
                        packageId,
                        siteId,
                        admins});
        }
        
        /// <remarks/>
        public async Task<string> CreateBelnetiaGSMSiteAsync(int packageId, GsmSite site) {
            object[] results = await this.InvokeTaskAsync("CreateBelnetiaGSMSite", new object[] {
                        packageId,
                        site});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public async Task EditBelnetiaGSMSiteAsync(int packageId, GsmSite site) {
            await this.InvokeTaskAsync("EditBelnetiaGSMSite", new object[] {
                        packageId,
                        site});
        }
        
        /// <remarks/>
        public async Task DeactivateBelnetiaGSMSiteAsync(int packageId, string siteId, bool deactivateOnBelnetia) {
            await this.InvokeTaskAsync("DeactivateBelnetiaGSMSite", new object[] {
                        packageId,
                        siteId,
                        deactivateOnBelnetia});
        }
        
        /// <remarks/>
        public async Task<int> ImportBelnetiaSitesAsync(int packageId, GsmSite[] sites) {
            object[] results = await this.InvokeTaskAsync("ImportBelnetiaSites", new object[] {
                        packageId,
                        sites});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> GetBelnetiaSeatsAllowedForCustomerAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetBelnetiaSeatsAllowedForCustomer", new object[] {
                        packageId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<AgentsList> GetBelnetiaAgentsBySiteAsync(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated) {
            object[] results = await this.InvokeTaskAsync("GetBelnetiaAgentsBySite", new object[] {
                        packageId,
                        siteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        pageSize,
                        dispayNoContact,
                        displayDeactivated});
            return ((AgentsList)(results[0]));
        }
        
        /// <remarks/>
        public async Task<bool> DeactivateAgentsAsync(int packageId, string siteId, string[] agentIDs) {
            object[] results = await this.InvokeTaskAsync("DeactivateAgents", new object[] {
                        packageId,
                        siteId,
                        agentIDs});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public async Task<int> GetNoContactDaysValueAsync() {
            object[] results = await this.InvokeTaskAsync("GetNoContactDaysValue", new object[0]);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async Task<AgentsList> GetGSMSiteAgentDetailsAsync(int packageId, string siteId, string agentId) {
            object[] results = await this.InvokeTaskAsync("GetGSMSiteAgentDetails", new object[] {
                        packageId,
                        siteId,
                        agentId});
            return ((AgentsList)(results[0]));
        }
        
        /// <remarks/>
        public async Task<SiteGroupsList> GetSiteGroupsAsync(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize) {
            object[] results = await this.InvokeTaskAsync("GetSiteGroups", new object[] {
                        packageId,
                        siteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        pageSize});
            return ((SiteGroupsList)(results[0]));
        }
        
        /// <remarks/>
        public async Task<SiteGroupsList> GetSiteGroupAsync(int packageId, string siteId, string groupId) {
            object[] results = await this.InvokeTaskAsync("GetSiteGroup", new object[] {
                        packageId,
                        siteId,
                        groupId});
            return ((SiteGroupsList)(results[0]));
        }
        
        /// <remarks/>
        public async Task EditSiteGroupAsync(int packageId, string siteId, SiteGroup group, int inheritance) {
            await this.InvokeTaskAsync("EditSiteGroup", new object[] {
                        packageId,
                        siteId,
                        group,
                        inheritance});
        }
        
        /// <remarks/>
        public async Task CreateSiteGroupAsync(int packageId, string siteId, SiteGroup group) {
            await this.InvokeTaskAsync("CreateSiteGroup", new object[] {
                        packageId,
                        siteId,
                        group});
        }
        
        /// <remarks/>
        public async Task DeleteSiteGroupAsync(int packageId, string siteId, string groupId) {
            await this.InvokeTaskAsync("DeleteSiteGroup", new object[] {
                        packageId,
                        siteId,
                        groupId});
        }
        
        /// <remarks/>
        public async Task<SitePoliciesList> GetSitePoliciesAsync(int packageId, string siteId) {
            object[] results = await this.InvokeTaskAsync("GetSitePolicies", new object[] {
                        packageId,
                        siteId});
            return ((SitePoliciesList)(results[0]));
        }
    }
}

#pragma warning restore 1591
