/*
 * Applies global transport rule templates to a hosted item and manages its Exchange Online dynamic
 * distribution groups. Each public method opens a named task on _taskManager, runs its remote call
 * through ExecuteOnExchangeOnlineWithErrorTranslation and rethrows any failure through WriteError.
 * Global templates are stored as rule JSON plus separate name, comments, priority and enabled
 * columns, and on read those columns override the values in the JSON. Creating, updating or
 * removing a dynamic distribution group also mirrors the change into the local exchange account
 * table, keyed by the group's Azure object id. That mirroring only logs its errors, so a remote
 * change stays in place even when the local record is not written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using System.Linq.Expressions;
using System.Reflection;



namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    /// <summary>
    /// Applies every global template flagged UseAsDefaultForCustomers to the item. A failure on one
    /// template is recorded by the helper and does not stop the others. Only errors outside that
    /// loop, such as a failure while loading templates, reach the catch and are rethrown. The
    /// per-template result list is not returned from here.
    /// </summary>
    public void SetupAutomaticTransportRules(int itemId)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SETUP_AUTOMATIC_TRANSPORT_RULES"))
        {
            var taskEx = _taskManager;
            try
            {
                // The filter is deferred, so templates are read and filtered when the helper
                // enumerates them in priority order.
                var templates = _dataProvider.GetGlobalExchangeOnlineTransportRuleTemplates()
                    .Where(x => x.UseAsDefaultForCustomers);

                CreateTransportRulesFromGlobalTemplates(itemId, templates);
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex, "Error setting up automatic transport rules.");
            }
        }
    }

    /// <summary>
    /// Creates one rule per template in ascending template priority and returns one result item per
    /// template, whether it was created, skipped or failed. New rules are numbered after the
    /// highest existing rule priority.
    /// </summary>
    private List<ImportGlobalExchangeOnlineTransportRuleResultItem> CreateTransportRulesFromGlobalTemplates(
        int itemId,
        IEnumerable<GlobalExchangeOnlineTransportRuleTemplateDbModel> templates)
    {
        var result = new List<ImportGlobalExchangeOnlineTransportRuleResultItem>();
        var existingRules = GetTransportRules(itemId, true);
        // Names are compared ignoring case, so a template named "block" conflicts with an existing
        // rule named "Block".
        var existingRuleNames = new HashSet<string>(existingRules.Select(x => x.Name), StringComparer.OrdinalIgnoreCase);
        // Example: existing priorities 0, 1 and 4 give a starting priority of 5; a tenant with no
        // rules starts at 0.
        var priority = existingRules.Any() ? existingRules.Max(x => x.Priority) + 1 : 0;

        foreach (var template in templates.OrderBy(x => x.Priority))
        {
            // The item records the priority offered before the attempt. Priority only advances on
            // success, so if template A fails at 5, template B is also offered 5 and both items
            // show 5.
            var item = new ImportGlobalExchangeOnlineTransportRuleResultItem
            {
                TemplateId = template.Id,
                Name = template.Name,
                Priority = priority
            };

            result.Add(item);

            // A name clash is logged as a warning and the template is skipped without setting
            // Success.
            if (existingRuleNames.Contains(template.Name))
            {
                item.Error = $"A transport rule named '{template.Name}' already exists.";
                _taskManager.WriteWarning(item.Error);
                continue;
            }

            try
            {
                var rule = ToExchangeOnlineTransportRule(template);
                // ToExchangeOnlineTransportRule sets Priority from the template; it is overwritten
                // here so the rule lands after the tenant's existing rules.
                rule.Priority = priority;

                var ruleName = CreateTransportRule(itemId, rule);

                // An empty or blank returned name counts as a failure. It is thrown so that the
                // catch below records it on the item.
                if (string.IsNullOrWhiteSpace(ruleName))
                {
                    throw new InvalidOperationException($"Transport rule '{template.Name}' was not created.");
                }

                // Recording the name makes a later template with the same name (ignoring case) in
                // this batch hit the clash branch instead of being created twice.
                existingRuleNames.Add(template.Name);
                priority++;
                item.Success = true;
            }
            catch (Exception ex)
            {
                // The error is logged but not rethrown, so the loop moves on to the next template.
                item.Error = ex.Message;
                _taskManager.WriteError(ex, $"Error creating transport rule '{template.Name}'. Message:'{ex.Message}'");
            }
        }

        return result;
    }

    /// <summary>
    /// Checks every readable, non-indexed property of the rule for tenant-specific content. It
    /// gathers all offending property names and then throws once, listing them. A null rule passes.
    /// </summary>
    private static void EnsureGlobalTemplateIsTenantIndependent(ExchangeOnlineTransportRule rule)
    {
        if (rule is null)
        {
            return;
        }

        var violations = new List<string>();

        foreach (var property in typeof(ExchangeOnlineTransportRule).GetProperties())
        {
            // Indexers are skipped because GetValue would need index arguments for them.
            if (!property.CanRead || property.GetIndexParameters().Length > 0)
            {
                continue;
            }

            var value = property.GetValue(rule);

            // A single account value always counts. Account collections and sensitive-information
            // lists count only when non-empty, so empty lists are allowed.
            if (value is ExchangeOnlineAccount)
            {
                violations.Add(property.Name);
            }
            else if (value is IEnumerable<ExchangeOnlineAccount> { } accountCollection
                && accountCollection.Any())
            {
                violations.Add(property.Name);
            }
            else if (value is IEnumerable<ExchangeOnlineTransportSensitiveInfoParameter> { } sensitiveInfoTypes
                && sensitiveInfoTypes.Any())
            {
                violations.Add(property.Name);
            }
            else if (Array.Exists(GlobalTemplateTenantSpecificTextProperties, name => string.Equals(name, property.Name, StringComparison.Ordinal))
                && value is string { } textValue
                && !string.IsNullOrWhiteSpace(textValue))
            {
                violations.Add(property.Name);
            }
        }

        // Example: offending properties X and Y produce a message ending in "Remove: X, Y.".
        if (violations.Any())
        {
            throw new InvalidOperationException(
                "Global transport rule templates can't reference people, groups or other tenant-specific objects. Remove: " +
                string.Join(", ", violations) + ".");
        }
    }

    /// <summary>
    /// Maps a stored template to its API shape. Rule is rebuilt through
    /// ToExchangeOnlineTransportRule, so the column values take precedence over those in RuleJson.
    /// </summary>
    private static GlobalExchangeOnlineTransportRuleTemplate ToGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplateDbModel model)
    {
        return new GlobalExchangeOnlineTransportRuleTemplate
        {
            Id = model.Id,
            Name = model.Name,
            Comments = model.Comments,
            Priority = model.Priority,
            Enabled = model.Enabled,
            UseAsDefaultForCustomers = model.UseAsDefaultForCustomers,
            Rule = ToExchangeOnlineTransportRule(model),
        };
    }

    /// <summary>
    /// Builds the row to store. The rule is cloned and then stamped with the template's scalar
    /// values so that the JSON and the columns agree.
    /// </summary>
    private static GlobalExchangeOnlineTransportRuleTemplateDbModel ToGlobalTransportRuleTemplateDbModel(GlobalExchangeOnlineTransportRuleTemplate template)
    {
        var clone = ObjectUtils.Clone(template.Rule);

        // Id and Identity are cleared so the stored JSON carries no object identity from the rule
        // it was taken from.
        clone.Id = Guid.Empty;
        clone.Identity = null;
        clone.Name = template.Name;
        clone.Comments = template.Comments;
        clone.Priority = template.Priority;
        clone.Enabled = template.Enabled;

        return new GlobalExchangeOnlineTransportRuleTemplateDbModel
        {
            Id = template.Id,
            Name = template.Name,
            Comments = template.Comments,
            Priority = template.Priority,
            Enabled = template.Enabled,
            UseAsDefaultForCustomers = template.UseAsDefaultForCustomers,
            RuleJson = JsonConvert.SerializeObject(clone),
        };
    }

    /// <summary>
    /// Turns stored JSON into a rule. Identity is cleared and the column values replace those in
    /// the JSON, so changing the columns takes effect without rewriting RuleJson. If RuleJson is
    /// the JSON literal null, rule is null and the assignments below throw.
    /// </summary>
    private static ExchangeOnlineTransportRule ToExchangeOnlineTransportRule(GlobalExchangeOnlineTransportRuleTemplateDbModel model)
    {
        var rule = JsonConvert.DeserializeObject<ExchangeOnlineTransportRule>(model.RuleJson);

        rule.Id = Guid.Empty;
        rule.Identity = null;
        rule.Name = model.Name;
        rule.Comments = model.Comments;
        rule.Priority = model.Priority;
        rule.Enabled = model.Enabled;

        return rule;
    }

    public List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUPS"))
        {
            var taskEx = _taskManager;
            try
            {
                // A null identity asks the provider for all of the item's dynamic distribution
                // groups.
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.GetExchangeOnlineDynamicDistributionGroups(credentials, null).ToList());
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Creates the group remotely, then reads it back so the local record gets the server-assigned
    /// Id, display name and address. The remote result is returned even if the local save fails,
    /// because that failure is only logged.
    /// </summary>
    public string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP"))
        {
            var taskEx = _taskManager;
            try
            {
                var result = ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.CreateExchangeOnlineDynamicDistributionGroup(credentials, group));

                // Example: if the provider returns "" or null, the group is looked up by
                // group.Name instead; otherwise it is looked up by the returned value.
                var newGroup = GetDynamicDistributionGroupForDb(itemId, string.IsNullOrEmpty(result) ? group.Name : result);
                SaveDynamicDistributionGroupToDb(itemId, newGroup);

                return result;
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The local record is refreshed only when the remote update reports success. On false, nothing
    /// local changes.
    /// </summary>
    public bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP"))
        {
            var taskEx = _taskManager;
            try
            {
                var result = ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.UpdateExchangeOnlineDynamicDistributionGroup(credentials, group));

                if (result)
                {
                    // Identity is preferred for the re-read; when it is empty, the group's Id GUID
                    // string is used instead.
                    var updatedGroup = GetDynamicDistributionGroupForDb(itemId, !string.IsNullOrEmpty(group.Identity)
                        ? group.Identity : group.Id.ToString());

                    SaveDynamicDistributionGroupToDb(itemId, updatedGroup);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    public ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP"))
        {
            var taskEx = _taskManager;
            try
            {
                // FirstOrDefault yields null when no group matches the identity.
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.GetExchangeOnlineDynamicDistributionGroups(credentials, identity).FirstOrDefault());
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    public bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "REMOVE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP"))
        {
            var taskEx = _taskManager;
            try
            {
                // The group is read before removal because its Azure Id can't be looked up once it
                // is gone. If this read fails, groupForDb is null, the Id passed below is null and
                // the local removal is skipped.
                var groupForDb = GetDynamicDistributionGroupForDb(itemId, identity);

                var result = ExecuteOnExchangeOnlineWithErrorTranslation(itemId,
                    (exos, credentials) => exos.RemoveExchangeOnlineDynamicDistributionGroup(credentials, identity));

                if (result)
                {
                    RemoveDynamicDistributionGroupFromDb(itemId, groupForDb?.Id.ToString());
                }

                return result;
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Best-effort lookup for local mirroring. An empty identity returns null without a remote
    /// call, and any error is logged and turned into null so the caller's main operation is not
    /// aborted.
    /// </summary>
    private ExchangeOnlineDynamicDistributionGroup GetDynamicDistributionGroupForDb(int itemId, string identity)
    {
        if (string.IsNullOrEmpty(identity))
        {
            return null;
        }

        try
        {
            return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                exos.GetExchangeOnlineDynamicDistributionGroups(credentials, identity).FirstOrDefault());
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "GET_DYNAMIC_DISTRIBUTION_GROUP_FOR_DB");
            return null;
        }
    }

    /// <summary>
    /// Mirrors a group into the local account table. A null group or an empty Id is ignored because
    /// the Id is the only key used to find the local account. Errors are logged, not thrown.
    /// </summary>
    private void SaveDynamicDistributionGroupToDb(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        if (group == null || group.Id == Guid.Empty)
        {
            return;
        }

        try
        {
            var azureObjectId = group.Id.ToString();
            var existingAccount = _exchangeServerController.Value.GetAccountByAzureObjectId(azureObjectId);

            // For an existing account, only DisplayName and PrimaryEmailAddress are synced, and
            // UpdateAccount is called only when one of them changed. The account name is left as
            // it is.
            if (existingAccount != null)
            {
                if (existingAccount.DisplayName != group.DisplayName ||
                    existingAccount.PrimaryEmailAddress != group.PrimaryEmailAddress)
                {
                    existingAccount.DisplayName = group.DisplayName;
                    existingAccount.PrimaryEmailAddress = group.PrimaryEmailAddress;
                    _exchangeServerController.Value.UpdateAccount(existingAccount);
                }
                return;
            }

            var org = GetOrganizationOrException(itemId);

            // New accounts get an account name built from the organization and the group's Name,
            // and are stored with the DynamicDistributionGroup account type.
            var accountName = _organizationController.Value.BuildAccountNameEx(org, group.Name, null);
            var accountId = AddAccountToDB(
                itemId,
                ExchangeAccountType.DynamicDistributionGroup,
                accountName,
                group.DisplayName,
                group.PrimaryEmailAddress,
                false,
                MailboxManagerActions.GeneralSettings,
                accountName, null, 0, null, null, null, null
            );

            // The Azure object id is written in a second step. A non-positive account id is
            // treated as "not added", so no link is written and a later save will try to add the
            // account again.
            if (accountId > 0)
            {
                _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "SAVE_DYNAMIC_DISTRIBUTION_GROUP_TO_DB");
        }
    }

    /// <summary>
    /// Deletes the local account linked to the given Azure object id within this item. An empty id
    /// or a missing account does nothing, and errors are only logged.
    /// </summary>
    private void RemoveDynamicDistributionGroupFromDb(int itemId, string azureObjectId)
    {
        if (string.IsNullOrEmpty(azureObjectId))
        {
            return;
        }

        try
        {
            var existingAccount = _exchangeServerController.Value.GetAccountByAzureObjectId(azureObjectId);
            if (existingAccount != null)
            {
                _dataProvider.DeleteExchangeAccount(itemId, existingAccount.AccountId);
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "REMOVE_DYNAMIC_DISTRIBUTION_GROUP_FROM_DB");
        }
    }

    /// <summary>
    /// The mail tip, delivery management, delegation and message approval members below pass
    /// straight through to the provider. They do not touch the local account records.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP"))
        {
            var taskEx = _taskManager;
            try
            {
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.GetDynamicDistributionGroupMailTip(credentials, identity));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Returns the provider's success flag unchanged, and the local account is not refreshed
    /// afterwards.
    /// </summary>
    public bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP"))
        {
            var taskEx = _taskManager;
            try
            {
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.UpdateDynamicDistributionGroupMailTip(credentials, group));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT"))
        {
            var taskEx = _taskManager;
            try
            {
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.GetDynamicDistributionGroupDeliveryManagement(credentials, identity));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Returns the provider's result unchanged; a false result is not turned into an exception.
    /// </summary>
    public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT"))
        {
            var taskEx = _taskManager;
            try
            {
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.UpdateDynamicDistributionGroupDeliveryManagement(credentials, group));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELEGATION"))
        {
            var taskEx = _taskManager;
            try
            {
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.GetDynamicDistributionGroupDelegation(credentials, identity));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Delegation settings are sent as given, and the provider's success flag is returned
    /// unchanged.
    /// </summary>
    public bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT"))
        {
            var taskEx = _taskManager;
            try
            {
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.UpdateDynamicDistributionGroupDelegation(credentials, group));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }

    public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
    {
        using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MESSAGE_APPROVAL"))
        {
            var taskEx = _taskManager;
            try
            {
                // Returns whatever the provider yields for the identity, without any local lookup
                // or caching.
                return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
                    exos.GetDynamicDistributionGroupMessageApproval(credentials, identity));
            }
            catch (Exception ex)
            {
                throw taskEx.WriteError(ex);
            }
        }
    }
}
