namespace TalleRex.EnterpriseServer {
    using TalleRex.Core.Web;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [SecurityPolicyAttribute("ServerPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esTaggedItemsSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    public class esTaggedItems : ServiceProxy, IesTaggedItemsContract {
        /// <remarks/>
        public esTaggedItems() {
            this.Url = "http://localhost/esTaggedItems.asmx";
            this.Configure(null);
        }
        public esTaggedItems(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esTaggedItems.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(int linkedItemId, int tagType, int tagTypeId) {
            object[] results = this.Invoke("GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId", new object[] {
                        linkedItemId,
                        tagType,
                        tagTypeId});
            return ((TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetTaggedItemModel", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItemModel GetTaggedItemModel(int linkedItemId, int tagType, int tagTypeId) {
            object[] results = this.Invoke("GetTaggedItemModel", new object[] {
                        linkedItemId,
                        tagType,
                        tagTypeId});
            return ((TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItemModel)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteTaggedItemsByLinkedItemIdAndLinkedI" +
            "temType", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType) {
            this.Invoke("DeleteTaggedItemsByLinkedItemIdAndLinkedItemType", new object[] {
                        linkedItemId,
                        linkedItemType});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddTaggedItem", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, System.DateTime createdDate, string tagTypeName) {
            this.Invoke("AddTaggedItem", new object[] {
                        userId,
                        tagType,
                        tagTypeId,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        tagTypeName});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetTagsDataByLinkedTypeAndTagType", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] GetTagsDataByLinkedTypeAndTagType(TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, bool isServerAdmin, int userId, bool loadForOrganization, int itemId) {
            object[] results = this.Invoke("GetTagsDataByLinkedTypeAndTagType", new object[] {
                        linkedItemType,
                        tagType,
                        isServerAdmin,
                        userId,
                        loadForOrganization,
                        itemId});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetTaggedItemsByLinkedItemIdAndLinkedI" +
            "temType", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem[] GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType) {
            object[] results = this.Invoke("GetTaggedItemsByLinkedItemIdAndLinkedItemType", new object[] {
                        linkedItemId,
                        linkedItemType});
            return ((TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem[])(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddTaggedItemIfNotExists", RequestNamespace = "http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace = "http://smbsaas/TalleRex/enterpriseserver", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddTaggedItemIfNotExists(int userId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string tagTypeName) {
            this.Invoke("AddTaggedItemIfNotExists", new object[] {
                        userId,
                        tagType,
                        tagTypeId,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        tagTypeName});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteTaggedItems", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteTaggedItems(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId) {
            this.Invoke("DeleteTaggedItems", new object[] {
                        tagType,
                        tagTypeId,
                        linkedItemType,
                        linkedItemId});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem> GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeIdAsync(int linkedItemId, int tagType, int tagTypeId) {
            object[] results = await this.InvokeTaskAsync("GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId", new object[] {
                        linkedItemId,
                        tagType,
                        tagTypeId});
            return ((TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItemModel> GetTaggedItemModelAsync(int linkedItemId, int tagType, int tagTypeId) {
            object[] results = await this.InvokeTaskAsync("GetTaggedItemModel", new object[] {
                        linkedItemId,
                        tagType,
                        tagTypeId});
            return ((TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItemModel)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteTaggedItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, int linkedItemType) {
            await this.InvokeTaskAsync("DeleteTaggedItemsByLinkedItemIdAndLinkedItemType", new object[] {
                        linkedItemId,
                        linkedItemType});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task AddTaggedItemAsync(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, System.DateTime createdDate, string tagTypeName) {
            await this.InvokeTaskAsync("AddTaggedItem", new object[] {
                        userId,
                        tagType,
                        tagTypeId,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        tagTypeName});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[]> GetTagsDataByLinkedTypeAndTagTypeAsync(TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, bool isServerAdmin, int userId, bool loadForOrganization, int itemId) {
            object[] results = await this.InvokeTaskAsync("GetTagsDataByLinkedTypeAndTagType", new object[] {
                        linkedItemType,
                        tagType,
                        isServerAdmin,
                        userId,
                        loadForOrganization,
                        itemId});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem[]> GetTaggedItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType) {
            object[] results = await this.InvokeTaskAsync("GetTaggedItemsByLinkedItemIdAndLinkedItemType", new object[] {
                        linkedItemId,
                        linkedItemType});
            return ((TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem[])(results[0]));
        }

        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task AddTaggedItemIfNotExistsAsync(int userId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string tagTypeName) {
            await this.InvokeTaskAsync("AddTaggedItemIfNotExists", new object[] {
                        userId,
                        tagType,
                        tagTypeId,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        tagTypeName});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteTaggedItemsAsync(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId) {
            await this.InvokeTaskAsync("DeleteTaggedItems", new object[] {
                        tagType,
                        tagTypeId,
                        linkedItemType,
                        linkedItemId});
        }
    }
}
