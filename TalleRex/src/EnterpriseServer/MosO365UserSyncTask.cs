/*
 * Scheduled task that syncs Office 365 and Azure data for the organizations the task's effective
 * user can reach, then mails the collected result messages to that user. DoWork reads its switches
 * from the top background task, keeps only packages whose owner is active, and asks
 * CollectOrganizations for the organizations that have a tenant and allowed delegate access. It
 * then runs the enabled phases one after another. All but the role and domain phases run on
 * sub-threads in batches capped by a system setting. Every phase appends its info messages to
 * _resultInfo under _lockObject, and SendMailNotification turns that list into the final letter.
 */
using TalleRex.Core.Common.EnterpriseServer;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Each sync phase is a small method that forwards one organization item id to a controller and
    /// stores the returned info messages, so most changes to what gets synced belong in those
    /// controllers.
    /// </summary>
    public class MosO365UserSyncTask : SchedulerTask
    {
        /// <summary>
        /// Loaded once at the start of DoWork from the top task's effective user, and passed to the
        /// license sync as the acting user.
        /// </summary>
        private UserInfoInternal _taskEffectiveUser;
        /// <summary>
        /// The default of 10 is replaced in DoWork before any phase starts. A setting of 0 or less
        /// still works: the batch check `Count &gt;= cap` is then true after every add, so threads
        /// run one at a time.
        /// </summary>
        private int _maxThreadsNumber = 10;
        /// <summary>
        /// Left false when AAD_USER_SYNC_PRIORITY is missing or not a valid boolean, and handed
        /// unchanged to the attribute sync.
        /// </summary>
        private bool _aadUserSyncPriorityParameter;
        /// <summary>
        /// 0 means no filter, and it is also what a missing or non-numeric ORGANIZATION_ITEM_ID
        /// leaves behind. Any other value restricts CollectOrganizations to that single
        /// organization id.
        /// </summary>
        private int _singleOrgItemId;

        /// <summary>
        /// Written by many sub-threads at once, so every access goes through _lockObject.
        /// </summary>
        private readonly List<string> _resultInfo = new List<string>();

        private readonly object _lockObject = new object();
        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is only created on its first .Value access,
        /// which may happen on a sub-thread.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IOffice365LicensesController> _office365LicensesController;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IOffice365SyncController> _office365SyncController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;

        public MosO365UserSyncTask(
            Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<ISystemController> systemController,
            Lazy<IPackageController> packageController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<IOffice365LicensesController> office365LicensesController,
            Lazy<IOffice365SyncController> office365SyncController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper)
        {
            _securityContext = securityContext;
            _userController = userController;
            _systemController = systemController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _office365LicensesController = office365LicensesController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _office365SyncController = office365SyncController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        /// <summary>
        /// Phases call this from parallel sub-threads, and List&lt;T&gt; is not thread-safe, so the
        /// append is serialised. A null messages list makes AddRange throw, and that exception ends
        /// up in the catch block of RunActionsMultithreaded.
        /// </summary>
        private void UpdateResultInfo(List<string> messages)
        {
            lock (_lockObject)
            {
                _resultInfo.AddRange(messages);
            }
        }

        /// <summary>
        /// Runs the phases in a fixed order. Each multithreaded phase blocks until its last batch
        /// ends, so no two phases ever overlap.
        /// </summary>
        public override void DoWork()
        {
            BackgroundTask topTask = _taskManager.Value.TopTask;

            _taskEffectiveUser = _userController.Value.GetUser(topTask.EffectiveUserId);

            bool deleteUnmatchedUsers;
            // The two delete switches default to false, because TryParse yields false for a
            // missing or unparseable value. Deletion therefore only happens when "true" is given
            // explicitly.
            bool.TryParse((string)topTask.GetParamValue("DELETE_UNMATCHED_USERS"), out deleteUnmatchedUsers);

            bool deleteUnmatchedGroups;
            bool.TryParse((string)topTask.GetParamValue("DELETE_UNMATCHED_GROUPS"), out deleteUnmatchedGroups);

            // Unlike the delete switches, every sync switch defaults to true when the parameter is
            // absent or invalid, so a phase is skipped only when "false" is given explicitly.
            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_USERS"), out var syncUsersParameter))
            {
                syncUsersParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_GROUPS"), out var syncGroupsParameter))
            {
                syncGroupsParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_LICENSES"), out var syncLicensesParameter))
            {
                syncLicensesParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_USERS_ATTRIBUTES_AND_ROLES"),
                    out var syncUsersAttributesAndRolesParameter))
            {
                syncUsersAttributesAndRolesParameter = true;
            }

            bool.TryParse((string)topTask.GetParamValue("AAD_USER_SYNC_PRIORITY"), out _aadUserSyncPriorityParameter);
            int.TryParse((string)topTask.GetParamValue("ORGANIZATION_ITEM_ID"), out _singleOrgItemId);

            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_EMAIL_ADDRESSES"),
                    out var syncEmailAddressesParameter))
            {
                syncEmailAddressesParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_DOMAINS"), out var syncDomainsParameter))
            {
                syncDomainsParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("FIX_SUBSCRIPTIONS_QUANTITY"),
                    out var fixSubscriptionsQuantityParameter))
            {
                fixSubscriptionsQuantityParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("CHECK_AZURE_ADMIN_CREDENTIALS"),
                    out var checkAzureAdminCredentialsParameter))
            {
                checkAzureAdminCredentialsParameter = true;
            }

            if (!bool.TryParse((string)topTask.GetParamValue("SYNC_AZURE_BUDGETS"), out var syncAzureBudgetsParameter))
            {
                syncAzureBudgetsParameter = true;
            }

            // Read here, before any thread is created, so every batch in every phase uses the same
            // cap.
            _maxThreadsNumber = _systemController.Value.GetSystemSettings("MultithreadingSettings")
                .GetInt("MaxThreadsNumber");
            // Looks up each package's owner, logs a line for every package of a non-active
            // customer, and drops that package before organizations are collected.
            var packages = _packageController.Value.GetMyPackages(topTask.EffectiveUserId)
                .Where(p =>
                {
                    var temp = _userController.Value.GetUser(p.UserId);
                    if (temp.Status != UserStatus.Active)
                    {
                        _taskManager.Value.Write($"Customer {temp.Username} is not Active, space {p.PackageName} is missed");
                    }
                    return temp.Status == UserStatus.Active;
                }).ToList();

            // A single counter shared by all phases. StartThreadsAndWait raises it when a thread
            // starts, and each sub-thread lowers it in its finally block.
            var lockingOperations = new LockingOperations();

            // The running task's guid sits in a thread-local named slot. It is captured here so
            // every sub-thread can set the same value in its own slot.
            var taskGuid = (Guid?)Thread.GetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"));

            var orgIds = CollectOrganizations(packages);
            var runningTime = new List<string>();

            // Progress advances to fixed checkpoints after each enabled phase (2, 9, 26, 42, 47,
            // 70, 80, 88, 99, 100), whichever phases are skipped. The subscription and credential
            // phases both set 99.
            _taskManager.Value.IndicatorMaximum = 100;

            if (syncUsersParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds, itemId =>
                {
                    SyncOrganizationO365Users(itemId, deleteUnmatchedUsers);
                });

                stopWatch.Stop();
                runningTime.Add($"time spent {nameof(SyncOrganizationO365Users)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 2;
            }

            if (syncGroupsParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds, itemId =>
                {
                    SyncOrganizationO365Groups(itemId, deleteUnmatchedGroups);
                });


                stopWatch.Stop();
                runningTime.Add($"time spent {nameof(SyncOrganizationO365Groups)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 9;
            }

            if (syncLicensesParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds,
                    SyncOrganizationO365UsersLicenses);

                stopWatch.Stop();
                runningTime.Add($"time spent {nameof(SyncOrganizationO365UsersLicenses)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 26;
            }

            // This flag drives two phases: roles run one organization at a time on this thread,
            // then attributes run multithreaded.
            if (syncUsersAttributesAndRolesParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                // Runs one organization at a time, not through RunActionsMultithreaded.
                SyncAzureRoles(orgIds);

                stopWatch.Stop();
                runningTime.Add($"time spent {nameof(SyncAzureRoles)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 42;
            }

            if (syncUsersAttributesAndRolesParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds, SyncAzureAttributes);

                stopWatch.Stop();
                runningTime.Add($"time spent {nameof(SyncAzureAttributes)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 47;
            }

            // The email-address flag also enables the distribution list sync. The two run back to
            // back, each with its own timing entry.
            if (syncEmailAddressesParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds,
                    SynchronizeMailboxEmailAddresses);

                stopWatch.Stop();
                runningTime.Add(
                    $"time spent {nameof(SynchronizeMailboxEmailAddresses)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 70;

                stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds,
                    SynchronizeDistributionLists);

                stopWatch.Stop();
                runningTime.Add(
                    $"time spent {nameof(SynchronizeDistributionLists)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 80;
            }

            if (syncDomainsParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                // Runs one organization at a time, like the role sync.
                SynchronizeDomains(orgIds);

                stopWatch.Stop();
                runningTime.Add($"time spent {nameof(SynchronizeDomains)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 88;
            }

            if (fixSubscriptionsQuantityParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds,
                    FixO365SubscriptionsQuantity);

                stopWatch.Stop();
                runningTime.Add(
                    $"time spent {nameof(FixO365SubscriptionsQuantity)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 99;
            }

            if (checkAzureAdminCredentialsParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds, CheckAzureAdminCredentials);

                stopWatch.Stop();
                runningTime.Add(
                    $"time spent {nameof(CheckAzureAdminCredentials)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 99;
            }

            if (syncAzureBudgetsParameter)
            {
                var stopWatch = Stopwatch.StartNew();

                RunActionsMultithreaded(taskGuid, lockingOperations, orgIds, SyncAzureBudget);

                stopWatch.Stop();
                runningTime.Add(
                    $"time spent {nameof(SyncAzureBudget)} = {stopWatch.ElapsedMilliseconds:N0}ms");
                _taskManager.Value.IndicatorCurrent = 100;
            }

            // Timings are logged only after all phases finish, in phase order.
            foreach (var t in runningTime)
            {
                _taskManager.Value.Write(t);
            }

            // Reads the shared list under the same lock the workers use. The letter is sent even
            // when no phase added a message.
            lock (_lockObject)
            {
                SendMailNotification(_resultInfo);
            }
        }

        /// <summary>
        /// Builds the "AADSyncTaskLetter" template for the effective user, choosing the HTML or
        /// text body from the user's HtmlMail preference, and fills it with the user and the
        /// messages. The template is evaluated before the address check, so an empty address still
        /// costs that work and then silently sends nothing.
        /// </summary>
        private void SendMailNotification(List<string> resultInfo)
        {
            var user = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);

            var isHtml = user.HtmlMail;
            var template =
                _userController.Value.GetMailTemplate(user.UserId, "AADSyncTaskLetter");

            var from = template.From;
            var bcc = template.CC;
            var subject = template.Subject;
            var priority = template.Priority;

            var body = isHtml ? template.HtmlBody : template.TextBody;
            var hashtable = new InfoMessagesLetter
            {
                User = user, InfoMessages = resultInfo
            }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, hashtable);

            var to = user.Email;
            if (string.IsNullOrEmpty(to))
            {
                return;
            }

            Array.ForEach(to.Split(';').Select(m => m.Trim()).ToArray(), t =>
            {
                _taskManager.Value.WriteParameter("to", t);
                _taskManager.Value.WriteParameter("subject", subject);

                _mailHelper.Value.SendMessage(from, t, bcc, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
            });
        }

        /// <summary>
        /// Walks every organization of every kept package and returns only the ids the phases may
        /// touch. Organizations without O365 settings or a tenant id are skipped silently; those
        /// whose delegate access check fails are skipped with a warning.
        /// </summary>
        private List<int> CollectOrganizations(List<PackageInfo> packages)
        {
            _taskManager.Value.Write("Start collecting organizations");

            var organizationIds = new List<int>();

            foreach (var package in packages)
            {
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);

                foreach (var organization in organizations)
                {
                    // With _singleOrgItemId 0, every organization passes. With 42, only the
                    // organization whose Id is 42 passes.
                    if (!(_singleOrgItemId == 0 || organization.Id == _singleOrgItemId))
                    {
                        continue;
                    }

                    var orgSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                    if (orgSettings == null || orgSettings.TenantId == null)
                    {
                        continue;
                    }

                    var result = _microsoftOnlineServicesController.Value.IsAllowedDelegateAccessForCustomer(organization.Id, orgSettings.TenantId.Value);
                    // A false Value skips the organization. Error codes are written only when the
                    // check itself failed (IsSuccess false), not when it succeeded and answered
                    // no.
                    if (!result.Value)
                    {
                        _taskManager.Value.WriteWarning($"Delegate Access For Customer '{organization.Name}' is not allowed.");
                        if (!result.IsSuccess)
                        {
                            foreach (var errorCode in result.ErrorCodes)
                            {
                                _taskManager.Value.WriteError(errorCode);
                            }
                        }

                        continue;
                    }

                    _taskManager.Value.Write($"Delegate Access For O365 Customer '{organization.Name}' is allowed.");

                    // An organization reached through two packages would be added twice, since the
                    // list is not deduplicated.
                    organizationIds.Add(organization.Id);
                }
            }

            _taskManager.Value.Write($"{organizationIds.Count} organizations are collected for processing");
            return organizationIds;
        }

        /// <summary>
        /// Creates one sub-thread per organization and starts them in batches, waiting for each
        /// batch to finish before building the next. For example, 25 organizations with a cap of 10
        /// run as batches of 10, 10 and 5. The call returns only after the last batch has finished.
        /// </summary>
        private void RunActionsMultithreaded(Guid? taskGuid, LockingOperations lockingOperations,
            List<int> organizationIds, Action<int> action)
        {
            var tasks = new List<Thread>();
            foreach (var organizationId in organizationIds)
            {
                // The foreach variable is a fresh variable on each iteration, so each lambda keeps
                // its own organization id rather than the last one.
                var task = _taskManager.Value.CreateSubThread(taskGuid, () =>
                {
                    try
                    {
                        if (taskGuid.HasValue)
                        {
                            // Thread-local slots are not inherited by new threads, so the task
                            // guid is copied into this sub-thread's slot before the action runs.
                            Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), taskGuid.Value);
                        }

                        action.Invoke(organizationId);
                    }
                    catch (Exception exception)
                    {
                        // Failures are logged and not rethrown, so one failing organization does
                        // not stop the others in its batch or later phases.
                        _taskManager.Value.WriteError(exception, "Scheduler error (RunBackgroundTask)");
                    }
                    finally
                    {
                        // Balances the AddThread done before Start, so the wait loop can see the
                        // counter drop back to zero.
                        lockingOperations.RemoveThread();
                    }
                });

                tasks.Add(task);

                if (tasks.Count >= _maxThreadsNumber)
                {
                    StartThreadsAndWait(lockingOperations, tasks);

                    tasks.Clear();
                }
            }

            if (tasks.Any())
            {
                StartThreadsAndWait(lockingOperations, tasks);

                if (taskGuid != null)
                {
                    _taskManager.Value.DeleteSubThreads(taskGuid.Value);
                }

                tasks.Clear();
            }
        }

        /// <summary>
        /// Registers each thread in the counter just before starting it. If Start throws, that
        /// registration is undone and the exception propagates, and the rest of the batch is never
        /// started. Waiting polls once a second until the counter is zero and no thread is alive,
        /// so every batch takes at least one second. With a null counter, only liveness is checked.
        /// </summary>
        private static void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
        {
            foreach (var task in tasks)
            {
                try
                {
                    lockingOperations?.AddThread();

                    task.Start();
                }
                catch (Exception)
                {
                    lockingOperations?.RemoveThread();
                    throw;
                }
            }

            while (true)
            {
                Thread.Sleep(1000);

                if (lockingOperations != null && lockingOperations.ThreadsCount > 0)
                {
                    continue;
                }

                if (!tasks.Any(t => t.IsAlive))
                {
                    break;
                }
            }
        }

        private void SyncOrganizationO365UsersLicenses(int itemId)
        {
            // The partner type is taken from the security context's effective user, not from
            // _taskEffectiveUser.
            var policyParameters = new AzurePolicyParameters(_securityContext.Value.User.EffectiveUserId, _userController.Value);
            // Only Tier1 partners get the quota repair, and it runs before the license sync of the
            // same organization.
            if (policyParameters.PartnerType == CloudSolutionPartnerType.Tier1)
            {
                _office365LicensesController.Value.RepairPossibleInconsistentOfFullQuota(itemId);
            }

            // Passes the effective user loaded in DoWork, null and false to the license
            // controller, and keeps only the info messages.
            var result = _office365LicensesController.Value.SyncUsersO365Licenses(itemId, _taskEffectiveUser, null, false);
            UpdateResultInfo(result.InfoMessages);
        }

        /// <summary>
        /// Delegates the whole user sync, including optional deletion of unmatched users, to one
        /// controller call per organization.
        /// </summary>
        public void SyncOrganizationO365Users(int itemId, bool deleteUnmatchedUsers)
        {
            var result = _microsoftOnlineServicesController.Value.SynchronizeO365Users(itemId, deleteUnmatchedUsers);

            UpdateResultInfo(result.InfoMessages);
        }

        public void SyncOrganizationO365Groups(int itemId, bool deleteUnmatchedGroups)
        {
            // Only distribution lists flagged as O365 accounts are synced, and messages are stored
            // after each group rather than once per organization.
            var o365Groups = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.DistributionList)
                .Where(g => g.IsO365Account);
            foreach (var o365Group in o365Groups)
            {
                var result = _microsoftOnlineServicesController.Value.SyncGroupWithO365(itemId, o365Group.AccountId, new List<ExchangeAccount>(), true);
                UpdateResultInfo(result.InfoMessages);
            }

            // Deletion runs after all groups of the organization have been synced, and only when
            // DELETE_UNMATCHED_GROUPS was "true".
            if (deleteUnmatchedGroups)
            {
                _microsoftOnlineServicesController.Value.DeleteUnmatchedO365Groups(itemId);
            }
        }

        private void SyncAzureAttributes(int itemId)
        {
            var result = _microsoftOnlineServicesController.Value.SynchronizeAzureUsersAttributes(itemId, _aadUserSyncPriorityParameter);
            UpdateResultInfo(result.InfoMessages);
        }

        /// <summary>
        /// Processes the given ids in order on the calling thread, one controller call each.
        /// </summary>
        private void SyncAzureRoles(IEnumerable<int> itemIds)
        {
            foreach (var itemId in itemIds)
            {
                var result = _microsoftOnlineServicesController.Value.SynchronizeAzureUsersRoles(itemId);
                UpdateResultInfo(result.InfoMessages);
            }
        }

        /// <summary>
        /// Each of the following per-organization phases is a single controller call whose info
        /// messages go into the shared result list.
        /// </summary>
        private void SynchronizeMailboxEmailAddresses(int itemId)
        {
            var result = _office365SyncController.Value.SynchronizeO365MailboxEmailAddressesForShedulerTask(itemId);
            UpdateResultInfo(result.InfoMessages);
        }

        private void SynchronizeDistributionLists(int itemId)
        {
            var result = _office365SyncController.Value.SynchronizeO365DistributionListsForShedulerTask(itemId);
            UpdateResultInfo(result.InfoMessages);
        }

        private void SynchronizeDomains(IEnumerable<int> itemIds)
        {
            foreach (var itemId in itemIds)
            {
                // The second argument is passed as null for every organization.
                var result = _office365SyncController.Value.SyncDomainsWithAAD(itemId, null);
                UpdateResultInfo(result.InfoMessages);
            }
        }

        private void FixO365SubscriptionsQuantity(int itemId)
        {
            var result = _office365SyncController.Value.FixO365SubscriptionsQuantity(itemId);
            UpdateResultInfo(result.InfoMessages);
        }

        private void SyncAzureBudget(int itemId)
        {
            var result = _azureSubscriptionsController.Value.SyncAzureCustomerBudget(itemId);
            UpdateResultInfo(result.InfoMessages);
        }

        /// <summary>
        /// Retries the credential check up to four times. Success ends the loop without a message.
        /// An error containing "Authentication Error" is reported at once. Other errors lead to a 5
        /// s sleep and a retry: calls 1 to 3 sleep, and call 4 (i = 4 &gt; 3) reports the first
        /// error code. When no error code is present, the loop ends after the fourth sleep without
        /// a report.
        /// </summary>
        private void CheckAzureAdminCredentials(int itemId)
        {
            try
            {
                var org = _organizationController.Value.GetOrganization(itemId, false);

                var i = 0;
                do
                {
                    i++;
                    var result = _microsoftOnlineServicesController.Value.CheckAdminCredentials(itemId);

                    if (result.IsSuccess)
                    {
                        break;
                    }

                    var message = result.ErrorCodes.FirstOrDefault();

                    // A null first error code never triggers a report, even after the last
                    // attempt.
                    if (message != null &&
                        (message.Contains("Authentication Error") ||
                         i > 3))
                    {
                        UpdateResultInfo(new List<string>
                        {
                            $"{org.Name}. Azure Partner Admin credentials is not valid. {message}"
                        });
                        break;
                    }
                    Thread.Sleep(5000);
                } while (i <= 3);
            }
            catch (Exception ex)
            {
                var org = _organizationController.Value.GetOrganization(itemId, false);
                UpdateResultInfo(new List<string>
                {
                    $"{org.Name}. Checking Azure Partner Admin credentials was failed. {ex.Message}"
                });
            }
        }
    }
}
