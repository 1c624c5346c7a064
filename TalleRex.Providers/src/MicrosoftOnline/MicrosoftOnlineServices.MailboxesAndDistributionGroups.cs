namespace TalleRex.Providers.MicrosoftOnline
{
    using System.Web.Services.Protocols;
    using System.Diagnostics;
    using System.Web.Services;
    using TalleRex.Core.Web;
    using System.ComponentModel;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;

    [WebServiceBinding(Name = "MicrosoftOnlineServicesSoap", Namespace = "http://elvilio/TalleRex/server/")]
    [SecurityPolicyAttribute("ServerPolicy")]
    [ToolboxItemAttribute(false)]
    [DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DesignerCategoryAttribute("code")]
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxOrganization", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            object[] results = this.Invoke("GetMailboxOrganization", new object[] {
                    credentials,
                    mailboxName});
            return ((ExchangeOnlineMailboxOrganization)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetMailboxOrganization", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            this.Invoke("SetMailboxOrganization", new object[] {
                    credentials,
                    mailboxName,
                    organization});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxUsage", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailboxUsage GetMailboxUsage(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            object[] results = this.Invoke("GetMailboxUsage", new object[] {
                    credentials,
                    mailboxName});
            return ((ExchangeOnlineMailboxUsage)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxesUsage", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailboxUsage[] GetMailboxesUsage(ExchangeOnlineCredentials credentials, string[] mailboxesNames)
        {
            object[] results = this.Invoke("GetMailboxesUsage", new object[] {
                    credentials,
                    mailboxesNames});
            return ((ExchangeOnlineMailboxUsage[])(results[0]));
        }
        
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxDelegation", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            object[] results = this.Invoke("GetMailboxDelegation", new object[] {
                    credentials,
                    mailboxName});
            return ((ExchangeOnlineMailboxDelegation)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetMailboxDelegation", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            this.Invoke("SetMailboxDelegation", new object[] {
                    credentials,
                    mailboxName,
                    delegation});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetExchangeOnlineDistributionGroups", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineDistributionGroupTableItem[] GetExchangeOnlineDistributionGroups(ExchangeOnlineCredentials credentials)
        {
            object[] results = this.Invoke("GetExchangeOnlineDistributionGroups", new object[] {
                    credentials});
            return ((ExchangeOnlineDistributionGroupTableItem[])(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxMemberOf", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            object[] results = this.Invoke("GetMailboxMemberOf", new object[] {
                    credentials,
                    mailboxName});
            return ((ExchangeOnlineMailboxMemberOf)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetMailboxMemberOf", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            this.Invoke("SetMailboxMemberOf", new object[] {
                    credentials,
                    mailboxName,
                    memberOfList});
        }
        
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxFeatures", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            object[] results = this.Invoke("GetMailboxFeatures", new object[] {
                    credentials,
                    mailboxName});
            return ((ExchangeOnlineMailoboxFeatures)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetMailboxFeatures", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        {
            this.Invoke("SetMailboxFeatures", new object[] {
                    credentials,
                    mailboxName,
                    features});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/CreateDistributionGroup", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void CreateDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateDistributionGroup newDistributionGroup)
        {
            this.Invoke("CreateDistributionGroup", new object[] {
                    credentials,
                    newDistributionGroup});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/DeleteDistributionGroup", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void DeleteDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            this.Invoke("DeleteDistributionGroup", new object[] {
                    credentials,
                    identity});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDistributionGroupGeneralSettings", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetDistributionGroupGeneralSettings", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineDistributionGroupGeneralSettings)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetDistributionGroupGeneralSettings", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            this.Invoke("SetDistributionGroupGeneralSettings", new object[] {
                    credentials,
                    newSettings});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetExchangeOnlineMailbox", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetExchangeOnlineMailbox", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineMailbox)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDistributionGroupEmailAdresses", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetDistributionGroupEmailAdresses", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineEmailAddress[])(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetDistributionGroupEmailAdresses", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses)
        {
            this.Invoke("SetDistributionGroupEmailAdresses", new object[] {
                    credentials,
                    identity,
                    addresses});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/CheckEmailAdressesAvailability", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public bool CheckEmailAdressesAvailability(ExchangeOnlineCredentials credentials, ExchangeOnlineEmailAddress address)
        {
            object[] results = this.Invoke("CheckEmailAdressesAvailability", new object[] {
                    credentials,
                    address});
            return ((bool)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetExchangeOnlineDistributionGroup", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetExchangeOnlineDistributionGroup", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineDistributionGroup)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/UpdateDistributionGroupMemberOf", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void UpdateDistributionGroupMemberOf(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate updates)
        {
            this.Invoke("UpdateDistributionGroupMemberOf", new object[] {
                    credentials,
                    identity,
                    updates});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDistributionGroupPermissions", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetDistributionGroupPermissions", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineDistributionGroupPermissions)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetDistributionGroupPermissions", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            this.Invoke("SetDistributionGroupPermissions", new object[] {
                    credentials,
                    identity,
                    permissions});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/TestConnection", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public bool TestConnection()
        {
            object[] results = this.Invoke("TestConnection", new object[0]);
            return ((bool)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/EnableMailbox", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void EnableMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            this.Invoke("EnableMailbox", new object[] {
                    credentials,
                    identity});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/DisableMailbox", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void DisableMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            this.Invoke("DisableMailbox", new object[] {
                    credentials,
                    identity});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetMailboxOofSettings", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetMailboxOofSettings", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineOutOfOffice)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetMailboxOofSettings", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineOutOfOffice settings)
        {
            this.Invoke("SetMailboxOofSettings", new object[] {
                    credentials,
                    identity,
                    settings});
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetDistributionGroupMailFlow", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            object[] results = this.Invoke("GetDistributionGroupMailFlow", new object[] {
                    credentials,
                    identity});
            return ((ExchangeOnlineDistributionGroupMailFlow)(results[0]));
        }

        [SoapDocumentMethod("http://elvilio/TalleRex/server/SetDistributionGroupMailFlow", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public void SetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            this.Invoke("SetDistributionGroupMailFlow", new object[] {
                    credentials,
                    identity,
                    mailFlow});
        }
        
        [SoapDocumentMethod("http://elvilio/TalleRex/server/GetAccount", RequestNamespace = "http://elvilio/TalleRex/server/", ResponseNamespace = "http://elvilio/TalleRex/server/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [SoapHeader("Settings")]
        public ExchangeOnlineAccount GetAccount(ExchangeOnlineCredentials credentials, string identity) {
            object[] results = this.Invoke("GetAccount", new object[] {
                        credentials,
                        identity});
            return ((ExchangeOnlineAccount)(results[0]));
        }
    }
}
