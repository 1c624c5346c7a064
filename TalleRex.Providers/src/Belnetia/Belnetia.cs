namespace TalleRex.Providers.Belnetia {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="BelnetiaSoap", Namespace="http://elvilio/TalleRex/server/")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public class Belnetia : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IBelnetiaContract {
        /// <remarks/>
        public Belnetia() {
            this.Url = "http://localhost/Belnetia.asmx";
            this.Configure((TalleRex.Core.Web.IServiceProxyConfiguration)(null));
        }
        
        public Belnetia(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/Belnetia.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/TestSettings", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void TestSettings(BelnetiaSettings stgs) {
            this.Invoke("TestSettings", new object[] {
                        stgs});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetGSMSite", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public GsmSite GetGSMSite(string siteId) {
            object[] results = this.Invoke("GetGSMSite", new object[] {
                        siteId});
            return ((GsmSite)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetGSMSites", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public GsmSite[] GetGSMSites() {
            object[] results = this.Invoke("GetGSMSites", new object[0]);
            return ((GsmSite[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetGSMSiteAdmins", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GsmAdmin[] GetGSMSiteAdmins(string siteId) {
            object[] results = this.Invoke("GetGSMSiteAdmins", new object[] {
                        siteId});
            return ((GsmAdmin[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ChangeSiteAdminAccessLevel", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ChangeSiteAdminAccessLevel(string siteId, GsmSiteAdminEditEntry[] admins) {
            this.Invoke("ChangeSiteAdminAccessLevel", new object[] {
                        siteId,
                        admins});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateGSMSite", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateGSMSite(GsmSite site) {
            object[] results = this.Invoke("CreateGSMSite", new object[] {
                        site});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EditGSMSite", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EditGSMSite(GsmSite site) {
            this.Invoke("EditGSMSite", new object[] {
                        site});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeactivateGSMSite", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeactivateGSMSite(string siteId) {
            this.Invoke("DeactivateGSMSite", new object[] {
                        siteId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAgentsList", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AgentsList GetAgentsList(int pageSize, int pageNr, int noContactDays, string siteId, bool dispayNoContact, bool displayDeactivated, string filterValue) {
            object[] results = this.Invoke("GetAgentsList", new object[] {
                        pageSize,
                        pageNr,
                        noContactDays,
                        siteId,
                        dispayNoContact,
                        displayDeactivated,
                        filterValue});
            return ((AgentsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeactivateEndpoints", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeactivateEndpoints(string siteId, string[] endpointIDs) {
            this.Invoke("DeactivateEndpoints", new object[] {
                        siteId,
                        endpointIDs});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetGSMSiteAgentDetail", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AgentsList GetGSMSiteAgentDetail(string siteId, string endpointId) {
            object[] results = this.Invoke("GetGSMSiteAgentDetail", new object[] {
                        siteId,
                        endpointId});
            return ((AgentsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetSiteGroups", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteGroupsList GetSiteGroups(string siteId) {
            object[] results = this.Invoke("GetSiteGroups", new object[] {
                        siteId});
            return ((SiteGroupsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/EditSiteGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EditSiteGroup(string siteId, SiteGroup group, int inheritance) {
            this.Invoke("EditSiteGroup", new object[] {
                        siteId,
                        group,
                        inheritance});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateSiteGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateSiteGroup(SiteGroup group, string siteId) {
            this.Invoke("CreateSiteGroup", new object[] {
                        group,
                        siteId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteSiteGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteSiteGroup(string siteId, string groupId) {
            this.Invoke("DeleteSiteGroup", new object[] {
                        siteId,
                        groupId});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetSiteGroup", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteGroupsList GetSiteGroup(string siteId, string groupId) {
            object[] results = this.Invoke("GetSiteGroup", new object[] {
                        siteId,
                        groupId});
            return ((SiteGroupsList)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetGSMSitePolicies", RequestNamespace="http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SitePoliciesList GetGSMSitePolicies(string siteId) {
            object[] results = this.Invoke("GetGSMSitePolicies", new object[] {
                        siteId});
            return ((SitePoliciesList)(results[0]));
        }
        
        public async System.Threading.Tasks.Task TestSettingsAsync(BelnetiaSettings stgs) {
            await this.InvokeTaskAsync("TestSettings", new object[] {
                        stgs});
        }
        
        public async System.Threading.Tasks.Task<GsmSite> GetGSMSiteAsync(string siteId) {
            object[] results = await this.InvokeTaskAsync("GetGSMSite", new object[] {
                        siteId});
            return ((GsmSite)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<GsmSite[]> GetGSMSitesAsync() {
            object[] results = await this.InvokeTaskAsync("GetGSMSites", new object[0]);
            return ((GsmSite[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<GsmAdmin[]> GetGSMSiteAdminsAsync(string siteId) {
            object[] results = await this.InvokeTaskAsync("GetGSMSiteAdmins", new object[] {
                        siteId});
            return ((GsmAdmin[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task ChangeSiteAdminAccessLevelAsync(string siteId, GsmSiteAdminEditEntry[] admins) {
            await this.InvokeTaskAsync("ChangeSiteAdminAccessLevel", new object[] {
                        siteId,
                        admins});
        }
        
        public async System.Threading.Tasks.Task<string> CreateGSMSiteAsync(GsmSite site) {
            object[] results = await this.InvokeTaskAsync("CreateGSMSite", new object[] {
                        site});
            return ((string)(results[0]));
        }
        
        public async System.Threading.Tasks.Task EditGSMSiteAsync(GsmSite site) {
            await this.InvokeTaskAsync("EditGSMSite", new object[] {
                        site});
        }
        
        public async System.Threading.Tasks.Task DeactivateGSMSiteAsync(string siteId) {
            await this.InvokeTaskAsync("DeactivateGSMSite", new object[] {
                        siteId});
        }
        
        public async System.Threading.Tasks.Task<AgentsList> GetAgentsListAsync(int pageSize, int pageNr, int noContactDays, string siteId, bool dispayNoContact, bool displayDeactivated, string filterValue) {
            object[] results = await this.InvokeTaskAsync("GetAgentsList", new object[] {
                        pageSize,
                        pageNr,
                        noContactDays,
                        siteId,
                        dispayNoContact,
                        displayDeactivated,
                        filterValue});
            return ((AgentsList)(results[0]));
        }
        
        public async System.Threading.Tasks.Task DeactivateEndpointsAsync(string siteId, string[] endpointIDs) {
            await this.InvokeTaskAsync("DeactivateEndpoints", new object[] {
                        siteId,
                        endpointIDs});
        }
        
        public async System.Threading.Tasks.Task<AgentsList> GetGSMSiteAgentDetailAsync(string siteId, string endpointId) {
            object[] results = await this.InvokeTaskAsync("GetGSMSiteAgentDetail", new object[] {
                        siteId,
                        endpointId});
            return ((AgentsList)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<SiteGroupsList> GetSiteGroupsAsync(string siteId) {
            object[] results = await this.InvokeTaskAsync("GetSiteGroups", new object[] {
                        siteId});
            return ((SiteGroupsList)(results[0]));
        }
        
        public async System.Threading.Tasks.Task EditSiteGroupAsync(string siteId, SiteGroup group, int inheritance) {
            await this.InvokeTaskAsync("EditSiteGroup", new object[] {
                        siteId,
                        group,
                        inheritance});
        }
        
        public async System.Threading.Tasks.Task CreateSiteGroupAsync(SiteGroup group, string siteId) {
            await this.InvokeTaskAsync("CreateSiteGroup", new object[] {
                        group,
                        siteId});
        }
        
        public async System.Threading.Tasks.Task DeleteSiteGroupAsync(string siteId, string groupId) {
            await this.InvokeTaskAsync("DeleteSiteGroup", new object[] {
                        siteId,
                        groupId});
        }
        
        public async System.Threading.Tasks.Task<SiteGroupsList> GetSiteGroupAsync(string siteId, string groupId) {
            object[] results = await this.InvokeTaskAsync("GetSiteGroup", new object[] {
                        siteId,
                        groupId});
            return ((SiteGroupsList)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<SitePoliciesList> GetGSMSitePoliciesAsync(string siteId) {
            object[] results = await this.InvokeTaskAsync("GetGSMSitePolicies", new object[] {
                        siteId});
            return ((SitePoliciesList)(results[0]));
        }
    }
}
