namespace TalleRex.EnterpriseServer {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esCertificatesSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [global::TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public class esCertificates : global::TalleRex.Core.Web.ServiceProxy, TalleRex.EnterpriseServer.IesCertificatesContract {
        
        public esCertificates() {
            this.Url = "http://localhost/esCertificates.asmx";
	        this.Configure(null);
        }
        
        public esCertificates(global::TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esCertificates.asmx";
	        this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificatesPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted) {
            object[] results = this.Invoke("GetCertificatesPaged", new object[] {
                        userId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        tagType,
                        tagTypeId,
                        showDeleted});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddCertificate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddCertificate(string description, bool isPrivate, int userId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] tagTypes, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password) {
            object[] results = this.Invoke("AddCertificate", new object[] {
                        description,
                        isPrivate,
                        userId,
                        tagTypes,
                        linkedItemType,
                        createdDate,
                        updatedDate,
                        createdBy,
                        updatedBy,
                        cert,
                        password});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeleteCertificate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteCertificate(int id) {
            this.Invoke("DeleteCertificate", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DisableCertificate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisableCertificate(int id) {
            this.Invoke("DisableCertificate", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/EnableCertificate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EnableCertificate(int id) {
            this.Invoke("EnableCertificate", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificateById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate GetCertificateById(int id) {
            object[] results = this.Invoke("GetCertificateById", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificatesHistory", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificateHistory[] GetCertificatesHistory(int id) {
            object[] results = this.Invoke("GetCertificatesHistory", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificateHistory[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateCertificate", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy, byte[] cert, string password) {
            this.Invoke("UpdateCertificate", new object[] {
                        certificateId,
                        description,
                        isPrivate,
                        userId,
                        createdDate,
                        updatedDate,
                        updatedBy,
                        cert,
                        password});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdateCertificateWithTags", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password) {
            this.Invoke("UpdateCertificateWithTags", new object[] {
                        certificateId,
                        description,
                        isPrivate,
                        selectedTags,
                        updatedBy,
                        cert,
                        password});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificatesLogPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesLogPaged GetCertificatesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetCertificatesLogPaged", new object[] {
                        noteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesLogPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificateValueById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetCertificateValueById(int id) {
            object[] results = this.Invoke("GetCertificateValueById", new object[] {
                        id});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordValueById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPasswordValueById(int id) {
            object[] results = this.Invoke("GetPasswordValueById", new object[] {
                        id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetCertificateValueByIdVersion", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetCertificateValueByIdVersion(int id, string version) {
            object[] results = this.Invoke("GetCertificateValueByIdVersion", new object[] {
                        id,
                        version});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetRequiresAuthorization", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetRequiresAuthorization(int[] ids, bool required) {
            this.Invoke("SetRequiresAuthorization", new object[] {
                        ids,
                        required});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesPaged> GetCertificatesPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted) {
            object[] results = await base.InvokeTaskAsync("GetCertificatesPaged", new object[] {
                        userId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        tagType,
                        tagTypeId,
                        showDeleted});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> AddCertificateAsync(string description, bool isPrivate, int userId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] tagTypes, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password) {
            object[] results = await base.InvokeTaskAsync("AddCertificate", new object[] {
                        description,
                        isPrivate,
                        userId,
                        tagTypes,
                        linkedItemType,
                        createdDate,
                        updatedDate,
                        createdBy,
                        updatedBy,
                        cert,
                        password});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteCertificateAsync(int id) {
            await base.InvokeTaskAsync("DeleteCertificate", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DisableCertificateAsync(int id) {
            await base.InvokeTaskAsync("DisableCertificate", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task EnableCertificateAsync(int id) {
            await base.InvokeTaskAsync("EnableCertificate", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate> GetCertificateByIdAsync(int id) {
            object[] results = await base.InvokeTaskAsync("GetCertificateById", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificateHistory[]> GetCertificatesHistoryAsync(int id) {
            object[] results = await base.InvokeTaskAsync("GetCertificatesHistory", new object[] {
                        id});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificateHistory[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateCertificateAsync(int certificateId, string description, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy, byte[] cert, string password) {
            await base.InvokeTaskAsync("UpdateCertificate", new object[] {
                        certificateId,
                        description,
                        isPrivate,
                        userId,
                        createdDate,
                        updatedDate,
                        updatedBy,
                        cert,
                        password});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateCertificateWithTagsAsync(int certificateId, string description, bool isPrivate, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password) {
            await base.InvokeTaskAsync("UpdateCertificateWithTags", new object[] {
                        certificateId,
                        description,
                        isPrivate,
                        selectedTags,
                        updatedBy,
                        cert,
                        password});
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesLogPaged> GetCertificatesLogPagedAsync(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await base.InvokeTaskAsync("GetCertificatesLogPaged", new object[] {
                        noteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.EnterpriseServer.Base.Documentation.Certificates.CertificatesLogPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GetCertificateValueByIdAsync(int id) {
            object[] results = await base.InvokeTaskAsync("GetCertificateValueById", new object[] {
                        id});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string> GetPasswordValueByIdAsync(int id) {
            object[] results = await base.InvokeTaskAsync("GetPasswordValueById", new object[] {
                        id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public async System.Threading.Tasks.Task<byte[]> GetCertificateValueByIdVersionAsync(int id, string version) {
            object[] results = await base.InvokeTaskAsync("GetCertificateValueByIdVersion", new object[] {
                        id,
                        version});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetRequiresAuthorizationAsync(int[] ids, bool required) {
            await base.InvokeTaskAsync("SetRequiresAuthorization", new object[] {
                        ids,
                        required});
        }
    }
}
