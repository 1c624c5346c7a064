using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.Security;

using System.Collections;
using System.Drawing;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using Font = System.Drawing.Font;
using O365 = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;
namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Mailbox plans, retention policy tags, disclaimers as stored records, and the account record
/// itself.
/// </summary>
public partial class ExchangeServerController
{
    #region Mailbox plans

    public List<ExchangeMailboxPlan> GetExchangeMailboxPlans(int itemId, bool archiving)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeMailboxPlan>(_dataProvider.GetExchangeMailboxPlans(itemId, archiving));
    }

    /// <summary>
    /// The plan by id; itemID is the organization the caller asks for (0 for a global plan) and is
    /// checked by the web API, not here.
    /// </summary>
    public ExchangeMailboxPlan GetExchangeMailboxPlan(int itemID, int mailboxPlanId)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeMailboxPlan>(_dataProvider.GetExchangeMailboxPlan(mailboxPlanId));
    }

    /// <summary>
    /// Stores a new plan of the organization and returns its id (a negative status when the
    /// account or space may not be changed).
    /// </summary>
    public int AddExchangeMailboxPlan(int itemID, ExchangeMailboxPlan mailboxPlan)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
        {
            return accountCheck;
        }

        using (_taskManager.StartTask(TaskSource, "ADD_EXCHANGE_MAILBOXPLAN", mailboxPlan.MailboxPlan, itemID))
        {
            try
            {
                return _dataProvider.AddExchangeMailboxPlan(itemID, mailboxPlan.MailboxPlan, mailboxPlan.EnableActiveSync,
                    mailboxPlan.EnableIMAP, mailboxPlan.EnableMAPI, mailboxPlan.EnableOWA, mailboxPlan.EnablePOP,
                    mailboxPlan.IsDefault, mailboxPlan.IssueWarningPct, mailboxPlan.KeepDeletedItemsDays,
                    mailboxPlan.MailboxSizeMB, mailboxPlan.MaxReceiveMessageSizeKB, mailboxPlan.MaxRecipients,
                    mailboxPlan.MaxSendMessageSizeKB, mailboxPlan.ProhibitSendPct, mailboxPlan.ProhibitSendReceivePct,
                    mailboxPlan.HideFromAddressBook, mailboxPlan.MailboxPlanType, mailboxPlan.AllowLitigationHold,
                    mailboxPlan.RecoverableItemsSpace, mailboxPlan.RecoverableItemsWarningPct,
                    mailboxPlan.LitigationHoldUrl, mailboxPlan.LitigationHoldMsg, mailboxPlan.Archiving,
                    mailboxPlan.EnableArchiving, mailboxPlan.ArchiveSizeMB, mailboxPlan.ArchiveWarningPct,
                    mailboxPlan.LitigationHoldDuration);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Stores the plan's new values; the mailboxes on it get them through RestampMailboxes.
    /// </summary>
    public int UpdateExchangeMailboxPlan(int itemID, ExchangeMailboxPlan mailboxPlan)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
        {
            return accountCheck;
        }

        using (_taskManager.StartTask(TaskSource, "UPDATE_EXCHANGE_MAILBOXPLAN", mailboxPlan.MailboxPlan, itemID))
        {
            try
            {
                _dataProvider.UpdateExchangeMailboxPlan(mailboxPlan.MailboxPlanId, mailboxPlan.MailboxPlan,
                    mailboxPlan.EnableActiveSync, mailboxPlan.EnableIMAP, mailboxPlan.EnableMAPI, mailboxPlan.EnableOWA,
                    mailboxPlan.EnablePOP, mailboxPlan.IsDefault, mailboxPlan.IssueWarningPct,
                    mailboxPlan.KeepDeletedItemsDays, mailboxPlan.MailboxSizeMB, mailboxPlan.MaxReceiveMessageSizeKB,
                    mailboxPlan.MaxRecipients, mailboxPlan.MaxSendMessageSizeKB, mailboxPlan.ProhibitSendPct,
                    mailboxPlan.ProhibitSendReceivePct, mailboxPlan.HideFromAddressBook, mailboxPlan.MailboxPlanType,
                    mailboxPlan.AllowLitigationHold, mailboxPlan.RecoverableItemsSpace,
                    mailboxPlan.RecoverableItemsWarningPct, mailboxPlan.LitigationHoldUrl, mailboxPlan.LitigationHoldMsg,
                    mailboxPlan.Archiving, mailboxPlan.EnableArchiving, mailboxPlan.ArchiveSizeMB,
                    mailboxPlan.ArchiveWarningPct, mailboxPlan.LitigationHoldDuration);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Deletes the stored plan.
    /// </summary>
    public int DeleteExchangeMailboxPlan(int itemID, int mailboxPlanId)
    {
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
        {
            return accountCheck;
        }

        using (_taskManager.StartTask(TaskSource, "DELETE_EXCHANGE_MAILBOXPLAN", mailboxPlanId, itemID))
        {
            try
            {
                _dataProvider.DeleteExchangeMailboxPlan(mailboxPlanId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void SetOrganizationDefaultExchangeMailboxPlan(int itemId, int mailboxPlanId)
    {
        _dataProvider.SetOrganizationDefaultExchangeMailboxPlan(itemId, mailboxPlanId);
    }

    /// <summary>
    /// Moves every account of the source plan to the destination plan, each keeping its archive
    /// plan and archiving state, and applies the destination plan's settings to each mailbox.
    /// </summary>
    public void RestampMailboxes(int sourceMailboxPlanId, int destinationMailboxPlanId)
    {
        using (_taskManager.StartTask(TaskSource, "RESTAMP_MAILBOXES", sourceMailboxPlanId))
        {
            ExchangeMailboxPlan destination = GetExchangeMailboxPlan(0, destinationMailboxPlanId);
            if (destination == null)
            {
                _taskManager.WriteError("Mailbox plan {0} was not found", destinationMailboxPlanId.ToString());
                return;
            }

            ExchangeMailboxPlan source = GetExchangeMailboxPlan(0, sourceMailboxPlanId);
            List<ExchangeAccount> accounts = source == null
                ? new List<ExchangeAccount>()
                : GetExchangeAccountByMailboxPlanId(source.ItemId, sourceMailboxPlanId);

            foreach (ExchangeAccount account in accounts)
            {
                try
                {
                    _taskManager.Write("Restamping " + account.PrimaryEmailAddress);
                    SetExchangeMailboxPlan(account.ItemId, account.AccountId, destinationMailboxPlanId,
                        account.ArchivingMailboxPlanId, account.EnableArchiving);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Could not restamp {0}", account.PrimaryEmailAddress);
                }
            }
        }
    }

    #endregion

    #region Retention policy tags

    public List<ExchangeRetentionPolicyTag> GetExchangeRetentionPolicyTags(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeRetentionPolicyTag>(_dataProvider.GetExchangeRetentionPolicyTags(itemId));
    }

    public ExchangeRetentionPolicyTag GetExchangeRetentionPolicyTag(int itemID, int tagId)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeRetentionPolicyTag>(_dataProvider.GetExchangeRetentionPolicyTag(tagId));
    }

    /// <summary>
    /// Stores the tag and sets it at the Exchange service of the organization (named by the tag's
    /// name); the result's value is the new tag id.
    /// </summary>
    public IntResult AddExchangeRetentionPolicyTag(int itemID, ExchangeRetentionPolicyTag tag)
    {
        var result = new IntResult();
        using (_taskManager.StartTask(TaskSource, "ADD_EXCHANGE_RETENTIONPOLICYTAG", tag.TagName, itemID))
        {
            try
            {
                tag.ItemID = itemID;
                TalleRex.Providers.Common.ResultObject exchangeResult = SetRetentionPolicyTagAtExchange(itemID, tag);
                if (exchangeResult != null && !exchangeResult.IsSuccess)
                {
                    result.ErrorCodes.AddRange(exchangeResult.ErrorCodes);
                    return result;
                }

                result.Value = _dataProvider.AddExchangeRetentionPolicyTag(itemID, tag.TagName, tag.TagType,
                    tag.AgeLimitForRetention, tag.RetentionAction);
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.AddError("ADD_EXCHANGE_RETENTIONPOLICYTAG", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }

    public ResultObject UpdateExchangeRetentionPolicyTag(int itemID, ExchangeRetentionPolicyTag tag)
    {
        var result = new ResultObject();
        using (_taskManager.StartTask(TaskSource, "UPDATE_EXCHANGE_RETENTIONPOLICYTAG", tag.TagName, itemID))
        {
            try
            {
                TalleRex.Providers.Common.ResultObject exchangeResult = SetRetentionPolicyTagAtExchange(itemID, tag);
                if (exchangeResult != null && !exchangeResult.IsSuccess)
                {
                    result.ErrorCodes.AddRange(exchangeResult.ErrorCodes);
                    return result;
                }

                _dataProvider.UpdateExchangeRetentionPolicyTag(tag.TagID, itemID, tag.TagName, tag.TagType,
                    tag.AgeLimitForRetention, tag.RetentionAction);
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.AddError("UPDATE_EXCHANGE_RETENTIONPOLICYTAG", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }

    public ResultObject DeleteExchangeRetentionPolicyTag(int itemID, int tagId)
    {
        var result = new ResultObject();
        using (_taskManager.StartTask(TaskSource, "DELETE_EXCHANGE_RETENTIONPOLICYTAG", tagId, itemID))
        {
            try
            {
                ExchangeRetentionPolicyTag tag = GetExchangeRetentionPolicyTag(itemID, tagId);
                if (tag == null)
                {
                    result.AddError("EXCHANGE_RETENTIONPOLICYTAG_NOT_FOUND");
                    return result;
                }

                Organization org = GetOrganization(itemID);
                if (org != null)
                {
                    TalleRex.Providers.Common.ResultObject exchangeResult = GetExchangeServerForOrganization(org).RemoveRetentionPolicyTag(tag.TagName);
                    if (exchangeResult != null && !exchangeResult.IsSuccess)
                    {
                        result.ErrorCodes.AddRange(exchangeResult.ErrorCodes);
                        return result;
                    }
                }

                _dataProvider.DeleteExchangeRetentionPolicyTag(tagId);
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.AddError("DELETE_EXCHANGE_RETENTIONPOLICYTAG", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }

    private TalleRex.Providers.Common.ResultObject SetRetentionPolicyTagAtExchange(int itemID, ExchangeRetentionPolicyTag tag)
    {
        Organization org = GetOrganization(itemID);
        if (org == null)
        {
            return null;
        }

        return GetExchangeServerForOrganization(org).SetRetentionPolicyTag(tag.TagName,
            (ExchangeRetentionPolicyTagType)tag.TagType, tag.AgeLimitForRetention,
            (ExchangeRetentionPolicyTagAction)tag.RetentionAction);
    }

    public List<ExchangeMailboxPlanRetentionPolicyTag> GetExchangeMailboxPlanRetentionPolicyTags(int policyId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeMailboxPlanRetentionPolicyTag>(
            _dataProvider.GetExchangeMailboxPlanRetentionPolicyTags(policyId));
    }

    /// <summary>
    /// Links a tag to a retention policy (an archiving mailbox plan) and sets the policy's tag
    /// links at Exchange; the result's value is the new link id.
    /// </summary>
    public IntResult AddExchangeMailboxPlanRetentionPolicyTag(int itemID, ExchangeMailboxPlanRetentionPolicyTag planTag)
    {
        var result = new IntResult();
        using (_taskManager.StartTask(TaskSource, "ADD_EXCHANGE_MAILBOXPLAN_RETENTIONPOLICYTAG", planTag.MailboxPlanId, itemID))
        {
            try
            {
                result.Value = _dataProvider.AddExchangeMailboxPlanRetentionPolicyTag(planTag.TagID, planTag.MailboxPlanId);
                TalleRex.Providers.Common.ResultObject exchangeResult = SetRetentionPolicyAtExchange(itemID, planTag.MailboxPlanId);
                if (exchangeResult != null && !exchangeResult.IsSuccess)
                {
                    result.ErrorCodes.AddRange(exchangeResult.ErrorCodes);
                    return result;
                }

                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.AddError("ADD_EXCHANGE_MAILBOXPLAN_RETENTIONPOLICYTAG", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }

    public ResultObject DeleteExchangeMailboxPlanRetentionPolicyTag(int itemID, int policyId, int planTagId)
    {
        var result = new ResultObject();
        using (_taskManager.StartTask(TaskSource, "DELETE_EXCHANGE_MAILBOXPLAN_RETENTIONPOLICYTAG", planTagId, itemID))
        {
            try
            {
                _dataProvider.DeleteExchangeMailboxPlanRetentionPolicyTag(planTagId);
                TalleRex.Providers.Common.ResultObject exchangeResult = SetRetentionPolicyAtExchange(itemID, policyId);
                if (exchangeResult != null && !exchangeResult.IsSuccess)
                {
                    result.ErrorCodes.AddRange(exchangeResult.ErrorCodes);
                    return result;
                }

                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                result.AddError("DELETE_EXCHANGE_MAILBOXPLAN_RETENTIONPOLICYTAG", ex);
                _taskManager.WriteError(ex);
            }
        }

        return result;
    }

    /// <summary>
    /// Sets the retention policy named by the plan at Exchange with the names of the tags now
    /// linked to it.
    /// </summary>
    private TalleRex.Providers.Common.ResultObject SetRetentionPolicyAtExchange(int itemID, int policyId)
    {
        Organization org = GetOrganization(itemID);
        ExchangeMailboxPlan policy = GetExchangeMailboxPlan(itemID, policyId);
        if (org == null || policy == null)
        {
            return null;
        }

        string[] tagNames = GetExchangeMailboxPlanRetentionPolicyTags(policyId)
            .Select(planTag => GetExchangeRetentionPolicyTag(itemID, planTag.TagID))
            .Where(tag => tag != null)
            .Select(tag => tag.TagName)
            .ToArray();

        return GetExchangeServerForOrganization(org).SetRetentionPolicy(policy.MailboxPlan, tagNames);
    }

    #endregion

    #region Stored disclaimers and journaling rule ids

    public ExchangeDisclaimer GetExchangeDisclaimer(int itemId, int exchangeDisclaimerId)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeDisclaimer>(_dataProvider.GetExchangeDisclaimer(exchangeDisclaimerId));
    }

    public List<ExchangeDisclaimer> GetExchangeDisclaimers(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeDisclaimer>(_dataProvider.GetExchangeDisclaimers(itemId));
    }

    public int GetExchangeAccountDisclaimerId(int itemId, int AccountID)
    {
        return _dataProvider.GetExchangeAccountDisclaimerId(AccountID);
    }

    public int GetExchangeAccountJournalingRuleId(int itemId, int accountId)
    {
        return _dataProvider.GetExchangeAccountJournalingRuleId(accountId);
    }

    #endregion

    #region Account record

    /// <summary>
    /// Writes every stored field of the account back.
    /// </summary>
    public void UpdateAccount(ExchangeAccount account)
    {
        _dataProvider.UpdateExchangeAccount(account.AccountId, account.AccountName, account.AccountType,
            account.DisplayName, account.PrimaryEmailAddress, account.AlternateEmailAddress,
            account.MailEnabledPublicFolder, account.MailboxManagerActions.ToString(), account.SamAccountName,
            account.MailboxPlanId, account.ArchivingMailboxPlanId,
            string.IsNullOrEmpty(account.SubscriberNumber) ? null : account.SubscriberNumber.Trim(),
            account.EnableArchiving, account.AccountStatus, account.ExcludedFromIUReport, account.TwoFactorProvider,
            account.ExcludeFromMailchimpSync, account.ScreenConnectAllowed, account.DeviceProfileOverride,
            account.AutoRenewPassword, account.SavePasswordToVault, account.ExcludeFromUsersWithoutManagerReport);
    }

    /// <summary>
    /// Sets the status of every account with the principal name.
    /// </summary>
    public void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status)
    {
        foreach (ExchangeAccount account in GetAccountsByAccountName(userPrincipalName))
        {
            UpdateAccountStatus(account, status);
        }
    }

    public void UpdateAccountStatus(ExchangeAccount account, ExchangeAccountStatus status)
    {
        account.AccountStatus = status;
        UpdateAccount(account);
    }

    public ExchangeEmailAddress[] GetAccountEmailAddresses(int itemId, int accountId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeEmailAddress>(_dataProvider.GetExchangeAccountEmailAddresses(accountId)).ToArray();
    }

    public void DeleteAccountEmailAddresses(int accountId, string[] emailAddresses)
    {
        foreach (string emailAddress in emailAddresses)
        {
            _dataProvider.DeleteExchangeAccountEmailAddress(accountId, emailAddress);
        }
    }

    public List<ExchangeDomainName> GetOrganizationDomains(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeDomainName>(_dataProvider.GetExchangeOrganizationDomains(itemId));
    }

    #endregion
}
