/*
 * Exchange Online operations on an organization item: reading RMS templates, OME configurations
 * and data classifications from the tenant, switching email security and daily journal emails per
 * mailbox, and keeping account rows and their email addresses in the database. Most public methods
 * open a TaskManager task, resolve the organization, delegate to the Exchange Online provider or
 * EmailSecurityController, and complete the task in finally. The tenant reads rethrow after
 * logging. The email security methods log the error and return a fallback such as a negative code,
 * false or null. The account record methods work through DataProvider or ExchangeServerController
 * and open no task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController
    {
        /// <summary>
        /// Credentials carry only the organization's default domain as tenant principal name. The
        /// provider is chosen by the MOS service id of the organization's package, and its result
        /// is copied into a list.
        /// </summary>
        public static List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_RMS_TEMPLATE", itemId);

            try
            {
                // Unlike the email security methods, no null check follows, so a missing
                // organization fails at the property read and ends up in the catch below.
                var org = GetOrganization(itemId);

                var cred = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                ExchangeOnlineServices appServices = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                return appServices.GetRMSTemplate(cred).ToList();
            }
            catch (Exception ex)
            {
                // WriteError's return value is thrown, so the caller gets an exception that has
                // already been logged, and CompleteTask still runs in finally.
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
        
        /// <summary>
        /// Follows the same sequence as GetRMSTemplate and returns the tenant's OME configuration
        /// entries as a list.
        /// </summary>
        public static List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_OME_CONFIGURATION", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var cred = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                ExchangeOnlineServices appServices = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                return appServices.GetOMEConfiguration(cred).ToList();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Follows the same sequence as GetRMSTemplate and returns the tenant's data classification
        /// entries as a list.
        /// </summary>
        public static List<ExchangeOnlineDataClassification> GetDataClassification(int itemId)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "GET_DATA_CLASSIFICATION", itemId);

            try
            {
                var org = GetOrganization(itemId);

                var cred = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain
                };

                ExchangeOnlineServices appServices = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
                return appServices.GetDataClassification(cred).ToList();
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }


        /// <summary>
        /// This function call EmailSecurityController.UpdateMailbox, which will assign/revoke email security license
        /// to the email.
        /// </summary>
        /// <remarks>
        /// Because Exchange Online may not include email security license by default, it will need extra processes such
        /// as disable journaling email, which will count as an extra license usage.
        /// To resotre them to the original state, we should re-enable it. 
        /// </remarks>
        /// <param name="identity">Identity should be user email address</param>
        /// <param name="restoreDailyJournalEmailState">
        /// to determine whether to restore daily journal email configuration to its original state.
        /// </param>
        public static int SetEmailSecurity(
            int itemId, string identity, bool security,
            bool restoreDailyJournalEmailState = false)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "UPDATE_EMAIL_SECURITY", itemId);

            try
            {
				var org = GetOrganization(itemId);
				if (org == null)
				{
					// -1 marks a missing organization, which keeps it apart from -4000, the value
					// returned for any exception.
					return -1;
				}
				
                // Daily stands only when no report is read, and then isDailyJournalEmailEnabled
                // stays false, so this default is never passed on.
                bool isDailyJournalEmailEnabled = false;
                EmailSecurityRecipientProtectionReportFrequencyEnum frequency =
                    EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;

                var account = GetAccount(itemId, identity);

                // The report is read before UpdateMailbox, and only when security is being revoked
                // with restore requested. For example, with restore true, security false and an
                // enabled report, journal email is enabled again after the update with the
                // report's frequency. With security true, nothing is read or restored.
                if (restoreDailyJournalEmailState && !security)
                {
                    // A null report, which comes back for a missing organization or a logged
                    // error, leaves restore off. This call opens and completes its own task.
                    var report = GetRecipientProtectionReport(itemId, identity);
                    if (report != null)
                    {
                        isDailyJournalEmailEnabled = report.IsEnabled;
                        frequency = report.Frequency;
                    }
                }

                // The restore below does not depend on this return value, and
                // EnableDailyJournalEmail's own result code is discarded.
                int ret = EmailSecurityController.UpdateMailbox(org.PackageId, account, security);

                if (isDailyJournalEmailEnabled)
                {
                   EnableDailyJournalEmail(itemId, identity, frequency);
                }

                return ret;
            }

            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                // The exception is logged and swallowed, and -4000 is returned instead.
                return -4000;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns true only when the organization exists and EmailSecurityController reports
        /// security enabled for the account's primary email. A missing organization or any logged
        /// error also yields false, so false does not tell "disabled" apart from "failed".
        /// </summary>
        public static bool IsEmailSecurityEnabled(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "IS_EMAIL_SECURITY_ENABLED", itemId);

            try
            {
				var org = GetOrganization(itemId);
				if (org == null)
				{ 
					return false; 
				}
				
                var account = GetAccount(itemId, identity);

                return EmailSecurityController.IsEmailSecurityEnabled(org.PackageId, account.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return false;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Passes the item id, package id, the account's primary email and the frequency. It
        /// returns -1 for a missing organization, -4005 after a logged error, and otherwise the
        /// controller's value.
        /// </summary>
        public static int EnableDailyJournalEmail(int itemId, string identity,
            EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "ENABLE_DAILY_JOURNAL_EMAIL", itemId);

            try
            {
                var org = GetOrganization(itemId);
                if (org == null)
                {
                    return -1;
                }

                var account = GetAccount(itemId, identity);

                return EmailSecurityController.EnableDailyJournalEmail(itemId, org.PackageId, account.PrimaryEmailAddress, frequency);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return -4005;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Uses the same pattern as EnableDailyJournalEmail, with -4006 as the error code.
        /// </summary>
        public static int DisableDailyJournalEmail(int itemId, string identity)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "DISABLE_DAILY_JOURNAL_EMAIL", itemId);

            try
            {
                var org = GetOrganization(itemId);
                if (org == null)
                {
                    return -1;
                }

                var account = GetAccount(itemId, identity);

                return EmailSecurityController.DisableDailyJournalEmail(itemId, org.PackageId, account.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return -4006;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns false for a missing organization or any logged error, as well as when the check
        /// itself reports disabled.
        /// </summary>
        public static bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly = false)
        {
            TaskManager.StartTask("EXCHANGE_ONLINE", "IS_DAILY_JOUNAL_EMAIL_SECURITY_ENABLED", itemId);

            try
            {
                var org = GetOrganization(itemId);
                if (org == null)
                {
                    return false;
                }

                var account = GetAccount(itemId, identity);

                // The database-only path passes just the item id and email, and needs no package
                // id. It still runs only after the organization lookup above has succeeded.
                if (dbCheckOnly)
                {
                    return EmailSecurityController.IsDailyJournalEmailEnabledDbCheckOnly(itemId, account.PrimaryEmailAddress);
                }

                return EmailSecurityController.IsDailyJournalEmailEnabled(itemId, org.PackageId, account.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return false;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns null when the organization is missing or an error was logged, and
        /// SetEmailSecurity relies on that null to skip the restore.
        /// </summary>
        public static EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(
            int itemId, string identity)
        {
            TaskManager.StartTask(
                "EXCHANGE_ONLINE", "GET_RECIPIENT_PROTECTION_REPORT", itemId);

            try
            {
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return null;
                }

                var account = GetAccount(itemId, identity);

                return EmailSecurityController.GetRecipientProtectionReport(itemId, org.PackageId, account.PrimaryEmailAddress);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                return null;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Get Account By Exchange account id.
        /// </summary>
        /// <param name="itemId">itemId.</param>
        /// <param name="accountId">accountId.</param>
        /// <returns>Exchange account.</returns>
        public static ExchangeAccount GetAccountById(int itemId, int accountId)
        {
            // No task is opened and nothing is caught here, so errors reach the caller.
            return ExchangeServerController.GetAccount(itemId, accountId, true);
        }

        /// <summary>
        /// Get ExchangeAccount by user principal name.
        /// </summary>
        /// <param name="itemId">itemId.</param>
        /// <param name="upn">upn.</param>
        /// <returns>Exchange account.</returns>
        public static ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn)
        {
            // User could have both standard and room or equipment types
            // Need to return standard type
            var accounts = ObjectUtils.CreateListFromDataReader<ExchangeAccount>(DataProvider.GetExchangeAccountByUserPrincipalName(upn, itemId));
            // An account that is neither Room nor Equipment is preferred. If only such rows exist, the
            // first row is returned anyway; null comes back only when no rows exist.
            return accounts.FirstOrDefault(account => account.AccountType != ExchangeAccountType.Equipment && account.AccountType != ExchangeAccountType.Room) ?? accounts.FirstOrDefault();
        }

        /// <summary>
        /// Inserts the account row, storing the type as its int value and the manager actions as
        /// their string form. The subscriber number is trimmed, and it is stored as null when
        /// empty, so " 123 " becomes "123" and "" becomes null.
        /// </summary>
        public static int AddAccountToDB(int itemId, ExchangeAccountType accountType, string accountName, string displayName, string primaryEmailAddress,
            bool mailEnabledPublicFolder, MailboxManagerActions mailboxManagerActions, string samAccountName, string accountPassword,
            int mailboxPlanId, string subscriberNumber, string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride, string alternateEmailAddress = null)
        {
            int accountId = DataProvider.AddExchangeAccount(itemId, (int)accountType, accountName, displayName,
                                            primaryEmailAddress, alternateEmailAddress, mailEnabledPublicFolder, mailboxManagerActions.ToString(),
                                            samAccountName, mailboxPlanId, string.IsNullOrEmpty(subscriberNumber) ? null : subscriberNumber.Trim(),
                                            twoFactorProvider, screenConnectAllowed, deviceProfileOverride);
            // Only a positive id gets the MOS settings update with true. A zero or negative id is
            // returned without it.
            if (accountId > 0)
            {
                DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
            }
            return accountId;
        }

        /// <summary>
        /// Writes the listed fields back by AccountId, with the same subscriber number handling as
        /// AddAccountToDB: trimmed, and null when empty.
        /// </summary>
        public static void UpdateAccountAtDB(ExchangeAccount account)
        {
            DataProvider.UpdateExchangeAccount(account.AccountId, account.AccountName, account.AccountType, account.DisplayName,
                account.PrimaryEmailAddress, account.AlternateEmailAddress, account.MailEnabledPublicFolder, account.MailboxManagerActions.ToString(),
                account.SamAccountName, account.MailboxPlanId, account.ArchivingMailboxPlanId,
                string.IsNullOrEmpty(account.SubscriberNumber) ? null : account.SubscriberNumber.Trim(),
                account.EnableArchiving, account.AccountStatus, account.ExcludedFromIUReport, account.TwoFactorProvider, account.ExcludeFromMailchimpSync,account.ScreenConnectAllowed, account.DeviceProfileOverride,
                account.AutoRenewPassword, account.SavePasswordToVault, account.ExcludeFromUsersWithoutManagerReport);
        }

        /// <summary>
        /// The lookup goes through GetExchangeAccountByUpn, so a standard account is deleted in
        /// preference to a room or equipment account with the same UPN. When nothing matches, the
        /// method returns silently.
        /// </summary>
        public static void DeleteAccountFromDB(int itemId, string identity)
        {
            ExchangeAccount account = GetExchangeAccountByUpn(itemId, identity);
            if (account == null)
                return;

            DataProvider.DeleteExchangeAccount(itemId, account.AccountId);
        }

        public static void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate)
        {
            try
            {
                var emailAddressesToUpdateFormatted = GetFormattedEmailAddressesToUpdate(emailAddressesToUpdate);
                var currentEmails = GetAccountEmailAddresses(accountId);

                // These Where queries are lazy and are evaluated by the loops below. Each one
                // scans the other list once per item.
                var emailAddressesToAdd = emailAddressesToUpdateFormatted.Where(x =>
                    currentEmails.All(z =>
                        z.EmailAddress.Trim().ToLowerInvariant() != x.EmailAddress.Trim().ToLowerInvariant()));

                var emailAddressesToDelete = currentEmails.Where(x =>
                    emailAddressesToUpdateFormatted.All(z =>
                        z.EmailAddress.Trim().ToLowerInvariant() != x.EmailAddress.Trim().ToLowerInvariant()));

                // Every insert has its own try, so a failed row is logged and the remaining
                // addresses are still processed.
                foreach (var emailAddress in emailAddressesToAdd)
                {
                    try
                    {
                        DataProvider.AddExchangeAccountEmailAddress(accountId, emailAddress.EmailAddress);
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex, string.Format("Error on AddExchangeAccountEmailAddress. Account Id:'{0}'. Email Address:'{1}'", accountId, emailAddress.EmailAddress));
                    }
                }

                // The delete passes the address exactly as stored in the database, not its
                // normalized form, so the stored row is matched as written.
                foreach (var emailAddress in emailAddressesToDelete)
                {
                    try
                    {
                        DataProvider.DeleteExchangeAccountEmailAddress(accountId, emailAddress.EmailAddress);
                    }
                    catch (Exception ex)
                    {
                        TaskManager.WriteError(ex, string.Format("Error on DeleteExchangeAccountEmailAddress. Account Id:'{0}'. Email Address:'{1}'", accountId, emailAddress.EmailAddress));
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers failures while formatting or reading the lists. Nothing
                // is thrown to the caller, so a failed sync is visible only in the log.
                TaskManager.WriteError(ex, string.Format("Error on 'SaveAccountEmailAddressesToDB'. Account Id:'{0}'", accountId));
            }
        }

        private static List<ExchangeOnlineEmailAddress> GetAccountEmailAddresses(int accountId)
        {
            return ObjectUtils.CreateListFromDataReader<ExchangeOnlineEmailAddress>(DataProvider.GetExchangeAccountEmailAddresses(accountId));
        }

        /// <summary>
        /// Lowercasing runs before Replace, so a prefix such as "SMTP:" or "smtp:" is removed in
        /// any case. Replace removes every occurrence of the text, not only a leading one.
        /// </summary>
        private static List<ExchangeOnlineEmailAddress> GetFormattedEmailAddressesToUpdate(List<ExchangeOnlineEmailAddress> emailAddressesToUpdate)
        {
            return emailAddressesToUpdate.Select(x =>
                    new ExchangeOnlineEmailAddress
                    {
                        EmailAddress = x.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", ""),
                        IsPrimary = x.IsPrimary
                    }).ToList();
        }

        /// <summary>
        /// Inserts a single address as given, with no trimming, lowercasing or duplicate check.
        /// </summary>
        private static void AddAccountEmailAddress(int accountId, string emailAddress)
        {
            DataProvider.AddExchangeAccountEmailAddress(accountId, emailAddress);
        }
    }
}
