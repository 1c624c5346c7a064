using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.HostedSolution;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using EmailSignatureSettings = TalleRex.Providers.Base.HostedSolution.EmailSignatureSettings;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esExchangeServer calls of the portal's Exchange modules (dynamic distribution groups, out of office, mailbox
    /// plans, transport rule lookups): each posts its arguments, by name, to the enterprise server's action of that name.
    /// </summary>
    public partial class esExchangeServer
    {
        public string CreateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esExchangeServer/CreateDynamicDistributionGroup"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        public List<ExchangeDataClassification> GetDataClassification(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeDataClassification>, object>(EnviromentHelper.GetUri("esExchangeServer/GetDataClassification"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroup GetDynamicDistributionGroup(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroup, object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroup"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupDelegation, object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroupDelegation"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupDeliveryManagement, object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroupDeliveryManagement"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupEmailOptions, object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroupEmailOptions"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupMailTip, object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroupMailTip"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDynamicDistributionGroupMessageApproval, object>(EnviromentHelper.GetUri("esExchangeServer/GetDynamicDistributionGroupMessageApproval"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignatureSettings, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeAccountEmailSignatureSettings"), new { accountId, itemId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeMailboxRuleInstance[] GetExchangeMailboxAssociatedRules(int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRuleInstance[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxAssociatedRules"), new { accountId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeMailboxPlan GetExchangeMailboxPlan(int itemId, int mailboxPlanId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxPlan, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxPlan"), new { itemId, mailboxPlanId }));
            return response.EnsureSuccessWithData();
        }

        // The enterprise server serves this flag of a mailbox rule (rules are shared by Exchange and Exchange Online)
        // under esExchangeOnline only.
        public bool GetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/GetIsMailboxRuleAutomatic"), new { itemId, mailboxRuleId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeOOO GetMailboxOutOfOffice(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOOO, object>(EnviromentHelper.GetUri("esExchangeServer/GetMailboxOutOfOffice"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public List<ExchangeRMSTemplate> GetRMSTemplate(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeRMSTemplate>, object>(EnviromentHelper.GetUri("esExchangeServer/GetRMSTemplate"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public int SetMailboxOutOfOffice(int itemId, int accountId, ExchangeOOO outOfOffice)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetMailboxOutOfOffice"), new { itemId, accountId, outOfOffice }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateDynamicDistributionGroup"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeDynamicDistributionGroupDelegation group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateDynamicDistributionGroupDelegation"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeDynamicDistributionGroupDeliveryManagement group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateDynamicDistributionGroupDeliveryManagement"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeDynamicDistributionGroupEmailOptions group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateDynamicDistributionGroupEmailOptions"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeDynamicDistributionGroupMailTip group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateDynamicDistributionGroupMailTip"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeDynamicDistributionGroupMessageApproval group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateDynamicDistributionGroupMessageApproval"), new { itemId, group }));
            return response.EnsureSuccessWithData();
        }

        // The account lists ask for several account types at once, as the enterprise server's action takes them.
        public ExchangeAccount[] SearchAccountsByTypes(int itemId, ExchangeAccountType[] types, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/SearchAccountsByTypes"), new { itemId, types, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        // The rule editor opens a rule by its id alone (no organization: the server checks the rule's own).
        public ExchangeMailboxRule GetExchangeMailboxRule(int mailboxRuleId)
        {
            return GetExchangeMailboxRule(null, mailboxRuleId);
        }
        // The journal settings page sends the smart hosts as a list, as the enterprise server's action takes them.
        public int SetSendConnector(int itemId, int accountId, string[] smartHosts, long maxMessageSize)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetSendConnector"), new { itemId, accountId, smartHosts, maxMessageSize }));
            return response.EnsureSuccessWithData();
        }
        // The mailbox rules tab associates and dissociates several rules at once, as the enterprise server's actions
        // take them.
        public int AssociateExchangeMailboxRules(int accountId, int[] ruleIds)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/AssociateExchangeMailboxRules"), new { accountId, ruleIds }));
            return response.EnsureSuccessWithData();
        }

        public int DissociateExchangeMailboxRules(int accountId, string[] ruleIdenities)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DissociateExchangeMailboxRules"), new { accountId, ruleIdenities }));
            return response.EnsureSuccessWithData();
        }
    }
}
