namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Threading.Tasks;

    using System.Runtime.CompilerServices;
    using TalleRex.EnterpriseServer.Code.SharepointFoundationServer2010;
    using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.EnterpriseServer.ExchangeOnline;
    using TalleRex.Core.Web;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]   
    [SecurityPolicy("ServerPolicy")]
    [System.Web.Services.WebServiceBindingAttribute(Name="esExchangeOnlineSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    public partial class esExchangeOnline : ServiceProxy, IesExchangeOnlineContract {
        public async Task SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo) {
            await this.InvokeTaskAsync("SaveExchangeOnlineMailboxGeneralData", itemId, mailboxName, generalInfo);
        }

        public async Task SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes attributes) {
            await this.InvokeTaskAsync("SaveExchangeOnlineMailboxCustomAttributes", itemId, mailboxName, attributes);
        }

        public async Task SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation contact) {
            await this.InvokeTaskAsync("SaveExchangeOnlineMailboxContactInformation", itemId, mailboxName, contact);
        }

        public async Task SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips tip) {
            await this.InvokeTaskAsync("SaveExchangeOnlineMailboxTip", itemId, mailboxName, tip);
        }

        public async Task SaveMailBoxAddresses(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses, int accountId) {
            await this.InvokeTaskAsync("SaveMailBoxAddresses", itemId, mailboxName, addresses, accountId);
        }

        public async Task SaveMailboxOrganization(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganizationUpdate organization) {
            await this.InvokeTaskAsync("SaveMailboxOrganization", itemId, mailboxName, organization);
        }

        public async Task SaveMailboxDelegation(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate delegation) {
            await this.InvokeTaskAsync("SaveMailboxDelegation", itemId, mailboxName, delegation);
        }

        public async Task SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth) {
            await this.InvokeTaskAsync("SetForwardingAddress", itemId, accountName, enableForwarding, forwardingAccountName, forwardToBoth);
        }

        public async Task SaveMailboxMemberOf(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOfUpdate memberOfList) {
            await this.InvokeTaskAsync("SaveMailboxMemberOf", itemId, mailboxName, memberOfList);
        }

        public async Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures> GetMailboxFeatures(int itemId, string mailboxName) {
            object[] results = await this.InvokeTaskAsync("GetMailboxFeatures", itemId, mailboxName);
            return ((TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures)(results[0]));
        }

        public async Task SaveMailboxFeatures(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features) {
            await this.InvokeTaskAsync("SaveMailboxFeatures", itemId, mailboxName, features);
        }

        public async Task<bool> CheckIfDomainIsAccepted(int itemId, string domain) {
            object[] results = await this.InvokeTaskAsync("CheckIfDomainIsAccepted", itemId, domain);
            return ((bool)(results[0]));
        }

        public async Task CreateDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup) {
            await this.InvokeTaskAsync("CreateDistributionGroup", itemId, newGroup);
        }

        public async Task ImportDistributionGroupsFromList(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] groupsForImport) {
            await this.InvokeTaskAsync("ImportDistributionGroupsFromList", itemId, groupsForImport);
        }
    }
}
