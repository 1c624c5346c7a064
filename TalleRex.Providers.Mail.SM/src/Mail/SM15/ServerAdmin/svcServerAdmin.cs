namespace TalleRex.Mail.SM15.ServerAdmin {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="svcServerAdminSoap", Namespace="http://tempuri.org/")]
    public partial class svcServerAdmin : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback StartServicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback StopServicesOperationCompleted;
        
        private System.Threading.SendOrPostCallback RequestStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetEditionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSpoolMessageCountOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteServerPortOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListServerPortsOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddServerPortOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSMTPBlockedSendersOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSMTPBlockedSenderOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddDOSAbuseDetectionRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddHarvestingAbuseDetectionRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddInternalSpammerNotificationAbuseDetectionRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddAbuseDetectionRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteAbuseDetectionRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAbuseDetectionRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDOSAbuseDetectionRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetHarvestingAbuseDetectionRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetInternalSpammerNotificationAbuseDetectionRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBouncesAbuseDetectionRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBruteForceAbuseDetectionRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateAbuseDetectionRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddIncomingGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetIncomingGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListIncomingGatewaysOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateIncomingGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveIncomingGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteSpamAssassinServerOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSpamAssassinServerOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListSpamAssassinServersOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRequestedSystemSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetRequestedSystemSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListPortsAssignedToIPOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemovePortFromIPOperationCompleted;
        
        private System.Threading.SendOrPostCallback AssignPortToIPOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListGatewaysOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSmarterMailGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateGatewayOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetGlobalTrustedSendersOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddGlobalTrustedSenderOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteGlobalTrustedSenderOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddGreylistingFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListGreylistingFiltersOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteGreylistingFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetWhitelistEntriesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetWhitelistEntries2OperationCompleted;
        
        private System.Threading.SendOrPostCallback SetWhitelistEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetWhitelistEntry2OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBlacklistEntriesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetBlacklistEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddForwardingBlacklistEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteForwardingBlacklistEntryOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListForwardingBlacklistEntriesOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSmtpAuthenticationBypassOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteSmtpAuthenticationBypassOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSmtpAuthenticationBypassesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListSystemAdminsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetSystemAdminPasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteSystemAdminOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddSystemAdminOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddIPRestrictionToSystemAdminOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveIPRestrictionFromSystemAdminOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddHostnameOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteHostnameOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListHostnamesOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddFolderAutocleanRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteFolderAutoCleanRuleOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListFolderAutoCleanRulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetReservedDomainNamesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetReservedDomainNamesOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddReservedDomainNamesOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveReservedDomainNamesOperationCompleted;
        
        public svcServerAdmin() {
            this.Url = "http://localhost:9998/Services/svcServerAdmin.asmx";
        }
        
        public event StartServicesCompletedEventHandler StartServicesCompleted;
        
        public event StopServicesCompletedEventHandler StopServicesCompleted;
        
        public event RequestStatusCompletedEventHandler RequestStatusCompleted;
        
        public event GetEditionCompletedEventHandler GetEditionCompleted;
        
        public event GetSpoolMessageCountCompletedEventHandler GetSpoolMessageCountCompleted;
        
        public event DeleteServerPortCompletedEventHandler DeleteServerPortCompleted;
        
        public event ListServerPortsCompletedEventHandler ListServerPortsCompleted;
        
        public event AddServerPortCompletedEventHandler AddServerPortCompleted;
        
        public event GetSMTPBlockedSendersCompletedEventHandler GetSMTPBlockedSendersCompleted;
        
        public event AddSMTPBlockedSenderCompletedEventHandler AddSMTPBlockedSenderCompleted;
        
        public event AddDOSAbuseDetectionRuleCompletedEventHandler AddDOSAbuseDetectionRuleCompleted;
        
        public event AddHarvestingAbuseDetectionRuleCompletedEventHandler AddHarvestingAbuseDetectionRuleCompleted;
        
        public event AddInternalSpammerNotificationAbuseDetectionRuleCompletedEventHandler AddInternalSpammerNotificationAbuseDetectionRuleCompleted;
        
        public event AddAbuseDetectionRuleCompletedEventHandler AddAbuseDetectionRuleCompleted;
        
        public event DeleteAbuseDetectionRuleCompletedEventHandler DeleteAbuseDetectionRuleCompleted;
        
        public event GetAbuseDetectionRulesCompletedEventHandler GetAbuseDetectionRulesCompleted;
        
        public event GetDOSAbuseDetectionRulesCompletedEventHandler GetDOSAbuseDetectionRulesCompleted;
        
        public event GetHarvestingAbuseDetectionRulesCompletedEventHandler GetHarvestingAbuseDetectionRulesCompleted;
        
        public event GetInternalSpammerNotificationAbuseDetectionRulesCompletedEventHandler GetInternalSpammerNotificationAbuseDetectionRulesCompleted;
        
        public event GetBouncesAbuseDetectionRulesCompletedEventHandler GetBouncesAbuseDetectionRulesCompleted;
        
        public event GetBruteForceAbuseDetectionRulesCompletedEventHandler GetBruteForceAbuseDetectionRulesCompleted;
        
        public event UpdateAbuseDetectionRuleCompletedEventHandler UpdateAbuseDetectionRuleCompleted;
        
        public event AddIncomingGatewayCompletedEventHandler AddIncomingGatewayCompleted;
        
        public event GetIncomingGatewayCompletedEventHandler GetIncomingGatewayCompleted;
        
        public event ListIncomingGatewaysCompletedEventHandler ListIncomingGatewaysCompleted;
        
        public event UpdateIncomingGatewayCompletedEventHandler UpdateIncomingGatewayCompleted;
        
        public event RemoveIncomingGatewayCompletedEventHandler RemoveIncomingGatewayCompleted;
        
        public event DeleteSpamAssassinServerCompletedEventHandler DeleteSpamAssassinServerCompleted;
        
        public event AddSpamAssassinServerCompletedEventHandler AddSpamAssassinServerCompleted;
        
        public event ListSpamAssassinServersCompletedEventHandler ListSpamAssassinServersCompleted;
        
        public event GetRequestedSystemSettingsCompletedEventHandler GetRequestedSystemSettingsCompleted;
        
        public event SetRequestedSystemSettingsCompletedEventHandler SetRequestedSystemSettingsCompleted;
        
        public event ListPortsAssignedToIPCompletedEventHandler ListPortsAssignedToIPCompleted;
        
        public event RemovePortFromIPCompletedEventHandler RemovePortFromIPCompleted;
        
        public event AssignPortToIPCompletedEventHandler AssignPortToIPCompleted;
        
        public event ListGatewaysCompletedEventHandler ListGatewaysCompleted;
        
        public event GetGatewayCompletedEventHandler GetGatewayCompleted;
        
        public event AddGatewayCompletedEventHandler AddGatewayCompleted;
        
        public event AddSmarterMailGatewayCompletedEventHandler AddSmarterMailGatewayCompleted;
        
        public event RemoveGatewayCompletedEventHandler RemoveGatewayCompleted;
        
        public event UpdateGatewayCompletedEventHandler UpdateGatewayCompleted;
        
        public event GetGlobalTrustedSendersCompletedEventHandler GetGlobalTrustedSendersCompleted;
        
        public event AddGlobalTrustedSenderCompletedEventHandler AddGlobalTrustedSenderCompleted;
        
        public event DeleteGlobalTrustedSenderCompletedEventHandler DeleteGlobalTrustedSenderCompleted;
        
        public event AddGreylistingFilterCompletedEventHandler AddGreylistingFilterCompleted;
        
        public event ListGreylistingFiltersCompletedEventHandler ListGreylistingFiltersCompleted;
        
        public event DeleteGreylistingFilterCompletedEventHandler DeleteGreylistingFilterCompleted;
        
        public event GetWhitelistEntriesCompletedEventHandler GetWhitelistEntriesCompleted;
        
        public event GetWhitelistEntries2CompletedEventHandler GetWhitelistEntries2Completed;
        
        public event SetWhitelistEntryCompletedEventHandler SetWhitelistEntryCompleted;
        
        public event SetWhitelistEntry2CompletedEventHandler SetWhitelistEntry2Completed;
        
        public event GetBlacklistEntriesCompletedEventHandler GetBlacklistEntriesCompleted;
        
        public event SetBlacklistEntryCompletedEventHandler SetBlacklistEntryCompleted;
        
        public event AddForwardingBlacklistEntryCompletedEventHandler AddForwardingBlacklistEntryCompleted;
        
        public event DeleteForwardingBlacklistEntryCompletedEventHandler DeleteForwardingBlacklistEntryCompleted;
        
        public event ListForwardingBlacklistEntriesCompletedEventHandler ListForwardingBlacklistEntriesCompleted;
        
        public event AddSmtpAuthenticationBypassCompletedEventHandler AddSmtpAuthenticationBypassCompleted;
        
        public event DeleteSmtpAuthenticationBypassCompletedEventHandler DeleteSmtpAuthenticationBypassCompleted;
        
        public event GetSmtpAuthenticationBypassesCompletedEventHandler GetSmtpAuthenticationBypassesCompleted;
        
        public event ListSystemAdminsCompletedEventHandler ListSystemAdminsCompleted;
        
        public event SetSystemAdminPasswordCompletedEventHandler SetSystemAdminPasswordCompleted;
        
        public event DeleteSystemAdminCompletedEventHandler DeleteSystemAdminCompleted;
        
        public event AddSystemAdminCompletedEventHandler AddSystemAdminCompleted;
        
        public event AddIPRestrictionToSystemAdminCompletedEventHandler AddIPRestrictionToSystemAdminCompleted;
        
        public event RemoveIPRestrictionFromSystemAdminCompletedEventHandler RemoveIPRestrictionFromSystemAdminCompleted;
        
        public event AddHostnameCompletedEventHandler AddHostnameCompleted;
        
        public event DeleteHostnameCompletedEventHandler DeleteHostnameCompleted;
        
        public event ListHostnamesCompletedEventHandler ListHostnamesCompleted;
        
        public event AddFolderAutocleanRuleCompletedEventHandler AddFolderAutocleanRuleCompleted;
        
        public event DeleteFolderAutoCleanRuleCompletedEventHandler DeleteFolderAutoCleanRuleCompleted;
        
        public event ListFolderAutoCleanRulesCompletedEventHandler ListFolderAutoCleanRulesCompleted;
        
        public event GetReservedDomainNamesCompletedEventHandler GetReservedDomainNamesCompleted;
        
        public event SetReservedDomainNamesCompletedEventHandler SetReservedDomainNamesCompleted;
        
        public event AddReservedDomainNamesCompletedEventHandler AddReservedDomainNamesCompleted;
        
        public event RemoveReservedDomainNamesCompletedEventHandler RemoveReservedDomainNamesCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/StartServices", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult StartServices(string AuthUserName, string AuthPassword, string[] ServicesToStart) {
            object[] results = this.Invoke("StartServices", new object[] {
                    AuthUserName,
                    AuthPassword,
                    ServicesToStart});
            return ((GenericResult)(results[0]));
        }
        
        public System.IAsyncResult BeginStartServices(string AuthUserName, string AuthPassword, string[] ServicesToStart, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StartServices", new object[] {
                        AuthUserName,
                        AuthPassword,
                        ServicesToStart}, callback, asyncState);
        }
        
        public GenericResult EndStartServices(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult)(results[0]));
        }
        
        public void StartServicesAsync(string AuthUserName, string AuthPassword, string[] ServicesToStart) {
            this.StartServicesAsync(AuthUserName, AuthPassword, ServicesToStart, null);
        }
        
        public void StartServicesAsync(string AuthUserName, string AuthPassword, string[] ServicesToStart, object userState) {
            if ((this.StartServicesOperationCompleted == null)) {
                this.StartServicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStartServicesOperationCompleted);
            }
            this.InvokeAsync("StartServices", new object[] {
                        AuthUserName,
                        AuthPassword,
                        ServicesToStart}, this.StartServicesOperationCompleted, userState);
        }
        
        private void OnStartServicesOperationCompleted(object arg) {
            if ((this.StartServicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StartServicesCompleted(this, new StartServicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/StopServices", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult StopServices(string AuthUserName, string AuthPassword, string[] ServicesToStop) {
            object[] results = this.Invoke("StopServices", new object[] {
                    AuthUserName,
                    AuthPassword,
                    ServicesToStop});
            return ((GenericResult)(results[0]));
        }
        
        public System.IAsyncResult BeginStopServices(string AuthUserName, string AuthPassword, string[] ServicesToStop, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StopServices", new object[] {
                        AuthUserName,
                        AuthPassword,
                        ServicesToStop}, callback, asyncState);
        }
        
        public GenericResult EndStopServices(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult)(results[0]));
        }
        
        public void StopServicesAsync(string AuthUserName, string AuthPassword, string[] ServicesToStop) {
            this.StopServicesAsync(AuthUserName, AuthPassword, ServicesToStop, null);
        }
        
        public void StopServicesAsync(string AuthUserName, string AuthPassword, string[] ServicesToStop, object userState) {
            if ((this.StopServicesOperationCompleted == null)) {
                this.StopServicesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStopServicesOperationCompleted);
            }
            this.InvokeAsync("StopServices", new object[] {
                        AuthUserName,
                        AuthPassword,
                        ServicesToStop}, this.StopServicesOperationCompleted, userState);
        }
        
        private void OnStopServicesOperationCompleted(object arg) {
            if ((this.StopServicesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StopServicesCompleted(this, new StopServicesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RequestStatus", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public RequestStatusResult RequestStatus(string AuthUserName, string AuthPassword, string[] reqStats) {
            object[] results = this.Invoke("RequestStatus", new object[] {
                    AuthUserName,
                    AuthPassword,
                    reqStats});
            return ((RequestStatusResult)(results[0]));
        }
        
        public System.IAsyncResult BeginRequestStatus(string AuthUserName, string AuthPassword, string[] reqStats, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RequestStatus", new object[] {
                        AuthUserName,
                        AuthPassword,
                        reqStats}, callback, asyncState);
        }
        
        public RequestStatusResult EndRequestStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestStatusResult)(results[0]));
        }
        
        public void RequestStatusAsync(string AuthUserName, string AuthPassword, string[] reqStats) {
            this.RequestStatusAsync(AuthUserName, AuthPassword, reqStats, null);
        }
        
        public void RequestStatusAsync(string AuthUserName, string AuthPassword, string[] reqStats, object userState) {
            if ((this.RequestStatusOperationCompleted == null)) {
                this.RequestStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRequestStatusOperationCompleted);
            }
            this.InvokeAsync("RequestStatus", new object[] {
                        AuthUserName,
                        AuthPassword,
                        reqStats}, this.RequestStatusOperationCompleted, userState);
        }
        
        private void OnRequestStatusOperationCompleted(object arg) {
            if ((this.RequestStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RequestStatusCompleted(this, new RequestStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetEdition", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public EditionResult GetEdition(string AuthUserName, string AuthPassword) {
            object[] results = this.Invoke("GetEdition", new object[] {
                    AuthUserName,
                    AuthPassword});
            return ((EditionResult)(results[0]));
        }
        
        public System.IAsyncResult BeginGetEdition(string AuthUserName, string AuthPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetEdition", new object[] {
                        AuthUserName,
                        AuthPassword}, callback, asyncState);
        }
        
        public EditionResult EndGetEdition(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((EditionResult)(results[0]));
        }
        
        public void GetEditionAsync(string AuthUserName, string AuthPassword) {
            this.GetEditionAsync(AuthUserName, AuthPassword, null);
        }
        
        public void GetEditionAsync(string AuthUserName, string AuthPassword, object userState) {
            if ((this.GetEditionOperationCompleted == null)) {
                this.GetEditionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetEditionOperationCompleted);
            }
            this.InvokeAsync("GetEdition", new object[] {
                        AuthUserName,
                        AuthPassword}, this.GetEditionOperationCompleted, userState);
        }
        
        private void OnGetEditionOperationCompleted(object arg) {
            if ((this.GetEditionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetEditionCompleted(this, new GetEditionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSpoolMessageCount", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public MessageCountResult GetSpoolMessageCount(string AuthUserName, string AuthPassword) {
            object[] results = this.Invoke("GetSpoolMessageCount", new object[] {
                    AuthUserName,
                    AuthPassword});
            return ((MessageCountResult)(results[0]));
        }
        
        public System.IAsyncResult BeginGetSpoolMessageCount(string AuthUserName, string AuthPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetSpoolMessageCount", new object[] {
                        AuthUserName,
                        AuthPassword}, callback, asyncState);
        }
        
        public MessageCountResult EndGetSpoolMessageCount(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MessageCountResult)(results[0]));
        }
        
        public void GetSpoolMessageCountAsync(string AuthUserName, string AuthPassword) {
            this.GetSpoolMessageCountAsync(AuthUserName, AuthPassword, null);
        }
        
        public void GetSpoolMessageCountAsync(string AuthUserName, string AuthPassword, object userState) {
            if ((this.GetSpoolMessageCountOperationCompleted == null)) {
                this.GetSpoolMessageCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSpoolMessageCountOperationCompleted);
            }
            this.InvokeAsync("GetSpoolMessageCount", new object[] {
                        AuthUserName,
                        AuthPassword}, this.GetSpoolMessageCountOperationCompleted, userState);
        }
        
        private void OnGetSpoolMessageCountOperationCompleted(object arg) {
            if ((this.GetSpoolMessageCountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSpoolMessageCountCompleted(this, new GetSpoolMessageCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/DeleteServerPort", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GenericResult DeleteServerPort(string authUsername, string authPassword, string portId) {
            object[] results = this.Invoke("DeleteServerPort", new object[] {
                    authUsername,
                    authPassword,
                    portId});
            return ((GenericResult)(results[0]));
        }
        
        public System.IAsyncResult BeginDeleteServerPort(string authUsername, string authPassword, string portId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteServerPort", new object[] {
                        authUsername,
                        authPassword,
                        portId}, callback, asyncState);
        }
        
        public GenericResult EndDeleteServerPort(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericResult)(results[0]));
        }
        
        public void DeleteServerPortAsync(string authUsername, string authPassword, string portId) {
            this.DeleteServerPortAsync(authUsername, authPassword, portId, null);
        }
        
        public void DeleteServerPortAsync(string authUsername, string authPassword, string portId, object userState) {
            if ((this.DeleteServerPortOperationCompleted == null)) {
                this.DeleteServerPortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteServerPortOperationCompleted);
            }
            this.InvokeAsync("DeleteServerPort", new object[] {
                        authUsername,
                        authPassword,
                        portId}, this.DeleteServerPortOperationCompleted, userState);
        }
        
        private void OnDeleteServerPortOperationCompleted(object arg) {
            if ((this.DeleteServerPortCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteServerPortCompleted(this, new DeleteServerPortCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ListServerPorts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServerPortListResult ListServerPorts(string authUsername, string authPassword) {
            object[] results = this.Invoke("ListServerPorts", new object[] {
                    authUsername,
                    authPassword});
            return ((ServerPortListResult)(results[0]));
        }
        
        public System.IAsyncResult BeginListServerPorts(string authUsername, string authPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListServerPorts", new object[] {
                        authUsername,
                        authPassword}, callback, asyncState);
        }
        
        public ServerPortListResult EndListServerPorts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ServerPortListResult)(results[0]));
        }
        
        public void ListServerPortsAsync(string authUsername, string authPassword) {
            this.ListServerPortsAsync(authUsername, authPassword, null);
        }
        
        public void ListServerPortsAsync(string authUsername, string authPassword, object userState) {
            if ((this.ListServerPortsOperationCompleted == null)) {
                this.ListServerPortsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListServerPortsOperationCompleted);
            }
            this.InvokeAsync("ListServerPorts", new object[] {
                        authUsername,
                        authPassword}, this.ListServerPortsOperationCompleted, userState);
        }
        
        private void OnListServerPortsOperationCompleted(object arg) {
            if ((this.ListServerPortsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListServerPortsCompleted(this, new ListServerPortsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AddServerPort", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AddServerPortResult AddServerPort(string authUsername, string authPassword, string protocol, string certificatePath, string encryption, string name, int port, string description) {
            object[] results = this.Invoke("AddServerPort", new object[] {
                    authUsername,
                    authPassword,
                    protocol,
                    certificatePath,
                    encryption,
                    name,
                    port,
                    description});
            return ((AddServerPortResult)(results[0]));
        }
        
        public System.IAsyncResult BeginAddServerPort(string authUsername, string authPassword, string protocol, string certificatePath, string encryption, string name, int port, string description, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddServerPort", new object[] {
                        authUsername,
                        authPassword,
                        protocol,
                        certificatePath,
                        encryption,
                        name,
                        port,
                        description}, callback, asyncState);
        }
        
        public AddServerPortResult EndAddServerPort(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((AddServerPortResult)(results[0]));
        }
        
        public void AddServerPortAsync(string authUsername, string authPassword, string protocol, string certificatePath, string encryption, string name, int port, string description) {
            this.AddServerPortAsync(authUsername, authPassword, protocol, certificatePath, encryption, name, port, description, null);
        }
        
        public void AddServerPortAsync(string authUsername, string authPassword, string protocol, string certificatePath, string encryption, string name, int port, string description, object userState) {
            if ((this.AddServerPortOperationCompleted == null)) {
                this.AddServerPortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddServerPortOperationCompleted);
            }
            this.InvokeAsync("AddServerPort", new object[] {
                        authUsername,
                        authPassword,
                        protocol,
                        certificatePath,
                        encryption,
                        name,
                        port,
                        description}, this.AddServerPortOperationCompleted, userState);
        }
        
        private void OnAddServerPortOperationCompleted(object arg) {
            if ((this.AddServerPortCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddServerPortCompleted(this, new AddServerPortCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetSMTPBlockedSenders", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SMTPBlockedSenderListResult GetSMTPBlockedSenders(string authUsername, string authPassword) {
            object[] results = this.Invoke("GetSMTPBlockedSenders", new object[] {
                    authUsername,
                    authPassword});
            return ((SMTPBlockedSenderListResult)(results[0]));
        }
    }
}
