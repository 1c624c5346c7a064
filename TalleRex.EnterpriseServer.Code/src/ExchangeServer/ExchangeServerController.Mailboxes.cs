using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Mailboxes of an organization: their settings, addresses, permissions, plans and statistics. The
/// mailbox is named at Exchange by the account's principal name.
/// </summary>
public partial class ExchangeServerController
{
    /// <summary>
    /// The organization and the account of a mailbox call, or an exception when either is unknown.
    /// </summary>
    private (Organization org, ExchangeAccount account, ExchangeServerProxy exchange) GetMailboxContext(int itemId, int accountId)
    {
        Organization org = GetOrganization(itemId) ?? throw new ArgumentException($"Organization {itemId} was not found");
        ExchangeAccount account = GetAccount(itemId, accountId) ?? throw new ArgumentException($"Account {accountId} was not found");
        return (org, account, GetExchangeServerForOrganization(org));
    }

    #region Disable, delete, export

    private static bool IsMailboxType(ExchangeAccountType accountType)
    {
        return accountType == ExchangeAccountType.Mailbox || accountType == ExchangeAccountType.Room
            || accountType == ExchangeAccountType.Equipment || accountType == ExchangeAccountType.SharedMailbox;
    }

    /// <summary>
    /// Takes the mailbox away at Exchange and keeps the account as a plain user without plan or
    /// extra addresses.
    /// </summary>
    public void DisableMailbox(Organization org, ExchangeAccount account)
    {
        GetExchangeServerForOrganization(org).DisableMailbox(account.UserPrincipalName);

        _dataProvider.DeleteUserEmailAddresses(account.AccountId, account.PrimaryEmailAddress);
        account.AccountType = ExchangeAccountType.User;
        account.MailboxPlanId = 0;
        account.ArchivingMailboxPlanId = 0;
        account.EnableArchiving = false;
        UpdateAccount(account);
    }

    /// <summary>
    /// Downgrades a mailbox account ("Exchange") to a plain user account; a user account of
    /// another kind stays as it is.
    /// </summary>
    public void DowngradeExchangeAccount(int itemId, int accountId)
    {
        ExchangeAccount account = GetAccount(itemId, accountId);
        if (account == null || !IsMailboxType(account.AccountType))
        {
            return;
        }

        _dataProvider.SetExchangeAccountType(accountId, (int)ExchangeAccountType.User);
    }

    /// <summary>
    /// Each forwarding hands an address of the account (OldEmail) on to the mailbox of the
    /// forwarding's account, so mail sent to it still arrives there.
    /// </summary>
    public void SetEmailForwardings(int itemId, List<ExchangeMailForwarding> forwardings, ExchangeAccount account, Organization org)
    {
        if (forwardings == null)
        {
            return;
        }

        foreach (ExchangeMailForwarding forwarding in forwardings.Where(f => f.AccountId > 0 && !string.IsNullOrEmpty(f.OldEmail)))
        {
            try
            {
                _dataProvider.DeleteExchangeAccountEmailAddress(account.AccountId, forwarding.OldEmail);
                AddMailboxEmailAddress(itemId, forwarding.AccountId, forwarding.OldEmail, false);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Could not forward {0} to {1}", forwarding.OldEmail, forwarding.NewEmail);
            }
        }
    }

    public int ExportMailBox(int itemId, int accountId, string path, bool isArchive)
    {
        return ExportMailBox(itemId, null, accountId, path, isArchive);
    }

    /// <summary>
    /// Starts an export request of the mailbox (or its archive) to path. No bad or large item is
    /// allowed to be skipped (the limits stay 0, Exchange's defaults).
    /// </summary>
    public int ExportMailBox(int itemId, string batchName, int accountId, string path, bool isArchive)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        ExchangeAccount account = GetAccount(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "EXPORT_MAILBOX", account?.UserPrincipalName, itemId))
        {
            try
            {
                TalleRex.Providers.Common.ResultObject result = GetExchangeServerForOrganization(org)
                    .ExportMailBox(org.OrganizationId, batchName, account.UserPrincipalName, path, isArchive, 0, 0);
                if (result != null && !result.IsSuccess)
                {
                    _taskManager.WriteError("Export of {0} failed: {1}", account.UserPrincipalName, string.Join("; ", result.ErrorCodes));
                    return -1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(int itemId, Guid requestId, string requestQueue)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).GetMailBoxExportRequestStatistics(requestId, requestQueue);
    }

    public ExchangeMailboxExportRequest IsExportMailboxCompleted(int itemId, string batchName, ExchangeAccount account)
    {
        Organization org = GetOrganization(itemId);
        return GetExchangeServerForOrganization(org).IsExportRequestCompleted(batchName, account.UserPrincipalName);
    }

    /// <summary>
    /// Marks the stored mailbox as deleted; the mailbox itself stays until DeleteMailbox.
    /// </summary>
    public int SetDeletedMailbox(int itemId, int accountId)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        _dataProvider.SetDeletedExchangeMailbox(accountId, true);
        return 0;
    }

    /// <summary>
    /// Deletes the mailbox at Exchange and the account's record.
    /// </summary>
    public int DeleteMailbox(int itemId, int accountId)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        ExchangeAccount account = GetAccount(itemId, accountId);
        if (account == null)
        {
            return -1;
        }

        using (_taskManager.StartTask(TaskSource, "DELETE_MAILBOX", account.UserPrincipalName, itemId))
        {
            try
            {
                GetExchangeServerForOrganization(org).DeleteMailbox(account.UserPrincipalName);
                _dataProvider.DeleteExchangeAccount(itemId, accountId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion

    #region Settings

    public ExchangeMailbox GetMailboxGeneralSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetMailboxGeneralSettings(account.UserPrincipalName);
    }

    public ExchangeMailbox[] GetMailboxesGeneralSettings(int exchangeServiceId, int organizationServiceId, string[] userPrincipalNames)
    {
        return GetExchangeServer(exchangeServiceId, organizationServiceId).GetMailboxesGeneralSettings(userPrincipalNames);
    }

    /// <summary>
    /// The names for which Exchange answers a mailbox, in the order asked; a name Exchange fails
    /// to find counts as without one.
    /// </summary>
    public string[] GetExistsMailboxes(int exchangeServiceId, int organizationServiceId, string[] userPrincipalNames)
    {
        ExchangeServerProxy exchange = GetExchangeServer(exchangeServiceId, organizationServiceId);
        return userPrincipalNames.Where(name =>
        {
            try
            {
                return exchange.GetMailboxGeneralSettings(name) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }).ToArray();
    }

    public int SetMailboxGeneralSettings(int itemId, int accountId, bool hideAddressBook, bool disabled)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "UPDATE_MAILBOX_GENERAL", account.UserPrincipalName, itemId))
        {
            try
            {
                exchange.SetMailboxGeneralSettings(account.UserPrincipalName, hideAddressBook, disabled);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeMailbox GetMailboxMailFlowSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetMailboxMailFlowSettings(account.UserPrincipalName);
    }

    public int SetMailboxMailFlowSettings(int itemId, int accountId,
        bool enableForwarding, string forwardingAccountName, bool forwardToBoth,
        string[] sendOnBehalfAccounts, string[] acceptAccounts, string[] rejectAccounts,
        bool requireSenderAuthentication)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "UPDATE_MAILBOX_MAILFLOW", account.UserPrincipalName, itemId))
        {
            try
            {
                exchange.SetMailboxMailFlowSettings(account.UserPrincipalName, enableForwarding, forwardingAccountName,
                    forwardToBoth, sendOnBehalfAccounts, acceptAccounts, rejectAccounts, requireSenderAuthentication);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeMailbox GetMailboxAdvancedSettings(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetMailboxAdvancedSettings(account.UserPrincipalName);
    }

    public ExchangeMailbox[] GetMailboxAdvancedSettingsByIds(int itemId, int[] accountIds)
    {
        return accountIds.Select(accountId => GetMailboxAdvancedSettings(itemId, accountId)).ToArray();
    }

    public ExchangeMailbox GetMailboxPermissions(int itemId, int accountId)
    {
        var (org, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetMailboxPermissions(org.OrganizationId, account.UserPrincipalName);
    }

    public int SetMailboxPermissions(int itemId, int accountId,
        string[] sendAsaccounts, string[] fullAccessAcounts, string[] onBehalfOfAccounts, ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        var (org, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "SET_MAILBOX_PERMISSIONS", account.UserPrincipalName, itemId))
        {
            try
            {
                exchange.SetMailboxPermissions(org.OrganizationId, account.UserPrincipalName, sendAsaccounts,
                    fullAccessAcounts, onBehalfOfAccounts, calendarAccounts, contactAccounts);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ExchangeOOO GetMailboxOutOfOffice(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetOOO(account.UserPrincipalName);
    }

    public int SetMailboxOutOfOffice(int itemId, int accountId, ExchangeOOO outOfOffice)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "SET_MAILBOX_OOO", account.UserPrincipalName, itemId))
        {
            try
            {
                exchange.SetOOO(account.UserPrincipalName, outOfOffice);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Converts the mailbox to the kind accountTypeId names (a user, shared, room or equipment
    /// mailbox) at Exchange and in the record.
    /// </summary>
    public int SetMailboxType(int itemId, int accountId, int accountTypeId)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        string exchangeType = (ExchangeAccountType)accountTypeId switch
        {
            ExchangeAccountType.SharedMailbox => "Shared",
            ExchangeAccountType.Room => "Room",
            ExchangeAccountType.Equipment => "Equipment",
            ExchangeAccountType.Mailbox => "Regular",
            _ => null
        };
        if (exchangeType == null)
        {
            return -1;
        }

        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "SET_MAILBOX_TYPE", account.UserPrincipalName, itemId))
        {
            try
            {
                exchange.SetMailboxType(account.UserPrincipalName, exchangeType);
                _dataProvider.SetExchangeAccountType(accountId, accountTypeId);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Puts the mailbox on the plan (and the archive plan): the record keeps the plan ids, Exchange
    /// gets the plan's protocols and limits, and the archive is switched on or off by
    /// EnableArchiving with the archive plan's quota and retention policy.
    /// </summary>
    public int SetExchangeMailboxPlan(int itemId, int accountId, int mailboxPlanId, int archivePlanId,
        bool EnableArchiving)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        ExchangeMailboxPlan plan = GetExchangeMailboxPlan(itemId, mailboxPlanId);
        if (plan == null)
        {
            return -1;
        }

        var (org, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "SET_MAILBOXPLAN", account.UserPrincipalName, itemId))
        {
            try
            {
                exchange.SetMailboxAdvancedSettings(org.OrganizationId, account.UserPrincipalName,
                    plan.EnablePOP, plan.EnableIMAP, plan.EnableOWA, plan.EnableMAPI, plan.EnableActiveSync,
                    PercentOfSizeKB(plan.MailboxSizeMB, plan.IssueWarningPct),
                    PercentOfSizeKB(plan.MailboxSizeMB, plan.ProhibitSendPct),
                    PercentOfSizeKB(plan.MailboxSizeMB, plan.ProhibitSendReceivePct),
                    plan.KeepDeletedItemsDays, plan.MaxRecipients, plan.MaxSendMessageSizeKB,
                    plan.MaxReceiveMessageSizeKB, plan.AllowLitigationHold, plan.RecoverableItemsSpace,
                    plan.RecoverableItemsWarningPct, plan.LitigationHoldUrl, plan.LitigationHoldMsg,
                    plan.LitigationHoldDuration);

                ExchangeMailboxPlan archivePlan = archivePlanId > 0 ? GetExchangeMailboxPlan(itemId, archivePlanId) : null;
                TalleRex.Providers.Common.ResultObject archiveResult = exchange.SetMailBoxArchiving(org.OrganizationId,
                    account.UserPrincipalName, EnableArchiving,
                    archivePlan == null ? -1 : PercentOfSizeKB(archivePlan.ArchiveSizeMB, 100),
                    archivePlan == null ? -1 : PercentOfSizeKB(archivePlan.ArchiveSizeMB, archivePlan.ArchiveWarningPct),
                    archivePlan?.MailboxPlan);
                if (archiveResult != null && !archiveResult.IsSuccess)
                {
                    _taskManager.WriteError("Archiving of {0} was not set: {1}", account.UserPrincipalName, string.Join("; ", archiveResult.ErrorCodes));
                }

                _dataProvider.SetExchangeAccountMailboxPlan(accountId, mailboxPlanId, archivePlanId, EnableArchiving);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// pct percent of a size in MB, in KB; an unlimited size (-1) stays unlimited.
    /// </summary>
    private static long PercentOfSizeKB(int sizeMB, int pct)
    {
        if (sizeMB < 0)
        {
            return -1;
        }

        return (long)sizeMB * 1024 * pct / 100;
    }

    #endregion

    #region Statistics

    public ExchangeMailboxStatistics GetMailboxStatistics(int itemId, int accountId)
    {
        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        return exchange.GetMailboxStatistics(account.UserPrincipalName);
    }

    /// <summary>
    /// Statistics of every mailbox under the organization's directory entry; withLog runs the read
    /// as a task so failures are written to its log.
    /// </summary>
    public ExchangeItemStatistics[] GetMailboxesStatistics(int itemId, bool withLog = true)
    {
        Organization org = GetOrganization(itemId);
        if (org == null)
        {
            return null;
        }

        if (!withLog)
        {
            return GetExchangeServerForOrganization(org).GetMailboxesStatistics(org.DistinguishedName);
        }

        using (_taskManager.StartTask(TaskSource, "GET_MAILBOXES_STATS", org.Name, itemId))
        {
            try
            {
                return GetExchangeServerForOrganization(org).GetMailboxesStatistics(org.DistinguishedName);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Statistics of the organization's public folders, named by their account names.
    /// </summary>
    public ExchangeItemStatistics[] GetPublicFoldersStatistics(int itemId)
    {
        Organization org = GetOrganization(itemId);
        if (org == null)
        {
            return null;
        }

        string[] folders = GetAccounts(itemId, ExchangeAccountType.PublicFolder, false).Select(a => a.DisplayName).ToArray();
        return GetExchangeServerForOrganization(org).GetPublicFoldersStatistics(org.OrganizationId, folders);
    }

    #endregion

    #region Email addresses

    /// <summary>
    /// The stored addresses of the mailbox, its primary address and principal name marked.
    /// </summary>
    public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
    {
        ExchangeAccount account = GetAccount(itemId, accountId);
        ExchangeEmailAddress[] addresses = GetAccountEmailAddresses(itemId, accountId);
        if (account != null)
        {
            foreach (ExchangeEmailAddress address in addresses)
            {
                address.IsPrimary = string.Equals(address.EmailAddress, account.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase);
                address.IsUserPrincipalName = string.Equals(address.EmailAddress, account.UserPrincipalName, StringComparison.OrdinalIgnoreCase);
            }
        }

        return addresses;
    }

    /// <summary>
    /// Adds an address no other account holds. enableUpdateTaskName runs the change as a task of
    /// its own; syncEmails hands the mailbox's whole address set to Exchange afterwards.
    /// </summary>
    public int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress, bool enableUpdateTaskName = true, bool syncEmails = true)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        IDisposable task = enableUpdateTaskName
            ? _taskManager.StartTask(TaskSource, "ADD_MAILBOX_ADDRESS", emailAddress, itemId)
            : null;
        try
        {
            if (_dataProvider.ExchangeAccountEmailAddressExists(emailAddress))
            {
                throw new BusinessErrorException(new BusinessError { Code = "EXCHANGE_EMAIL_ADDRESS_EXISTS", Message = $"The address {emailAddress} is already in use" });
            }

            _dataProvider.AddExchangeAccountEmailAddress(accountId, emailAddress);
            if (syncEmails)
            {
                ExchangeAccount account = GetAccount(itemId, accountId);
                UpdateEmailAddressesAndProxyAddress(org, account);
            }

            return 0;
        }
        catch (Exception ex)
        {
            throw _taskManager.WriteError(ex);
        }
        finally
        {
            task?.Dispose();
        }
    }

    /// <summary>
    /// Hands the account's stored addresses to Exchange as the mailbox's whole set, its primary
    /// address included.
    /// </summary>
    public void UpdateEmailAddressesAndProxyAddress(Organization org, ExchangeAccount account)
    {
        string[] addresses = GetAccountEmailAddresses(account.ItemId, account.AccountId)
            .Select(a => a.EmailAddress)
            .Append(account.PrimaryEmailAddress)
            .Where(a => !string.IsNullOrEmpty(a))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();

        GetExchangeServerForOrganization(org).SetMailboxEmailAddresses(account.UserPrincipalName, addresses);
    }

    public int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        var (_, account, exchange) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "SET_PRIMARY_MAILBOX_ADDRESS", emailAddress, itemId))
        {
            try
            {
                exchange.SetMailboxPrimaryEmailAddress(account.UserPrincipalName, emailAddress);
                account.PrimaryEmailAddress = emailAddress;
                UpdateAccount(account);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Removes the addresses from the record and Exchange; the primary address is kept.
    /// </summary>
    public int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses)
    {
        int check = CheckOrganizationChange(itemId, out Organization org);
        if (check < 0)
        {
            return check;
        }

        var (_, account, _) = GetMailboxContext(itemId, accountId);
        using (_taskManager.StartTask(TaskSource, "DELETE_MAILBOX_ADDRESSES", account.UserPrincipalName, itemId))
        {
            try
            {
                DeleteAccountEmailAddresses(accountId, emailAddresses
                    .Where(a => !string.Equals(a, account.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase))
                    .ToArray());
                UpdateEmailAddressesAndProxyAddress(org, account);
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    #endregion
}
