/*
 * Relays Exchange Online operations for one organization: mailbox listing, enabling and disabling
 * mailboxes, out-of-office settings, public folders, mailbox creation and general mailbox data.
 * Each operation looks the organization up by itemId and builds credentials that carry its default
 * domain as the tenant principal name. It then resolves the package's MicrosoftOnlineServices
 * service id, gets a freshly initialized proxy from GetExchangeOnlineServer and calls it. Most
 * operations run inside a task-manager task opened with StartTask and closed in a finally block
 * with CompleteTask; errors are written to the task and rethrown. Listings fetch the whole set
 * from the proxy, then filter, sort and page it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.Common.Filtering;
using TalleRex.CoreEnterpriseServer.Code.Background;
using TalleRex.CoreEsToServerProxy;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.EnterpriseServer
{
    public partial class ExchangeOnlineController : IExchangeOnlineController
    {
        /// <summary>
        /// Dependencies are held as Lazy so each service is created only when its Value is first
        /// read by an operation that needs it.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IEmailSecurityController> _emailSecurityController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IOffice365SyncController> _office365SyncController;
        private readonly Lazy<IBackgroundController> _backgroundController;
        private readonly Lazy<IServerController> _serverController;
        /// <summary>
        /// Not lazy; it is passed directly to ServiceProviderProxy.Init each time a proxy is built.
        /// </summary>
        private readonly ApiEnviromentHelper _apiEnviromentHelper;

        public ExchangeOnlineController(
            Lazy<SecurityContext> securityContext, 
            Lazy<IPackageController> packageController,
            Lazy<IEmailSecurityController> emailSecurityController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<IExchangeServerController> exchangeServerController, 
            Lazy<IOrganizationController> organizationController,
            Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Lazy<ITaskManager> taskManager,
            Lazy<ISystemController> systemController,
            Lazy<IDataProvider> dataProvider, Lazy<IServerController> serverController,
            ApiEnviromentHelper apiEnviromentHelper, Lazy<IOffice365SyncController> office365SyncController, Lazy<IBackgroundController> backgroundController)
        {
            _office365SyncController = office365SyncController;
            _backgroundController = backgroundController;
            _apiEnviromentHelper = apiEnviromentHelper;
            _serverController = serverController;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _packageController = packageController;
            _emailSecurityController = emailSecurityController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _taskManager = taskManager;
            _systemController = systemController;
        }

        /// <summary>
        /// Maps a package id to the id of its MicrosoftOnlineServices service;
        /// GetExchangeOnlineServer takes this service id, not the package id.
        /// </summary>
        public int GetMosServiceId(int packageId)
        {
            return _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
        }

        /// <summary>
        /// Builds a new proxy on every call, initialized with the service's additional settings for
        /// this item. Nothing is cached, so each public operation pays for one settings lookup and
        /// one Init.
        /// </summary>
        public CoreEsToServerProxy.Proxy.MicrosoftOnlineServices GetExchangeOnlineServer(int serviceId, int itemId)
        {
            var exchange = new CoreEsToServerProxy.Proxy.MicrosoftOnlineServices();
            var serviceSettings = _microsoftOnlineServiceUtils.Value.GetMsolServiceAdditionalSettings(serviceId, itemId);
            ServiceProviderProxy.Init(_apiEnviromentHelper, _serverController.Value, exchange, serviceId, serviceSettings);
            return exchange;
        }

        #region Mailboxes

        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity)
        {
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                // A missing organization surfaces as a NullReferenceException with a message
                // rather than a null return.
                if (organization == null) throw new NullReferenceException("Organization not found");

                // Only the tenant principal name is set; user name and password keep their
                // defaults.
                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                return exchange.GetExchangeOnlineMailbox(credentials, identity);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Pipeline: fetch all mailboxes, keep the requested account types, add account info, apply
        /// the column filter, sort, page, then optionally attach user settings and email security
        /// data to the page only. Example: 45 mailboxes after filtering, startRow 20, maximumRows
        /// 10 gives TotalCount 45 and items 21 to 30.
        /// </summary>
        public ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, bool simpleVariant = false)
        {
            // Every StartTask here is paired with CompleteTask in the finally block, so the task
            // is closed on both success and failure.
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GetExchangeOnlineMailboxes");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null) throw new NullReferenceException("Organization not found");


                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                // Started after the proxy is built, so the first timing covers the remote fetch,
                // type filtering and account merging, not the setup.
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();

                // A null accountTypes becomes empty, which means no type filtering.
                accountTypes = accountTypes ?? "";
                // Empty entries are dropped: "1,,3" gives ["1","3"].
                var accountTypesArray = accountTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                var result = exchange.GetExchangeOnlineMailBoxes(credentials);

                if (accountTypesArray.Any())
                {
                    // Types are compared as the integer value of TypeDetails in string form, so
                    // "3" keeps mailboxes whose TypeDetails is 3; names of the enum values do not
                    // match.
                    result = result.Where(mailbox => accountTypesArray.Contains(((int)mailbox.TypeDetails).ToString())).ToArray();
                }

                var mailboxes = AddInfoFromPremisesAccounts(itemId, result).ToList();

                _taskManager.Value.Write($@"Exchange Online Request {stopwatch.ElapsedMilliseconds:N0}ms");
                stopwatch.Restart();

                //Perform server-side sorting and paging here
                var filteredMailBoxes = ReflectionFilter.ApplyFilter(mailboxes, filterColumn, filterValue);
                // Materialized so Count and Skip/Take below work on one sorted list instead of
                // re-running the sort.
                var orderedMailBoxes = SortMailboxes(filteredMailBoxes, sortColumn).ToList();

                // TotalCount is taken after filtering and before paging, so the caller can compute
                // page counts.
                var returnAccounts = new ExchangeOnlineMailboxesPaged
                {
                    TotalCount = orderedMailBoxes.Count,
                    Items = orderedMailBoxes.Skip(startRow).Take(maximumRows).ToList()
                };

                // simpleVariant skips both the user-settings lookup and email security, even if
                // populateEmailSecurity is true.
                if (!simpleVariant)
                {
                    // Only the account ids on the current page are looked up, not the whole
                    // filtered set.
                    var users = _organizationController.Value.GetUsersGeneralSettings(itemId, returnAccounts.Items.Select(i => i.AccountId).ToList());

                    foreach (var item in returnAccounts.Items)
                    {
                        // Mailboxes with no matching account get a null OrganizationUser.
                        item.OrganizationUser = users.FirstOrDefault(u => u.AccountId == item.AccountId);
                    }
                    if (populateEmailSecurity)
                    {
                        // Receives the paged result object itself; its return value is not used.
                        _emailSecurityController.Value.GetExchangeOnlineMailboxesInfo(organization.Id, organization.PackageId, returnAccounts);
                    }
                    stopwatch.Stop();
                    _taskManager.Value.Write($@"Users Info Request {stopwatch.ElapsedMilliseconds:N0}ms");
                }
                else
                {
                    stopwatch.Stop();
                }
                return returnAccounts;
            }
            catch (Exception ex)
            {
                // writeErrorToLog only controls logging; the exception is rethrown either way.
                if (writeErrorToLog)
                {
                    _taskManager.Value.WriteError(ex);
                }
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// With no sort key, orders by Name. Otherwise a trailing " DESC" selects descending order
        /// and the column is matched case-insensitively. Example: "DisplayName DESC" gives isDesc
        /// true, column "displayname", descending by DisplayName. An unknown column falls back to
        /// DisplayName ascending, even when DESC was asked for.
        /// </summary>
        private IEnumerable<ExchangeOnlineMailboxTableItem> SortMailboxes(IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes, string sortColumnWithWay)
        {
            if (string.IsNullOrEmpty(sortColumnWithWay))
            {
                return mailboxes.OrderBy(t => t.Name);
            }

            var result = sortColumnWithWay;
            // EndsWith here is case-sensitive, so "displayname desc" is not seen as descending;
            // the unmatched column then falls to the default order.
            var isDesc = result.EndsWith("DESC");
            if (isDesc)
            {
                // Only " DESC" with a leading space is removed, so "DisplayNameDESC" keeps its
                // suffix, matches no case and gets the default order.
                result = Regex.Replace(result, " DESC$", "");
            }

            var sortColumn = result.ToLower();
            switch (sortColumn)
            {
                case "displayname":
                    return isDesc ? mailboxes.OrderByDescending(t => t.DisplayName) : mailboxes.OrderBy(t => t.DisplayName);
                case "primaryemailaddress":
                    return isDesc ? mailboxes.OrderByDescending(t => t.PrimaryEmailAddress) : mailboxes.OrderBy(t => t.PrimaryEmailAddress);
                case "userprincipalname":
                    return isDesc ? mailboxes.OrderByDescending(t => t.UserPrincipalName) : mailboxes.OrderBy(t => t.UserPrincipalName);
            }
            return mailboxes.OrderBy(t => t.DisplayName);
        }

        /// <summary>
        /// Same fetch, filter and page flow as mailboxes, but without sorting, so items keep the
        /// order the proxy returned them in.
        /// </summary>
        public ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "GetExchangeOnlinePublicFolders");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null) throw new NullReferenceException("Organization not found");

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                var result = exchange.GetExchangeOnlinePublicFolders(credentials);

                //Perform server-side filtering and paging here
                var filteredFolders = ReflectionFilter.ApplyFilter(result, filterColumn, filterValue).ToList();
                // TotalCount counts the filtered folders before paging.
                return new ExchangeOnlinePublicFoldersPaged
                {
                    TotalCount = filteredFolders.Count,
                    Items = filteredFolders.Skip(startRow).Take(maximumRows).ToList()
                };

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The identity is recorded as a task parameter, so the task log shows which mailbox was
        /// changed. Errors are written to the task and rethrown.
        /// </summary>
        public void EnableMailbox(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "ENABLE_MAILBOX", itemId, new BackgroundTaskParameter("identity", identity));
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null) throw new NullReferenceException("Organization not found");

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                exchange.EnableMailbox(credentials, identity);

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Mirror of EnableMailbox with the disable call and its own task name.
        /// </summary>
        public void DisableMailbox(int itemId, string identity)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "DISABLE_MAILBOX", itemId, new BackgroundTaskParameter("identity", identity));
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null) throw new NullReferenceException("Organization not found");

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                exchange.DisableMailbox(credentials, identity);

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion

        #region Bulk Actions
        /// <summary>
        /// Runs sequentially, each identity in its own task. The first failure throws out of the
        /// loop; identities already processed stay enabled and later ones are not attempted. A null
        /// list throws when enumerated.
        /// </summary>
        public void EnableMailboxes(int itemId, List<string> identities)
        {
            foreach (var identity in identities)
            {
                EnableMailbox(itemId, identity);
            }
        }

        /// <summary>
        /// Same sequencing as EnableMailboxes: stops at the first failure and leaves earlier
        /// mailboxes disabled.
        /// </summary>
        public void DisableMailboxes(int itemId, List<string> identities)
        {
            foreach (var identity in identities)
            {
                DisableMailbox(itemId, identity);
            }
        }

        #endregion

        #region Out of Office


        /// <summary>
        /// Read-only and not wrapped in a task, so failures propagate without being written to the
        /// task log.
        /// </summary>
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null) throw new NullReferenceException("Organization not found");

            var credentials = new ExchangeOnlineCredentials
            {
                TenantPrincipalName = organization.DefaultDomain
            };

            var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

            return exchange.GetMailboxOofSettings(credentials, identity);
        }

        /// <summary>
        /// Writes the settings object through unchanged; task tracking and rethrow match
        /// EnableMailbox.
        /// </summary>
        public void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings)
        {
            _taskManager.Value.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_OUT_OF_OFFICE_SETTINGS", itemId, new BackgroundTaskParameter("identity", identity));
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null) throw new NullReferenceException("Organization not found");

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                exchange.SetMailboxOofSettings(credentials, identity, settings);

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion Out of office

        /// <summary>
        /// Reports problems through the returned ResultObject instead of throwing. The account id
        /// is checked before the organization, so an unknown mailbox name fails without an
        /// organization lookup.
        /// </summary>
        public ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("EXCHANGE_ONLINE", "CreateExchangeOnlineMailbox", itemId);
            try
            {
                var accountId = GetAccountIdByEoIdentity(itemId, mailboxName);
                // A non-positive id is treated as account not found.
                if (accountId <= 0)
                {
                    result.AddError("", new Exception($"Account {mailboxName} was not found"));
                    return result;
                }
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var credentials = new ExchangeOnlineCredentials
                {
                    TenantPrincipalName = organization.DefaultDomain
                };

                var exchange = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);

                // The task's result object is replaced by the one the proxy returns; later errors
                // are added to this object, and it is what CompleteResultTask and the caller
                // receive.
                result = exchange.CreateMailbox(credentials, mailboxName, password, generalInfo);

                if (result.IsSuccess)
                {
                    // Follow-up runs only if the proxy reported success and the O365 user is
                    // available. Then synchronization is enabled; on success three account flags
                    // are stored and automatic rules are applied, and on failure the sync error
                    // codes are copied into the result.
                    if (_microsoftOnlineServicesController.Value.CheckO365UserAvailability(itemId, mailboxName))
                    {
                        var okSync = _office365SyncController.Value.SetUserSynchronizationWithO365(itemId, accountId, true, false, false);
                        if (okSync.IsSuccess)
                        {
                            _dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                            _dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                            _dataProvider.Value.UpdateExchangeAccountO365Status(accountId, false);
                            SetupAutomaticMailboxRules(itemId, accountId);
                        }
                        else
                        {
                            result.ErrorCodes.AddRange(okSync.ErrorCodes);
                        }
                    }
                    else
                    {
                        result.AddError("", new Exception("O365 user not found"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the proxy or the data calls, is captured under
                // EO_CREATE_MAILBOX rather than rethrown.
                result.AddError("EO_CREATE_MAILBOX", ex);
            }
            finally
            {
                // A failing result is handed to CompleteResultTask so its errors are recorded;
                // success uses the parameterless overload.
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Associates each rule flagged AddToNewMailboxesAutomatically with the account, trying up
        /// to 3 times per rule. Each failed attempt is followed by a 5000 ms sleep, the last one
        /// included, so a rule that keeps failing blocks this thread for 15 seconds. Errors never
        /// leave this method; the outer catch also covers failure to load the rules.
        /// </summary>
        public void SetupAutomaticMailboxRules(int itemId, int accountId)
        {
            try
            {
                var newMailboxRulesIds = GetExchangeOnlineMailboxRules(itemId).Where(x => x.AddToNewMailboxesAutomatically);
                foreach (var newMailboxRule in newMailboxRulesIds)
                {
                    var attempts = 3;
                    var sleep = 5000;
                    for (var i = 0; i < attempts; i++)
                    {
                        var error = false;
                        // True only on the third attempt (i = 2). It is passed to
                        // AssociateExchangeOnlineMailboxRules, and only on that attempt is the
                        // error written to the task.
                        var lastAttempt = i + 1 == attempts;
                        try
                        {
                            AssociateExchangeOnlineMailboxRules(accountId, new List<ExchangeOnlineAssociateMailboxRuleModel>()
                            {
                                new ExchangeOnlineAssociateMailboxRuleModel()
                                {
                                    MailboxRuleId = newMailboxRule.MailboxRuleID,
                                    IsExchangeGlobalRule = newMailboxRule.IsExchangeGlobalRule
                                }
                            }, lastAttempt);
                        }
                        catch (Exception ex)
                        {
                            if(lastAttempt)
                                _taskManager.Value.WriteError(ex);
                            error = true;
                            Thread.Sleep(sleep);
                        }

                        // A successful attempt ends the retries for this rule and moves on to the
                        // next one.
                        if (!error)
                            break;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
        }

        /// <summary>
        /// Not wrapped in a task; a missing organization throws instead of returning a result
        /// object.
        /// </summary>
        public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null) throw new NullReferenceException("Organization not found");

            // User name and password are set explicitly to empty strings; only the tenant
            // principal name carries a value.
            var credentials = new ExchangeOnlineCredentials
            {
                UserName = "",
                Password = "",
                TenantPrincipalName = organization.DefaultDomain
            };

            // Despite its name, packageId holds the service id from GetMosServiceId, which is what
            // GetExchangeOnlineServer expects.
            var packageId = GetMosServiceId(organization.PackageId);
            var exchange = GetExchangeOnlineServer(packageId, itemId);

            return exchange.GetMailboxGeneralInformation(credentials, mailboxName);
        }
    }
}
