namespace TalleRex.Providers.Mail.SM {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="svcDomainAdminSoap", Namespace="http://tempuri.org/")]
    public class svcDomainAdmin : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback AddDomainOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateDomainNameAndPathOperationCompleted;

        private System.Threading.SendOrPostCallback RenameDomainOperationCompleted;

        private System.Threading.SendOrPostCallback ReloadDomainOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateDomainOperationCompleted;

        private System.Threading.SendOrPostCallback GetRequestedDomainDefaultsOperationCompleted;

        private System.Threading.SendOrPostCallback GetRequestedDomainSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback SetRequestedDomainSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteDomainOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllDomainsOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainStatisticsOperationCompleted;

        private System.Threading.SendOrPostCallback GetAllDomainStatisticsOperationCompleted;

        private System.Threading.SendOrPostCallback GetPrimaryDomainAdminOperationCompleted;

        private System.Threading.SendOrPostCallback SetPrimaryDomainAdminOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainDefaultsOperationCompleted;

        private System.Threading.SendOrPostCallback DisableDomainOperationCompleted;

        private System.Threading.SendOrPostCallback EnableDomainOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainInfoOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainSettingsOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainForwardingOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainForwardingBlockOperationCompleted;

        private System.Threading.SendOrPostCallback GetDomainForwardingBlockByTargetAddressOperationCompleted;

        private System.Threading.SendOrPostCallback SetDomainForwardingBlockOperationCompleted;

        private System.Threading.SendOrPostCallback SetDomainForwardingBlockByTargetAddressOperationCompleted;

        private System.Threading.SendOrPostCallback AddDomainForwardingBlockOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteDomainForwardingBlockOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteDomainForwardBlockByTargetAddressOperationCompleted;

        /// <remarks/>
        public svcDomainAdmin() {
            this.Url = "http://127.0.0.1:9998/services/svcDomainAdmin.asmx";
        }
        
        /// <remarks/>
        public event AddDomainCompletedEventHandler AddDomainCompleted;

        /// <remarks/>
        public event UpdateDomainNameAndPathCompletedEventHandler UpdateDomainNameAndPathCompleted;

        /// <remarks/>
        public event RenameDomainCompletedEventHandler RenameDomainCompleted;

        /// <remarks/>
        public event ReloadDomainCompletedEventHandler ReloadDomainCompleted;

        /// <remarks/>
        public event UpdateDomainCompletedEventHandler UpdateDomainCompleted;

        /// <remarks/>
        public event GetRequestedDomainDefaultsCompletedEventHandler GetRequestedDomainDefaultsCompleted;

        /// <remarks/>
        public event GetRequestedDomainSettingsCompletedEventHandler GetRequestedDomainSettingsCompleted;

        /// <remarks/>
        public event SetRequestedDomainSettingsCompletedEventHandler SetRequestedDomainSettingsCompleted;

        /// <remarks/>
        public event DeleteDomainCompletedEventHandler DeleteDomainCompleted;

        /// <remarks/>
        public event GetAllDomainsCompletedEventHandler GetAllDomainsCompleted;

        /// <remarks/>
        public event GetDomainStatisticsCompletedEventHandler GetDomainStatisticsCompleted;

        /// <remarks/>
        public event GetAllDomainStatisticsCompletedEventHandler GetAllDomainStatisticsCompleted;

        /// <remarks/>
        public event GetPrimaryDomainAdminCompletedEventHandler GetPrimaryDomainAdminCompleted;

        /// <remarks/>
        public event SetPrimaryDomainAdminCompletedEventHandler SetPrimaryDomainAdminCompleted;

        /// <remarks/>
        public event GetDomainDefaultsCompletedEventHandler GetDomainDefaultsCompleted;

        /// <remarks/>
        public event DisableDomainCompletedEventHandler DisableDomainCompleted;

        /// <remarks/>
        public event EnableDomainCompletedEventHandler EnableDomainCompleted;

        /// <remarks/>
        public event GetDomainInfoCompletedEventHandler GetDomainInfoCompleted;

        /// <remarks/>
        public event GetDomainSettingsCompletedEventHandler GetDomainSettingsCompleted;

        /// <remarks/>
        public event GetDomainForwardingCompletedEventHandler GetDomainForwardingCompleted;

        /// <remarks/>
        public event GetDomainForwardingBlockCompletedEventHandler GetDomainForwardingBlockCompleted;

        /// <remarks/>
        public event GetDomainForwardingBlockByTargetAddressCompletedEventHandler GetDomainForwardingBlockByTargetAddressCompleted;

        /// <remarks/>
        public event SetDomainForwardingBlockCompletedEventHandler SetDomainForwardingBlockCompleted;

        /// <remarks/>
        public event SetDomainForwardingBlockByTargetAddressCompletedEventHandler SetDomainForwardingBlockByTargetAddressCompleted;

        /// <remarks/>
        public event AddDomainForwardingBlockCompletedEventHandler AddDomainForwardingBlockCompleted;

        /// <remarks/>
        public event DeleteDomainForwardingBlockCompletedEventHandler DeleteDomainForwardingBlockCompleted;

        /// <remarks/>
        public event DeleteDomainForwardBlockByTargetAddressCompletedEventHandler DeleteDomainForwardBlockByTargetAddressCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 AddDomain(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress) {
            object[] results = this.Invoke("AddDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        Path,
                        PrimaryDomainAdminUserName,
                        PrimaryDomainAdminPassword,
                        PrimaryDomainAdminFirstName,
                        PrimaryDomainAdminLastName,
                        IP,
                        ImapPort,
                        PopPort,
                        SmtpPort,
                        MaxAliases,
                        MaxDomainSizeInMB,
                        MaxDomainUsers,
                        MaxMailboxSizeInMB,
                        MaxMessageSize,
                        MaxRecipients,
                        MaxDomainAliases,
                        MaxLists,
                        ShowDomainAliasMenu,
                        ShowContentFilteringMenu,
                        ShowSpamMenu,
                        ShowStatsMenu,
                        RequireSmtpAuthentication,
                        ShowListMenu,
                        ListCommandAddress});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddDomain(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        Path,
                        PrimaryDomainAdminUserName,
                        PrimaryDomainAdminPassword,
                        PrimaryDomainAdminFirstName,
                        PrimaryDomainAdminLastName,
                        IP,
                        ImapPort,
                        PopPort,
                        SmtpPort,
                        MaxAliases,
                        MaxDomainSizeInMB,
                        MaxDomainUsers,
                        MaxMailboxSizeInMB,
                        MaxMessageSize,
                        MaxRecipients,
                        MaxDomainAliases,
                        MaxLists,
                        ShowDomainAliasMenu,
                        ShowContentFilteringMenu,
                        ShowSpamMenu,
                        ShowStatsMenu,
                        RequireSmtpAuthentication,
                        ShowListMenu,
                        ListCommandAddress}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndAddDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void AddDomainAsync(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress) {
            this.AddDomainAsync(AuthUserName, AuthPassword, DomainName, Path, PrimaryDomainAdminUserName, PrimaryDomainAdminPassword, PrimaryDomainAdminFirstName, PrimaryDomainAdminLastName, IP, ImapPort, PopPort, SmtpPort, MaxAliases, MaxDomainSizeInMB, MaxDomainUsers, MaxMailboxSizeInMB, MaxMessageSize, MaxRecipients, MaxDomainAliases, MaxLists, ShowDomainAliasMenu, ShowContentFilteringMenu, ShowSpamMenu, ShowStatsMenu, RequireSmtpAuthentication, ShowListMenu, ListCommandAddress, null);
        }
        
        /// <remarks/>
        public void AddDomainAsync(string AuthUserName, string AuthPassword, string DomainName, string Path, string PrimaryDomainAdminUserName, string PrimaryDomainAdminPassword, string PrimaryDomainAdminFirstName, string PrimaryDomainAdminLastName, string IP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress, object userState) {
            if ((this.AddDomainOperationCompleted == null)) {
                this.AddDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddDomainOperationCompleted);
            }
            this.InvokeAsync("AddDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        Path,
                        PrimaryDomainAdminUserName,
                        PrimaryDomainAdminPassword,
                        PrimaryDomainAdminFirstName,
                        PrimaryDomainAdminLastName,
                        IP,
                        ImapPort,
                        PopPort,
                        SmtpPort,
                        MaxAliases,
                        MaxDomainSizeInMB,
                        MaxDomainUsers,
                        MaxMailboxSizeInMB,
                        MaxMessageSize,
                        MaxRecipients,
                        MaxDomainAliases,
                        MaxLists,
                        ShowDomainAliasMenu,
                        ShowContentFilteringMenu,
                        ShowSpamMenu,
                        ShowStatsMenu,
                        RequireSmtpAuthentication,
                        ShowListMenu,
                        ListCommandAddress}, this.AddDomainOperationCompleted, userState);
        }
        
        private void OnAddDomainOperationCompleted(object arg) {
            if ((this.AddDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddDomainCompleted(this, new AddDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateDomainNameAndPath", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 UpdateDomainNameAndPath(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, string NewDomainPath) {
            object[] results = this.Invoke("UpdateDomainNameAndPath", new object[] {
                        AuthUserName,
                        AuthPassword,
                        OldDomainName,
                        NewDomainName,
                        NewDomainPath});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateDomainNameAndPath(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, string NewDomainPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateDomainNameAndPath", new object[] {
                        AuthUserName,
                        AuthPassword,
                        OldDomainName,
                        NewDomainName,
                        NewDomainPath}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndUpdateDomainNameAndPath(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateDomainNameAndPathAsync(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, string NewDomainPath) {
            this.UpdateDomainNameAndPathAsync(AuthUserName, AuthPassword, OldDomainName, NewDomainName, NewDomainPath, null);
        }
        
        /// <remarks/>
        public void UpdateDomainNameAndPathAsync(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, string NewDomainPath, object userState) {
            if ((this.UpdateDomainNameAndPathOperationCompleted == null)) {
                this.UpdateDomainNameAndPathOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateDomainNameAndPathOperationCompleted);
            }
            this.InvokeAsync("UpdateDomainNameAndPath", new object[] {
                        AuthUserName,
                        AuthPassword,
                        OldDomainName,
                        NewDomainName,
                        NewDomainPath}, this.UpdateDomainNameAndPathOperationCompleted, userState);
        }
        
        private void OnUpdateDomainNameAndPathOperationCompleted(object arg) {
            if ((this.UpdateDomainNameAndPathCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateDomainNameAndPathCompleted(this, new UpdateDomainNameAndPathCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RenameDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 RenameDomain(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName) {
            object[] results = this.Invoke("RenameDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        OldDomainName,
                        NewDomainName});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenameDomain(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenameDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        OldDomainName,
                        NewDomainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndRenameDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void RenameDomainAsync(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName) {
            this.RenameDomainAsync(AuthUserName, AuthPassword, OldDomainName, NewDomainName, null);
        }
        
        /// <remarks/>
        public void RenameDomainAsync(string AuthUserName, string AuthPassword, string OldDomainName, string NewDomainName, object userState) {
            if ((this.RenameDomainOperationCompleted == null)) {
                this.RenameDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenameDomainOperationCompleted);
            }
            this.InvokeAsync("RenameDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        OldDomainName,
                        NewDomainName}, this.RenameDomainOperationCompleted, userState);
        }
        
        private void OnRenameDomainOperationCompleted(object arg) {
            if ((this.RenameDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameDomainCompleted(this, new RenameDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReloadDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 ReloadDomain(string AuthUserName, string AuthPassword, string DomainName) {
            object[] results = this.Invoke("ReloadDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginReloadDomain(string AuthUserName, string AuthPassword, string DomainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReloadDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndReloadDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void ReloadDomainAsync(string AuthUserName, string AuthPassword, string DomainName) {
            this.ReloadDomainAsync(AuthUserName, AuthPassword, DomainName, null);
        }
        
        /// <remarks/>
        public void ReloadDomainAsync(string AuthUserName, string AuthPassword, string DomainName, object userState) {
            if ((this.ReloadDomainOperationCompleted == null)) {
                this.ReloadDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReloadDomainOperationCompleted);
            }
            this.InvokeAsync("ReloadDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName}, this.ReloadDomainOperationCompleted, userState);
        }
        
        private void OnReloadDomainOperationCompleted(object arg) {
            if ((this.ReloadDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReloadDomainCompleted(this, new ReloadDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdateDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 UpdateDomain(string AuthUserName, string AuthPassword, string DomainName, string ServerIP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress) {
            object[] results = this.Invoke("UpdateDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        ServerIP,
                        ImapPort,
                        PopPort,
                        SmtpPort,
                        MaxAliases,
                        MaxDomainSizeInMB,
                        MaxDomainUsers,
                        MaxMailboxSizeInMB,
                        MaxMessageSize,
                        MaxRecipients,
                        MaxDomainAliases,
                        MaxLists,
                        ShowDomainAliasMenu,
                        ShowContentFilteringMenu,
                        ShowSpamMenu,
                        ShowStatsMenu,
                        RequireSmtpAuthentication,
                        ShowListMenu,
                        ListCommandAddress});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateDomain(string AuthUserName, string AuthPassword, string DomainName, string ServerIP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        ServerIP,
                        ImapPort,
                        PopPort,
                        SmtpPort,
                        MaxAliases,
                        MaxDomainSizeInMB,
                        MaxDomainUsers,
                        MaxMailboxSizeInMB,
                        MaxMessageSize,
                        MaxRecipients,
                        MaxDomainAliases,
                        MaxLists,
                        ShowDomainAliasMenu,
                        ShowContentFilteringMenu,
                        ShowSpamMenu,
                        ShowStatsMenu,
                        RequireSmtpAuthentication,
                        ShowListMenu,
                        ListCommandAddress}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndUpdateDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateDomainAsync(string AuthUserName, string AuthPassword, string DomainName, string ServerIP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress) {
            this.UpdateDomainAsync(AuthUserName, AuthPassword, DomainName, ServerIP, ImapPort, PopPort, SmtpPort, MaxAliases, MaxDomainSizeInMB, MaxDomainUsers, MaxMailboxSizeInMB, MaxMessageSize, MaxRecipients, MaxDomainAliases, MaxLists, ShowDomainAliasMenu, ShowContentFilteringMenu, ShowSpamMenu, ShowStatsMenu, RequireSmtpAuthentication, ShowListMenu, ListCommandAddress, null);
        }
        
        /// <remarks/>
        public void UpdateDomainAsync(string AuthUserName, string AuthPassword, string DomainName, string ServerIP, int ImapPort, int PopPort, int SmtpPort, int MaxAliases, int MaxDomainSizeInMB, int MaxDomainUsers, int MaxMailboxSizeInMB, int MaxMessageSize, int MaxRecipients, int MaxDomainAliases, int MaxLists, bool ShowDomainAliasMenu, bool ShowContentFilteringMenu, bool ShowSpamMenu, bool ShowStatsMenu, bool RequireSmtpAuthentication, bool ShowListMenu, string ListCommandAddress, object userState) {
            if ((this.UpdateDomainOperationCompleted == null)) {
                this.UpdateDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateDomainOperationCompleted);
            }
            this.InvokeAsync("UpdateDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        ServerIP,
                        ImapPort,
                        PopPort,
                        SmtpPort,
                        MaxAliases,
                        MaxDomainSizeInMB,
                        MaxDomainUsers,
                        MaxMailboxSizeInMB,
                        MaxMessageSize,
                        MaxRecipients,
                        MaxDomainAliases,
                        MaxLists,
                        ShowDomainAliasMenu,
                        ShowContentFilteringMenu,
                        ShowSpamMenu,
                        ShowStatsMenu,
                        RequireSmtpAuthentication,
                        ShowListMenu,
                        ListCommandAddress}, this.UpdateDomainOperationCompleted, userState);
        }
        
        private void OnUpdateDomainOperationCompleted(object arg) {
            if ((this.UpdateDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateDomainCompleted(this, new UpdateDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetRequestedDomainDefaults", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SettingsRequestResult GetRequestedDomainDefaults(string AuthUserName, string AuthPassword, string[] requestedSettings) {
            object[] results = this.Invoke("GetRequestedDomainDefaults", new object[] {
                        AuthUserName,
                        AuthPassword,
                        requestedSettings});
            return ((SettingsRequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetRequestedDomainDefaults(string AuthUserName, string AuthPassword, string[] requestedSettings, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRequestedDomainDefaults", new object[] {
                        AuthUserName,
                        AuthPassword,
                        requestedSettings}, callback, asyncState);
        }
        
        /// <remarks/>
        public SettingsRequestResult EndGetRequestedDomainDefaults(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SettingsRequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetRequestedDomainDefaultsAsync(string AuthUserName, string AuthPassword, string[] requestedSettings) {
            this.GetRequestedDomainDefaultsAsync(AuthUserName, AuthPassword, requestedSettings, null);
        }
        
        /// <remarks/>
        public void GetRequestedDomainDefaultsAsync(string AuthUserName, string AuthPassword, string[] requestedSettings, object userState) {
            if ((this.GetRequestedDomainDefaultsOperationCompleted == null)) {
                this.GetRequestedDomainDefaultsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRequestedDomainDefaultsOperationCompleted);
            }
            this.InvokeAsync("GetRequestedDomainDefaults", new object[] {
                        AuthUserName,
                        AuthPassword,
                        requestedSettings}, this.GetRequestedDomainDefaultsOperationCompleted, userState);
        }
        
        private void OnGetRequestedDomainDefaultsOperationCompleted(object arg) {
            if ((this.GetRequestedDomainDefaultsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRequestedDomainDefaultsCompleted(this, new GetRequestedDomainDefaultsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetRequestedDomainSettings", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SettingsRequestResult GetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] requestedSettings) {
            object[] results = this.Invoke("GetRequestedDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        requestedSettings});
            return ((SettingsRequestResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] requestedSettings, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetRequestedDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        requestedSettings}, callback, asyncState);
        }
        
        /// <remarks/>
        public SettingsRequestResult EndGetRequestedDomainSettings(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SettingsRequestResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetRequestedDomainSettingsAsync(string AuthUserName, string AuthPassword, string DomainName, string[] requestedSettings) {
            this.GetRequestedDomainSettingsAsync(AuthUserName, AuthPassword, DomainName, requestedSettings, null);
        }
        
        /// <remarks/>
        public void GetRequestedDomainSettingsAsync(string AuthUserName, string AuthPassword, string DomainName, string[] requestedSettings, object userState) {
            if ((this.GetRequestedDomainSettingsOperationCompleted == null)) {
                this.GetRequestedDomainSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRequestedDomainSettingsOperationCompleted);
            }
            this.InvokeAsync("GetRequestedDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        requestedSettings}, this.GetRequestedDomainSettingsOperationCompleted, userState);
        }
        
        private void OnGetRequestedDomainSettingsOperationCompleted(object arg) {
            if ((this.GetRequestedDomainSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRequestedDomainSettingsCompleted(this, new GetRequestedDomainSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetRequestedDomainSettings", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 SetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] newSettings) {
            object[] results = this.Invoke("SetRequestedDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        newSettings});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetRequestedDomainSettings(string AuthUserName, string AuthPassword, string DomainName, string[] newSettings, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetRequestedDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        newSettings}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndSetRequestedDomainSettings(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void SetRequestedDomainSettingsAsync(string AuthUserName, string AuthPassword, string DomainName, string[] newSettings) {
            this.SetRequestedDomainSettingsAsync(AuthUserName, AuthPassword, DomainName, newSettings, null);
        }
        
        /// <remarks/>
        public void SetRequestedDomainSettingsAsync(string AuthUserName, string AuthPassword, string DomainName, string[] newSettings, object userState) {
            if ((this.SetRequestedDomainSettingsOperationCompleted == null)) {
                this.SetRequestedDomainSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetRequestedDomainSettingsOperationCompleted);
            }
            this.InvokeAsync("SetRequestedDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        newSettings}, this.SetRequestedDomainSettingsOperationCompleted, userState);
        }
        
        private void OnSetRequestedDomainSettingsOperationCompleted(object arg) {
            if ((this.SetRequestedDomainSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetRequestedDomainSettingsCompleted(this, new SetRequestedDomainSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 DeleteDomain(string AuthUserName, string AuthPassword, string DomainName, bool DeleteFiles) {
            object[] results = this.Invoke("DeleteDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        DeleteFiles});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteDomain(string AuthUserName, string AuthPassword, string DomainName, bool DeleteFiles, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        DeleteFiles}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndDeleteDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteDomainAsync(string AuthUserName, string AuthPassword, string DomainName, bool DeleteFiles) {
            this.DeleteDomainAsync(AuthUserName, AuthPassword, DomainName, DeleteFiles, null);
        }
        
        /// <remarks/>
        public void DeleteDomainAsync(string AuthUserName, string AuthPassword, string DomainName, bool DeleteFiles, object userState) {
            if ((this.DeleteDomainOperationCompleted == null)) {
                this.DeleteDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDomainOperationCompleted);
            }
            this.InvokeAsync("DeleteDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        DeleteFiles}, this.DeleteDomainOperationCompleted, userState);
        }
        
        private void OnDeleteDomainOperationCompleted(object arg) {
            if ((this.DeleteDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDomainCompleted(this, new DeleteDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAllDomains", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainListResult GetAllDomains(string AuthUserName, string AuthPassword) {
            object[] results = this.Invoke("GetAllDomains", new object[] {
                        AuthUserName,
                        AuthPassword});
            return ((DomainListResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAllDomains(string AuthUserName, string AuthPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAllDomains", new object[] {
                        AuthUserName,
                        AuthPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainListResult EndGetAllDomains(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainListResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAllDomainsAsync(string AuthUserName, string AuthPassword) {
            this.GetAllDomainsAsync(AuthUserName, AuthPassword, null);
        }
        
        /// <remarks/>
        public void GetAllDomainsAsync(string AuthUserName, string AuthPassword, object userState) {
            if ((this.GetAllDomainsOperationCompleted == null)) {
                this.GetAllDomainsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllDomainsOperationCompleted);
            }
            this.InvokeAsync("GetAllDomains", new object[] {
                        AuthUserName,
                        AuthPassword}, this.GetAllDomainsOperationCompleted, userState);
        }
        
        private void OnGetAllDomainsOperationCompleted(object arg) {
            if ((this.GetAllDomainsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllDomainsCompleted(this, new GetAllDomainsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainStatistics", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public StatInfoResult GetDomainStatistics(string AuthUserName, string AuthPassword, string DomainName, System.DateTime StartDate, System.DateTime EndDate) {
            object[] results = this.Invoke("GetDomainStatistics", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        StartDate,
                        EndDate});
            return ((StatInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainStatistics(string AuthUserName, string AuthPassword, string DomainName, System.DateTime StartDate, System.DateTime EndDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainStatistics", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        StartDate,
                        EndDate}, callback, asyncState);
        }
        
        /// <remarks/>
        public StatInfoResult EndGetDomainStatistics(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StatInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainStatisticsAsync(string AuthUserName, string AuthPassword, string DomainName, System.DateTime StartDate, System.DateTime EndDate) {
            this.GetDomainStatisticsAsync(AuthUserName, AuthPassword, DomainName, StartDate, EndDate, null);
        }
        
        /// <remarks/>
        public void GetDomainStatisticsAsync(string AuthUserName, string AuthPassword, string DomainName, System.DateTime StartDate, System.DateTime EndDate, object userState) {
            if ((this.GetDomainStatisticsOperationCompleted == null)) {
                this.GetDomainStatisticsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainStatisticsOperationCompleted);
            }
            this.InvokeAsync("GetDomainStatistics", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        StartDate,
                        EndDate}, this.GetDomainStatisticsOperationCompleted, userState);
        }
        
        private void OnGetDomainStatisticsOperationCompleted(object arg) {
            if ((this.GetDomainStatisticsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainStatisticsCompleted(this, new GetDomainStatisticsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetAllDomainStatistics", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AllDomainStatResult GetAllDomainStatistics(string AuthUserName, string AuthPassword, System.DateTime StartDate, System.DateTime EndDate) {
            object[] results = this.Invoke("GetAllDomainStatistics", new object[] {
                        AuthUserName,
                        AuthPassword,
                        StartDate,
                        EndDate});
            return ((AllDomainStatResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetAllDomainStatistics(string AuthUserName, string AuthPassword, System.DateTime StartDate, System.DateTime EndDate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAllDomainStatistics", new object[] {
                        AuthUserName,
                        AuthPassword,
                        StartDate,
                        EndDate}, callback, asyncState);
        }
        
        /// <remarks/>
        public AllDomainStatResult EndGetAllDomainStatistics(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AllDomainStatResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetAllDomainStatisticsAsync(string AuthUserName, string AuthPassword, System.DateTime StartDate, System.DateTime EndDate) {
            this.GetAllDomainStatisticsAsync(AuthUserName, AuthPassword, StartDate, EndDate, null);
        }
        
        /// <remarks/>
        public void GetAllDomainStatisticsAsync(string AuthUserName, string AuthPassword, System.DateTime StartDate, System.DateTime EndDate, object userState) {
            if ((this.GetAllDomainStatisticsOperationCompleted == null)) {
                this.GetAllDomainStatisticsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAllDomainStatisticsOperationCompleted);
            }
            this.InvokeAsync("GetAllDomainStatistics", new object[] {
                        AuthUserName,
                        AuthPassword,
                        StartDate,
                        EndDate}, this.GetAllDomainStatisticsOperationCompleted, userState);
        }
        
        private void OnGetAllDomainStatisticsOperationCompleted(object arg) {
            if ((this.GetAllDomainStatisticsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAllDomainStatisticsCompleted(this, new GetAllDomainStatisticsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetPrimaryDomainAdmin", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PrimaryDomainAdminResult GetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName) {
            object[] results = this.Invoke("GetPrimaryDomainAdmin", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName});
            return ((PrimaryDomainAdminResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetPrimaryDomainAdmin", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public PrimaryDomainAdminResult EndGetPrimaryDomainAdmin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PrimaryDomainAdminResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetPrimaryDomainAdminAsync(string AuthUserName, string AuthPassword, string DomainName) {
            this.GetPrimaryDomainAdminAsync(AuthUserName, AuthPassword, DomainName, null);
        }
        
        /// <remarks/>
        public void GetPrimaryDomainAdminAsync(string AuthUserName, string AuthPassword, string DomainName, object userState) {
            if ((this.GetPrimaryDomainAdminOperationCompleted == null)) {
                this.GetPrimaryDomainAdminOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPrimaryDomainAdminOperationCompleted);
            }
            this.InvokeAsync("GetPrimaryDomainAdmin", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName}, this.GetPrimaryDomainAdminOperationCompleted, userState);
        }
        
        private void OnGetPrimaryDomainAdminOperationCompleted(object arg) {
            if ((this.GetPrimaryDomainAdminCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPrimaryDomainAdminCompleted(this, new GetPrimaryDomainAdminCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetPrimaryDomainAdmin", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 SetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName, string AdminUserName) {
            object[] results = this.Invoke("SetPrimaryDomainAdmin", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        AdminUserName});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetPrimaryDomainAdmin(string AuthUserName, string AuthPassword, string DomainName, string AdminUserName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetPrimaryDomainAdmin", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        AdminUserName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndSetPrimaryDomainAdmin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void SetPrimaryDomainAdminAsync(string AuthUserName, string AuthPassword, string DomainName, string AdminUserName) {
            this.SetPrimaryDomainAdminAsync(AuthUserName, AuthPassword, DomainName, AdminUserName, null);
        }
        
        /// <remarks/>
        public void SetPrimaryDomainAdminAsync(string AuthUserName, string AuthPassword, string DomainName, string AdminUserName, object userState) {
            if ((this.SetPrimaryDomainAdminOperationCompleted == null)) {
                this.SetPrimaryDomainAdminOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetPrimaryDomainAdminOperationCompleted);
            }
            this.InvokeAsync("SetPrimaryDomainAdmin", new object[] {
                        AuthUserName,
                        AuthPassword,
                        DomainName,
                        AdminUserName}, this.SetPrimaryDomainAdminOperationCompleted, userState);
        }
        
        private void OnSetPrimaryDomainAdminOperationCompleted(object arg) {
            if ((this.SetPrimaryDomainAdminCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetPrimaryDomainAdminCompleted(this, new SetPrimaryDomainAdminCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainDefaults", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainSettingsResult GetDomainDefaults(string AuthUserName, string AuthPassword) {
            object[] results = this.Invoke("GetDomainDefaults", new object[] {
                        AuthUserName,
                        AuthPassword});
            return ((DomainSettingsResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainDefaults(string AuthUserName, string AuthPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainDefaults", new object[] {
                        AuthUserName,
                        AuthPassword}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainSettingsResult EndGetDomainDefaults(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainSettingsResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainDefaultsAsync(string AuthUserName, string AuthPassword) {
            this.GetDomainDefaultsAsync(AuthUserName, AuthPassword, null);
        }
        
        /// <remarks/>
        public void GetDomainDefaultsAsync(string AuthUserName, string AuthPassword, object userState) {
            if ((this.GetDomainDefaultsOperationCompleted == null)) {
                this.GetDomainDefaultsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainDefaultsOperationCompleted);
            }
            this.InvokeAsync("GetDomainDefaults", new object[] {
                        AuthUserName,
                        AuthPassword}, this.GetDomainDefaultsOperationCompleted, userState);
        }
        
        private void OnGetDomainDefaultsOperationCompleted(object arg) {
            if ((this.GetDomainDefaultsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainDefaultsCompleted(this, new GetDomainDefaultsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DisableDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 DisableDomain(string AuthUserName, string AuthPassword, string domainName) {
            object[] results = this.Invoke("DisableDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDisableDomain(string AuthUserName, string AuthPassword, string domainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DisableDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndDisableDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void DisableDomainAsync(string AuthUserName, string AuthPassword, string domainName) {
            this.DisableDomainAsync(AuthUserName, AuthPassword, domainName, null);
        }
        
        /// <remarks/>
        public void DisableDomainAsync(string AuthUserName, string AuthPassword, string domainName, object userState) {
            if ((this.DisableDomainOperationCompleted == null)) {
                this.DisableDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDisableDomainOperationCompleted);
            }
            this.InvokeAsync("DisableDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, this.DisableDomainOperationCompleted, userState);
        }
        
        private void OnDisableDomainOperationCompleted(object arg) {
            if ((this.DisableDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DisableDomainCompleted(this, new DisableDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/EnableDomain", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 EnableDomain(string AuthUserName, string AuthPassword, string domainName) {
            object[] results = this.Invoke("EnableDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginEnableDomain(string AuthUserName, string AuthPassword, string domainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EnableDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndEnableDomain(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void EnableDomainAsync(string AuthUserName, string AuthPassword, string domainName) {
            this.EnableDomainAsync(AuthUserName, AuthPassword, domainName, null);
        }
        
        /// <remarks/>
        public void EnableDomainAsync(string AuthUserName, string AuthPassword, string domainName, object userState) {
            if ((this.EnableDomainOperationCompleted == null)) {
                this.EnableDomainOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnableDomainOperationCompleted);
            }
            this.InvokeAsync("EnableDomain", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, this.EnableDomainOperationCompleted, userState);
        }
        
        private void OnEnableDomainOperationCompleted(object arg) {
            if ((this.EnableDomainCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnableDomainCompleted(this, new EnableDomainCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainInfoResult GetDomainInfo(string AuthUserName, string AuthPassword, string domainName) {
            object[] results = this.Invoke("GetDomainInfo", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName});
            return ((DomainInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainInfo(string AuthUserName, string AuthPassword, string domainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainInfo", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainInfoResult EndGetDomainInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainInfoAsync(string AuthUserName, string AuthPassword, string domainName) {
            this.GetDomainInfoAsync(AuthUserName, AuthPassword, domainName, null);
        }
        
        /// <remarks/>
        public void GetDomainInfoAsync(string AuthUserName, string AuthPassword, string domainName, object userState) {
            if ((this.GetDomainInfoOperationCompleted == null)) {
                this.GetDomainInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainInfoOperationCompleted);
            }
            this.InvokeAsync("GetDomainInfo", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, this.GetDomainInfoOperationCompleted, userState);
        }
        
        private void OnGetDomainInfoOperationCompleted(object arg) {
            if ((this.GetDomainInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainInfoCompleted(this, new GetDomainInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainSettings", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainSettingsResult GetDomainSettings(string AuthUserName, string AuthPassword, string domainName) {
            object[] results = this.Invoke("GetDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName});
            return ((DomainSettingsResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainSettings(string AuthUserName, string AuthPassword, string domainName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainSettingsResult EndGetDomainSettings(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainSettingsResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainSettingsAsync(string AuthUserName, string AuthPassword, string domainName) {
            this.GetDomainSettingsAsync(AuthUserName, AuthPassword, domainName, null);
        }
        
        /// <remarks/>
        public void GetDomainSettingsAsync(string AuthUserName, string AuthPassword, string domainName, object userState) {
            if ((this.GetDomainSettingsOperationCompleted == null)) {
                this.GetDomainSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainSettingsOperationCompleted);
            }
            this.InvokeAsync("GetDomainSettings", new object[] {
                        AuthUserName,
                        AuthPassword,
                        domainName}, this.GetDomainSettingsOperationCompleted, userState);
        }
        
        private void OnGetDomainSettingsOperationCompleted(object arg) {
            if ((this.GetDomainSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainSettingsCompleted(this, new GetDomainSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainForwarding", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainForwardInfoResult GetDomainForwarding(string AuthUserName, string AuthPassword, bool includeDomains) {
            object[] results = this.Invoke("GetDomainForwarding", new object[] {
                        AuthUserName,
                        AuthPassword,
                        includeDomains});
            return ((DomainForwardInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainForwarding(string AuthUserName, string AuthPassword, bool includeDomains, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainForwarding", new object[] {
                        AuthUserName,
                        AuthPassword,
                        includeDomains}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainForwardInfoResult EndGetDomainForwarding(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainForwardInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainForwardingAsync(string AuthUserName, string AuthPassword, bool includeDomains) {
            this.GetDomainForwardingAsync(AuthUserName, AuthPassword, includeDomains, null);
        }
        
        /// <remarks/>
        public void GetDomainForwardingAsync(string AuthUserName, string AuthPassword, bool includeDomains, object userState) {
            if ((this.GetDomainForwardingOperationCompleted == null)) {
                this.GetDomainForwardingOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainForwardingOperationCompleted);
            }
            this.InvokeAsync("GetDomainForwarding", new object[] {
                        AuthUserName,
                        AuthPassword,
                        includeDomains}, this.GetDomainForwardingOperationCompleted, userState);
        }
        
        private void OnGetDomainForwardingOperationCompleted(object arg) {
            if ((this.GetDomainForwardingCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainForwardingCompleted(this, new GetDomainForwardingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainForwardingBlock", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainForwardBlockInfoResult GetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID) {
            object[] results = this.Invoke("GetDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID});
            return ((DomainForwardBlockInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainForwardBlockInfoResult EndGetDomainForwardingBlock(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainForwardBlockInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, int blockID) {
            this.GetDomainForwardingBlockAsync(AuthUserName, AuthPassword, blockID, null);
        }
        
        /// <remarks/>
        public void GetDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, int blockID, object userState) {
            if ((this.GetDomainForwardingBlockOperationCompleted == null)) {
                this.GetDomainForwardingBlockOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainForwardingBlockOperationCompleted);
            }
            this.InvokeAsync("GetDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID}, this.GetDomainForwardingBlockOperationCompleted, userState);
        }
        
        private void OnGetDomainForwardingBlockOperationCompleted(object arg) {
            if ((this.GetDomainForwardingBlockCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainForwardingBlockCompleted(this, new GetDomainForwardingBlockCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetDomainForwardingBlockByTargetAddress", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DomainForwardBlockInfoResult GetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress) {
            object[] results = this.Invoke("GetDomainForwardingBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress});
            return ((DomainForwardBlockInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetDomainForwardingBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress}, callback, asyncState);
        }
        
        /// <remarks/>
        public DomainForwardBlockInfoResult EndGetDomainForwardingBlockByTargetAddress(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DomainForwardBlockInfoResult)(results[0]));
        }
        
        /// <remarks/>
        public void GetDomainForwardingBlockByTargetAddressAsync(string AuthUserName, string AuthPassword, string targetAddress) {
            this.GetDomainForwardingBlockByTargetAddressAsync(AuthUserName, AuthPassword, targetAddress, null);
        }
        
        /// <remarks/>
        public void GetDomainForwardingBlockByTargetAddressAsync(string AuthUserName, string AuthPassword, string targetAddress, object userState) {
            if ((this.GetDomainForwardingBlockByTargetAddressOperationCompleted == null)) {
                this.GetDomainForwardingBlockByTargetAddressOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDomainForwardingBlockByTargetAddressOperationCompleted);
            }
            this.InvokeAsync("GetDomainForwardingBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress}, this.GetDomainForwardingBlockByTargetAddressOperationCompleted, userState);
        }
        
        private void OnGetDomainForwardingBlockByTargetAddressOperationCompleted(object arg) {
            if ((this.GetDomainForwardingBlockByTargetAddressCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDomainForwardingBlockByTargetAddressCompleted(this, new GetDomainForwardingBlockByTargetAddressCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetDomainForwardingBlock", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 SetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID, string targetAddress, string[] domains) {
            object[] results = this.Invoke("SetDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID,
                        targetAddress,
                        domains});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID, string targetAddress, string[] domains, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID,
                        targetAddress,
                        domains}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndSetDomainForwardingBlock(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void SetDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, int blockID, string targetAddress, string[] domains) {
            this.SetDomainForwardingBlockAsync(AuthUserName, AuthPassword, blockID, targetAddress, domains, null);
        }
        
        /// <remarks/>
        public void SetDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, int blockID, string targetAddress, string[] domains, object userState) {
            if ((this.SetDomainForwardingBlockOperationCompleted == null)) {
                this.SetDomainForwardingBlockOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetDomainForwardingBlockOperationCompleted);
            }
            this.InvokeAsync("SetDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID,
                        targetAddress,
                        domains}, this.SetDomainForwardingBlockOperationCompleted, userState);
        }
        
        private void OnSetDomainForwardingBlockOperationCompleted(object arg) {
            if ((this.SetDomainForwardingBlockCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetDomainForwardingBlockCompleted(this, new SetDomainForwardingBlockCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SetDomainForwardingBlockByTargetAddress", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 SetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress, string[] domains) {
            object[] results = this.Invoke("SetDomainForwardingBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress,
                        domains});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSetDomainForwardingBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress, string[] domains, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SetDomainForwardingBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress,
                        domains}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndSetDomainForwardingBlockByTargetAddress(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void SetDomainForwardingBlockByTargetAddressAsync(string AuthUserName, string AuthPassword, string targetAddress, string[] domains) {
            this.SetDomainForwardingBlockByTargetAddressAsync(AuthUserName, AuthPassword, targetAddress, domains, null);
        }
        
        /// <remarks/>
        public void SetDomainForwardingBlockByTargetAddressAsync(string AuthUserName, string AuthPassword, string targetAddress, string[] domains, object userState) {
            if ((this.SetDomainForwardingBlockByTargetAddressOperationCompleted == null)) {
                this.SetDomainForwardingBlockByTargetAddressOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetDomainForwardingBlockByTargetAddressOperationCompleted);
            }
            this.InvokeAsync("SetDomainForwardingBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress,
                        domains}, this.SetDomainForwardingBlockByTargetAddressOperationCompleted, userState);
        }
        
        private void OnSetDomainForwardingBlockByTargetAddressOperationCompleted(object arg) {
            if ((this.SetDomainForwardingBlockByTargetAddressCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetDomainForwardingBlockByTargetAddressCompleted(this, new SetDomainForwardingBlockByTargetAddressCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddDomainForwardingBlock", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 AddDomainForwardingBlock(string AuthUserName, string AuthPassword, string targetAddress, string[] domains) {
            object[] results = this.Invoke("AddDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress,
                        domains});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddDomainForwardingBlock(string AuthUserName, string AuthPassword, string targetAddress, string[] domains, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress,
                        domains}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndAddDomainForwardingBlock(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void AddDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, string targetAddress, string[] domains) {
            this.AddDomainForwardingBlockAsync(AuthUserName, AuthPassword, targetAddress, domains, null);
        }
        
        /// <remarks/>
        public void AddDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, string targetAddress, string[] domains, object userState) {
            if ((this.AddDomainForwardingBlockOperationCompleted == null)) {
                this.AddDomainForwardingBlockOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddDomainForwardingBlockOperationCompleted);
            }
            this.InvokeAsync("AddDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress,
                        domains}, this.AddDomainForwardingBlockOperationCompleted, userState);
        }
        
        private void OnAddDomainForwardingBlockOperationCompleted(object arg) {
            if ((this.AddDomainForwardingBlockCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddDomainForwardingBlockCompleted(this, new AddDomainForwardingBlockCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteDomainForwardingBlock", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 DeleteDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID) {
            object[] results = this.Invoke("DeleteDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteDomainForwardingBlock(string AuthUserName, string AuthPassword, int blockID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndDeleteDomainForwardingBlock(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, int blockID) {
            this.DeleteDomainForwardingBlockAsync(AuthUserName, AuthPassword, blockID, null);
        }
        
        /// <remarks/>
        public void DeleteDomainForwardingBlockAsync(string AuthUserName, string AuthPassword, int blockID, object userState) {
            if ((this.DeleteDomainForwardingBlockOperationCompleted == null)) {
                this.DeleteDomainForwardingBlockOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDomainForwardingBlockOperationCompleted);
            }
            this.InvokeAsync("DeleteDomainForwardingBlock", new object[] {
                        AuthUserName,
                        AuthPassword,
                        blockID}, this.DeleteDomainForwardingBlockOperationCompleted, userState);
        }
        
        private void OnDeleteDomainForwardingBlockOperationCompleted(object arg) {
            if ((this.DeleteDomainForwardingBlockCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDomainForwardingBlockCompleted(this, new DeleteDomainForwardingBlockCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteDomainForwardBlockByTargetAddress", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult1 DeleteDomainForwardBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress) {
            object[] results = this.Invoke("DeleteDomainForwardBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress});
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteDomainForwardBlockByTargetAddress(string AuthUserName, string AuthPassword, string targetAddress, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteDomainForwardBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress}, callback, asyncState);
        }
        
        /// <remarks/>
        public GenericResult1 EndDeleteDomainForwardBlockByTargetAddress(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult1)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteDomainForwardBlockByTargetAddressAsync(string AuthUserName, string AuthPassword, string targetAddress) {
            this.DeleteDomainForwardBlockByTargetAddressAsync(AuthUserName, AuthPassword, targetAddress, null);
        }
        
        /// <remarks/>
        public void DeleteDomainForwardBlockByTargetAddressAsync(string AuthUserName, string AuthPassword, string targetAddress, object userState) {
            if ((this.DeleteDomainForwardBlockByTargetAddressOperationCompleted == null)) {
                this.DeleteDomainForwardBlockByTargetAddressOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteDomainForwardBlockByTargetAddressOperationCompleted);
            }
            this.InvokeAsync("DeleteDomainForwardBlockByTargetAddress", new object[] {
                        AuthUserName,
                        AuthPassword,
                        targetAddress}, this.DeleteDomainForwardBlockByTargetAddressOperationCompleted, userState);
        }
        
        private void OnDeleteDomainForwardBlockByTargetAddressOperationCompleted(object arg) {
            if ((this.DeleteDomainForwardBlockByTargetAddressCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteDomainForwardBlockByTargetAddressCompleted(this, new DeleteDomainForwardBlockByTargetAddressCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
