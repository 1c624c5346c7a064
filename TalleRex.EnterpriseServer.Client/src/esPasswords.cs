namespace TalleRex.EnterpriseServer {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esPasswordsSoap", Namespace="http://smbsaas/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public class esPasswords : TalleRex.Core.Web.ServiceProxy, IesPasswordsContract {
        
        /// <remarks/>
        public esPasswords() {
            this.Url = "http://localhost/esPasswords.asmx";
            this.Configure();
        }

        public esPasswords(TalleRex.Core.Web.IServiceProxyConfiguration config) {
            this.Url = "http://localhost/esPasswords.asmx";
            this.Configure(config);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordsPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Base.Documentation.Passwords.PasswordsPaged GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted) {
            object[] results = this.Invoke("GetPasswordsPaged", new object[] {
                        userId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        tagType,
                        tagTypeId,
                        showDeleted});
            return ((Base.Documentation.Passwords.PasswordsPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/AddPassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddPassword(string description, bool isPrivate, int userId, Base.Documentation.Tags.TagItemModel[] tagTypes, Base.Documentation.TaggedItems.LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy, string value) {
            object[] results = this.Invoke("AddPassword", new object[] {
                        description,
                        isPrivate,
                        userId,
                        tagTypes,
                        linkedItemType,
                        createdDate,
                        updatedDate,
                        createdBy,
                        updatedBy,
                        value});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DeletePassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeletePassword(int id) {
            this.Invoke("DeletePassword", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/DisablePassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DisablePassword(int id) {
            this.Invoke("DisablePassword", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/EnablePassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EnablePassword(int id) {
            this.Invoke("EnablePassword", new object[] {
                        id});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Base.Documentation.Passwords.Password GetPasswordById(int id) {
            object[] results = this.Invoke("GetPasswordById", new object[] {
                        id});
            return ((Base.Documentation.Passwords.Password)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordsHistory", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Base.Documentation.Passwords.PasswordHistory[] GetPasswordsHistory(int id) {
            object[] results = this.Invoke("GetPasswordsHistory", new object[] {
                        id});
            return ((Base.Documentation.Passwords.PasswordHistory[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdatePassword", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdatePassword(int passwordId, string description, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy, string value) {
            this.Invoke("UpdatePassword", new object[] {
                        passwordId,
                        description,
                        isPrivate,
                        userId,
                        createdDate,
                        updatedDate,
                        updatedBy,
                        value});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/UpdatePasswordWithTags", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdatePasswordWithTags(int passwordId, string description, bool isPrivate, Base.Documentation.Tags.TagItemModel[] selectedTags, int updatedBy, string value) {
            this.Invoke("UpdatePasswordWithTags", new object[] {
                        passwordId,
                        description,
                        isPrivate,
                        selectedTags,
                        updatedBy,
                        value});
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordsLogPaged", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Base.Documentation.Passwords.PasswordsLogPaged GetPasswordsLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetPasswordsLogPaged", new object[] {
                        noteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((Base.Documentation.Passwords.PasswordsLogPaged)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordValueById", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPasswordValueById(int id) {
            object[] results = this.Invoke("GetPasswordValueById", new object[] {
                        id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordValueByIdVersion", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetPasswordValueByIdVersion(int id, string version) {
            object[] results = this.Invoke("GetPasswordValueByIdVersion", new object[] {
                        id,
                        version});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/SetRequiresAuthorization", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetRequiresAuthorization(int[] ids, bool required) {
            this.Invoke("SetRequiresAuthorization", new object[] {
                        ids,
                        required});
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/enterpriseserver/GetPasswordId", RequestNamespace="http://smbsaas/TalleRex/enterpriseserver", ResponseNamespace="http://smbsaas/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetPasswordId(int itemId, int accountId, int customerId) {
            object[] results = this.Invoke("GetPasswordId", new object[] {
                        itemId,
                        accountId,
                        customerId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<Base.Documentation.Passwords.PasswordsPaged> GetPasswordsPagedAsync(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted) {
            object[] results = await this.InvokeTaskAsync("GetPasswordsPaged", new object[] {
                        userId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows,
                        tagType,
                        tagTypeId,
                        showDeleted});
            return ((Base.Documentation.Passwords.PasswordsPaged)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<int> AddPasswordAsync(string description, bool isPrivate, int userId, Base.Documentation.Tags.TagItemModel[] tagTypes, Base.Documentation.TaggedItems.LinkedItemType linkedItemType, System.DateTime createdDate, System.DateTime updatedDate, int createdBy, int updatedBy, string value) {
            object[] results = await this.InvokeTaskAsync("AddPassword", new object[] {
                        description,
                        isPrivate,
                        userId,
                        tagTypes,
                        linkedItemType,
                        createdDate,
                        updatedDate,
                        createdBy,
                        updatedBy,
                        value});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task DeletePasswordAsync(int id) {
            await this.InvokeTaskAsync("DeletePassword", new object[] {
                        id});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task DisablePasswordAsync(int id) {
            await this.InvokeTaskAsync("DisablePassword", new object[] {
                        id});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task EnablePasswordAsync(int id) {
            await this.InvokeTaskAsync("EnablePassword", new object[] {
                        id});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<Base.Documentation.Passwords.Password> GetPasswordByIdAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetPasswordById", new object[] {
                        id});
            return ((Base.Documentation.Passwords.Password)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<Base.Documentation.Passwords.PasswordHistory[]> GetPasswordsHistoryAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetPasswordsHistory", new object[] {
                        id});
            return ((Base.Documentation.Passwords.PasswordHistory[])(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task UpdatePasswordAsync(int passwordId, string description, bool isPrivate, int userId, System.DateTime createdDate, System.DateTime updatedDate, int updatedBy, string value) {
            await this.InvokeTaskAsync("UpdatePassword", new object[] {
                        passwordId,
                        description,
                        isPrivate,
                        userId,
                        createdDate,
                        updatedDate,
                        updatedBy,
                        value});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task UpdatePasswordWithTagsAsync(int passwordId, string description, bool isPrivate, Base.Documentation.Tags.TagItemModel[] selectedTags, int updatedBy, string value) {
            await this.InvokeTaskAsync("UpdatePasswordWithTags", new object[] {
                        passwordId,
                        description,
                        isPrivate,
                        selectedTags,
                        updatedBy,
                        value});
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<Base.Documentation.Passwords.PasswordsLogPaged> GetPasswordsLogPagedAsync(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = await this.InvokeTaskAsync("GetPasswordsLogPaged", new object[] {
                        noteId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((Base.Documentation.Passwords.PasswordsLogPaged)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<string> GetPasswordValueByIdAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetPasswordValueById", new object[] {
                        id});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public async System.Threading.Tasks.Task<string> GetPasswordValueByIdVersionAsync(int id, string version) {
            object[] results = await this.InvokeTaskAsync("GetPasswordValueByIdVersion", new object[] {
                        id,
                        version});
            return ((string)(results[0]));
        }

        /// <remarks/>
        public async System.Threading.Tasks.Task SetRequiresAuthorizationAsync(int[] ids, bool required) {
            await this.InvokeTaskAsync("SetRequiresAuthorization", new object[] {
                        ids,
                        required});
        }

        /// <remarks/>
        public async System.Threading.Tasks.Task<int> GetPasswordIdAsync(int itemId, int accountId, int customerId) {
            object[] results = await this.InvokeTaskAsync("GetPasswordId", new object[] {
                        itemId,
                        accountId,
                        customerId});
            return ((int)(results[0]));
        }
    }
}
