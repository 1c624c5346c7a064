namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esTransportAgentApiSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
    public class esTransportAgentApi : TalleRex.Core.Web.ServiceProxy, IesTransportAgentApiContract {
        
        public esTransportAgentApi() {
                this.Url = "http://localhost/esTransportAgentApi.asmx";
            this.Configure(null);
        }
        
        public esTransportAgentApi(TalleRex.Core.Web.IServiceProxyConfiguration config) {
                this.Url = "http://localhost/esTransportAgentApi.asmx";
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSbrAddresses", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetSbrAddresses() {
            object[] results = this.Invoke("GetSbrAddresses", new object[0]);
            return ((string[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<string[]> GetSbrAddressesAsync() {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetSbrAddresses", new object[0])));
            return ((string[])(results[0]));
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.WebServiceBindingAttribute(Name="esUsersOpenSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
    public class esUsersOpen : TalleRex.Core.Web.ServiceProxy, IesUsersOpenContract {
        
        public esUsersOpen() {
                this.Url = "http://localhost/esUsersOpen.asmx";
            this.Configure(null);
        }
        
        public esUsersOpen(TalleRex.Core.Web.IServiceProxyConfiguration config) {
                this.Url = "http://localhost/esUsersOpen.asmx";
            this.Configure(config);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserByEmail", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserInfo GetUserByEmail(string email, string key) {
            object[] results = this.Invoke("GetUserByEmail", new object[] {
                        email,
                        key});
            return ((UserInfo)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<UserInfo> GetUserByEmailAsync(string email, string key) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetUserByEmail", new object[] {
                        email,
                        key})));
            return ((UserInfo)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetUserSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public UserSettings GetUserSettings(int userId, string settingsName) {
            object[] results = this.Invoke("GetUserSettings", new object[] {
                        userId,
                        settingsName});
            return ((UserSettings)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<UserSettings> GetUserSettingsAsync(int userId, string settingsName) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("GetUserSettings", new object[] {
                        userId,
                        settingsName})));
            return ((UserSettings)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AddSelfCreatedUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddSelfCreatedUser(UserInfo user, bool sendLetter, string baseApproveUrl) {
            object[] results = this.Invoke("AddSelfCreatedUser", new object[] {
                        user,
                        sendLetter,
                        baseApproveUrl});
            return ((int)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task<int> AddSelfCreatedUserAsync(UserInfo user, bool sendLetter, string baseApproveUrl) {
            object[] results = await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("AddSelfCreatedUser", new object[] {
                        user,
                        sendLetter,
                        baseApproveUrl})));
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/InviteUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void InviteUser(string inviteKey) {
            this.Invoke("InviteUser", new object[] {
                        inviteKey});
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task InviteUserAsync(string inviteKey) {
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("InviteUser", new object[] {
                        inviteKey})));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveNeedApprovingForUser", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveNeedApprovingForUser(int userId) {
            this.Invoke("RemoveNeedApprovingForUser", new object[] {
                        userId});
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public async System.Threading.Tasks.Task RemoveNeedApprovingForUserAsync(int userId) {
            await ((System.Threading.Tasks.Task<object[]>)(this.InvokeTaskAsync("RemoveNeedApprovingForUser", new object[] {
                        userId})));
        }
    }
}
