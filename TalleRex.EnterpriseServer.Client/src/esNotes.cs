using System;
using System.Diagnostics;
using System.Web.Services;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Web.Services.Protocols;

namespace TalleRex.EnterpriseServer {
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    using TalleRex.EnterpriseServer.Base.Documentation.Tags;
    using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
    using TalleRex.EnterpriseServer.Base.Documentation.Notes;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [SecurityPolicyAttribute("ServerPolicy")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esNotesSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    public class esNotes : ServiceProxy, IesNotesContract {
        
        /// <remarks/>
        public esNotes() {
            this.Url = "http://localhost/esNotes.asmx";
            this.Configure(null);
        }
        
        /// <remarks/>
        public esNotes(IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esNotes.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetNotesPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId) {
            object[] results = this.Invoke("GetNotesPaged", new object[] {
                        userId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        tagType,
                        tagTypeId});
            return ((NotesPaged)(results[0]));
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddNote", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddNote(string note, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy) {
            object[] results = this.Invoke("AddNote", new object[] {
                        note,
                        isPrivate,
                        userId,
                        tagTypes,
                        linkedItemType,
                        createdDate,
                        updatedDate,
                        createdBy,
                        updatedBy});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteNote", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteNote(int id) {
            this.Invoke("DeleteNote", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetNoteById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Note GetNoteById(int id) {
            object[] results = this.Invoke("GetNoteById", new object[] {
                        id});
            return ((Note)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateNote", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateNote(int noteId, string note, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy) {
            this.Invoke("UpdateNote", new object[] {
                        noteId,
                        note,
                        isPrivate,
                        userId,
                        createdDate,
                        updatedDate,
                        updatedBy});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateNoteWithTags", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateNoteWithTags(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags, int updatedBy) {
            this.Invoke("UpdateNoteWithTags", new object[] {
                        noteId,
                        note,
                        isPrivate,
                        selectedTags,
                        updatedBy});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetRequiresAuthorization", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetRequiresAuthorization(int[] ids, bool required) {
            this.Invoke("SetRequiresAuthorization", new object[] {
                        ids,
                        required});
        }

        [DebuggerStepThrough]
        public async Task<NotesPaged> GetNotesPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId) {
            object[] results = await this.InvokeTaskAsync("GetNotesPaged", new object[] {
                        userId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        tagType,
                        tagTypeId});
            return ((NotesPaged)(results[0]));
        }
        
        [DebuggerStepThrough]
        public async Task<int> AddNoteAsync(string note, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy) {
            object[] results = await this.InvokeTaskAsync("AddNote", new object[] {
                        note,
                        isPrivate,
                        userId,
                        tagTypes,
                        linkedItemType,
                        createdDate,
                        updatedDate,
                        createdBy,
                        updatedBy});
            return ((int)(results[0]));
        }
        
        [DebuggerStepThrough]
        public async Task DeleteNoteAsync(int id) {
            await this.InvokeTaskAsync("DeleteNote", new object[] {
                        id});
        }
        
        [DebuggerStepThrough]
        public async Task<Note> GetNoteByIdAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetNoteById", new object[] {
                        id});
            return ((Note)(results[0]));
        }
        
        [DebuggerStepThrough]
        public async Task UpdateNoteAsync(int noteId, string note, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy) {
            await this.InvokeTaskAsync("UpdateNote", new object[] {
                        noteId,
                        note,
                        isPrivate,
                        userId,
                        createdDate,
                        updatedDate,
                        updatedBy});
        }

        [DebuggerStepThrough]
        public async Task UpdateNoteWithTagsAsync(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags, int updatedBy) {
            await this.InvokeTaskAsync("UpdateNoteWithTags", new object[] {
                        noteId,
                        note,
                        isPrivate,
                        selectedTags,
                        updatedBy});
        }
        
        [DebuggerStepThrough]
        public async Task SetRequiresAuthorizationAsync(int[] ids, bool required) {
            await this.InvokeTaskAsync("SetRequiresAuthorization", new object[] {
                        ids,
                        required});
        }
    }
    
}
