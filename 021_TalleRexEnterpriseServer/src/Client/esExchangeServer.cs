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
    public class esExchangeServer : ServiceProxy
    {
        public OrganizationStatistics GetOrganizationStatistics(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics, object>(EnviromentHelper.GetUri("esExchangeServer/GetOrganizationStatistics"), new { itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics, object>(EnviromentHelper.GetUri("esExchangeServer/GetOrganizationStatisticsByOrganization"), new { itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeAccount[] GetAccounts(int itemId, ExchangeAccountType accountType)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/GetAccounts"), new { itemId, accountType }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeAccount[] SearchAccounts(int itemId, int userId, bool includeMailboxes, bool includeSharedMailboxes, bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment, bool includeSecurityGroups, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/SearchAccounts"), new { itemId, userId, includeMailboxes, includeSharedMailboxes, includeContacts, includeDistributionLists, includeRooms, includeEquipment, includeSecurityGroups, filterColumn, filterValue, sortColumn }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeAccount[] SearchAccountsByTypes(int itemId, ExchangeAccountType types, string filterColumn, string filterValue, string sortColumn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], object>(EnviromentHelper.GetUri("esExchangeServer/SearchAccountsByTypes"), new { itemId, types, filterColumn, filterValue, sortColumn }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeAccount GetAccount(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount, object>(EnviromentHelper.GetUri("esExchangeServer/GetAccount"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/UpdateAccountStatus"), new { userPrincipalName, status }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public int DisableMailbox(int itemId, int accountId, ExchangeMailForwarding[] forwardings, bool export)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DisableMailbox"), new { itemId, accountId, forwardings, export }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeEmailAddress[], object>(EnviromentHelper.GetUri("esExchangeServer/GetMailboxEmailAddresses"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetExchangeMailboxPlan(int itemId, int accountId, int mailboxPlanId, int archivePlanId, bool EnableArchiving)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetExchangeMailboxPlan"), new { itemId, accountId, mailboxPlanId, archivePlanId, EnableArchiving }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SendMailboxSetupInstructions(int itemId, int accountId, bool signup, string to, string cc)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SendMailboxSetupInstructions"), new { itemId, accountId, signup, to, cc }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetMailboxType(int itemId, int accountId, int accountTypeId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetMailboxType"), new { itemId, accountId, accountTypeId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int CreateJournalingContact(int itemId, string displayName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/CreateJournalingContact"), new { itemId, displayName }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int DeleteJournalingContact(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DeleteJournalingContact"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeSendConnector GetSendConnector(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeSendConnector, object>(EnviromentHelper.GetUri("esExchangeServer/GetSendConnector"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetSendConnector(int itemId, int accountId, string smartHosts, long maxMessageSize)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetSendConnector"), new { itemId, accountId, smartHosts, maxMessageSize }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetExchangeAccountJournalingRuleId(int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetExchangeAccountJournalingRuleId"), new { itemId, accountId, newExchangeJournalingRuleId, scope }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int GetExchangeAccountJournalingRuleId(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeAccountJournalingRuleId"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<JournalingEmailRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeAccountJournalingRule"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeMailboxRule[] GetExchangeMailboxRules(int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRule[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxRules"), new { itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int GetExchangeMailboxGlobalRulesCount()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxGlobalRulesCount"), new { }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int GetExchangeMailboxOrgRulesCount(int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxOrgRulesCount"), new { itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int AssociateExchangeMailboxRules(int accountId, int ruleIds)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/AssociateExchangeMailboxRules"), new { accountId, ruleIds }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int DissociateExchangeMailboxRules(int accountId, string ruleIdenities)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DissociateExchangeMailboxRules"), new { accountId, ruleIdenities }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeMailboxRule GetExchangeMailboxRule(int? itemId, int mailboxRuleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxRule"), new { itemId, mailboxRuleId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeMailboxRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeMailboxRuleInstance"), new { accountId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/CreateExchangeMailboxRuleInstance"), new { mailboxRule, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateExchangeMailboxRuleInstance"), new { mailboxRule, accountId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/AddExchangeMailboxRule"), new { mailboxRule }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateExchangeMailboxRule"), new { mailboxRule }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int DeleteExchangeMailboxRule(int mailboxRuleId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DeleteExchangeMailboxRule"), new { mailboxRuleId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/MoveExchangeMailboxRule"), new { accountId, identity, moveUp }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/SetIsMailboxRuleAutomatic"), new { itemId, mailboxRuleId, value }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public void MailboxRuleApplyToAll(int ruleId, int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/MailboxRuleApplyToAll"), new { ruleId, itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public void MailboxRuleRemoveFromAll(int ruleId, int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeServer/MailboxRuleRemoveFromAll"), new { ruleId, itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public bool EnableMailboxRule(int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/EnableMailboxRule"), new { accountId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool DisableMailboxRule(int accountId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/DisableMailboxRule"), new { accountId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeDisclaimer[] GetExchangeDisclaimers(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeDisclaimer[], object>(EnviromentHelper.GetUri("esExchangeServer/GetExchangeDisclaimers"), new { itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetExchangeAccountDisclaimerId(int itemId, int AccountID, int ExchangeDisclaimerId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetExchangeAccountDisclaimerId"), new { itemId, AccountID, ExchangeDisclaimerId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool CheckRecipientExist(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/CheckRecipientExist"), new { itemId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool RemoveDynamicDistributionGroup(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/RemoveDynamicDistributionGroup"), new { itemId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority(int itemId, bool isO365)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRuleMinMaxPriorityModel, object>(EnviromentHelper.GetUri("esExchangeServer/GetTransportRulesMinMaxPriority"), new { itemId, isO365 }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeTransportRule[] GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRule[], object>(EnviromentHelper.GetUri("esExchangeServer/GetTransportRules"), new { itemId, getOnlyBasicInfo }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public ExchangeTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeTransportRule, object>(EnviromentHelper.GetUri("esExchangeServer/GetTransportRule"), new { itemId, identity, getOnlyBasicInfo }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public string CreateTransportRule(int itemId, ExchangeTransportRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esExchangeServer/CreateTransportRule"), new { itemId, rule }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool UpdateTransportRule(int itemId, ExchangeTransportRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/UpdateTransportRule"), new { itemId, rule }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool RemoveTransportRule(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/RemoveTransportRule"), new { itemId, identity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool MoveTransportRule(int itemId, string identity, bool moveDown)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/MoveTransportRule"), new { itemId, identity, moveDown }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int SetEmailSecurity(int itemId, int accountId, bool security, bool restoreDailyJournalEmailState = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/SetEmailSecurity"), new { itemId, accountId, security, restoreDailyJournalEmailState }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/EnableDailyJournalEmail"), new { itemId, accountId, frequency }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public int DisableDailyJournalEmail(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeServer/DisableDailyJournalEmail"), new { itemId, accountId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeServer/IsDailyJournalEmailEnabled"), new { itemId, accountId, dbCheckOnly }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
        public ExchangeAccountsPaged GetAccountsPaged(int itemId, string accountTypes, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId, bool populateEmailSecurity = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccountsPaged, object>(EnviromentHelper.GetUri("esExchangeServer/GetAccountsPaged"),
                new { itemId, accountTypes, filterColumn, filterValue, sortColumn, startRow, maximumRows, archiving, organizationLocationId, populateEmailSecurity }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }

        public TalleRex.Providers.HostedSolution.MailboxrRuleMessageClassification[] GetMessageClassification(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.HostedSolution.MailboxrRuleMessageClassification[], object>(EnviromentHelper.GetUri("esExchangeServer/GetMessageClassification"), new { itemId }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
