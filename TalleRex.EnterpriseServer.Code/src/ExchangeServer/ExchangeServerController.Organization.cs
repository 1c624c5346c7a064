using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Organization-wide Exchange settings: storage limits, mobile device policy and devices, accepted
/// domains, transport rules, dynamic distribution groups, the service's lookup lists and pictures.
/// </summary>
public partial class ExchangeServerController
{
    #region Storage limits and mobile policy

    public Organization GetOrganizationStorageLimits(int itemId)
    {
        return GetOrganization(itemId);
    }

    /// <summary>
    /// Keeps the limits on the organization; with applyToMailboxes Exchange also sets them on the
    /// mailboxes under the organization.
    /// </summary>
    public int SetOrganizationStorageLimits(int itemId, int issueWarningKB, int prohibitSendKB,
        int prohibitSendReceiveKB, int keepDeletedItemsDays, bool applyToMailboxes)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        using (_taskManager.StartTask(TaskSource, "SET_ORG_LIMITS", org.Name, itemId))
        {
            try
            {
                org.IssueWarningKB = issueWarningKB;
                org.ProhibitSendKB = prohibitSendKB;
                org.ProhibitSendReceiveKB = prohibitSendReceiveKB;
                org.KeepDeletedItemsDays = keepDeletedItemsDays;
                _packageController.Value.UpdatePackageItem(org);

                if (applyToMailboxes)
                {
                    GetExchangeServerForOrganization(org).SetOrganizationStorageLimits(org.DistinguishedName,
                        issueWarningKB, prohibitSendKB, prohibitSendReceiveKB, keepDeletedItemsDays);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeActiveSyncPolicy GetActiveSyncPolicy(int itemId)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).GetActiveSyncPolicy(org.OrganizationId);
    }

    public int SetActiveSyncPolicy(int itemId, bool allowNonProvisionableDevices, bool attachmentsEnabled,
        int maxAttachmentSizeKB, bool uncAccessEnabled, bool wssAccessEnabled, bool devicePasswordEnabled,
        bool alphanumericPasswordRequired, bool passwordRecoveryEnabled, bool deviceEncryptionEnabled,
        bool allowSimplePassword, int maxPasswordFailedAttempts, int minPasswordLength,
        int inactivityLockMin, int passwordExpirationDays, int passwordHistory, int refreshInterval)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        using (_taskManager.StartTask(TaskSource, "SET_ACTIVESYNC_POLICY", org.Name, itemId))
        {
            try
            {
                GetExchangeServerForOrganization(org).SetActiveSyncPolicy(org.OrganizationId, allowNonProvisionableDevices,
                    attachmentsEnabled, maxAttachmentSizeKB, uncAccessEnabled, wssAccessEnabled, devicePasswordEnabled,
                    alphanumericPasswordRequired, passwordRecoveryEnabled, deviceEncryptionEnabled, allowSimplePassword,
                    maxPasswordFailedAttempts, minPasswordLength, inactivityLockMin, passwordExpirationDays,
                    passwordHistory, refreshInterval);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion

    #region Mobile devices

    public ExchangeMobileDevice[] GetMobileDevices(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetMobileDevices(account.UserPrincipalName);
    }

    public ExchangeMobileDevice GetMobileDevice(int itemId, string deviceId)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetMobileDevice(deviceId);
    }

    public void WipeDataFromDevice(int itemId, string deviceId)
    {
        RunDeviceTask(itemId, deviceId, "WIPE_DEVICE", exchange => exchange.WipeDataFromDevice(deviceId));
    }

    public void CancelRemoteWipeRequest(int itemId, string deviceId)
    {
        RunDeviceTask(itemId, deviceId, "CANCEL_WIPE_DEVICE", exchange => exchange.CancelRemoteWipeRequest(deviceId));
    }

    public void RemoveDevice(int itemId, string deviceId)
    {
        RunDeviceTask(itemId, deviceId, "REMOVE_DEVICE", exchange => exchange.RemoveDevice(deviceId));
    }

    private void RunDeviceTask(int itemId, string deviceId, string taskName, Action<ExchangeServerProxy> action)
    {
        using (_taskManager.StartTask(TaskSource, taskName, deviceId, itemId))
        {
            try
            {
                action(GetExchangeServerForOrganization(GetOrganization(itemId)));
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion

    #region Accepted domains and server

    /// <summary>
    /// Makes the domain an accepted domain at Exchange and links it to the organization.
    /// </summary>
    public int AddAcceptedDomain(int itemId, int domainId)
    {
        return ChangeOrganizationDomain(itemId, domainId, "ADD_DOMAIN", (org, exchange, domain) =>
        {
            exchange.AddAcceptedDomain(domain.DomainName);
            _dataProvider.AddExchangeOrganizationDomain(itemId, domainId, false);
        });
    }

    public int ChangeAcceptedDomainType(int itemId, int domainId, ExchangeAcceptedDomainType domainType)
    {
        return ChangeOrganizationDomain(itemId, domainId, "CHANGE_DOMAIN_TYPE", (org, exchange, domain) =>
        {
            exchange.ChangeAcceptedDomainType(domain.DomainName, domainType);
            _dataProvider.ChangeExchangeAcceptedDomainType(itemId, domainId, (int)domainType);
        });
    }

    /// <summary>
    /// Removes the domain from Exchange and from the organization.
    /// </summary>
    public int DeleteAuthoritativeDomain(int itemId, int domainId)
    {
        return ChangeOrganizationDomain(itemId, domainId, "DELETE_DOMAIN", (org, exchange, domain) =>
        {
            exchange.DeleteAuthoritativeDomain(domain.DomainName);
            _dataProvider.DeleteExchangeOrganizationDomain(itemId, domainId);
        });
    }

    private int ChangeOrganizationDomain(int itemId, int domainId, string taskName, Action<Organization, ExchangeServerProxy, DomainInfo> change)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        DomainInfo domain = _serverController.Value.GetDomain(domainId, false);
        if (domain == null)
        {
            return -1;
        }

        using (_taskManager.StartTask(TaskSource, taskName, domain.DomainName, itemId))
        {
            try
            {
                change(org, GetExchangeServerForOrganization(org), domain);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// The server that runs the organization's Exchange service.
    /// </summary>
    public ServerInfo GetServerInfo(int itemId)
    {
        Organization org = GetOrganization(itemId);
        int exchangeServiceId = _packageController.Value.GetPackageServiceId(org.PackageId, ResourceGroups.Exchange);
        ServiceInfo service = _serverController.Value.GetServiceInfo(exchangeServiceId);
        return service == null ? null : _serverController.Value.GetServerById(service.ServerId);
    }

    #endregion

    #region Transport rules

    /// <summary>
    /// The organization's rules in priority order; the stored copies (name, priority, enabled)
    /// are brought in line with them.
    /// </summary>
    public List<ExchangeTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
    {
        using (_taskManager.StartTask(TaskSource, "GET_TRANSPORT_RULES", itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                List<ExchangeTransportRule> rules = (GetExchangeServerForOrganization(org)
                    .GetTransportRules(org.OrganizationId, org.DistinguishedName, null, getOnlyBasicInfo) ?? new ExchangeTransportRule[0])
                    .OrderBy(r => r.Priority)
                    .ToList();

                List<ExchangeTransportRuleDbModel> stored = _dataProvider.GetExchangeTransportRule(itemId, false) ?? new List<ExchangeTransportRuleDbModel>();
                foreach (ExchangeTransportRule rule in rules)
                {
                    ExchangeTransportRuleDbModel model = ToTransportRuleDbModel(itemId, rule);
                    ExchangeTransportRuleDbModel existing = stored.FirstOrDefault(s => s.IdentityGuid == rule.Id);
                    if (existing == null)
                    {
                        _dataProvider.AddExchangeTransportRule(model);
                    }
                    else
                    {
                        model.Id = existing.Id;
                        _dataProvider.UpdateExchangeTransportRule(model);
                    }
                }

                foreach (ExchangeTransportRuleDbModel gone in stored.Where(s => rules.All(r => r.Id != s.IdentityGuid)))
                {
                    _dataProvider.RemoveExchangeTransportRule(gone.IdentityGuid);
                }

                return rules;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    private static ExchangeTransportRuleDbModel ToTransportRuleDbModel(int itemId, ExchangeTransportRule rule)
    {
        return new ExchangeTransportRuleDbModel
        {
            ItemID = itemId,
            IdentityGuid = rule.Id,
            Name = rule.Name,
            Priority = rule.Priority,
            Enabled = rule.Enabled,
            IsO365 = false
        };
    }

    public ExchangeTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
    {
        using (_taskManager.StartTask(TaskSource, "GET_TRANSPORT_RULE", identity, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                ExchangeTransportRule rule = GetExchangeServerForOrganization(org)
                    .GetTransportRules(org.OrganizationId, org.DistinguishedName, identity, getOnlyBasicInfo)?.FirstOrDefault();
                if (rule != null)
                {
                    ExchangeTransportRuleDbModel model = ToTransportRuleDbModel(itemId, rule);
                    ExchangeTransportRuleDbModel existing = (_dataProvider.GetExchangeTransportRule(itemId, false) ?? new List<ExchangeTransportRuleDbModel>())
                        .FirstOrDefault(s => s.IdentityGuid == rule.Id);
                    if (existing != null)
                    {
                        model.Id = existing.Id;
                        _dataProvider.UpdateExchangeTransportRule(model);
                    }
                }

                return rule;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Creates the rule at Exchange and stores it under the identity Exchange answers.
    /// </summary>
    public string CreateTransportRule(int itemId, ExchangeTransportRule rule)
    {
        using (_taskManager.StartTask(TaskSource, "CREATE_TRANSPORT_RULE", rule.Name, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                string identity = GetExchangeServerForOrganization(org).CreateTransportRule(org.OrganizationId, org.DistinguishedName, rule);
                if (Guid.TryParse(identity, out Guid identityGuid))
                {
                    ExchangeTransportRuleDbModel model = ToTransportRuleDbModel(itemId, rule);
                    model.IdentityGuid = identityGuid;
                    _dataProvider.AddExchangeTransportRule(model);
                }

                return identity;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool UpdateTransportRule(int itemId, ExchangeTransportRule rule)
    {
        using (_taskManager.StartTask(TaskSource, "UPDATE_TRANSPORT_RULE", rule.Name, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                bool updated = GetExchangeServerForOrganization(org).UpdateTransportRule(org.OrganizationId, org.DistinguishedName, rule);
                if (updated)
                {
                    ExchangeTransportRuleDbModel model = ToTransportRuleDbModel(itemId, rule);
                    ExchangeTransportRuleDbModel existing = (_dataProvider.GetExchangeTransportRule(itemId, false) ?? new List<ExchangeTransportRuleDbModel>())
                        .FirstOrDefault(s => s.IdentityGuid == rule.Id);
                    if (existing != null)
                    {
                        model.Id = existing.Id;
                        _dataProvider.UpdateExchangeTransportRule(model);
                    }
                }

                return updated;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool RemoveTransportRule(int itemId, string identity)
    {
        return ChangeTransportRule(itemId, identity, "DELETE_TRANSPORT_RULE",
            (org, exchange) => exchange.RemoveTransportRule(org.OrganizationId, identity),
            guid => _dataProvider.RemoveExchangeTransportRule(guid));
    }

    public bool EnableTransportRule(int itemId, string identity)
    {
        return ChangeTransportRule(itemId, identity, "ENABLE_TRANSPORT_RULE",
            (org, exchange) => exchange.EnableTransportRule(org.OrganizationId, identity),
            guid => _dataProvider.UpdateExchangeTransportRuleEnabledFieldOnly(guid, true));
    }

    public bool DisableTransportRule(int itemId, string identity)
    {
        return ChangeTransportRule(itemId, identity, "DISABLE_TRANSPORT_RULE",
            (org, exchange) => exchange.DisableTransportRule(org.OrganizationId, identity),
            guid => _dataProvider.UpdateExchangeTransportRuleEnabledFieldOnly(guid, false));
    }

    /// <summary>
    /// Runs change at Exchange; when it succeeds and identity is the rule's Guid, store changes the
    /// stored copy.
    /// </summary>
    private bool ChangeTransportRule(int itemId, string identity, string taskName,
        Func<Organization, ExchangeServerProxy, bool> change, Action<Guid> store)
    {
        using (_taskManager.StartTask(TaskSource, taskName, identity, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                bool changed = change(org, GetExchangeServerForOrganization(org));
                if (changed && Guid.TryParse(identity, out Guid identityGuid))
                {
                    store(identityGuid);
                }

                return changed;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Moves the rule one place down (a higher priority number) or up; a rule already at the end
    /// of the stored range stays and true is returned.
    /// </summary>
    public bool MoveTransportRule(int itemId, string identity, bool moveDown)
    {
        using (_taskManager.StartTask(TaskSource, "MOVE_TRANSPORT_RULE", identity, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                ExchangeServerProxy exchange = GetExchangeServerForOrganization(org);
                ExchangeTransportRule rule = exchange.GetTransportRules(org.OrganizationId, org.DistinguishedName, identity, false)?.FirstOrDefault();
                if (rule == null)
                {
                    return false;
                }

                ExchangeTransportRuleMinMaxPriorityModel range = ExchangeCommonHelper.GetTransportRulesMinMaxPriority(itemId, false, _taskManager, _dataProvider);
                if ((moveDown && rule.Priority == range.MaxPriority) || (!moveDown && rule.Priority == range.MinPriority))
                {
                    return true;
                }

                return exchange.UpdateTransportRulePriority(org.OrganizationId, identity, rule.Priority + (moveDown ? 1 : -1));
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion

    #region Service lookup lists

    public List<ExchangeRMSTemplate> GetRMSTemplate(int itemId)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetRMSTemplate();
    }

    public List<ExchangeOMEConfiguration> GetOMEConfiguration(int itemId)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetOMEConfiguration();
    }

    public List<ExchangeDataClassification> GetDataClassification(int itemId)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetDataClassification();
    }

    public List<ExchangeOutboundConnector> GetOutboundConnector(int itemId)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetOutboundConnector();
    }

    public MailboxrRuleMessageClassification[] GetMessageClassification(int itemId)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetMessageClassification();
    }

    public ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetExchangeMailboxUsageAndLimitOnly(account.UserPrincipalName);
    }

    #endregion

    #region Pictures

    public ResultObject SetPicture(int itemId, int accountID, byte[] picture)
    {
        var result = new ResultObject();
        try
        {
            var (_, account, exchange) = GetMailboxContext(itemId, accountID);
            TalleRex.Providers.Common.ResultObject exchangeResult = exchange.SetPicture(account.UserPrincipalName, picture);
            result.IsSuccess = exchangeResult == null || exchangeResult.IsSuccess;
            if (exchangeResult != null)
            {
                result.ErrorCodes.AddRange(exchangeResult.ErrorCodes);
            }
        }
        catch (Exception ex)
        {
            result.AddError("SET_PICTURE", ex);
        }

        return result;
    }

    public BytesResult GetPicture(int itemId, int accountID)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountID);
        return exchange.GetPicture(account.UserPrincipalName);
    }

    #endregion

    #region Dynamic distribution groups

    public bool CheckRecipientExist(int itemId, string identity)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).CheckRecipientExist(identity);
    }

    public List<ExchangeDynamicDistributionGroup> GetDynamicDistributionGroups(int itemId)
    {
        Organization org = GetOrganization(itemId);
        return (GetExchangeServerForOrganization(org).GetDynamicDistributionGroups(org.OrganizationId, org.DistinguishedName)
            ?? new ExchangeDynamicDistributionGroup[0]).ToList();
    }

    public ExchangeDynamicDistributionGroup GetDynamicDistributionGroup(int itemId, string identity)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).GetDynamicDistributionGroups(org.OrganizationId, org.DistinguishedName, identity)?.FirstOrDefault();
    }

    /// <summary>
    /// Creates the group at Exchange and links it to the organization by its Guid.
    /// </summary>
    public string CreateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group)
    {
        using (_taskManager.StartTask(TaskSource, "CREATE_DYNAMIC_DISTRIBUTION_GROUP", group.Name, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                string identity = GetExchangeServerForOrganization(org).CreateDynamicDistributionGroup(org.OrganizationId, org.DistinguishedName, group);
                Guid identityGuid;
                if (!Guid.TryParse(identity, out identityGuid))
                {
                    identityGuid = GetDynamicDistributionGroup(itemId, identity)?.Id ?? Guid.Empty;
                }

                if (identityGuid != Guid.Empty)
                {
                    _dataProvider.AddExchangeDynamicDistributionGroup(itemId, identityGuid);
                }

                return identity;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool UpdateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).UpdateDynamicDistributionGroup(org.OrganizationId, org.DistinguishedName, group);
    }

    /// <summary>
    /// Removes the group at Exchange and its link to the organization.
    /// </summary>
    public bool RemoveDynamicDistributionGroup(int itemId, string identity)
    {
        using (_taskManager.StartTask(TaskSource, "REMOVE_DYNAMIC_DISTRIBUTION_GROUP", identity, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                ExchangeDynamicDistributionGroup group = GetDynamicDistributionGroup(itemId, identity);
                bool removed = GetExchangeServerForOrganization(org).RemoveDynamicDistributionGroup(org.OrganizationId, identity);
                if (removed && group != null)
                {
                    _dataProvider.RemoveExchangeDynamicDistributionGroup(group.Id);
                }

                return removed;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetDynamicDistributionGroupMailTip(identity);
    }

    public bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeDynamicDistributionGroupMailTip group)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).UpdateDynamicDistributionGroupMailTip(group);
    }

    public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetDynamicDistributionGroupDeliveryManagement(identity);
    }

    public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeDynamicDistributionGroupDeliveryManagement group)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).UpdateDynamicDistributionGroupDeliveryManagement(group);
    }

    public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).GetDynamicDistributionGroupDelegation(org.OrganizationId, identity);
    }

    public bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeDynamicDistributionGroupDelegation group)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).UpdateDynamicDistributionGroupDelegation(org.OrganizationId, group);
    }

    public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetDynamicDistributionGroupMessageApproval(identity);
    }

    public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeDynamicDistributionGroupMessageApproval group)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).UpdateDynamicDistributionGroupMessageApproval(group);
    }

    public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).GetDynamicDistributionGroupEmailOptions(identity);
    }

    public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeDynamicDistributionGroupEmailOptions group)
    {
        return GetExchangeServerForOrganization(GetOrganization(itemId)).UpdateDynamicDistributionGroupEmailOptions(group);
    }

    #endregion
}
