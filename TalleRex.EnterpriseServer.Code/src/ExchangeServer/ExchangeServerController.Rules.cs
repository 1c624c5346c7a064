using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Mailbox rules (stored rule templates and their instances in mailboxes), journaling and the
/// external logins of accounts.
/// </summary>
public partial class ExchangeServerController
{
    // The one-time scheduler tasks that apply a stored rule to, or remove it from, every mailbox
    // (MailboxRuleApplyToAllTask, MailboxRuleRemoveFromAllTask; they read RULE_ID and ITEM_ID).
    private const string MailboxRuleApplyToAllTaskId = "SCHEDULE_TASK_MAILBOX_RULE_APPLY_TO_ALL";
    private const string MailboxRuleRemoveFromAllTaskId = "SCHEDULE_TASK_MAILBOX_RULE_REMOVE_FROM_ALL";

    /// <summary>
    /// The organization, the mailbox account and the Exchange proxy of an account id alone; null
    /// when the account or its organization is unknown.
    /// </summary>
    private (Organization org, ExchangeAccount account, ExchangeServerProxy exchange)? GetAccountContext(int accountId)
    {
        ExchangeAccount account = GetAccountById(accountId);
        Organization org = account == null ? null : GetOrganization(account.ItemId);
        if (org == null)
        {
            return null;
        }

        return (org, account, GetExchangeServerForOrganization(org));
    }

    #region Stored rules

    public List<ExchangeMailboxRule> GetExchangeMailboxRules(int? itemId)
    {
        return _dataProvider.GetExchangeMailboxRules(itemId);
    }

    public int GetExchangeMailboxGlobalRulesCount()
    {
        return _dataProvider.GetExchangeMailboxGlobalRulesCount();
    }

    public int GetExchangeMailboxOrgRulesCount(int? itemId)
    {
        return _dataProvider.GetExchangeMailboxOrgRulesCount(itemId);
    }

    public ExchangeMailboxRule GetExchangeMailboxRule(int? itemId, int mailboxRuleId)
    {
        return _dataProvider.GetExchangeMailboxRule(mailboxRuleId);
    }

    public int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
    {
        using (_taskManager.StartTask(TaskSource, "ADD_MAILBOX_RULE", mailboxRule.MailboxRuleName))
        {
            try
            {
                _dataProvider.AddExchangeMailboxRule(mailboxRule);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule)
    {
        using (_taskManager.StartTask(TaskSource, "UPDATE_MAILBOX_RULE", mailboxRule.MailboxRuleName))
        {
            try
            {
                _dataProvider.UpdateExchangeMailboxRule(mailboxRule);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Removes the rule's instances from the mailboxes it was applied to, then the rule itself.
    /// </summary>
    public int DeleteExchangeMailboxRule(int mailboxRuleId)
    {
        using (_taskManager.StartTask(TaskSource, "DELETE_MAILBOX_RULE", mailboxRuleId))
        {
            try
            {
                foreach (KeyValuePair<int, string> instance in _dataProvider.GetExchangeMailboxAccountIdByRuleId(mailboxRuleId))
                {
                    DissociateExchangeMailboxRules(instance.Key, instance.Value);
                }

                _dataProvider.DeleteExchangeMailboxRule(mailboxRuleId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
    {
        _dataProvider.SetIsMailboxRuleAutomatic(itemId, mailboxRuleId, value);
    }

    /// <summary>
    /// Schedules the one-time task that applies the rule to every mailbox (of the organization,
    /// or of all organizations for a global rule, which only an administrator may ask for).
    /// </summary>
    public void MailboxRuleApplyToAll(int ruleId, int? itemId)
    {
        ScheduleMailboxRuleTask(MailboxRuleApplyToAllTaskId, "Apply Mailbox Rule To All Mailboxes", ruleId, itemId);
    }

    public void MailboxRuleRemoveFromAll(int ruleId, int? itemId)
    {
        ScheduleMailboxRuleTask(MailboxRuleRemoveFromAllTaskId, "Remove Mailbox Rule From All Mailboxes", ruleId, itemId);
    }

    private void ScheduleMailboxRuleTask(string taskId, string taskName, int ruleId, int? itemId)
    {
        if (!itemId.HasValue && _securityContext.CheckAccount(DemandAccount.IsAdmin) < 0)
        {
            return;
        }

        // A global rule has no organization whose space could hold the schedule; it goes to the
        // first space, as the Exchange Online rule tasks do.
        int packageId = itemId.HasValue ? GetOrganization(itemId.Value).PackageId : 1;
        _organizationController.Value.AddScheduleTask(packageId, taskId, taskName, "OneTime",
            new ScheduleTaskParameterInfo { TaskId = taskId, DataType = ScheduleTaskParameterType.Integer, ParameterId = "RULE_ID", ParameterValue = ruleId.ToString() },
            new ScheduleTaskParameterInfo { TaskId = taskId, DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = itemId?.ToString() });
    }

    #endregion

    #region Rule instances in mailboxes

    /// <summary>
    /// The mailbox's rules as Exchange holds them, in priority order; the stored keys of the rules
    /// applied from templates are brought in line with them.
    /// </summary>
    public List<ExchangeMailboxRuleInstance> GetExchangeMailboxAssociatedRules(int accountId)
    {
        var context = GetAccountContext(accountId);
        if (context == null)
        {
            return new List<ExchangeMailboxRuleInstance>();
        }

        var (org, account, exchange) = context.Value;
        List<ExchangeMailboxRuleInstance> rules = (exchange.GetMailboxRules(org.OrganizationId, account.UserPrincipalName, null)
            ?? new ExchangeMailboxRuleInstance[0])
            .OrderBy(r => r.Priority)
            .ToList();
        _dataProvider.UpdateMailboxRuleKeysByIdentity(accountId, rules);
        return rules;
    }

    public int AssociateExchangeMailboxRules(int accountId, int ruleId, bool logError = true)
    {
        return AssociateExchangeMailboxRules(accountId, new[] { ruleId }, logError);
    }

    /// <summary>
    /// Creates each stored rule in the mailbox and records the link; -1 for an unknown account.
    /// Without logError a failure is rethrown unlogged.
    /// </summary>
    public int AssociateExchangeMailboxRules(int accountId, int[] ruleIds, bool logError = true)
    {
        using (_taskManager.StartTask(TaskSource, "ASSOCIATE_MAILBOX_RULES", accountId))
        {
            try
            {
                var context = GetAccountContext(accountId);
                if (context == null)
                {
                    return -1;
                }

                var (org, account, exchange) = context.Value;
                foreach (int ruleId in ruleIds ?? new int[0])
                {
                    _taskManager.InterruptionPoint();
                    ExchangeMailboxRule rule = _dataProvider.GetExchangeMailboxRule(ruleId);
                    if (rule == null)
                    {
                        continue;
                    }

                    _dataProvider.AssociateExchangeMailboxRule(accountId, ruleId,
                        () => exchange.CreateMailboxRule(org.OrganizationId, account.UserPrincipalName, rule));
                }

                GetExchangeMailboxAssociatedRules(accountId);
                return 0;
            }
            catch (Exception ex)
            {
                if (logError)
                {
                    throw _taskManager.WriteError(ex);
                }

                throw;
            }
        }
    }

    /// <summary>
    /// Removes each rule from the mailbox and, for one applied from a stored rule, the link.
    /// </summary>
    public int DissociateExchangeMailboxRules(int accountId, params string[] ruleIdentities)
    {
        using (_taskManager.StartTask(TaskSource, "DISSOCIATE_MAILBOX_RULES", accountId))
        {
            try
            {
                var context = GetAccountContext(accountId);
                if (context == null)
                {
                    return -1;
                }

                var (org, account, exchange) = context.Value;
                foreach (string identity in ruleIdentities ?? new string[0])
                {
                    int? ruleId = _dataProvider.GetExchangeMailboxRuleIdByIdentity(accountId, identity);
                    TalleRex.Providers.Common.ResultObject result = exchange.RemoveMailboxRule(org.OrganizationId, account.UserPrincipalName, identity);
                    if (result != null && !result.IsSuccess)
                    {
                        throw new Exception("Mailbox rule was not removed: " + string.Join(", ", result.ErrorCodes));
                    }

                    if (ruleId.HasValue)
                    {
                        _dataProvider.DissociateExchangeMailboxRule(accountId, ruleId.Value);
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId)
    {
        return ChangeMailboxRules(accountId, "CREATE_MAILBOX_RULE_INSTANCE", (org, account, exchange) =>
            exchange.CreateMailboxRule(org.OrganizationId, account.UserPrincipalName, mailboxRule));
    }

    public int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity)
    {
        return ChangeMailboxRules(accountId, "UPDATE_MAILBOX_RULE_INSTANCE", (org, account, exchange) =>
        {
            TalleRex.Providers.Common.ResultObject result = exchange.UpdateMailboxRule(org.OrganizationId, account.UserPrincipalName, mailboxRule, identity);
            if (result != null && !result.IsSuccess)
            {
                throw new Exception("Mailbox rule was not updated: " + string.Join(", ", result.ErrorCodes));
            }
        });
    }

    public int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp)
    {
        return ChangeMailboxRules(accountId, "MOVE_MAILBOX_RULE", (org, account, exchange) =>
            exchange.MoveMailboxRule(org.OrganizationId, account.UserPrincipalName, identity, moveUp));
    }

    /// <summary>
    /// Runs change on the account's mailbox as a task; -1 for an unknown account.
    /// </summary>
    private int ChangeMailboxRules(int accountId, string taskName, Action<Organization, ExchangeAccount, ExchangeServerProxy> change)
    {
        using (_taskManager.StartTask(TaskSource, taskName, accountId))
        {
            try
            {
                var context = GetAccountContext(accountId);
                if (context == null)
                {
                    return -1;
                }

                var (org, account, exchange) = context.Value;
                change(org, account, exchange);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The mailbox's rule with the identity; null when the account is unknown or has no such rule.
    /// </summary>
    public ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, string identity)
    {
        var context = GetAccountContext(accountId);
        if (context == null)
        {
            return null;
        }

        var (org, account, exchange) = context.Value;
        return exchange.GetMailboxRules(org.OrganizationId, account.UserPrincipalName, identity)?.FirstOrDefault();
    }

    public bool EnableMailboxRule(int accountId, string identity)
    {
        var context = GetAccountContext(accountId);
        return context != null && context.Value.exchange.EnableMailboxRule(context.Value.account.UserPrincipalName, identity);
    }

    public bool DisableMailboxRule(int accountId, string identity)
    {
        var context = GetAccountContext(accountId);
        return context != null && context.Value.exchange.DisableMailboxRule(context.Value.account.UserPrincipalName, identity);
    }

    #endregion

    #region Journaling

    /// <summary>
    /// Creates the contact journal reports are sent to; displayName is the address the reports go
    /// to and names the contact.
    /// </summary>
    public int CreateJournalingContact(int itemId, string displayName)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        using (_taskManager.StartTask(TaskSource, "CREATE_JOURNALING_CONTACT", displayName, itemId))
        {
            try
            {
                string accountName = _organizationController.Value.BuildAccountNameEx(org, displayName.Split('@')[0]);
                GetExchangeServerForOrganization(org).CreateJournalingContact(org.OrganizationId, org.DistinguishedName,
                    displayName, accountName, displayName, org.DefaultDomain);
                return AddRecipientAccount(itemId, ExchangeAccountType.JournalingContact, accountName, displayName, displayName, false);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Removes the journaling rules of the accounts that journal to the contact, then the contact.
    /// </summary>
    public int DeleteJournalingContact(int itemId, int accountId)
    {
        return DeleteRecipient(itemId, accountId, "DELETE_JOURNALING_CONTACT", (exchange, contact) =>
        {
            foreach (ExchangeAccount journaled in ObjectUtils.CreateListFromDataReader<ExchangeAccount>(
                         _dataProvider.GetExchangeAccountsWithJournalingRule(itemId, accountId)))
            {
                exchange.RemoveJournalingRule(journaled.PrimaryEmailAddress);
                _dataProvider.SetExchangeAccountJournalingRuleId(journaled.AccountId, 0);
            }

            exchange.DeleteContact(contact.AccountName);
        });
    }

    /// <summary>
    /// The send connector journal reports to the contact leave by, named by the contact's account.
    /// </summary>
    public ExchangeSendConnector GetSendConnector(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetSendConnector(account.AccountName);
    }

    public int SetSendConnector(int itemId, int accountId, string[] smartHosts, long maxMessageSize)
    {
        return ChangeRecipient(itemId, accountId, "SET_SEND_CONNECTOR", (org, exchange, account) =>
        {
            ExchangeSendConnector connector = exchange.GetSendConnector(account.AccountName);
            connector.SmartHosts = smartHosts;
            connector.MaxMessageSize = maxMessageSize;
            exchange.SetSendConnector(connector);
        });
    }

    /// <summary>
    /// Journals the account's mail to the journaling contact newExchangeJournalingRuleId (0 stops
    /// journaling) with the scope, at Exchange and in the record.
    /// </summary>
    public int SetExchangeAccountJournalingRuleId(int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope)
    {
        return ChangeRecipient(itemId, accountId, "SET_JOURNALING_RULE", (org, exchange, account) =>
        {
            if (_dataProvider.GetExchangeAccountJournalingRuleId(accountId) > 0)
            {
                exchange.RemoveJournalingRule(account.PrimaryEmailAddress);
            }

            if (newExchangeJournalingRuleId > 0)
            {
                ExchangeAccount contact = GetAccount(itemId, newExchangeJournalingRuleId)
                    ?? throw new ArgumentException($"Journaling contact {newExchangeJournalingRuleId} was not found");
                exchange.AddJournalingRule(account.PrimaryEmailAddress, contact.PrimaryEmailAddress, scope);
            }

            _dataProvider.SetExchangeAccountJournalingRuleId(accountId, newExchangeJournalingRuleId);
        });
    }

    public JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetJournalingRule(account.PrimaryEmailAddress);
    }

    #endregion

    #region External logins

    public string GetExternalLoginIdentity(ExternalLoginType type, int accountId)
    {
        return _dataProvider.GetExchangeAccountExternalLoginIdentity(type, accountId);
    }

    public void AssociateExternalLogin(ExternalLoginType type, int accountId, string identity)
    {
        _dataProvider.AssociateExchangeAccountExternalLogin(type, accountId, identity);
    }

    public void DissociateExternalLogin(ExternalLoginType type, int accountId)
    {
        _dataProvider.DissociateExchangeAccountExternalLogin(type, accountId);
    }

    public int? GetExchangeAccountIdByExternalIdentity(ExternalLoginType type, string identity)
    {
        return _dataProvider.GetExchangeAccountIdByByExternalIdentity(type, identity);
    }

    public FullExchangeAccount GetExchangeAccountByExternalIdentity(ExternalLoginType type, string identity)
    {
        int? accountId = GetExchangeAccountIdByExternalIdentity(type, identity);
        return accountId.HasValue ? GetUserById(accountId.Value) : null;
    }

    #endregion
}
