/*
 * Server-side Exchange Online operations for a hosted organization: matching online mailboxes to
 * local accounts, pushing email signatures, managing mobile devices, gathering mailbox storage
 * statistics in the background, and listing and applying mailbox rules. Most public methods follow
 * one shape: open a task, load the organization by itemId, build credentials from its default
 * domain, resolve the online services endpoint from the package, make the remote call, then close
 * the task in finally. Failures are logged through the task manager and usually rethrown. The
 * storage calculation instead runs on a background thread, and there errors are only logged.
 */
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.CoreEsToServerProxy.ErrorLogging;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.Background;
using TalleRex.CoreEnterpriseServer.Code.DataProvider;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace TalleRex.EnterpriseServer
{
#pragma warning disable CS3009 // Недопустимый тип базового класса: нету CLSCompliant
    public partial class ExchangeOnlineController : IExchangeOnlineController
#pragma warning restore CS3009 // Недопустимый тип базового класса: нету CLSCompliant
    {
        #region Private Methods
        /// <summary>
        /// Copies OrganizationLocationId, AccountId and AccountType from the first matching local
        /// account onto each mailbox, then keeps only mailboxes whose AccountId is non-zero. For
        /// example, with three mailboxes of AccountId 0 where two match accounts, two are returned.
        /// The input is copied to an array first, so the mutations and the lazy Where run over the
        /// same objects.
        /// </summary>
        private IEnumerable<ExchangeOnlineMailboxTableItem> AddInfoFromPremisesAccounts(int itemId, IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes)
        {
            var on_premises_accounts = GetExchangeOnlineAccounts(itemId, "");

            var eoMailboxes = mailboxes.ToArray();

            foreach (var mailbox in eoMailboxes)
            {
                var on_premises_account = on_premises_accounts.FirstOrDefault(account => CompareMailboxAndAccount(account, mailbox));

                if (on_premises_account != null)
                {
                    mailbox.OrganizationLocationId = on_premises_account.OrganizationLocationId;
                    mailbox.AccountId = on_premises_account.AccountId;
                    mailbox.AccountType = on_premises_account.AccountType;
                }
            }

            return eoMailboxes.Where(m => m.AccountId != 0);
        }

        private bool CompareMailboxAndAccount(ExchangeAccount account, ExchangeOnlineMailboxTableItem mailbox)
        {
            return account.UserPrincipalName.Equals(mailbox.UserPrincipalName, StringComparison.OrdinalIgnoreCase)
                || (!string.IsNullOrEmpty(account.AzureObjectId) &&
                    account.AzureObjectId.Equals(mailbox.ExternalDirectoryObjectId, StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        #region Mailbox Signature
        public void SetMailBoxSignature(int accountId, int emailSignatureId, int itemId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_SIGNATURE", itemId);

            try
            {
                Organization organization = GetOrganization(itemId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exos = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                var account = _exchangeServerController.Value.GetAccount(itemId, accountId, true);

                var emailSignatureData = _exchangeServerController.Value.GetExchangeAccountEmailSignatureText(accountId, itemId, emailSignatureId);

                // The signature goes to the online mailbox before the local record changes, so the
                // stored signature id is only updated after the remote call returns. If the
                // signature text lookup gives null, both parts are passed as null.
                exos.SetMailboxSignature(account.PrimaryEmailAddress, emailSignatureData?.Item1, emailSignatureData?.Item2, credentials);

                // Runs only after the remote set succeeded. An exception there skips this line, so
                // the local id keeps its previous value.
                _dataProvider.Value.SetExchangeAccountEmailSignatureId(accountId, emailSignatureId);
            }
            catch (Exception ex)
            {
                // WriteError's result is thrown, so the caller still sees the failure. The finally
                // block closes the task in every case.
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Reapplies the organization's configured signature across its accounts. isSetupToDefault
        /// chooses which accounts are touched, and each touched account's stored signature id
        /// becomes the signature's ID.
        /// </summary>
        public void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "UPDATE_ORGANIZATION_EXCHANGE_ACCOUNTS_EMAIL_SIGNATURES");

            try
            {
                var accounts = GetExchangeOnlineAccounts(itemId, "");

                // The returns here and below exit inside try, so the finally block still completes
                // the task and nothing is reported as an error.
                if (accounts == null || accounts.Count == 0)
                {
                    return;
                }

                Organization organization = GetOrganization(itemId);
                if (organization == null)
                {
                    return;
                }

                EmailSignatureSettings signatureSettings = _organizationController.Value.GetOrganizationEmailSignatureSettings(itemId);
                EmailSignature emailSignature = _organizationController.Value.GetEmailSignatureById(signatureSettings.SignatureId);
                if (emailSignature == null)
                {
                    return;
                }

                // The proxy is fetched once and then reused for every account, to read the user
                // settings that fill in the signature text.
                var es = _organizationController.Value.GetOrganizationProxy(organization.ServiceId);

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exos = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                foreach (ExchangeAccount account in accounts)
                {
                    try
                    {
                        var accountSignatureId = _dataProvider.Value.GetExchangeAccountEmailSignatureId(account.AccountId);

                        // Default mode skips any account that already has a positive signature id,
                        // or whose id equals the org's. With the org signature id 5, an account
                        // storing 0 is updated, while accounts storing 5 or 7 are left alone.
                        if (isSetupToDefault)
                        {
                            if (accountSignatureId == signatureSettings.SignatureId ||
                                accountSignatureId > 0)
                            {
                                continue;
                            }
                        }

                        // Refresh mode touches only accounts already on the org signature. With id
                        // 5, only accounts storing 5 get the rebuilt text.
                        if (!isSetupToDefault)
                        {
                            if (accountSignatureId != signatureSettings.SignatureId)
                            {
                                continue;
                            }
                        }

                        var user = es.GetUserGeneralSettings(account.AccountName, organization.OrganizationId);

                        // The text is built per account from that user's general settings and
                        // primary address, so each mailbox gets personalised content from the same
                        // template.
                        var emailSignatureData = _exchangeServerController.Value.GetExchangeAccountEmailSignatureText(user, emailSignature, account.PrimaryEmailAddress);

                        exos.SetMailboxSignature(account.PrimaryEmailAddress, emailSignatureData?.Item1, emailSignatureData?.Item2,
                        credentials);

                        _dataProvider.Value.SetExchangeAccountEmailSignatureId(account.AccountId, emailSignature.ID);
                    } catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        #endregion

        #region Mobile Devices
        /// <summary>
        /// Lists mobile devices for the given identity through the online services endpoint.
        /// Returns null when the organization is not found.
        /// </summary>
        public ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string identity)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_MOBILE_DEVICES",
                itemId);

            try
            {
                // A missing organization returns null from inside try, so the finally block still
                // completes the task.
                Organization org = GetOrganization(itemId);
                if (org == null)
                    return null;

                ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };
                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                return exos.GetMobileDevices(credentials, identity);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Fetches one device by id, following the same flow as GetMobileDevices. The credentials
        /// carry only the tenant's default domain.
        /// </summary>
        public ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "GET_MOBILE_DEVICE",
                itemId);

            try
            {
                Organization org = GetOrganization(itemId);
                if (org == null)
                    return null;

                ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };
                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                return exos.GetMobileDevice(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void WipeDataFromDevice(int itemId, string deviceId)
        {
            // The device id is passed to StartTask along with itemId, unlike the read methods,
            // which pass only itemId.
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "WIPE_DATA_FROM_DEVICE",
                deviceId,
                itemId);

            try
            {
                Organization org = GetOrganization(itemId);
                // With no organization the call ends quietly and no wipe request is sent. The task
                // is still completed in finally.
                if (org == null)
                    return;

                ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };
                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                exos.WipeDataFromDevice(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Same flow as WipeDataFromDevice, but asks the remote side to cancel a pending wipe for
        /// the device.
        /// </summary>
        public void CancelRemoteWipeRequest(int itemId, string deviceId)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "CANCEL_REMOTE_WIPE_REQUEST",
                deviceId,
                itemId);

            try
            {
                Organization org = GetOrganization(itemId);
                if (org == null)
                    return;

                ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };
                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                exos.CancelRemoteWipeRequest(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Removes the device through the online services endpoint. It returns without action if
        /// the organization is missing.
        /// </summary>
        public void RemoveDevice(int itemId, string deviceId)
        {
            _taskManager.Value.StartTask(
                "EXCHANGE_ONLINE",
                "REMOVE_DEVICE",
                deviceId,
                itemId);

            try
            {
                Organization org = GetOrganization(itemId);
                if (org == null)
                    return;

                ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };
                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                exos.RemoveDevice(credentials, deviceId);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        #endregion

        #region Mailbox Storage Usage
        /// <summary>
        /// Queues the storage calculation and returns 0 at once, without waiting for it to finish.
        /// The result is written to the database later by the background work.
        /// </summary>
        public int CalculateExchangeOnlineOrganizationDiskspace(int itemId)
        {
            try
            {
                // The calling user's id is captured here, because the background thread does not
                // inherit the request's security context.
                var prms = new ThreadStartParameters
                {
                    UserId = _securityContext.Value.User.UserId,
                    Parameters = new object[] { itemId },
                };

                _backgroundController.Value.Start<IExchangeOnlineController>(controller =>
                {
                    // The lambda captures prms. itemId travels as the first element of an object
                    // array, which the async method reads back at index 0.
                    controller.CalculateExchangeOnlineOrganizationDiskspaceAsync(prms);
                });

                return 0;
            }

            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Entry point on the background thread. The thread principal must be set from prms.UserId
        /// before any data access, and the object must be a ThreadStartParameters whose Parameters
        /// is an object array holding an int at index 0, or the casts throw.
        /// </summary>
        public void CalculateExchangeOnlineOrganizationDiskspaceAsync(object objPrms)
        {
            var prms = (ThreadStartParameters)objPrms;
            _securityContext.Value.SetThreadPrincipal(prms.UserId, true);

            var itemIdCalc = (int)((object[])prms.Parameters)[0];

            CalculateExchangeOnlineOrganizationDiskSpaceInternal(itemIdCalc);
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a background run never fails its caller. A
        /// missing organization or a service id of 0 makes it do nothing.
        /// </summary>
        public void CalculateExchangeOnlineOrganizationDiskSpaceInternal(int itemId)
        {
            try
            {
                Organization org = GetOrganization(itemId);
                if (org == null)
                    return;

                ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };
                var mosId = GetMosServiceId(org.PackageId);
                // A service id of 0 means no online services endpoint is resolved, so the
                // calculation is skipped instead of calling the remote side.
                if (mosId != 0)
                {
                    MicrosoftOnlineServices exos = GetExchangeOnlineServer(mosId, itemId);

                    CalculateMailboxesStorageUsageDetailed(exos, credentials, itemId);
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(
                    ex,
                    $"EOP: Error on CalculateExchangeOnlineOrganizationDiskSpaceInternal. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
        }

        private void CalculateMailboxesStorageUsageDetailed(MicrosoftOnlineServices exos, ExchangeOnlineCredentials credentials, int itemId)
        {
            try
            {
                _taskManager.Value.Write($"EOP: Start mailboxes storage usage calculation for Organization Id:'{itemId}'.");

                // All tenant mailboxes are read in one call and then narrowed to those tied to
                // this item's local accounts. Mailboxes without a UserPrincipalName are dropped,
                // because that value is the identity sent to the per-mailbox query.
                var allMailboxes = exos.GetExchangeOnlineMailBoxes(credentials);

                var mailboxes = IntersectWithPremisesAccounts(itemId, allMailboxes, "")
                    .Where(m => m.UserPrincipalName != null)
                    .ToList();

                foreach (var mailbox in mailboxes)
                {
                    // Each mailbox has its own try, so one failed query is logged with its
                    // AccountId and the remaining mailboxes are still processed.
                    try
                    {
                        _taskManager.Value.Write($"EOP: Org Id:'{itemId}'. Start calculation for mailbox:'{mailbox.UserPrincipalName}'. AccountId:'{mailbox.AccountId}'.");
                        
                        var result = exos.GetMailboxStorageUsageDetailed(credentials, mailbox.UserPrincipalName,
                        mailbox.ArchiveDatabase,
                        mailbox.LitigationHoldEnabled);

                        // A null result becomes an empty statistics object. The account's
                        // statistics are therefore still written and flagged as an online account,
                        // not left untouched.
                        if (result == null)
                        {
                            result = new ExchangeOnlineMailboxStorageUsageDetailed();
                        }

                        result.IsO365Account = true;
                        _dataProvider.Value.UpdateExchangeMailboxStatistics(mailbox.AccountId, result);

                        _taskManager.Value.Write($"EOP: Org Id:'{itemId}'. End calculation for mailbox:'{mailbox.UserPrincipalName}'. AccountId:'{mailbox.AccountId}'.");
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(
                        ex,
                        $"EOP: Error on CalculateMailboxesStorageUsageDetailed. Org Id :'{itemId}'. Account Id:'{mailbox.AccountId}'. Message:'{ex.Message}'");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(
                    ex,
                    $"EOP: Error on CalculateMailboxesStorageUsageDetailed. Org Id :'{itemId}'. Message:'{ex.Message}'");
            }
            finally
            {
                // This line runs even when the mailbox list could not be read, so the log always
                // has an end marker for the organization.
                _taskManager.Value.Write($"EOP. End mailboxes storage usage calculation for Org Id:{itemId}.");
            }
        }

        /// <summary>
        /// Synchronous pass-through for a single mailbox. It opens no task and does not catch
        /// exceptions, so remote errors reach the caller directly.
        /// </summary>
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled)
        {
            Organization org = GetOrganization(itemId);
            ExchangeOnlineCredentials credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = org.DefaultDomain,
            };
            var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

            return exos.GetMailboxStorageUsageDetailed(credentials, identity, archiveDatabase, litigationHoldEnabled);
        }
        #endregion

        #region Exchange Online Mailbox Rules

        /// <summary>
        /// Gets Exchange mailbox rules created in the control panel for given organization or all rules
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULES");

            try
            {
                // The online rules for itemId come first. When itemId is null the description says
                // all organizations' rules are returned.
                var result = _dataProvider.Value.GetExchangeOnlineMailboxRules(itemId);

                // On-premises rules are read with a null filter, so they do not depend on itemId.
                // Each is converted to the online rule shape and appended after the online rules.
                var exchangeMailboxRules = _dataProvider.Value.GetExchangeMailboxRules(null);

                foreach (ExchangeMailboxRule exchangeMailboxRule in exchangeMailboxRules)
                {
                    result.Add(ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(exchangeMailboxRule));
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Get the count of the exchange online mailbox rules for given organization or for all organizations
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="includeExchangeGlobalRules"></param>
        /// <returns></returns>
        public int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_RULES_COUNT");

            try
            {
                // The org-level count is always included. The global rule count is added only when
                // includeExchangeGlobalRules is true, so 3 org rules and 2 global rules give 5
                // with the flag and 3 without it.
                int result = _dataProvider.Value.GetExchangeOnlineMailboxOrgRulesCount(itemId);

                if (includeExchangeGlobalRules)
                {
                    result += _dataProvider.Value.GetExchangeMailboxGlobalRulesCount();
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Gets Exchange mailbox rules associated with the mailbox and those which can be associated with it.
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOX_ASSOCIATED_RULES");
            try
            {
                // itemId comes from the account's record, not from the caller, so the organization
                // looked up is the one that owns the account.
                var itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);

                var org = GetOrganization(itemId);
                if (org == null)
                {
                    // A missing organization or account gives an empty list, not null, so callers
                    // can iterate the result without a null check.
                    return Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>().ToList();
                }

                var accountName = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                var account = GetAccount(itemId, accountName);
                if (account == null)
                {
                    return Enumerable.Empty<ExchangeOnlineMailboxRuleInstance>().ToList();
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };

                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                // Rules are read live from the mailbox and sorted by Priority, so the list follows
                // the order in which the mailbox evaluates its rules.
                var result = exos.GetMailboxRules(credentials, org.OrganizationId, accountName, null).OrderBy(o => o.Priority)
                .ToList();

                // Local online rule keys are matched by Identity against the rules just read.
                _dataProvider.Value.UpdateExchangeOnlineMailboxRuleKeysByIdentity(accountId, result);

                // Rules whose MailboxRuleID is zero or negative at this point are gathered as
                // on-premises rule instances that carry only their Identity.
                var mailboxesToUpdate = result
                .Where(x => x.MailboxRuleID <= 0)
                .Select(x => new ExchangeMailboxRuleInstance
                {
                    Identity = x.Identity,
                })
                .ToList();

                _dataProvider.Value.UpdateMailboxRuleKeysByIdentity(accountId, mailboxesToUpdate);

                // MailboxRuleID and ItemId are read back from the instances handed to the data
                // provider and copied onto the first result with the same Identity, which is
                // marked as a global rule. Identity matching uses ordinal string equality.
                foreach (var identity in mailboxesToUpdate)
                {
                    var existingExchangeOnlineMailboxRule = result.FirstOrDefault(x => x.Identity == identity.Identity);
                    if (existingExchangeOnlineMailboxRule != null)
                    {
                        existingExchangeOnlineMailboxRule.MailboxRuleID = identity.MailboxRuleID;
                        existingExchangeOnlineMailboxRule.ItemId = identity.ItemId;
                        existingExchangeOnlineMailboxRule.IsExchangeGlobalRule = true;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Associates the Exchange online mailbox rules with the account
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="rules"></param>
        /// <returns></returns>
        public int AssociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineAssociateMailboxRuleModel> rules, bool logErrors = true)
        {
            // Returns 0 when there is nothing to do or every rule was applied, and -1 when the
            // organization or account cannot be found. Other failures are thrown.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "ASSOCIATE_EXCHANGE_ONLINE_MAILBOX_RULES");
            try
            {
                if (rules.Count == 0)
                {
                    return 0;
                }

                var itemId = _dataProvider.Value.GetItemIdByAccountId(accountId);
                var org = GetOrganization(itemId);

                if (org == null)
                {
                    return -1;
                }

                var accountName = _dataProvider.Value.GetAccountNameByAccountId(accountId);

                var account = GetAccount(itemId, accountName);
                if (account == null)
                {
                    return -1;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = org.DefaultDomain,
                };

                var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

                // Rules are applied one by one, each created on the mailbox and then recorded
                // locally. If one throws, the loop stops, while rules already created and
                // associated stay in place.
                foreach (var rule in rules)
                {
                    ExchangeOnlineMailboxRule exchangeOnlineMailboxRule;

                    // IsExchangeGlobalRule chooses the source table. Global rules come from the
                    // on-premises rule store and are converted to the online shape, while the
                    // others are read directly as online rules.
                    if (rule.IsExchangeGlobalRule)
                    {
                        var exchangeMailboxRule = _dataProvider.Value.GetExchangeMailboxRule(rule.MailboxRuleId);
                        exchangeOnlineMailboxRule = ExchangeOnlineMailboxRuleHelper.ConvertExchangeOnPremiseMailboxRuleToEoMailboxRule(exchangeMailboxRule);
                    }
                    else
                    {
                        exchangeOnlineMailboxRule = _dataProvider.Value.GetExchangeOnlineMailboxRule(rule.MailboxRuleId);
                    }

                    // The id the remote side returns for the new rule is what gets stored in the
                    // association, tying the local rule to the mailbox rule.
                    var resultId = exos.CreateMailboxRule(credentials, org.OrganizationId, accountName, exchangeOnlineMailboxRule);

                    if (rule.IsExchangeGlobalRule)
                    {
                        // The global-rule association takes the id as a delegate that returns the
                        // already known resultId, while the online-rule association takes the
                        // value itself.
                        _dataProvider.Value.AssociateExchangeMailboxRule(accountId, rule.MailboxRuleId, () => resultId);
                    }
                    else
                    {
                        _dataProvider.Value.AssociateExchangeOnlineMailboxRule(accountId, rule.MailboxRuleId, resultId);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                // With logErrors false the exception is rethrown without being written to the task
                // log. Either way the finally block still completes the task.
                if (logErrors)
                {
                    throw _taskManager.Value.WriteError(ex);
                }
                else
                {
                    throw ex;
                }
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }
        #endregion
    }
}
