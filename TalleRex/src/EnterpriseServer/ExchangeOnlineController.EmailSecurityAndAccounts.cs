/*
 * Handles email security, the daily journal email (recipient protection report) settings and
 * database records for Exchange Online accounts and their email addresses. Each public security
 * method starts a task with the task manager and resolves the organization and account from itemId
 * and identity. It then hands the package id and the account's primary address to the email
 * security controller. Failures are logged and mapped to a sentinel value, and the task is
 * completed in finally. The account methods wrap the data provider directly; saving email
 * addresses compares the requested list with the stored one and writes only the differences.
 */
using System;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.EmailSecurity;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.SecureMessaging;
using TalleRex.Core.Common.HostedSolution;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Returns UpdateMailbox's result, -1 when the organization is not found, or -4000 on an
        /// exception. The journal state is restored only when restoreDailyJournalEmailState is true
        /// and security is being turned off.
        /// </summary>
        public int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false)
        {
            // StartTask is paired with CompleteTask in finally, so the early -1 return and the
            // error path also close the task.
            this._taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_EMAIL_SECURITY", itemId);
            try
            {
                var org = this.GetOrganization(itemId);
                if (org == null)
                    return -1;

                var dailyJournalEnabled = false;
                // This Daily default never reaches EnableDailyJournalEmail: that call happens only
                // when a report was found and enabled, and that same branch overwrites the
                // frequency with the report's own value.
                var recipientProtectionReportFrequency = EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;
                var exchangeAccount = this.GetAccount(itemId, identity);

                if (restoreDailyJournalEmailState 
                    && !security)
                {
                    // The report is read before UpdateMailbox runs, so the state captured is the
                    // one from before the change. GetRecipientProtectionReport returns null when
                    // the organization is missing or when it catches its own error; in that case
                    // nothing is re-enabled.
                    var emailSecurityRecipientProtectionReport = this.GetRecipientProtectionReport(itemId, identity);
                    if (emailSecurityRecipientProtectionReport != null)
                    {
                        dailyJournalEnabled = emailSecurityRecipientProtectionReport.IsEnabled;
                        recipientProtectionReportFrequency = emailSecurityRecipientProtectionReport.Frequency;
                    }
                }

                // Unlike the other methods, this passes the whole account object rather than its
                // PrimaryEmailAddress.
                var result = this._emailSecurityController.Value.UpdateMailbox(org.PackageId, exchangeAccount, security);

                // Example: restore true, security false, report enabled with frequency F. The
                // mailbox is updated, then the journal email is enabled again with F. The return
                // value of EnableDailyJournalEmail is ignored, and its errors come back as -4005
                // rather than being thrown, so the result is still UpdateMailbox's.
                if (dailyJournalEnabled)
                    EnableDailyJournalEmail(itemId, identity, recipientProtectionReportFrequency);

                return result;
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
                return -4000;
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns false for a missing organization and for any exception, so a false result does
        /// not tell "disabled" apart from "could not be checked".
        /// </summary>
        public bool IsEmailSecurityEnabled(int itemId, string identity)
        {
            this._taskManager.Value.StartTask("EXCHANGE_ONLINE", "IS_EMAIL_SECURITY_ENABLED", itemId);
            try
            {
                var org = this.GetOrganization(itemId);
                if (org == null)
                    return false;

                var exchangeAccount = this.GetAccount(itemId, identity);
                // If GetAccount returns null, reading PrimaryEmailAddress throws, and the catch
                // below turns that into false.
                return this._emailSecurityController.Value.IsEmailSecurityEnabled(org.PackageId, exchangeAccount.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
                return false;
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the controller's result, -1 when the organization is not found, or -4005 on an
        /// exception. Both itemId and the package id are passed on.
        /// </summary>
        public int EnableDailyJournalEmail(int itemId, string identity, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            this._taskManager.Value.StartTask("EXCHANGE_ONLINE", "ENABLE_DAILY_JOURNAL_EMAIL", itemId);
            try
            {
                var org = this.GetOrganization(itemId);
                if (org == null)
                    return -1;

                var exchangeAccount = this.GetAccount(itemId, identity);
                return this._emailSecurityController.Value.EnableDailyJournalEmail(itemId, org.PackageId, exchangeAccount.PrimaryEmailAddress, frequency);
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
                return -4005;
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Mirrors EnableDailyJournalEmail but returns -4006 on an exception.
        /// </summary>
        public int DisableDailyJournalEmail(int itemId, string identity)
        {
            this._taskManager.Value.StartTask("EXCHANGE_ONLINE", "DISABLE_DAILY_JOURNAL_EMAIL", itemId);
            try
            {
                var org = this.GetOrganization(itemId);
                if (org == null)
                    return -1;

                var exchangeAccount = this.GetAccount(itemId, identity);
                return this._emailSecurityController.Value.DisableDailyJournalEmail(itemId, org.PackageId, exchangeAccount.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
                return -4006;
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The organization must exist even when dbCheckOnly is true, although the database-only
        /// check does not use its package id.
        /// </summary>
        public bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly = false)
        {
            this._taskManager.Value.StartTask("EXCHANGE_ONLINE", "IS_DAILY_JOUNAL_EMAIL_SECURITY_ENABLED", itemId);
            try
            {
                var org = this.GetOrganization(itemId);
                if (org == null)
                    return false;

                var exchangeAccount = this.GetAccount(itemId, identity);
                // dbCheckOnly selects the lookup keyed by itemId and address alone; otherwise the
                // check that also takes the package id is used.
                if (dbCheckOnly)
                    return this._emailSecurityController.Value.IsDailyJournalEmailEnabledDbCheckOnly(itemId, exchangeAccount.PrimaryEmailAddress);

                return this._emailSecurityController.Value.IsDailyJournalEmailEnabled(itemId, org.PackageId, exchangeAccount.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
                return false;
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Returns null when the organization is missing or on an exception; SetEmailSecurity
        /// treats null as "nothing to restore".
        /// </summary>
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, string identity)
        {
            this._taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_RECIPIENT_PROTECTION_REPORT", itemId);
            try
            {
                var org = this.GetOrganization(itemId);
                if (org == null)
                    return null;

                var exchangeAccount = this.GetAccount(itemId, identity);
                return this._emailSecurityController.Value.GetRecipientProtectionReport(itemId, org.PackageId, exchangeAccount.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                this._taskManager.Value.WriteError(ex);
                return null;
            }
            finally
            {
                this._taskManager.Value.CompleteTask();
            }
        }

        public ExchangeAccount GetAccountById(int itemId, int accountId)
        {
            return this._exchangeServerController.Value.GetAccount(itemId, accountId, true);
        }

        public ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn)
        {
            // Several accounts can share a UPN under one item.
            var accounts = ObjectUtils.CreateListFromDataReader<ExchangeAccount>(this._dataProvider.Value.GetExchangeAccountByUserPrincipalName(upn, itemId));
            // Prefers the first account that is not a PublicFolder and falls back to the first row
            // of any type. Example: rows [PublicFolder, Mailbox] give the Mailbox; [PublicFolder]
            // alone gives that PublicFolder; no rows give null.
            return accounts.FirstOrDefault(account => account.AccountType != ExchangeAccountType.PublicFolder) ?? accounts.FirstOrDefault();
        }

        /// <summary>
        /// Returns the id produced by the data provider. The account type is stored as its int
        /// value and mailboxManagerActions as its ToString text.
        /// </summary>
        public int AddAccountToDB(int itemId, ExchangeAccountType accountType, string accountName, string displayName,
            string primaryEmailAddress, bool mailEnabledPublicFolder, MailboxManagerActions mailboxManagerActions, string samAccountName, string accountPassword,
            int mailboxPlanId, string subscriberNumber, string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride, string alternateEmailAddress = null)
        {
            // A null or empty subscriber number is stored as null; any other value is trimmed, so
            // "  123 " becomes "123".
            var accountId = this._dataProvider.Value.AddExchangeAccount(itemId, (int)accountType, accountName, displayName,
                primaryEmailAddress, alternateEmailAddress, mailEnabledPublicFolder, mailboxManagerActions.ToString(), samAccountName, mailboxPlanId,
                string.IsNullOrEmpty(subscriberNumber) ? null : subscriberNumber.Trim(), twoFactorProvider, screenConnectAllowed,deviceProfileOverride);

            // Only a positive id counts as a created account, so default settings are written only
            // then.
            if (accountId > 0)
            {
                // Set Default Exchange Account Settings
                _dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, accountId, true);
            }

            return accountId;
        }

        /// <summary>
        /// Writes every listed field of the account by AccountId, with the same subscriber number
        /// rule: "" becomes null, while "   " is trimmed to "" and stored as an empty string.
        /// </summary>
        public void UpdateAccountAtDB(ExchangeAccount account)
        {
            this._dataProvider.Value.UpdateExchangeAccount(account.AccountId, account.AccountName, account.AccountType,
                account.DisplayName, account.PrimaryEmailAddress, account.AlternateEmailAddress, account.MailEnabledPublicFolder, account.MailboxManagerActions.ToString(),
                account.SamAccountName, account.MailboxPlanId, account.ArchivingMailboxPlanId,
                string.IsNullOrEmpty(account.SubscriberNumber) ? null : account.SubscriberNumber.Trim(), account.EnableArchiving, account.AccountStatus,
                account.ExcludedFromIUReport, account.TwoFactorProvider, account.ExcludeFromMailchimpSync, account.ScreenConnectAllowed, account.DeviceProfileOverride, account.AutoRenewPassword, account.SavePasswordToVault, account.ExcludeFromUsersWithoutManagerReport);
        }

        /// <summary>
        /// The identity is looked up as a UPN, so when a mailbox and a public folder share it, the
        /// non-public-folder account is the one deleted. An unknown UPN returns without error.
        /// </summary>
        public void DeleteAccountFromDB(int itemId, string identity)
        {
            var exchangeAccount = this.GetExchangeAccountByUpn(itemId, identity);
            if (exchangeAccount == null)
            {
                return;
            }

            _dataProvider.Value.DeleteExchangeAccount(itemId, exchangeAccount.AccountId);          
        }

        public void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate)
        {
            try
            {
                List<ExchangeOnlineEmailAddress> emailAddressesToUpdateFormatted = this.GetFormattedEmailAddressesToUpdate(emailAddressesToUpdate);
                List<ExchangeOnlineEmailAddress> currentEmails = this.GetAccountEmailAddresses(accountId);
                var emailsToAdd = emailAddressesToUpdateFormatted.Where(x => currentEmails.All(z=> z.EmailAddress.Trim().ToLowerInvariant() != x.EmailAddress.Trim().ToLowerInvariant()));
                var emailsToDelete = currentEmails.Where(x => emailAddressesToUpdateFormatted.All(z=> z.EmailAddress.Trim().ToLowerInvariant() != x.EmailAddress.Trim().ToLowerInvariant()));

                // Additions run before deletions. Each write has its own try, so one failed
                // address is logged and the loop moves on to the next.
                foreach (ExchangeOnlineEmailAddress emailAddress in emailsToAdd)
                {
                    try
                    {
                        _dataProvider.Value.AddExchangeAccountEmailAddress(accountId, emailAddress.EmailAddress);
                    }
                    catch (Exception ex)
                    {
                        this._taskManager.Value.WriteError(ex, $"Error on AddExchangeAccountEmailAddress. Account Id:'{accountId}'. Email Address:'{emailAddress.EmailAddress}'");
                    }
                }

                // The deletion list is evaluated against currentEmails, which was read before the
                // additions, so newly added rows are not considered for deletion.
                foreach (ExchangeOnlineEmailAddress emailAddress in emailsToDelete)
                {
                    try
                    {
                        _dataProvider.Value.DeleteExchangeAccountEmailAddress(accountId, emailAddress.EmailAddress);
                    }
                    catch (Exception ex)
                    {
                        this._taskManager.Value.WriteError(ex, $"Error on DeleteExchangeAccountEmailAddress. Account Id:'{accountId}'. Email Address:'{emailAddress.EmailAddress}'");
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures in formatting the input or reading the stored
                // addresses; in that case no address is added or deleted.
                this._taskManager.Value.WriteError(ex, $"Error on 'SaveAccountEmailAddressesToDB'. Account Id:'{accountId}'");
            }
        }

        private List<ExchangeOnlineEmailAddress> GetAccountEmailAddresses(int accountId)
        {
            return ObjectUtils.CreateListFromDataReader<ExchangeOnlineEmailAddress>(this._dataProvider.Value.GetExchangeAccountEmailAddresses(accountId));
        }

        private List<ExchangeOnlineEmailAddress> GetFormattedEmailAddressesToUpdate(List<ExchangeOnlineEmailAddress> emailAddressesToUpdate)
        {
            // IsPrimary is copied into the formatted entries, but only the address text is used
            // for matching and writing.
            return emailAddressesToUpdate.Select(x => new ExchangeOnlineEmailAddress()
            {
                //In case of brick departed account. We may have SMTP prefix
                EmailAddress = x.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", string.Empty),
                IsPrimary = x.IsPrimary
            }).ToList();
        }

        /// <summary>
        /// Inserts a single address directly, without the per-address error logging used in
        /// SaveAccountEmailAddressesToDB.
        /// </summary>
        private void AddAccountEmailAddress(int accountId, string emailAddress)
        {
            _dataProvider.Value.AddExchangeAccountEmailAddress(accountId, emailAddress);
        }
    }
}
