namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esExchangeOnlineSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class esExchangeOnline : TalleRex.Core.Web.ServiceProxy, IesExchangeOnlineContract {

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAccount", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount GetAccount(int itemId, string identity) {
            object[] results = this.Invoke("GetAccount", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMailContactsPaged", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetMailContactsPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveContact", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveContact(int itemId, string identity) {
            this.Invoke("RemoveContact", new object[] {
                        itemId,
                        identity});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateContact", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateContact(int itemId, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact newContact) {
            this.Invoke("CreateContact", new object[] {
                        itemId,
                        newContact});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetContact", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact GetContact(int itemId, string identity) {
            object[] results = this.Invoke("GetContact", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetContact", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetContact(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact) {
            this.Invoke("SetContact", new object[] {
                        itemId,
                        identity,
                        contact});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetContactMailFlow", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity) {
            object[] results = this.Invoke("GetContactMailFlow", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetContactMailFlow", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetContactMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow flow) {
            this.Invoke("SetContactMailFlow", new object[] {
                        itemId,
                        identity,
                        flow});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRetentionPolicyTags", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetRetentionPolicyTags", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRetentionPolicyTag", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity) {
            object[] results = this.Invoke("GetRetentionPolicyTag", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateRetentionPolicyTag", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject CreateRetentionPolicyTag(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag) {
            object[] results = this.Invoke("CreateRetentionPolicyTag", new object[] {
                        itemId,
                        tag});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateRetentionPolicyTag", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject UpdateRetentionPolicyTag(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag) {
            object[] results = this.Invoke("UpdateRetentionPolicyTag", new object[] {
                        itemId,
                        tag});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveRetentionPolicyTag", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveRetentionPolicyTag(int itemId, string identity) {
            this.Invoke("RemoveRetentionPolicyTag", new object[] {
                        itemId,
                        identity});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRetentionPolicies", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetRetentionPolicies", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRetentionPolicy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity) {
            object[] results = this.Invoke("GetRetentionPolicy", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateRetentionPolicy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateRetentionPolicy(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy) {
            this.Invoke("CreateRetentionPolicy", new object[] {
                        itemId,
                        policy});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateRetentionPolicy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateRetentionPolicy(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy) {
            this.Invoke("UpdateRetentionPolicy", new object[] {
                        itemId,
                        policy});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveRetentionPolicy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveRetentionPolicy(int itemId, string identity) {
            this.Invoke("RemoveRetentionPolicy", new object[] {
                        itemId,
                        identity});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetTransportConfig", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig GetTransportConfig(int itemId) {
            object[] results = this.Invoke("GetTransportConfig", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetAlternateJournalingAddress", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetAlternateJournalingAddress(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount account) {
            this.Invoke("SetAlternateJournalingAddress", new object[] {
                        itemId,
                        account});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetJournalingRulesPaged", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows) {
            object[] results = this.Invoke("GetJournalingRulesPaged", new object[] {
                        itemId,
                        filterColumn,
                        filterValue,
                        sortColumn,
                        startRow,
                        maximumRows});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetJournalingRules", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[] GetJournalingRules(int itemId) {
            object[] results = this.Invoke("GetJournalingRules", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetJournalingRule", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity) {
            object[] results = this.Invoke("GetJournalingRule", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateExchangeOnlineMailbox", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo) {
            object[] results = this.Invoke("CreateExchangeOnlineMailbox", new object[] {
                        itemId,
                        mailboxName,
                        password,
                        generalInfo});
            return ((TalleRex.Providers.Common.ResultObject)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateJournalingRule", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateJournalingRule(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            this.Invoke("CreateJournalingRule", new object[] {
                        itemId,
                        rule});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateJournalingRuleContact", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateJournalingRuleContact(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRuleContact contact) {
            this.Invoke("CreateJournalingRuleContact", new object[] {
                        itemId,
                        contact});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOutboundConnectorList", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[] GetOutboundConnectorList(int itemId) {
            object[] results = this.Invoke("GetOutboundConnectorList", new object[] {
                        itemId});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetOutboundConnector", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity) {
            object[] results = this.Invoke("GetOutboundConnector", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetOutboundConnector", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetOutboundConnector(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector) {
            this.Invoke("SetOutboundConnector", new object[] {
                        itemId,
                        connector});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateJournalingRule", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateJournalingRule(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule) {
            this.Invoke("UpdateJournalingRule", new object[] {
                        itemId,
                        identity,
                        rule});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RemoveJournalingRule", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RemoveJournalingRule(int itemId, string identity) {
            this.Invoke("RemoveJournalingRule", new object[] {
                        itemId,
                        identity});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMailboxStatistics", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity) {
            object[] results = this.Invoke("GetMailboxStatistics", new object[] {
                        itemId,
                        identity});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetMailboxSignature", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailboxSignature(int accountId, int emailSignatureId, int itemId) {
            this.Invoke("SetMailboxSignature", new object[] {
                        accountId,
                        emailSignatureId,
                        itemId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMobileDevices", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string accountName) {
            object[] results = this.Invoke("GetMobileDevices", new object[] {
                        itemId,
                        accountName});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetMobileDevice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId) {
            object[] results = this.Invoke("GetMobileDevice", new object[] {
                        itemId,
                        deviceId});
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice)(results[0]));
        }
    }
}
#pragma warning restore 1591
