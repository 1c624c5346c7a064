using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// Email security (filtering and the daily journal email) of mailboxes, kept by the email
/// security controller, and disclaimers, named at Exchange by their WSPUniqueName.
/// </summary>
public partial class ExchangeServerController
{
    #region Email security

    /// <summary>
    /// Starts the background job that sets email security for each account; a failure to start is
    /// logged, not raised.
    /// </summary>
    public void SetEmailSecurityForMultipleUsers(int itemId, List<int> accountIds, bool security, bool restoreDailyJournalEmailState = false)
    {
        try
        {
            _backgroundController.Value.Start<IExchangeServerController>(x =>
                x.SetEmailSecurityForMultipleUsersBackgroundTask(itemId, accountIds, security, restoreDailyJournalEmailState));
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask(TaskSource, "UPDATE_EMAIL_SECURITY_FOR_MULTIPLE_USERS", itemId))
            {
                _taskManager.WriteError(ex, $"Error on starting background task for update email security for multiple users. Org Id: '{itemId}'.");
            }
        }
    }

    public void SetEmailSecurityForMultipleUsersBackgroundTask(int itemId, List<int> accountIds, bool security, bool restoreDailyJournalEmailState = false)
    {
        using (_taskManager.StartTask(TaskSource, "UPDATE_EMAIL_SECURITY_FOR_MULTIPLE_USERS", itemId))
        {
            try
            {
                foreach (int accountId in accountIds ?? new List<int>())
                {
                    int result = SetEmailSecurity(itemId, accountId, security, restoreDailyJournalEmailState);
                    _taskManager.Write($"Result:{(result == 0 ? "Success" : result)}");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Turns filtering of the mailbox on or off. With restoreDailyJournalEmailState, turning it
    /// off keeps the daily journal email as it was (the update may drop it). A failure is logged
    /// and answered with a code, so a bulk run goes on.
    /// </summary>
    public int SetEmailSecurity(int itemId, int accountId, bool security, bool restoreDailyJournalEmailState = false)
    {
        using (_taskManager.StartTask(TaskSource, "UPDATE_EMAIL_SECURITY", accountId, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                ExchangeAccount account = GetAccount(itemId, accountId);
                if (org == null || account == null)
                {
                    return -1;
                }

                EmailSecurityRecipientProtectionReport journalState = restoreDailyJournalEmailState && !security
                    ? GetRecipientProtectionReport(itemId, accountId)
                    : null;

                int result = _emailSecurityController.Value.UpdateMailbox(org.PackageId, account, security);
                if (journalState != null && journalState.IsEnabled)
                {
                    EnableDailyJournalEmail(itemId, accountId, journalState.Frequency);
                }

                SyncEmailSecurityForEmailAliases(org, account);
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return -4000;
            }
        }
    }

    /// <summary>
    /// Hands the account's other addresses to email security as aliases of its primary address.
    /// </summary>
    private void SyncEmailSecurityForEmailAliases(Organization org, ExchangeAccount account)
    {
        List<string> aliases = GetAccountEmailAddresses(account.ItemId, account.AccountId)
            .Select(a => a.EmailAddress)
            .Where(a => !string.Equals(a, account.PrimaryEmailAddress, StringComparison.OrdinalIgnoreCase))
            .ToList();
        _emailSecurityController.Value.SyncEmailSecurityForEmailAlias(org.PackageId, account.ItemId, account.PrimaryEmailAddress, aliases);
    }

    public bool IsEmailSecurityEnabled(int itemId, int accountId)
    {
        try
        {
            Organization org = GetOrganization(itemId);
            ExchangeAccount account = GetAccount(itemId, accountId);
            return org != null && account != null
                && _emailSecurityController.Value.IsEmailSecurityEnabled(org.PackageId, account.PrimaryEmailAddress);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            return false;
        }
    }

    public void SetDailyJournalEmailForMultipleUsers(int itemId, List<int> accountIds, bool enabled,
        EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
    {
        try
        {
            _backgroundController.Value.Start<IExchangeServerController>(x =>
                x.SetDailyJournalEmailForMultipleUsersBackgroundTask(itemId, accountIds, enabled, frequency));
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask(TaskSource, "UPDATE_DAILY_JOURNAL_EMAIL_FOR_MULTIPLE_USERS", itemId))
            {
                _taskManager.WriteError(ex, $"Error on starting background task for update daily journal email for multiple users. Org Id: '{itemId}'.");
            }
        }
    }

    public void SetDailyJournalEmailForMultipleUsersBackgroundTask(int itemId, List<int> accountIds, bool enabled,
        EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
    {
        using (_taskManager.StartTask(TaskSource, "UPDATE_DAILY_JOURNAL_EMAIL_FOR_MULTIPLE_USERS", itemId))
        {
            try
            {
                foreach (int accountId in accountIds ?? new List<int>())
                {
                    int result = enabled ? EnableDailyJournalEmail(itemId, accountId, frequency) : DisableDailyJournalEmail(itemId, accountId);
                    _taskManager.Write($"Result:{(result == 0 ? "Success" : result)}");
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }
    }

    public int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
    {
        using (_taskManager.StartTask(TaskSource, "ENABLE_DAILY_JOURNAL_EMAIL", accountId, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                ExchangeAccount account = GetAccount(itemId, accountId);
                if (org == null || account == null)
                {
                    return -1;
                }

                int result = _emailSecurityController.Value.EnableDailyJournalEmail(itemId, org.PackageId, account.PrimaryEmailAddress, frequency);
                SyncEmailSecurityForEmailAliases(org, account);
                return result;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return -4005;
            }
        }
    }

    public int DisableDailyJournalEmail(int itemId, int accountId)
    {
        return DisableDailyJournalEmail(itemId, accountId, false);
    }

    /// <summary>
    /// With errorAsWarning a failure is written to the log as a warning instead of an error.
    /// </summary>
    public int DisableDailyJournalEmail(int itemId, int accountId, bool errorAsWarning)
    {
        using (_taskManager.StartTask(TaskSource, "DISABLE_DAILY_JOURNAL_EMAIL", accountId, itemId))
        {
            try
            {
                Organization org = GetOrganization(itemId);
                ExchangeAccount account = GetAccount(itemId, accountId);
                if (org == null || account == null)
                {
                    return -1;
                }

                int result = _emailSecurityController.Value.DisableDailyJournalEmail(itemId, org.PackageId, account.PrimaryEmailAddress);
                SyncEmailSecurityForEmailAliases(org, account);
                return result;
            }
            catch (Exception ex)
            {
                if (errorAsWarning)
                {
                    _taskManager.WriteWarning(ex, "Daily journal email was not disabled");
                }
                else
                {
                    _taskManager.WriteError(ex);
                }

                return -4006;
            }
        }
    }

    /// <summary>
    /// With dbCheckOnly only the stored state is read; a failure reads as not enabled.
    /// </summary>
    public bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false)
    {
        try
        {
            Organization org = GetOrganization(itemId);
            ExchangeAccount account = GetAccount(itemId, accountId);
            if (org == null || account == null)
            {
                return false;
            }

            return dbCheckOnly
                ? _emailSecurityController.Value.IsDailyJournalEmailEnabledDbCheckOnly(itemId, account.PrimaryEmailAddress)
                : _emailSecurityController.Value.IsDailyJournalEmailEnabled(itemId, org.PackageId, account.PrimaryEmailAddress);
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning(ex.ToString());
            return false;
        }
    }

    public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int accountId)
    {
        Organization org = GetOrganization(itemId);
        ExchangeAccount account = GetAccount(itemId, accountId);
        if (org == null || account == null)
        {
            return null;
        }

        return _emailSecurityController.Value.GetRecipientProtectionReport(itemId, org.PackageId, account.PrimaryEmailAddress);
    }

    #endregion

    #region Disclaimers

    /// <summary>
    /// Stores the disclaimer, then creates it at Exchange under the unique name the store gives it;
    /// returns its id.
    /// </summary>
    public int AddExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer)
    {
        int check = CheckOrganizationChange(itemId, out _);
        if (check < 0)
        {
            return check;
        }

        int disclaimerId = _dataProvider.AddExchangeDisclaimer(itemId, disclaimer);
        ExchangeDisclaimer stored = GetExchangeDisclaimer(itemId, disclaimerId) ?? disclaimer;
        AddExchangeServerDisclaimer(itemId, stored).GetAwaiter().GetResult();
        return disclaimerId;
    }

    /// <summary>
    /// Stores the new name and text; at Exchange the disclaimer is renamed when its unique name
    /// changed, then given the text.
    /// </summary>
    public void UpdateExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer)
    {
        if (CheckOrganizationChange(itemId, out Organization org) < 0)
        {
            return;
        }

        ExchangeDisclaimer before = GetExchangeDisclaimer(itemId, disclaimer.ExchangeDisclaimerId);
        _dataProvider.UpdateExchangeDisclaimer(disclaimer.ExchangeDisclaimerId, disclaimer);
        ExchangeDisclaimer after = GetExchangeDisclaimer(itemId, disclaimer.ExchangeDisclaimerId) ?? disclaimer;

        if (before != null && !string.IsNullOrEmpty(before.WSPUniqueName) && before.WSPUniqueName != after.WSPUniqueName)
        {
            GetExchangeServerForOrganization(org).RenameDisclamer(before.WSPUniqueName, after.WSPUniqueName, org.OrganizationId);
        }

        UpdateExchangeServerDisclaimer(itemId, after).GetAwaiter().GetResult();
    }

    public Task UpdateExchangeServerDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer)
    {
        return SetDisclaimerAtExchange(orgItemId, disclaimer, "UPDATE_EXCHANGE_DISCLAIMER");
    }

    public Task AddExchangeServerDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer)
    {
        return SetDisclaimerAtExchange(orgItemId, disclaimer, "ADD_EXCHANGE_DISCLAIMER");
    }

    private Task SetDisclaimerAtExchange(int orgItemId, ExchangeDisclaimer disclaimer, string taskName)
    {
        using (_taskManager.StartTask(TaskSource, taskName, disclaimer.DisclaimerName, orgItemId))
        {
            try
            {
                Organization org = GetOrganization(orgItemId);
                GetExchangeServerForOrganization(org).SetDisclaimer(org.DistinguishedName, disclaimer.WSPUniqueName,
                    disclaimer.DisclaimerText, org.OrganizationId);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void DeleteExchangeDisclaimer(int itemId, int exchangeDisclaimerId)
    {
        if (CheckOrganizationChange(itemId, out Organization org) < 0)
        {
            return;
        }

        ExchangeDisclaimer disclaimer = GetExchangeDisclaimer(itemId, exchangeDisclaimerId);
        using (_taskManager.StartTask(TaskSource, "DELETE_EXCHANGE_DISCLAIMER", disclaimer?.DisclaimerName, itemId))
        {
            try
            {
                if (disclaimer != null && !string.IsNullOrEmpty(disclaimer.WSPUniqueName))
                {
                    GetExchangeServerForOrganization(org).RemoveDisclaimer(disclaimer.WSPUniqueName, org.OrganizationId);
                }

                _dataProvider.DeleteExchangeDisclaimer(exchangeDisclaimerId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Puts the account under the disclaimer (0: under none) and returns 0.
    /// </summary>
    public int SetExchangeAccountDisclaimerId(int itemId, int accountID, int newExchangeDisclaimerId)
    {
        if (newExchangeDisclaimerId > 0)
        {
            AddDisclaimerMember(itemId, accountID, newExchangeDisclaimerId).GetAwaiter().GetResult();
            return 0;
        }

        int oldDisclaimerId = _dataProvider.GetExchangeAccountDisclaimerId(accountID);
        if (oldDisclaimerId > 0)
        {
            RemoveDisclaimerMember(itemId, accountID, oldDisclaimerId).GetAwaiter().GetResult();
        }

        return 0;
    }

    /// <summary>
    /// An account has at most one disclaimer: it leaves its former one at Exchange, joins the new
    /// one, and the record keeps the new id.
    /// </summary>
    public Task AddDisclaimerMember(int orgItemId, int accountId, int disclaimerId)
    {
        if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
        {
            return Task.CompletedTask;
        }

        using (_taskManager.StartTask(TaskSource, "ADD_DISCLAIMER_MEMBER", accountId, orgItemId))
        {
            try
            {
                var (org, account, exchange) = GetMailboxContext(orgItemId, accountId);
                ExchangeDisclaimer disclaimer = GetExchangeDisclaimer(orgItemId, disclaimerId)
                    ?? throw new ArgumentException($"Disclaimer {disclaimerId} was not found");

                int oldDisclaimerId = _dataProvider.GetExchangeAccountDisclaimerId(accountId);
                if (oldDisclaimerId > 0 && oldDisclaimerId != disclaimerId)
                {
                    ExchangeDisclaimer oldDisclaimer = GetExchangeDisclaimer(orgItemId, oldDisclaimerId);
                    if (oldDisclaimer != null)
                    {
                        exchange.RemoveDisclamerMember(oldDisclaimer.WSPUniqueName, account.PrimaryEmailAddress, org.OrganizationId);
                    }
                }

                exchange.AddDisclamerMember(disclaimer.WSPUniqueName, account.PrimaryEmailAddress, org.OrganizationId);
                _dataProvider.SetExchangeAccountDisclaimerId(accountId, disclaimerId);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Takes the account out of the disclaimer at Exchange; the record is cleared only while it
    /// still names that disclaimer.
    /// </summary>
    public Task RemoveDisclaimerMember(int orgItemId, int accountId, int disclaimerId)
    {
        if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
        {
            return Task.CompletedTask;
        }

        using (_taskManager.StartTask(TaskSource, "REMOVE_DISCLAIMER_MEMBER", accountId, orgItemId))
        {
            try
            {
                var (org, account, exchange) = GetMailboxContext(orgItemId, accountId);
                ExchangeDisclaimer disclaimer = GetExchangeDisclaimer(orgItemId, disclaimerId)
                    ?? throw new ArgumentException($"Disclaimer {disclaimerId} was not found");

                exchange.RemoveDisclamerMember(disclaimer.WSPUniqueName, account.PrimaryEmailAddress, org.OrganizationId);
                if (_dataProvider.GetExchangeAccountDisclaimerId(accountId) == disclaimerId)
                {
                    _dataProvider.SetExchangeAccountDisclaimerId(accountId, 0);
                }

                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Keeps the organization's disclaimer settings; with updateAccountsWithoutDisclaimer every
    /// mailbox that has no disclaimer yet is put under the default one.
    /// </summary>
    public async Task UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings, bool updateAccountsWithoutDisclaimer)
    {
        if (_securityContext.CheckAccount(DemandAccount.IsActive) < 0)
        {
            return;
        }

        _organizationController.Value.UpdateOrganizationEmailDisclaimerSettings(itemId, settings);
        if (!updateAccountsWithoutDisclaimer || settings.DefaultDisclaimerId <= 0)
        {
            return;
        }

        var accountsWithDisclaimer = new HashSet<int>(await _organizationController.Value.GetOrganizationAccountsWithDisclaimer(itemId));
        foreach (ExchangeAccount mailbox in GetExchangeMailboxes(itemId)
                     .Where(m => !accountsWithDisclaimer.Contains(m.AccountId) && !string.IsNullOrEmpty(m.PrimaryEmailAddress)))
        {
            try
            {
                await AddDisclaimerMember(itemId, mailbox.AccountId, settings.DefaultDisclaimerId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Could not add {0} to the default disclaimer", mailbox.PrimaryEmailAddress);
            }
        }
    }

    #endregion
}
