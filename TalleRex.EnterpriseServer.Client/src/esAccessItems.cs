namespace TalleRex.EnterpriseServer {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using TalleRex.Core.Web;
    using System.Threading.Tasks;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esAccessItemsSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    public class esAccessItems : ServiceProxy, IesAccessItemsContract {
        
        public esAccessItems() {
            this.Url = "http://localhost/esAccessItems.asmx";
            base.Configure(null);
        }
        
        public esAccessItems(IServiceProxyConfiguration config)
        {
            this.Url = "http://localhost/esAccessItems.asmx";
            base.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAccessItemById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem GetAccessItemById(int id) {
            object[] results = this.Invoke("GetAccessItemById", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAccessItemsByLinkedItemIdAndLinkedItemType" +
            "", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem[] GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt) {
            object[] results = this.Invoke("GetAccessItemsByLinkedItemIdAndLinkedItemType", new object[] {
                        linkedItemId,
                        linkedItemTypeInt});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteAccessItem", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteAccessItem(int id) {
            this.Invoke("DeleteAccessItem", new object[] {
                        id});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteAccessItemsByLinkedItemIdAndLinkedI" +
            "temType", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int userId) {
            this.Invoke("DeleteAccessItemsByLinkedItemIdAndLinkedItemType", new object[] {
                        linkedItemId,
                        linkedItemType,
                        userId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddAccessItem", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddAccessItem(TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours) {
            this.Invoke("AddAccessItem", new object[] {
                        accessStatus,
                        accessUsers,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        comment,
                        updatedBy,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddAccessItemIfNotExists", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AddAccessItemIfNotExists(TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours) {
            this.Invoke("AddAccessItemIfNotExists", new object[] {
                        accessStatus,
                        accessUsers,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        comment,
                        updatedBy,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteAccessItemByUserId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteAccessItemByUserId(int updatedBy, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId) {
            this.Invoke("DeleteAccessItemByUserId", new object[] {
                        updatedBy,
                        accessUsers,
                        linkedItemType,
                        linkedItemId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateAccessItem", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateAccessItem(int id, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, int accessUserId, string comment, int updatedBy, System.DateTime updatedDate, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> settedAccessAvailable, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> viewAvaialbleHours) {
            this.Invoke("UpdateAccessItem", new object[] {
                        id,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        accessStatus,
                        accessUserId,
                        comment,
                        updatedBy,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/RequestAccess", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RequestAccess(int id, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int requestAccessUserId, int selectedUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, string confirmPageUrl, System.DateTime updatedDate) {
            this.Invoke("RequestAccess", new object[] {
                        id,
                        linkedItemType,
                        requestAccessUserId,
                        selectedUserId,
                        currentUserId,
                        accessStatus,
                        confirmPageUrl,
                        updatedDate});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AlbumRequestAccess", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AlbumRequestAccess(int albumId, int requestAccessUserId, int selectedUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, string confirmPageUrl, System.DateTime updatedDate) {
            this.Invoke("AlbumRequestAccess", new object[] {
                        albumId,
                        requestAccessUserId,
                        selectedUserId,
                        currentUserId,
                        accessStatus,
                        confirmPageUrl,
                        updatedDate});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetInfoForConfirmation", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmModel GetInfoForConfirmation(int accessItemId, int requestAccessUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType) {
            object[] results = this.Invoke("GetInfoForConfirmation", new object[] {
                        accessItemId,
                        requestAccessUserId,
                        currentUserId,
                        linkedItemType});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmModel)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/ConfirmRequest", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ConfirmRequest(int accessItemId, int currentUserId, int requestAccessUserId, TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmAccessRequestItem confirmAccessRequestItem, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, string comment, string viewItemUrl, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours, bool addToLog = true) {
            this.Invoke("ConfirmRequest", new object[] {
                        accessItemId,
                        currentUserId,
                        requestAccessUserId,
                        confirmAccessRequestItem,
                        linkedItemType,
                        comment,
                        viewItemUrl,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours,
                        addToLog});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/CanViewItem", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CanViewItem(int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, bool addToLog) {
            object[] results = this.Invoke("CanViewItem", new object[] {
                        currentUserId,
                        tagType,
                        tagTypeId,
                        linkedItemId,
                        viewAvailableHours,
                        linkedItemType,
                        addToLog});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetAuthorizers", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int[] GetAuthorizers(int itemUserId) {
            object[] results = this.Invoke("GetAuthorizers", new object[] {
                        itemUserId});
            return ((int[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem> GetAccessItemByIdAsync(int id) {
            object[] args = new object[] {
                        id};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetAccessItemById", args)));
            return ((TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem[]> GetAccessItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, int linkedItemTypeInt) {
            object[] args = new object[] {
                        linkedItemId,
                        linkedItemTypeInt};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetAccessItemsByLinkedItemIdAndLinkedItemType", args)));
            return ((TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem[])(results[0]));
        }
        
        public async System.Threading.Tasks.Task DeleteAccessItemAsync(int id) {
            object[] args = new object[] {
                        id};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("DeleteAccessItem", args)));
        }
        
        public async System.Threading.Tasks.Task DeleteAccessItemsByLinkedItemIdAndLinkedItemTypeAsync(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int userId) {
            object[] args = new object[] {
                        linkedItemId,
                        linkedItemType,
                        userId};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("DeleteAccessItemsByLinkedItemIdAndLinkedItemType", args)));
        }
        
        public async System.Threading.Tasks.Task AddAccessItemAsync(TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours) {
            object[] args = new object[] {
                        accessStatus,
                        accessUsers,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        comment,
                        updatedBy,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("AddAccessItem", args)));
        }
        
        public async System.Threading.Tasks.Task AddAccessItemIfNotExistsAsync(TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours) {
            object[] args = new object[] {
                        accessStatus,
                        accessUsers,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        comment,
                        updatedBy,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("AddAccessItemIfNotExists", args)));
        }
        
        public async System.Threading.Tasks.Task DeleteAccessItemByUserIdAsync(int updatedBy, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId) {
            object[] args = new object[] {
                        updatedBy,
                        accessUsers,
                        linkedItemType,
                        linkedItemId};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("DeleteAccessItemByUserId", args)));
        }
        
        public async System.Threading.Tasks.Task UpdateAccessItemAsync(int id, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, int accessUserId, string comment, int updatedBy, System.DateTime updatedDate, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<System.DateTime> settedAccessAvailable, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> viewAvaialbleHours) {
            object[] args = new object[] {
                        id,
                        linkedItemType,
                        linkedItemId,
                        createdDate,
                        accessStatus,
                        accessUserId,
                        comment,
                        updatedBy,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("UpdateAccessItem", args)));
        }
        
        public async System.Threading.Tasks.Task RequestAccessAsync(int id, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int requestAccessUserId, int selectedUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, string confirmPageUrl, System.DateTime updatedDate) {
            object[] args = new object[] {
                        id,
                        linkedItemType,
                        requestAccessUserId,
                        selectedUserId,
                        currentUserId,
                        accessStatus,
                        confirmPageUrl,
                        updatedDate};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("RequestAccess", args)));
        }
        
        public async System.Threading.Tasks.Task AlbumRequestAccessAsync(int albumId, int requestAccessUserId, int selectedUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, string confirmPageUrl, System.DateTime updatedDate) {
            object[] args = new object[] {
                        albumId,
                        requestAccessUserId,
                        selectedUserId,
                        currentUserId,
                        accessStatus,
                        confirmPageUrl,
                        updatedDate};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("AlbumRequestAccess", args)));
        }
        
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmModel> GetInfoForConfirmationAsync(int accessItemId, int requestAccessUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType) {
            object[] args = new object[] {
                        accessItemId,
                        requestAccessUserId,
                        currentUserId,
                        linkedItemType};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetInfoForConfirmation", args)));
            return ((TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmModel)(results[0]));
        }
        
        public async System.Threading.Tasks.Task ConfirmRequestAsync(int accessItemId, int currentUserId, int requestAccessUserId, TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmAccessRequestItem confirmAccessRequestItem, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, string comment, string viewItemUrl, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours, bool addToLog = true) {
            object[] args = new object[] {
                        accessItemId,
                        currentUserId,
                        requestAccessUserId,
                        confirmAccessRequestItem,
                        linkedItemType,
                        comment,
                        viewItemUrl,
                        updatedDate,
                        settedAccessAvailable,
                        viewAvaialbleHours,
                        addToLog};
            await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("ConfirmRequest", args)));
        }
        
        public async System.Threading.Tasks.Task<bool> CanViewItemAsync(int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, bool addToLog) {
            object[] args = new object[] {
                        currentUserId,
                        tagType,
                        tagTypeId,
                        linkedItemId,
                        viewAvailableHours,
                        linkedItemType,
                        addToLog};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("CanViewItem", args)));
            return ((bool)(results[0]));
        }
        
        public async System.Threading.Tasks.Task<int[]> GetAuthorizersAsync(int itemUserId) {
            object[] args = new object[] {
                        itemUserId};
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(base.InvokeTaskAsync("GetAuthorizers", args)));
            return ((int[])(results[0]));
        }
    }
}
