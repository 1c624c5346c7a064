/*
 * Keeps Exchange Online account rows and their email address rows in the database, and reads or
 * changes organization settings (modern authentication, unified audit log, safe links policies and
 * rules) on the remote server. Each remote method follows the same chain: resolve the organization
 * by item id, build its credentials, pick the server from the MOS service id of the organization's
 * package, then make one server call inside a task opened on _taskManager. Database work goes
 * through _dataProvider, and some lookups and inserts go through an entity context from
 * _dbContextFactory. SaveAccountEmailAddressesToDB compares a normalized incoming address list
 * with the stored rows and inserts and deletes only the difference. Some failures are logged and
 * swallowed, returning null, false or nothing; others are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Returns null both when the organization is not found and when any step throws, so a
        /// caller cannot tell the two apart from the result. Otherwise the account found by
        /// identity supplies its primary address, and the report comes from the email security
        /// controller using the organization's package id.
        /// </summary>
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, string identity)
        {
            // The task is opened with the item id and is ended on dispose, so it also closes on
            // the early return and in the catch.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_RECIPIENT_PROTECTION_REPORT", itemId))
            {
                try
                {
                    var org = GetOrganizationOrNull(itemId);
                    if (org == null)
                    {
                        return null;
                    }
                    var account = GetAccount(itemId, identity);
                    return _emailSecurityController.Value.GetRecipientProtectionReport(itemId, org.PackageId, account.PrimaryEmailAddress);
                }
                catch (Exception ex)
                {
                    // The error is logged to the task and not rethrown, so this method never
                    // throws from inside the try block.
                    _taskManager.WriteError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Runs as its own task named after the account's primary address, and logs any failure
        /// without rethrowing it. It passes the account's non-primary addresses to the email
        /// security controller, together with any aliases the caller wants removed.
        /// </summary>
        private void SyncEmailSecurityForEmailAliasOfAccount(int packageId, int itemId, ExchangeOnlineAccount account, List<string> aliasToRemove = null)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SYNC_EMAIL_SECURITY_FOR_ALIAS", itemId))
            {
                LogExtension.SetItemName(account?.PrimaryEmailAddress, _taskManager);
                try
                {
                    var emailAddresses = GetMailboxEmailAddress(itemId, account.PrimaryEmailAddress)
                        .Where(x => x.IsPrimary == false)
                        .Select(x => x.EmailAddress?.Trim()?.ToLowerInvariant()?.Replace("smtp:", ""))
                        .ToList();

                    // With no aliases and nothing to remove, the email security sync is skipped
                    // entirely.
                    if (emailAddresses.Count == 0 && (aliasToRemove == null || aliasToRemove.Count == 0))
                    {
                        _taskManager.Write($"No aliases for account id: '{account.Id}'. Primary Email:'{account.PrimaryEmailAddress}'");
                        return;
                    }

                    // aliasToRemove may still be null here when at least one alias was found; it
                    // is passed on unchanged.
                    _emailSecurityController.Value.SyncEmailSecurityForEmailAlias(
                        packageId,
                        itemId,
                        account.PrimaryEmailAddress,
                        emailAddresses,
                        aliasToRemove);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Inserts the account row and returns the new id from the data provider. The account type
        /// is stored as its integer value and the manager actions as their enum name. An empty
        /// subscriber number is stored as null; any other value is trimmed.
        /// </summary>
        public int AddAccountToDB(int itemId,
            ExchangeAccountType accountType,
            string accountName,
            string displayName,
            string primaryEmailAddress,
            bool mailEnabledPublicFolder,
            MailboxManagerActions mailboxManagerActions,
            string samAccountName,
            string accountPassword,
            int mailboxPlanId,
            string subscriberNumber,
            string twoFactorProvider,
            int? deviceProfileOverride,
            string alternateEmailAddress = null)
        {
            var accountId = _dataProvider.AddExchangeAccount(itemId,
                (int)accountType,
                accountName,
                displayName,
                primaryEmailAddress,
                alternateEmailAddress,
                mailEnabledPublicFolder,
                mailboxManagerActions.ToString(),
                samAccountName,
                mailboxPlanId,
                string.IsNullOrEmpty(subscriberNumber) ? null : subscriberNumber.Trim(),
                twoFactorProvider,
                null,
                deviceProfileOverride);

            // Only a positive id is treated as a created row. For zero or a negative value the MOS
            // settings row is not written, and that value is returned to the caller as it is.
            if (accountId > 0)
            {
                _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
            }

            return accountId;
        }

        /// <summary>
        /// Writes every listed field of the account in one provider call, using the same rule as
        /// AddAccountToDB for the subscriber number. Nothing is caught here, so provider errors
        /// reach the caller.
        /// </summary>
        public void UpdateAccountAtDB(ExchangeAccount account)
        {
            _dataProvider.UpdateExchangeAccount(
                account.AccountId,
                account.AccountName,
                account.AccountType,
                account.DisplayName,
                account.PrimaryEmailAddress,
                account.AlternateEmailAddress,
                account.MailEnabledPublicFolder,
                account.MailboxManagerActions.ToString(),
                account.SamAccountName,
                account.MailboxPlanId,
                account.ArchivingMailboxPlanId,
                string.IsNullOrEmpty(account.SubscriberNumber) ? null : account.SubscriberNumber.Trim(),
                account.EnableArchiving,
                account.AccountStatus,
                account.ExcludedFromIUReport,
                account.TwoFactorProvider,
                account.ExcludeFromMailchimpSync,
                account.ScreenConnectAllowed,
                account.DeviceProfileOverride,
                account.AutoRenewPassword,
                account.SavePasswordToVault,
                account.ExcludeFromUsersWithoutManagerReport);
        }

        /// <summary>
        /// Loads the accounts in this item whose user principal name matches the address, and lets
        /// StaleDistributionListRecords.Select choose among them using the id of the list being
        /// synced. Rows are deleted one at a time with no enclosing transaction, so an exception
        /// partway leaves the earlier deletions in place. The returned list holds exactly the
        /// accounts that were passed to the delete calls.
        /// </summary>
        public List<ExchangeAccount> DeleteStaleDistributionListRecords(int itemId, string emailAddress, int listBeingSyncedAccountId)
        {
            var staleAccounts = StaleDistributionListRecords.Select(
                ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByUserPrincipalName(emailAddress, itemId)),
                listBeingSyncedAccountId);

            foreach (var staleAccount in staleAccounts)
            {
                _dataProvider.DeleteExchangeAccount(itemId, staleAccount.AccountId);
            }

            return staleAccounts;
        }

        public void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate)
        {
            // Same as the three-argument overload, called with a null unit of work.
            SaveAccountEmailAddressesToDB(accountId, emailAddressesToUpdate, null);
        }

        public void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate, UnitOfWork unitOfWork)
        {
            try
            {
                var emailAddressesToUpdateFormatted = GetFormattedEmailAddressesToUpdate(emailAddressesToUpdate);
                // currentEmails is read once into a list before any insert. The lazy delete query
                // below therefore compares against the rows as they were, and addresses inserted
                // by the first loop are never selected for deletion.
                var currentEmails = GetAccountEmailAddresses(accountId);

                // Both queries are deferred and run during their foreach. An address that appears
                // twice in the incoming list is attempted twice, and a failure on the second
                // attempt is logged like any other.
                var insertEmailAddresses = emailAddressesToUpdateFormatted.Where(x => currentEmails.TrueForAll(
                     z => !string.Equals(z.EmailAddress.Trim(), x.EmailAddress.Trim(), StringComparison.InvariantCultureIgnoreCase)));

                var deleteEmailAddresses = currentEmails.Where(x => emailAddressesToUpdateFormatted.TrueForAll(
                    z => !string.Equals(z.EmailAddress.Trim(), x.EmailAddress.Trim(), StringComparison.InvariantCultureIgnoreCase)));

                foreach (var emailAddress in insertEmailAddresses)
                {
                    try
                    {
                        _dataProvider.AddExchangeAccountEmailAddress(
                            accountId,
                            emailAddress.EmailAddress);
                    }
                    catch (InvalidOperationException ex)
                    {
                        // An InvalidOperationException is reported as the address belonging to
                        // another account. It is written as a warning that names the holders, and
                        // the loop goes on to the next address.
                        _taskManager.WriteWarning(ex, $"Email address '{emailAddress.EmailAddress}' was not added to account {accountId}: it is already held by {DescribeEmailAddressHolders(accountId, emailAddress.EmailAddress)}. Remove or correct the stale account.");
                    }
                    catch (Exception ex)
                    {
                        // Any other insert failure is logged as an error and also does not stop
                        // the loop, so inserts are best-effort.
                        _taskManager.WriteError(ex, $"Error on AddExchangeAccountEmailAddress. Account Id:'{accountId}'. Email Address:'{emailAddress.EmailAddress}'");
                    }
                }

                foreach (var emailAddress in deleteEmailAddresses)
                {
                    try
                    {
                        // Inserts and deletes go through the data provider outside the caller's unit of work.
                        _dataProvider.DeleteExchangeAccountEmailAddress(
                            accountId,
                            emailAddress.EmailAddress);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error on DeleteExchangeAccountEmailAddress. Account Id:'{accountId}'. Email Address:'{emailAddress.EmailAddress}'");
                        // A delete failure, unlike an insert failure, stops the remaining deletes.
                        // The outer catch then writes a second error entry before rethrowing to
                        // the caller.
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on 'SaveAccountEmailAddressesToDB'. Account Id:'{accountId}'");
                throw;
            }
        }

        /// <summary>
        /// Builds the text for the duplicate-address warning from the address rows that match
        /// exactly and belong to a different account id. If the lookup itself fails, the error is
        /// logged and the generic "another account" text is returned so the warning can still be
        /// written.
        /// </summary>
        private string DescribeEmailAddressHolders(int accountId, string emailAddress)
        {
            try
            {
                using (var entityContext = _dbContextFactory.Create())
                {
                    var holders = entityContext.ExchangeAccountEmailAddresses
                        .Where(x => x.EmailAddress == emailAddress && x.AccountID != accountId)
                        .Select(x => new EmailAddressHolder
                        {
                            AccountId = x.Account.AccountID,
                            ItemId = x.Account.ItemID,
                            AccountType = (TalleRex.Providers.Base.HostedSolution.ExchangeAccountType)x.Account.AccountType,
                            DisplayName = x.Account.DisplayName,
                            AzureObjectId = x.Account.AzureObjectId,
                        })
                        .ToList();

                    return FormatEmailAddressHolders(holders);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error looking up the holder of email address '{emailAddress}'");
                return "another account";
            }
        }

        /// <summary>
        /// Null or empty input gives "another account". Otherwise each holder is rendered as
        /// "account {id} '{name}' ({type}) in organization item {item}", with ", Entra object {id}"
        /// added only when AzureObjectId is non-empty. The entries are joined with "; ", so two
        /// holders produce two such phrases separated by a semicolon.
        /// </summary>
        internal static string FormatEmailAddressHolders(IReadOnlyCollection<EmailAddressHolder> holders)
        {
            if (holders == null || holders.Count == 0)
            {
                return "another account";
            }

            return string.Join("; ", holders.Select(h =>
                $"account {h.AccountId} '{h.DisplayName}' ({h.AccountType}) in organization item {h.ItemId}" +
                (string.IsNullOrEmpty(h.AzureObjectId) ? "" : $", Entra object {h.AzureObjectId}")));
        }

        private List<ExchangeOnlineEmailAddress> GetAccountEmailAddresses(int accountId)
        {
            return ObjectUtils.CreateListFromDataReader<ExchangeOnlineEmailAddress>(_dataProvider.GetExchangeAccountEmailAddresses(accountId));
        }

        /// <summary>
        /// Returns new objects and leaves the input list unchanged. Each address is trimmed,
        /// lowercased and has every "smtp:" occurrence removed, and IsPrimary is copied. A null
        /// list or a null address throws, and SaveAccountEmailAddressesToDB then logs and rethrows
        /// it.
        /// </summary>
        private List<ExchangeOnlineEmailAddress> GetFormattedEmailAddressesToUpdate(List<ExchangeOnlineEmailAddress> emailAddressesToUpdate)
        {
            return emailAddressesToUpdate.Select(x => new ExchangeOnlineEmailAddress
            {
                EmailAddress = x.EmailAddress.Trim().ToLowerInvariant().Replace("smtp:", ""),
                IsPrimary = x.IsPrimary
            }).ToList();
        }

        /// <summary>
        /// When the address is already stored and its first holder account has AccountType 3, a
        /// second row for this account is added directly through the entity context and saved. In
        /// every other case the insert goes through _dataProvider: the address is unknown, the
        /// holder has another type, or the holder account row is missing.
        /// </summary>
        private void AddDistributionGroupEmailAddress(int accountId, string emailAddress)
        {
            using (var entityContext = _dbContextFactory.Create())
            {
                var email = entityContext.ExchangeAccountEmailAddresses.FirstOrDefault(x => x.EmailAddress == emailAddress);

                if (email != null)
                {
                    var account = entityContext.ExchangeAccounts.FirstOrDefault(account => account.AccountID == email.AccountID);

                    // The null-conditional makes a missing holder account compare unequal to 3,
                    // which sends it to the provider path.
                    if (account?.AccountType == 3)
                    {
                        entityContext.ExchangeAccountEmailAddresses.Add(new Data.Entity.Entities.ExchangeAccountEmailAddressesEntity
                        {
                            AccountID = accountId,
                            EmailAddress = emailAddress
                        });

                        entityContext.SaveChanges();
                        return;
                    }
                }

                _dataProvider.AddExchangeAccountEmailAddress(accountId, emailAddress);
            }
        }

        /// <summary>
        /// Determines whether organization modern authentication is enabled.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="suppressErrorLog">If true, <see cref="ITaskManager.WriteError(Exception, string, string[])"/> will not be called before rethrow exception.</param>
        /// <returns>True if organization modern authentication is enabled, otherwise false.</returns>
        /// <exception cref="Exception">Thrown if specified <paramref name="suppressErrorLog"/> is false and an exception occurs.</exception>
        public bool IsOrganizationModernAuthenticationEnabled(int itemId, bool suppressErrorLog = false)
        {
            // Unlike most tasks in this class, this one is started without the item id.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "IS_ORGANIZATION_MODERN_AUTHENTICATION_ENABLED"))
            {
                // Keeps its false default only if no exception occurs; every failure leaves by a
                // throw, so false is never returned because of an error.
                var isEnabled = false;

                try
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    isEnabled = exchangeOnlineServer.IsOrganizationModernAuthenticationEnabled(credentials);
                }
                catch (Exception ex)
                {
                    if (!suppressErrorLog)
                    {
                        // Throws the exception object that WriteError returns rather than ex
                        // itself.
                        throw _taskManager.WriteError(ex);
                    }

                    // The suppressed path uses a bare throw, so the original exception and its
                    // stack trace reach the caller unlogged.
                    throw;
                }

                return isEnabled;
            }
        }

        /// <summary>
        /// Sets organization modern authentication.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="modernAuthenticationEnabled">If true, modern authentication enable</param>
        /// <exception cref="Exception"></exception>
        public void SetOrganizationModernAuthentication(int itemId, bool modernAuthenticationEnabled)
        {
            // There is no flag to suppress logging here; every failure is logged and then thrown.
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_ORGANIZATION_MODERN_AUTHENTICATION"))
            {
                try
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    exchangeOnlineServer.SetOrganizationModernAuthentication(credentials, modernAuthenticationEnabled);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns false when the package is missing and also when any step throws; the exception
        /// is only written as a warning.
        /// </summary>
        public bool IsExchangeOnlineExists(int packageId)
        {
            var isExists = false;

            try
            {
                var context = _packageController.Value.GetPackageContext(packageId, false);

                if (context == null)
                {
                    _taskManager.Write($"Package with id:'{packageId}' doesn't exists.");
                    return false;
                }

                // Keeps quotas with any non-zero allocation, negative values included, whose name
                // starts with "Mos.O.", and removes that text to get an offer id. For example,
                // "Mos.O.ABC" allocated 5 gives "ABC", while the same quota allocated 0 is
                // skipped. Replace removes every occurrence, not only the prefix.
                var quotaNames = context.Quotas
                    .Where(x => x.Value.QuotaAllocatedValue != 0 && x.Value.QuotaName.StartsWith("Mos.O."))
                    .Select(x => x.Value.QuotaName.Replace("Mos.O.", string.Empty)).ToArray();

                isExists = _microsoftOnlineServicesController.Value.CheckMosOfferResourceGroup(O365ResourceGroups.ExchangeOnline.ToString(), quotaNames);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"EOL: Failed on check if Exchange Online exists for package id:'{packageId}'. Exception:'{ex}'");
            }

            return isExists;
        }

        /// <summary>
        /// Uses the same resource-group check as IsExchangeOnlineExists, but with the offer ids of
        /// the organization's O365 licenses instead of package quotas. There is no task and no
        /// catch, so exceptions reach the caller.
        /// </summary>
        public bool CheckExchangeOnlineLicensesUsing(int itemId)
        {
            var organizationLicenses = _microsoftOnlineServicesController.Value.GetOrganizationO365Licenses(itemId);

            return _microsoftOnlineServicesController.Value.CheckMosOfferResourceGroup(
                O365ResourceGroups.ExchangeOnline.ToString(),
                organizationLicenses.Select(x => x.OfferId).ToArray());
        }

        /// <summary>
        /// Determines whether audit log is enabled.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <returns>True if audit log is enabled, otherwise false.</returns>
        /// <exception cref="Exception"></exception>
        public bool IsUnifiedAuditLogEnabled(int itemId)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "IS_UNIFIED_AUDIT_LOG_ENABLED"))
            {
                var isEnabled = false;

                try
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    // Both outcomes depend only on the server call; failures are logged and thrown
                    // through WriteError.
                    isEnabled = exchangeOnlineServer.IsUnifiedAuditLogEnabled(credentials);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }

                return isEnabled;
            }
        }

        /// <summary>
        /// Retrieves Unified Audit logs based on request parameters.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Unified Audit logs.</returns>
        /// <exception cref="Exception"></exception>
        public List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(int itemId, GetUnifiedAuditLogsRequest request)
        {
            using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_UNIFIED_AUDIT_LOGS", itemId))
            {
                var logs = new List<ExchangeOnlineUnifiedAuditLog>();

                try
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    // Passes a 30-minute TimeSpan when getting the server, which no other server
                    // lookup in this class does.
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId, TimeSpan.FromMinutes(30));

                    logs = exchangeOnlineServer.GetUnifiedAuditLogs(credentials, request).ToList();

                    foreach (var log in logs)
                    {
                        try
                        {
                            // Each log's raw AuditData JSON is parsed into AuditDataObject. A log
                            // whose text fails to parse, including a null string, is logged and
                            // returned with AuditDataObject left unset, and the remaining logs are
                            // still processed.
                            log.AuditDataObject = JsonConvert.DeserializeObject<ExchangeOnlineUnifiedAuditLogAuditData>(log.AuditData);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Error on deserialize Audit Data for identity:'{log.Identity}'");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures outside the per-log parse, such as the organization lookup or the
                    // server call, are logged and thrown, so no partial list is returned.
                    throw _taskManager.WriteError(ex);
                }

                return logs;
            }
        }

        /// <summary>
        /// Retrieves safe links policies.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="identity">The policy identity.</param>
        /// <param name="suppressErrorLog">If true, <see cref="ITaskManager.WriteError(Exception, string, string[])"/> will not be called before rethrow exception.</param>
        /// <returns>Safe links policies.</returns>
        /// <exception cref="Exception">Thrown if specified <paramref name="suppressErrorLog"/> is false and an exception occurs.</exception>
        public ExchangeOnlineSafeLinksPolicy[] GetSafeLinksPolicies(int itemId, string identity, bool suppressErrorLog = false)
        {
            // Assigned only inside the action, so the value returned below is whatever the server
            // call set, or null if that line was never reached.
            ExchangeOnlineSafeLinksPolicy[] result = null;

            // suppressErrorLog is passed through to RunActionInsideTask to control logging before
            // the rethrow; the identity is recorded as a task parameter before the lookup.
            _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "GET_SAFE_LINKS_POLICIES",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = exchangeOnlineServer.GetSafeLinksPolicies(credentials, identity);
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Creates safe links policy.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="policy">The policy definition.</param>
        /// <returns>Safe links policy identity.</returns>
        public string CreateSafeLinksPolicy(int itemId, ExchangeOnlineSafeLinksPolicy policy)
        {
            // Holds the identity returned by the server for the new policy, and stays null if the
            // call did not complete.
            string result = null;

            // No suppress flag is passed here, so RunActionInsideTask's default logging applies,
            // and no task parameters are written.
            _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "CREATE_SAFE_LINKS_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = exchangeOnlineServer.CreateSafeLinksPolicy(credentials, policy);
                });

            return result;
        }

        /// <summary>
        /// Updates safe links policy.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="policy">The policy definition.</param>
        public void UpdateSafeLinksPolicy(int itemId, ExchangeOnlineSafeLinksPolicy policy)
        {
            // Follows the same pattern as CreateSafeLinksPolicy but returns nothing; the whole
            // policy object goes to the server as given.
            _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "UPDATE_SAFE_LINKS_POLICY",
                () =>
                {
                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    exchangeOnlineServer.UpdateSafeLinksPolicy(credentials, policy);
                });
        }

        /// <summary>
        /// Removes safe links policy.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="identity">The policy identity.</param>
        public void RemoveSafeLinksPolicy(int itemId, string identity)
        {
            // Records the identity as a task parameter before the lookup, so a failed removal is
            // logged with the policy it targeted.
            _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "REMOVE_SAFE_LINKS_POLICY",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    exchangeOnlineServer.RemoveSafeLinksPolicy(credentials, identity);
                });
        }

        /// <summary>
        /// Retrieves safe links rules.
        /// </summary>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="identity">The rule identity.</param>
        /// <param name="suppressErrorLog">If true, <see cref="ITaskManager.WriteError(Exception, string, string[])"/> will not be called before rethrow exception.</param>
        /// <returns>Safe links rules.</returns>
        /// <exception cref="Exception">Thrown if specified <paramref name="suppressErrorLog"/> is false and an exception occurs.</exception>
        public ExchangeOnlineSafeLinksRule[] GetSafeLinksRules(int itemId, string identity, bool suppressErrorLog = false)
        {
            // Follows the same pattern as GetSafeLinksPolicies, with the identity naming a rule
            // instead of a policy; the result stays null unless the server call completes.
            ExchangeOnlineSafeLinksRule[] result = null;

            _taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, "GET_SAFE_LINKS_RULES",
                () =>
                {
                    _taskManager.WriteParameter("Identity", identity);

                    var organization = GetOrganizationOrException(itemId);
                    var credentials = GetExchangeOnlineCredentials(organization);
                    var exchangeOnlineServer = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                    result = exchangeOnlineServer.GetSafeLinksRules(credentials, identity);
                }, suppressErrorLog);

            return result;
        }
    }
}
