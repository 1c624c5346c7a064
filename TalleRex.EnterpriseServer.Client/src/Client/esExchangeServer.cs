using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esExchangeServer service: each method posts its
    /// arguments, by name, to "esExchangeServer/&lt;method&gt;" and throws the server's error when the call fails.
    /// </summary>
    public partial class esExchangeServer : ServiceProxy
    {
        public OrganizationStatistics GetOrganizationStatistics(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics, object>(EnviromentHelper.GetUri("esExchangeServer/GetOrganizationStatistics"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics, object>(EnviromentHelper.GetUri("esExchangeServer/GetOrganizationStatisticsByOrganization"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeAccount[] GetAccounts(int itemId, ExchangeAccountType accountType)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/GetAccounts"), new { itemId, accountType }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeAccount[] SearchAccounts(int itemId, int userId, bool includeMailboxes, bool includeSharedMailboxes, bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment, bool includeSecurityGroups, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/SearchAccounts"), new { itemId, userId, includeMailboxes, includeSharedMailboxes, includeContacts, includeDistributionLists, includeRooms, includeEquipment, includeSecurityGroups, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeAccount[] SearchAccountsByTypes(int itemId, ExchangeAccountType types, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/SearchAccountsByTypes"), new { itemId, types, filterColumn, filterValue, sortColumn }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeAccount GetAccount(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount, object>(EnviromentHelper.GetUri("esExchangeServer/GetAccount"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/UpdateAccountStatus"), new { userPrincipalName, status }));
            response.EnsureSuccess();
        }

        public int DisableMailbox(int itemId, int accountId, ExchangeMailForwarding[] forwardings, bool export)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DisableMailbox"), new { itemId, accountId, forwardings, export }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeEmailAddress[], object>(EnviromentHelper.GetUri("esExchangeServer/GetMailboxEmailAddresses"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public int SetExchangeMailboxPlan(int itemId, int accountId, int mailboxPlanId, int archivePlanId, bool EnableArchiving)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetExchangeMailboxPlan"), new { itemId, accountId, mailboxPlanId, archivePlanId, EnableArchiving }));
            return response.EnsureSuccessWithData();
        }

        public int SendMailboxSetupInstructions(int itemId, int accountId, bool signup, string to, string cc)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SendMailboxSetupInstructions"), new { itemId, accountId, signup, to, cc }));
            return response.EnsureSuccessWithData();
        }

        public int SetMailboxType(int itemId, int accountId, int accountTypeId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetMailboxType"), new { itemId, accountId, accountTypeId }));
            return response.EnsureSuccessWithData();
        }

        public int CreateJournalingContact(int itemId, string displayName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/CreateJournalingContact"), new { itemId, displayName }));
            return response.EnsureSuccessWithData();
        }

        public int DeleteJournalingContact(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DeleteJournalingContact"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeSendConnector GetSendConnector(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeSendConnector, object>(EnviromentHelper.GetUri("esExchangeServer/GetSendConnector"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public int SetSendConnector(int itemId, int accountId, string smartHosts, long maxMessageSize)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetSendConnector"), new { itemId, accountId, smartHosts, maxMessageSize }));
            return response.EnsureSuccessWithData();
        }

        public int SetExchangeAccountJournalingRuleId(int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetExchangeAccountJournalingRuleId"), new { itemId, accountId, newExchangeJournalingRuleId, scope }));
            return response.EnsureSuccessWithData();
        }

        public int GetExchangeAccountJournalingRuleId(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeAccountJournalingRuleId"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<JournalingEmailRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeAccountJournalingRule"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeMailboxRule[] GetExchangeMailboxRules(int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRule[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxRules"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public int GetExchangeMailboxGlobalRulesCount()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxGlobalRulesCount"), new { }));
            return response.EnsureSuccessWithData();
        }

        public int GetExchangeMailboxOrgRulesCount(int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxOrgRulesCount"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public int AssociateExchangeMailboxRules(int accountId, int ruleIds)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/AssociateExchangeMailboxRules"), new { accountId, ruleIds }));
            return response.EnsureSuccessWithData();
        }

        public int DissociateExchangeMailboxRules(int accountId, string ruleIdenities)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DissociateExchangeMailboxRules"), new { accountId, ruleIdenities }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeMailboxRule GetExchangeMailboxRule(int? itemId, int mailboxRuleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxRule"), new { itemId, mailboxRuleId }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxRuleInstance"), new { accountId, identity }));
            return response.EnsureSuccessWithData();
        }

        public int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/CreateExchangeMailboxRuleInstance"), new { mailboxRule, accountId }));
            return response.EnsureSuccessWithData();
        }

        public int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateExchangeMailboxRuleInstance"), new { mailboxRule, accountId, identity }));
            return response.EnsureSuccessWithData();
        }

        public int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/AddExchangeMailboxRule"), new { mailboxRule }));
            return response.EnsureSuccessWithData();
        }

        public int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateExchangeMailboxRule"), new { mailboxRule }));
            return response.EnsureSuccessWithData();
        }

        public int DeleteExchangeMailboxRule(int mailboxRuleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DeleteExchangeMailboxRule"), new { mailboxRuleId }));
            return response.EnsureSuccessWithData();
        }

        public int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/MoveExchangeMailboxRule"), new { accountId, identity, moveUp }));
            return response.EnsureSuccessWithData();
        }

        public void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/SetIsMailboxRuleAutomatic"), new { itemId, mailboxRuleId, value }));
            response.EnsureSuccess();
        }

        public void MailboxRuleApplyToAll(int ruleId, int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/MailboxRuleApplyToAll"), new { ruleId, itemId }));
            response.EnsureSuccess();
        }

        public void MailboxRuleRemoveFromAll(int ruleId, int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/MailboxRuleRemoveFromAll"), new { ruleId, itemId }));
            response.EnsureSuccess();
        }

        public bool EnableMailboxRule(int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/EnableMailboxRule"), new { accountId, identity }));
            return response.EnsureSuccessWithData();
        }

        public bool DisableMailboxRule(int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/DisableMailboxRule"), new { accountId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeDisclaimer[] GetExchangeDisclaimers(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDisclaimer[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeDisclaimers"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public int SetExchangeAccountDisclaimerId(int itemId, int AccountID, int ExchangeDisclaimerId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetExchangeAccountDisclaimerId"), new { itemId, AccountID, ExchangeDisclaimerId }));
            return response.EnsureSuccessWithData();
        }

        public bool CheckRecipientExist(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/CheckRecipientExist"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public bool RemoveDynamicDistributionGroup(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/RemoveDynamicDistributionGroup"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority(int itemId, bool isO365)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRuleMinMaxPriorityModel, object>(EnviromentHelper.GetUri("esExchangeServer/GetTransportRulesMinMaxPriority"), new { itemId, isO365 }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeTransportRule[] GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRule[], object>(EnviromentHelper.GetUri("esExchangeServer/GetTransportRules"), new { itemId, getOnlyBasicInfo }));
            return response.EnsureSuccessWithData();
        }

        public ExchangeTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetTransportRule"), new { itemId, identity, getOnlyBasicInfo }));
            return response.EnsureSuccessWithData();
        }

        public string CreateTransportRule(int itemId, ExchangeTransportRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esExchangeServer/CreateTransportRule"), new { itemId, rule }));
            return response.EnsureSuccessWithData();
        }

        public bool UpdateTransportRule(int itemId, ExchangeTransportRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateTransportRule"), new { itemId, rule }));
            return response.EnsureSuccessWithData();
        }

        public bool RemoveTransportRule(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/RemoveTransportRule"), new { itemId, identity }));
            return response.EnsureSuccessWithData();
        }

        public bool MoveTransportRule(int itemId, string identity, bool moveDown)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/MoveTransportRule"), new { itemId, identity, moveDown }));
            return response.EnsureSuccessWithData();
        }

        public int SetEmailSecurity(int itemId, int accountId, bool security, bool restoreDailyJournalEmailState = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetEmailSecurity"), new { itemId, accountId, security, restoreDailyJournalEmailState }));
            return response.EnsureSuccessWithData();
        }

        public int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/EnableDailyJournalEmail"), new { itemId, accountId, frequency }));
            return response.EnsureSuccessWithData();
        }

        public int DisableDailyJournalEmail(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DisableDailyJournalEmail"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/IsDailyJournalEmailEnabled"), new { itemId, accountId, dbCheckOnly }));
            return response.EnsureSuccessWithData();
        }
        public ExchangeAccountsPaged GetAccountsPaged(int itemId, string accountTypes, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId, bool populateEmailSecurity = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccountsPaged, object>(EnviromentHelper.GetUri("esExchangeServer/GetAccountsPaged"),
                new { itemId, accountTypes, filterColumn, filterValue, sortColumn, startRow, maximumRows, archiving, organizationLocationId, populateEmailSecurity }));
            return response.EnsureSuccessWithData();
        }

        public TalleRex.Providers.HostedSolution.MailboxrRuleMessageClassification[] GetMessageClassification(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.HostedSolution.MailboxrRuleMessageClassification[], object>(EnviromentHelper.GetUri("esExchangeServer/GetMessageClassification"), new { itemId }));
            return response.EnsureSuccessWithData();
        }
    }
}
