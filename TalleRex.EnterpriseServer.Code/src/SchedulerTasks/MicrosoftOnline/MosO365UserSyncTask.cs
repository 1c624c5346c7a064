/*
 * Runs a scheduled synchronization between hosted organizations and their Microsoft 365 tenants:
 * users, groups, licenses, roles, attributes, email addresses, domains, subscription quantities,
 * Azure budgets, administrative units and orphan cleanup. DoWorkAsync reads the task parameters,
 * builds the list of organizations that pass the GDAP gate, then runs each enabled stage over that
 * list, using TaskManagerForMultiActions when there is more than one organization and a direct
 * call when there is exactly one. Worker methods push their info messages into a shared collection
 * under a static lock, and organizations rejected for a GDAP gap are tracked separately so that
 * their auto-renew can still be disabled. After all stages, timing lines are written to the task
 * log and, if any info messages were gathered, one notification letter is mailed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using NodaTime;
using static TalleRex.Base.Common.Utils;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline;

public class MosO365UserSyncTask : SchedulerTask
{
    /// <summary>
    /// Info messages from every stage and every worker thread, gathered for the notification
    /// letter; writes go through UpdateResultInfo so each batch stays contiguous.
    /// </summary>
    private readonly BlockingCollection<string> _resultInfo = new();
    /// <summary>
    /// Organizations rejected by CheckOrganizationAllowForSync that still have a recorded TenantId;
    /// filled concurrently and may hold duplicates, so readers apply Distinct or Union.
    /// </summary>
    private readonly ConcurrentBag<int> _gdapSkippedOrgIds = new();
    private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<IOffice365LicensesController> _office365LicensesController;
    private readonly Defer<IOffice365SyncController> _office365SyncController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly SecurityContext _securityContext;
    private readonly ISystemController _systemController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly IClock _clock;
    /// <summary>
    /// Run-wide flags below are set once in DoWorkAsync before any stage starts, then only read by
    /// worker methods, which can be running on several threads.
    /// </summary>
    private bool _aadUserSyncPriorityParameter;
    /// <summary>
    /// Zero or less means "process every organization found through the effective user's packages";
    /// a positive value restricts the run to that one organization item.
    /// </summary>
    private int _singleOrgItemId;
    private bool _isAttributeSyncTestMode = true;
    private UserInfoInternal _taskEffectiveUser;

    public MosO365UserSyncTask(
        SecurityContext securityContext, Defer<IUserController> userController, ISystemController systemController,
        Defer<IPackageController> packageController, Defer<IExchangeServerController> exchangeServerController,
        Defer<IOrganizationController> organizationController,
        Defer<IAzureSubscriptionsController> azureSubscriptionsController,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        Defer<IOffice365LicensesController> office365LicensesController,
        Defer<IOffice365SyncController> office365SyncController,
        ITaskManager taskManager,
        Defer<IMailHelper> mailHelper,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        IClock clock,
        IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils
    )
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
        _exchangeOnlineController = exchangeOnlineController;
        _clock = clock;
    }

    /// <summary>
    /// Takes the static lock so that messages from one call are not interleaved with another
    /// thread's batch, even though the collection itself accepts concurrent adds.
    /// </summary>
    private void UpdateResultInfo(List<string> messages)
    {
        lock (LockObject)
        {
            foreach (var message in messages)
                _resultInfo.Add(message);
        }
    }

    /// <summary>
    /// Entry point of the scheduled task. Parameters are read first, then the organization list is
    /// fixed, then stages run strictly in the order written, each one timed and each one advancing
    /// the progress indicator on a 0 to 100 scale.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        // Awaits an already-completed task, so execution continues synchronously on the calling
        // thread.
        await Task.CompletedTask;

        var topTask = _taskManager.TopTask;
        // Stored for the license stage, which passes this user to SyncUsersO365Licenses.
        _taskEffectiveUser = _userController.Value.GetUser(topTask.EffectiveUserId);

        // These flags default to false: TryParse writes false to the out variable whenever the
        // parameter is missing or not a valid boolean.
        _ = bool.TryParse((string)topTask.GetParamValue("DELETE_UNMATCHED_USERS"), out var deleteUnmatchedUsers);
        _ = bool.TryParse((string)topTask.GetParamValue("DELETE_UNMATCHED_GROUPS"), out var deleteUnmatchedGroups);
        _ = bool.TryParse((string)topTask.GetParamValue("GROUP_AD_MASTER_SYNC_MODE"), out var groupAdMasterSyncMode);
        _ = bool.TryParse((string)topTask.GetParamValue("AAD_USER_SYNC_PRIORITY"), out _aadUserSyncPriorityParameter);
        // As with the lines above, a missing or unparsable ATTRIBUTE_TEST_MODE leaves the field
        // false, because TryParse assigns false on failure.
        _ = bool.TryParse((string)topTask.GetParamValue("ATTRIBUTE_TEST_MODE"), out _isAttributeSyncTestMode);

        // Records the effective test-mode value in the task log so that each run shows whether
        // attribute sync ran in test mode.
        _taskManager.WriteParameter("IsAttributeSyncTestMode", _isAttributeSyncTestMode);

        // A missing or non-numeric value makes TryParse store 0, which selects the all-packages
        // branch below.
        _ = int.TryParse((string)topTask.GetParamValue("ORGANIZATION_ITEM_ID"), CultureInfo.InvariantCulture, out _singleOrgItemId);

        // Unlike the flags above, these stage switches default to true when the parameter is
        // absent or unparsable, so a task without parameters runs every stage except
        // administrative units and orphan removal.
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_USERS"), out var syncUsers))
            syncUsers = true;
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_GROUPS"), out var syncGroups))
            syncGroups = true;
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_LICENSES"), out var syncLicenses))
            syncLicenses = true;
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_USERS_ATTRIBUTES_AND_ROLES"), out var syncAttributesAndRoles))
            syncAttributesAndRoles = true;
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_EMAIL_ADDRESSES"), out var syncEmaiAddresses))
            syncEmaiAddresses = true;
        // Only consulted when email address sync runs; otherwise it stays false and is never
        // parsed.
        var syncUnmatchedPrimaryEmails = false;
        if (syncEmaiAddresses)
            _ = bool.TryParse((string)topTask.GetParamValue("SYNC_UNMATCHED_PRIMARY_EMAILS"), out syncUnmatchedPrimaryEmails);
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_DOMAINS"), out var syncDomains))
            syncDomains = true;
        if (!bool.TryParse((string)topTask.GetParamValue("FIX_SUBSCRIPTIONS_QUANTITY"), out var fixSubscriptionQuantities))
            fixSubscriptionQuantities = true;
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_AZURE_BUDGETS"), out var syncAzureBudgets))
            syncAzureBudgets = true;
        // Opt-in stages: a missing or unparsable value keeps them off.
        if (!bool.TryParse((string)topTask.GetParamValue("SYNC_ADMINISTRTIVE_UNITS"), out var syncAdministrativeUnits))
            syncAdministrativeUnits = false;
        if (!bool.TryParse((string)topTask.GetParamValue("REMOVE_ORPHANED_DLISTS"), out var removeOrphanedDListsAndGroups))
            removeOrphanedDListsAndGroups = false;

        // May be null or empty, in which case SendMailNotification falls back to the package
        // owner's address.
        var emailAddressForNotify = (string)topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY");

        var organizationIds = new List<int>();
        // Single-organization mode still applies the GDAP gate; if the organization is rejected
        // the list stays empty and every stage below does nothing for it. An empty name is passed,
        // so the gate's warnings show no organization name.
        if (_singleOrgItemId > 0)
        {
            if (CheckOrganizationAllowForSync(_singleOrgItemId, string.Empty))
                organizationIds.Add(_singleOrgItemId);
        }
        else
        {
            // Packages whose owner is not Active are dropped with a log line; owner status is
            // looked up once per package.
            var packages = _packageController.Value.GetMyPackages(topTask.EffectiveUserId)
                .Where(p =>
                {
                    var owner = _userController.Value.GetUser(p.UserId);
                    if (owner.Status != UserStatus.Active)
                        _taskManager.Write("Customer " + owner.Username + " is not Active, space " + p.PackageName + " is missed");
                    return owner.Status == UserStatus.Active;
                })
                .ToList();
            organizationIds = CollectOrganizations(packages);
        }

        var timeMessagesList = new List<string>();

        // Each stage below sets IndicatorCurrent to a fixed milestone (2, 9, 26, 42 and so on up
        // to 100) against this maximum, so the indicator only reaches 100 when orphan removal
        // runs.
        _taskManager.IndicatorMaximum = 100;

        // The same helper instance is reused for every stage's multithreaded run.
        var taskManagerForMultiActions = new TaskManagerForMultiActions(_taskManager, _systemController);

        // sync the tenant on-premise sync setting of the organizations
        if (organizationIds.Count > 1)
            taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SyncOrganizationO365Setting);
        else if (organizationIds.Count > 0)
            SyncOrganizationO365Setting(organizationIds[0]);

        // Every stage follows one pattern: more than one organization uses
        // RunActionsMultithreaded, exactly one is called directly on this thread, and none skips
        // the work while still logging a timing line.
        if (syncUsers)
        {
            var userTimer = Stopwatch.StartNew();
            var userTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, (itemId) => SyncOrganizationO365Users(itemId, deleteUnmatchedUsers));
            else if (organizationIds.Count > 0)
                SyncOrganizationO365Users(organizationIds[0], deleteUnmatchedUsers);
            userTimer.Stop();
            // Timing lines are collected in a local list and written to the log only after all
            // stages finish.
            LogTimeSpentInfo(timeMessagesList, userTimer, userTimerStart, "SyncOrganizationO365Users");
            _taskManager.IndicatorCurrent = 2;
        }

        // Security groups are synced first, then Microsoft 365 groups, then dynamic distribution
        // lists; all three share the syncGroups switch and one progress milestone.
        if (syncGroups)
        {
            var groupsTimer = Stopwatch.StartNew();
            var grupsTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, (itemId) => SyncOrganizationO365Groups(itemId, deleteUnmatchedGroups, groupAdMasterSyncMode));
            else if (organizationIds.Count > 0)
                SyncOrganizationO365Groups(organizationIds[0], deleteUnmatchedGroups, groupAdMasterSyncMode);
            groupsTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, groupsTimer, grupsTimerStart, "SyncOrganizationO365Groups");

            // synchronize Microsoft 365 Groups
            var m365GroupsTimer = Stopwatch.StartNew();
            var m365GroupsStartTime = _clock.GetCurrentInstant().ToDateTimeOffset();

            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SynchronizeMicrosoft365Groups);
            else if (organizationIds.Count > 0)
                SynchronizeMicrosoft365Groups(organizationIds[0]);

            m365GroupsTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, m365GroupsTimer, m365GroupsStartTime, "SynchronizeMicrosoft365Groups");

            // synchronize Dynamic distribution lists
            var ddl = Stopwatch.StartNew();
            var ddlstartTime = _clock.GetCurrentInstant().ToDateTimeOffset();

            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SynchronizeDynamicDistributionLists);
            else if (organizationIds.Count > 0)
                SynchronizeDynamicDistributionLists(organizationIds[0]);

            ddl.Stop();
            LogTimeSpentInfo(timeMessagesList, ddl, ddlstartTime, "SynchronizeDynamicDistributionLists");

            _taskManager.IndicatorCurrent = 9;
        }

        if (syncLicenses)
        {
            var licensesTimer = Stopwatch.StartNew();
            var licensesTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, i => SyncOrganizationO365UsersLicenses(i).GetAwaiter().GetResult());
            else if (organizationIds.Count > 0)
                await SyncOrganizationO365UsersLicenses(organizationIds[0]);
            licensesTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, licensesTimer, licensesTimerStart, "SyncOrganizationO365UsersLicenses");
            _taskManager.IndicatorCurrent = 26;
        }

        if (syncAttributesAndRoles)
        {
            var azureRolesTimer = Stopwatch.StartNew();
            var azureRolesTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            // Roles are synced sequentially over all organizations on this thread, not through the
            // multithreaded helper, even when there are many organizations.
            SyncAzureRoles(organizationIds);
            azureRolesTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, azureRolesTimer, azureRolesTimerStart, "SyncAzureRoles");
            _taskManager.IndicatorCurrent = 42;
        }

        // Reuses the roles switch: attributes and roles are enabled and disabled together.
        if (syncAttributesAndRoles)
        {
            var azureAttributesTimer = Stopwatch.StartNew();
            var azureAttributesTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SyncAzureAttributes);
            else if (organizationIds.Count > 0)
                SyncAzureAttributes(organizationIds[0]);
            azureAttributesTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, azureAttributesTimer, azureAttributesTimerStart, nameof(SyncAzureAttributes));
            _taskManager.IndicatorCurrent = 47;
        }

        if (syncEmaiAddresses)
        {
            var syncEmaiAddressesTimer = Stopwatch.StartNew();
            var syncEmaiAddressesTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            // The unmatched-primary flag captured here is false unless email sync is on and the
            // parameter parsed as true.
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, itemId => SynchronizeMailboxEmailAddresses(itemId, syncUnmatchedPrimaryEmails));
            else if (organizationIds.Count > 0)
                SynchronizeMailboxEmailAddresses(organizationIds[0], syncUnmatchedPrimaryEmails);
            syncEmaiAddressesTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, syncEmaiAddressesTimer, syncEmaiAddressesTimerStart, nameof(SynchronizeMailboxEmailAddresses));
            _taskManager.IndicatorCurrent = 70;

            // Distribution lists run after mailbox addresses under the same switch.
            var dListTimer = Stopwatch.StartNew();
            var dListTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SynchronizeDistributionLists);
            else if (organizationIds.Count > 0)
                SynchronizeDistributionLists(organizationIds[0]);
            dListTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, dListTimer, dListTimerStart, nameof(SynchronizeDistributionLists));
            _taskManager.IndicatorCurrent = 80;
        }

        if (syncDomains)
        {
            var syncDomainsTimer = Stopwatch.StartNew();
            var syncDomainsTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            // Like roles, domains are processed one organization at a time on this thread.
            SynchronizeDomains(organizationIds);
            syncDomainsTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, syncDomainsTimer, syncDomainsTimerStart, nameof(SynchronizeDomains));
            _taskManager.IndicatorCurrent = 88;
        }

        if (fixSubscriptionQuantities)
        {
            var fixSubscriptionQuantitiesTimer = Stopwatch.StartNew();
            var fixSubscriptionQuantitiesTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, FixO365SubscriptionsQuantity);
            else if (organizationIds.Count > 0)
                FixO365SubscriptionsQuantity(organizationIds[0]);
            fixSubscriptionQuantitiesTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, fixSubscriptionQuantitiesTimer, fixSubscriptionQuantitiesTimerStart, nameof(FixO365SubscriptionsQuantity));
            _taskManager.IndicatorCurrent = 90;

            // Disable auto-renew for subscriptions of organizations skipped because of a GDAP gap.
            if (!_gdapSkippedOrgIds.IsEmpty)
            {
                var autoRenewFixTimer = Stopwatch.StartNew();
                var autoRenewFixTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
                // Distinct removes repeats from the bag; the list is non-empty here because
                // IsEmpty was checked, so index 0 is valid in the single-item branch.
                var gapOrgIds = _gdapSkippedOrgIds.Distinct().ToList();
                if (gapOrgIds.Count > 1)
                    taskManagerForMultiActions.RunActionsMultithreaded(gapOrgIds, DisableAutoRenewForSubscriptionsWithoutQuota);
                else
                    DisableAutoRenewForSubscriptionsWithoutQuota(gapOrgIds[0]);
                autoRenewFixTimer.Stop();
                LogTimeSpentInfo(timeMessagesList, autoRenewFixTimer, autoRenewFixTimerStart, nameof(DisableAutoRenewForSubscriptionsWithoutQuota));
            }
        }

        if (syncAzureBudgets)
        {
            var syncAzureBudgetTimer = Stopwatch.StartNew();
            var syncAzureBudgetTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SyncAzureBudget);
            else if (organizationIds.Count > 0)
                SyncAzureBudget(organizationIds[0]);
            syncAzureBudgetTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, syncAzureBudgetTimer, syncAzureBudgetTimerStart, nameof(SyncAzureBudget));
            _taskManager.IndicatorCurrent = 95;
        }

        if (syncAdministrativeUnits)
        {
            var syncUnitsTimer = Stopwatch.StartNew();
            var syncUnitsTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            if (organizationIds.Count > 1)
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, SyncAdministrativeUnits);
            else if (organizationIds.Count > 0)
                SyncAdministrativeUnits(organizationIds[0]);
            syncUnitsTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, syncUnitsTimer, syncUnitsTimerStart, nameof(SyncAdministrativeUnits));
            _taskManager.IndicatorCurrent = 97;
        }

        if (removeOrphanedDListsAndGroups)
        {
            var removeOrphanedTimer = Stopwatch.StartNew();
            var removeOrphanedTimerStart = _clock.GetCurrentInstant().ToDateTimeOffset();
            // The four cleanup actions run in this fixed order; in the multithreaded path each
            // action finishes its pass over the organizations before the next action is started.
            if (organizationIds.Count > 1)
            {
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, RemoveOrphanedDLists);
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, RemoveOrphanedSecurityGroups);
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, RemoveOrphanedM365Groups);
                taskManagerForMultiActions.RunActionsMultithreaded(organizationIds, RemoveOrphanedDynamicDistributionLists);
            }
            else if (organizationIds.Count > 0)
            {
                RemoveOrphanedDLists(organizationIds[0]);
                RemoveOrphanedSecurityGroups(organizationIds[0]);
                RemoveOrphanedM365Groups(organizationIds[0]);
                RemoveOrphanedDynamicDistributionLists(organizationIds[0]);
            }
            removeOrphanedTimer.Stop();
            LogTimeSpentInfo(timeMessagesList, removeOrphanedTimer, removeOrphanedTimerStart, "RemoveOrphanedDListsAndGroups");
            _taskManager.IndicatorCurrent = 100;
        }

        // Blocks the thread for 60000 ms before clearing expired Exchange Online cache entries.
        global::System.Threading.Thread.Sleep(60000); // 1 min delay
        _exchangeOnlineController.Value.ClearExpiredItemsOfCache();

        foreach (var message in timeMessagesList)
            _taskManager.Write(message);

        // The lock keeps late writers out while the collected messages are copied. The recipient
        // organization list is the union of synced and GDAP-skipped organizations, so each appears
        // at most once. No letter is sent when no stage reported any info message.
        lock (LockObject)
        {
            if (_resultInfo.Count > 0)
                SendMailNotification(_resultInfo.ToList(), emailAddressForNotify, organizationIds.Union(_gdapSkippedOrgIds).ToList());
        }
    }

    /// <summary>
    /// Decides whether an organization may be synced. External tenants always pass. Otherwise
    /// missing settings, a missing TenantId or a customer GDAP denial reject it, and a remaining
    /// organization must have a policy-match GDAP Admin relationship. Rejections with a TenantId
    /// are recorded for the later auto-renew fix.
    /// </summary>
    bool CheckOrganizationAllowForSync(int orgItemId, string organizationName)
    {
        bool policyMatchRelationshipExists;

        var allowOrganizationForSync = true;
        var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(orgItemId);

        // External tenants do not use partner-center GDAP relationships — skip the partner-center-derived
        // sync gate entirely (customer-GDAP denial, Policy Match relationship check).
        if (organizationO365Settings is not null && organizationO365Settings.IsExternalTenantBool)
            return true;

        // Short-circuit order matters: the null check comes first, so the TenantId and
        // CustomerDeniesGdap members are read only when settings exist.
        if (organizationO365Settings is null || !organizationO365Settings.TenantId.HasValue || organizationO365Settings.CustomerDeniesGdap)
        {
            var message = $"Organization {organizationName}. Customer denies GDAP";
            _taskManager.WriteWarning(message);
            allowOrganizationForSync = false;
        }

        if (allowOrganizationForSync)
        {
            try
            {
                // Reset before the attempts so that a call which never completes successfully
                // leaves the result false.
                policyMatchRelationshipExists = false;
                // The relationship check is wrapped in RepeatingRunAttempts with 3 and 5000 as its
                // arguments; the lambda assigns the captured local, so the last successful call
                // decides the result.
                RepeatingRunAttempts(3, 5000, () =>
                {
                    policyMatchRelationshipExists = _microsoftOnlineServicesController.Value.PolicyMatchRelationshipExists(orgItemId, true);
                });

                if (!policyMatchRelationshipExists)
                {
                    var message = $"Organization {organizationName} doesn't have a policy match GDAP Admin relationship";
                    _taskManager.WriteWarning(message);
                    allowOrganizationForSync = false;
                }
            }
            catch (Exception ex) when (ex.Message.ContainsCI("Timeout") || ex.Message.ContainsCI("An unexpected error occurred in the server"))
            {

                _taskManager.WriteWarning($"Failed for checking Policy matched GDAP relationship {organizationName}. {ex.Message}");
            }
        }

        // Example: settings with a TenantId but CustomerDeniesGdap true are rejected and added to
        // the gap set; settings with no TenantId are rejected but not added, since nothing can be
        // done for them later.
        if (!allowOrganizationForSync && organizationO365Settings is not null)
        {
            // Track the GDAP gap only for orgs with a recorded TenantId.
            if (organizationO365Settings.TenantId.HasValue)
                _gdapSkippedOrgIds.Add(orgItemId);
        }

        return allowOrganizationForSync;
    }

    /// <summary>
    /// Produces a line such as "time spent SyncAzureRoles = 12,345ms timeFrame: &lt;start&gt; -
    /// &lt;end&gt;"; N0 adds group separators using the current culture, and both ends are shown in
    /// local time using the general date format.
    /// </summary>
    void LogTimeSpentInfo(ICollection<string> timeMessagesList, Stopwatch stopwatch, DateTimeOffset startTime, string name)
    {
        timeMessagesList.Add($"time spent {name} = {stopwatch.ElapsedMilliseconds:N0}ms " +
                             $"timeFrame: {startTime.ToLocalTime():G} - {_clock.GetCurrentInstant().ToDateTimeOffset().ToLocalTime():G}");
    }

    /// <summary>
    /// Like the other Exchange Online operations below, this is skipped when the organization has
    /// read-only app permissions or no ExchangeOnline resource group.
    /// </summary>
    void SynchronizeMicrosoft365Groups(int itemId)
    {
        if (!CheckExchangeOnlineExists(itemId))
            return;

        _office365SyncController.Value.SynchronizeO365Microsoft365GroupsForSchedulerTask(itemId);
    }

    void RemoveOrphanedM365Groups(int itemId)
    {
        if (!CheckExchangeOnlineExists(itemId))
            return;

        _office365SyncController.Value.RemoveOrphanedMicrosoft365Groups(itemId);
    }

    void SynchronizeDynamicDistributionLists(int itemId)
    {
        if (!CheckExchangeOnlineExists(itemId))
            return;

        var result = _office365SyncController.Value.SynchronizeO365DynamicDistributionListsForSchedulerTask(itemId);
        // Only this Microsoft 365 object sync contributes its info messages to the notification
        // letter; the other Exchange Online operations here discard theirs.
        UpdateResultInfo(result.InfoMessages);
    }

    void RemoveOrphanedDynamicDistributionLists(int itemId)
    {
        if (!CheckExchangeOnlineExists(itemId))
            return;

        _office365SyncController.Value.RemoveOrphanedDynamicDistributionLists(itemId);
    }

    void RemoveOrphanedDLists(int itemId)
    {
        if (!CheckExchangeOnlineExists(itemId))
            return;

        _office365SyncController.Value.RemoveOrphanedDLists(itemId);
    }

    /// <summary>
    /// Walks only O365-backed security groups, checking for interruption before each one, and asks
    /// the organization controller to remove each group that it finds orphaned. No Exchange Online
    /// or permission check is done here.
    /// </summary>
    void RemoveOrphanedSecurityGroups(int itemId)
    {
        var accounts = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.SecurityGroup);
        var result = new ResultObject { IsSuccess = true, InfoMessages = new List<string>() };
        foreach (var group in accounts.Where(g => g.IsO365Account))
        {
            _taskManager.InterruptionPoint();
            result = _organizationController.Value.RemoveSecurityGroupIfOrphaned(itemId, group);
            UpdateResultInfo(result.InfoMessages);
        }
        UpdateResultInfo(result.InfoMessages);
    }

    /// <summary>
    /// Gate for Exchange Online work. Read-only app permissions give false with a warning before
    /// any tenant call is made; otherwise the tenant's resource groups must contain one named
    /// exactly "ExchangeOnline", compared case-sensitively.
    /// </summary>
    bool CheckExchangeOnlineExists(int itemId)
    {
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        if (settings.AppPermissionsReadOnly)
        {
            _taskManager.WriteWarning($"Organization {itemId} has read-only app permissions. Skipping Exchange Online operation.");
            return false;
        }

        var r = _microsoftOnlineServicesController.Value.GetOrgUsersO365ResourceGroups(itemId);
        return Array.Exists(r, r1 => r1.Name == "ExchangeOnline");
    }

    #region mail notification
    /// <summary>
    /// Builds and sends the run's letter from the package owner's "AADSyncTaskLetter" template. The
    /// HTML body is used whenever it is non-empty, otherwise the text body. Subject and body are
    /// both evaluated against the same template hashtable.
    /// </summary>
    void SendMailNotification(ICollection<string> resultInfo, string emailAddressForNotify, List<int> organizationIds)
    {
        _taskManager.Write("Sending mail notification");

        // The package of the top task determines the letter's owner, template and default
        // recipient.
        var user = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);
        _taskManager.Write("user.CompanyName: " + user.CompanyName);

        var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "AADSyncTaskLetter");
        var from = mailTemplate.From;
        var cc = mailTemplate.CC;
        var subject = mailTemplate.Subject;
        var priority = mailTemplate.Priority;
        var isHtml = !string.IsNullOrEmpty(mailTemplate.HtmlBody);
        var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
        var organizations = organizationIds.Select(organizationId => _organizationController.Value.GetOrganization(organizationId)).ToList();
        // The letter names an organization only when exactly one is involved; with zero or several
        // it gets null.
        var organization = organizations.Count == 1 ? organizations.FirstOrDefault() : null;
        var infoLetter = new InfoMessagesLetter
        {
            User = user,
            InfoMessages = resultInfo.Select(m => m.StartsWith(InfoMessagesLetter.RedInfoMessagePrefix)
                                            ? $"<span style=\"color: red;\">{m.Substring(InfoMessagesLetter.RedInfoMessagePrefix.Length)}</span>" : m).ToList(),
            Organization = organization
        };
        var templateHashtable = infoLetter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
        body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
        subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

        // An explicit notify address overrides the owner's email; if both are empty nothing is
        // sent.
        var emailToSend = string.IsNullOrEmpty(emailAddressForNotify) ? user.Email : emailAddressForNotify;
        if (!string.IsNullOrEmpty(emailToSend))
        {
            var to = emailToSend.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(m => m.Trim()).ToArray();
            _taskManager.WriteParameter("subject", subject);
            // One separate message is sent per recipient rather than one message with several To
            // addresses.
            foreach (var email in to)
            {
                _taskManager.WriteParameter("to", email);
                _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
            }
        }
    }

    #endregion

    #region organizations

    /// <summary>
    /// Gathers the Exchange organizations of the given packages and keeps those that pass the GDAP
    /// gate. Packages with StatusId 2 are skipped. Interruption points before each package and each
    /// organization let the task be cancelled during collection.
    /// </summary>
    List<int> CollectOrganizations(IEnumerable<PackageInfo> packages)
    {
        var results = new List<int>();

        _taskManager.Write("Start collecting organizations");

        foreach (var package in packages.Where(package => package.StatusId != 2))
        {
            _taskManager.InterruptionPoint();

            var orgs = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
            foreach (var org in orgs)
            {
                _taskManager.InterruptionPoint();

                var orgItemId = org.Id;
                var organizationName = org.Name;
                if (CheckOrganizationAllowForSync(orgItemId, organizationName))
                    results.Add(orgItemId);
            }
        }

        _taskManager.Write($"{results.Count} organizations are collected for processing");

        return results;
    }

    /// <summary>
    /// For CSP partners, full-quota subscriptions of non-external tenants are repaired first, then
    /// user licenses are synced. The resulting messages go both to the task log and to the
    /// notification letter.
    /// </summary>
    async Task SyncOrganizationO365UsersLicenses(int itemId)
    {
        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        if (o365Settings.FullQuotaSubscription && !o365Settings.IsExternalTenantBool)
        {
            // The partner type is derived from the current security context's effective user.
            var partnerType = new AzurePolicyParameters(_securityContext.User.EffectiveUserId, _userController.Value).PartnerType;
            if (partnerType == CloudSolutionPartnerType.CSP)
                _office365LicensesController.Value.RepairPossibleInconsistentOfFullQuota(itemId);
        }

        _taskManager.InterruptionPoint();

        var result = await _office365LicensesController.Value.SyncUsersO365Licenses(itemId, _taskEffectiveUser);
        foreach (var message in result.InfoMessages)
            _taskManager.Write(message);

        UpdateResultInfo(result.InfoMessages);
    }

    /// <summary>
    /// Passes the delete flag straight to the controller and forwards its info messages to the
    /// letter.
    /// </summary>
    public void SyncOrganizationO365Users(int itemId, bool deleteUnmatchedUsers)
    {
        var result = _microsoftOnlineServicesController.Value.SynchronizeO365Users(itemId, deleteUnmatchedUsers);
        UpdateResultInfo(result.InfoMessages);
    }

    /// <summary>
    /// Copies the tenant's live on-premises sync state into stored settings. Nothing happens when
    /// settings or TenantId are missing, or when the stored value already matches.
    /// </summary>
    void SyncOrganizationO365Setting(int itemId)
    {
        var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        if (organizationO365Settings is null || (organizationO365Settings.TenantId is null))
            return;

        var organization = _organizationController.Value.GetOrganization(itemId, false);
        var tenantIdOnPremiseSyncEnabled = _microsoftOnlineServicesController.Value.IsTenantOnPremiseSyncEnabled(itemId);
        _taskManager.Write($"IsTenantOnPremiseSyncEnabled syncing for {organization.Name}: {tenantIdOnPremiseSyncEnabled}");

        if (organizationO365Settings.IsTenantOnPremiseSyncEnabled == tenantIdOnPremiseSyncEnabled)
            return;

        organizationO365Settings.IsTenantOnPremiseSyncEnabled = tenantIdOnPremiseSyncEnabled;

        // Example: stored value false, live value true and SyncImmutableId true. ImmutableId sync
        // is switched off and saved with its own message, then the settings are saved again below
        // and a second message reports the new on-premises flag.
        if (organizationO365Settings.IsTenantOnPremiseSyncEnabled && organizationO365Settings.SyncImmutableId)
        {
            organizationO365Settings.SyncImmutableId = false;

            _organizationController.Value.UpdateOrganizationO365Settings(itemId, organizationO365Settings);
            var infoMessages = new List<string>
            {
                $"{organization.Name}. ImmutableId Sync was set to false because IsTenantOnPremiseSyncEnabled is true"
            };
            UpdateResultInfo(infoMessages);
        }

        _organizationController.Value.UpdateOrganizationO365Settings(itemId, organizationO365Settings);
        var message = $"{organization.Name}. IsTenantOnPremiseSyncEnabled was set to {tenantIdOnPremiseSyncEnabled}";
        UpdateResultInfo(new List<string> { message });
    }

    /// <summary>
    /// Syncs each O365-backed security group in the direction chosen by groupAdMasterSyncMode,
    /// optionally deletes unmatched tenant groups afterwards, and stops early after repeated
    /// failures.
    /// </summary>
    public void SyncOrganizationO365Groups(int itemId, bool deleteUnmatchedGroups, bool groupAdMasterSyncMode)
    {
        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        var accounts = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.SecurityGroup);

        _taskManager.Write(groupAdMasterSyncMode
            ? "Group sync mode: AD -> AAD (AD is master, AAD adapts)"
            : "Group sync mode: AAD -> AD (AAD is master, AD adapts)");

        // The limit is checked at the top of the next iteration. After the fifth straight failure
        // the loop stops before the following group. If that failure was on the last group, the
        // loop simply ends without the warning.
        const int maxConsecutiveFailures = 5;
        var consecutiveFailures = 0;

        foreach (var group in accounts.Where(g => g.IsO365Account))
        {
            _taskManager.InterruptionPoint();

            // Circuit breaker: stop processing if too many consecutive failures
            // (indicates rate limiting or systematic issue — remaining groups will be synced on next cycle)
            if (consecutiveFailures >= maxConsecutiveFailures)
            {
                _taskManager.WriteWarning($"Stopping group sync after {maxConsecutiveFailures} consecutive failures " +
                    $"(likely rate-limited by Microsoft Graph API). Remaining groups will be synced on next run.");
                break;
            }

            // A fresh empty success result per group means a failed or permission-skipped group
            // adds no messages to the letter.
            var result = new ResultObject { IsSuccess = true, InfoMessages = new List<string>() };
            try
            {
                if (groupAdMasterSyncMode)
                {
                    // AD-to-tenant writes need writable app permissions or the user-management
                    // exception; when neither holds, the group is silently left unchanged.
                    if (!o365Settings.AppPermissionsReadOnly || o365Settings.AppPermissionsAllowUserManagement)
                        result = _microsoftOnlineServicesController.Value.SyncGroupWithO365(itemId, group.AccountId, null, null);
                }
                else
                    result = _microsoftOnlineServicesController.Value.SyncEntraIdGroupMembersWithAd(itemId, group.AccountId);

                // Any success resets the counter, so only failures with no success between them
                // trip the breaker.
                consecutiveFailures = 0;
            }
            catch (Exception ex)
            {
                consecutiveFailures++;
                _taskManager.WriteWarning($"Failed to sync group '{group.DisplayName}': {ex.Message} " +
                    $"(failure {consecutiveFailures}/{maxConsecutiveFailures})");
            }

            UpdateResultInfo(result.InfoMessages);
        }

        // Deletion is gated by the same permission rule as the AD-master writes and runs even if
        // the loop stopped early.
        if (deleteUnmatchedGroups)
        {
            if (!o365Settings.AppPermissionsReadOnly || o365Settings.AppPermissionsAllowUserManagement)
                _microsoftOnlineServicesController.Value.DeleteUnmatchedO365Groups(itemId);
        }
    }

    /// <summary>
    /// External tenants are skipped. Others receive the run-wide priority and test-mode flags
    /// parsed in DoWorkAsync.
    /// </summary>
    void SyncAzureAttributes(int itemId)
    {
        if (_organizationController.Value.GetOrganizationO365Settings(itemId).IsExternalTenantBool)
            return;

        var resultObject = _microsoftOnlineServicesController.Value.SynchronizeAzureUsersAttributes(itemId, _aadUserSyncPriorityParameter, _isAttributeSyncTestMode);
        UpdateResultInfo(resultObject.InfoMessages);
    }

    void SyncAzureRoles(IEnumerable<int> itemIds)
    {
        foreach (var itemId in itemIds)
        {
            _taskManager.InterruptionPoint();

            var resultObject = _microsoftOnlineServicesController.Value.SynchronizeAzureUsersRoles(itemId);
            UpdateResultInfo(resultObject.InfoMessages);
        }
    }

    /// <summary>
    /// Unlike the distribution list sync, this does not check for an ExchangeOnline resource group,
    /// only for read-only permissions.
    /// </summary>
    void SynchronizeMailboxEmailAddresses(int itemId, bool syncUnmatchedPrimaryEmails)
    {
        // Apps with read-only permissions cannot update mailbox proxy addresses.
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        if (settings.AppPermissionsReadOnly)
        {
            _taskManager.WriteWarning($"Organization {itemId} has read-only app permissions. Skipping mailbox email addresses synchronization.");
            return;
        }

        var result = _office365SyncController.Value.SynchronizeO365MailboxEmailAddressesForShedulerTask(itemId,
            syncUnmatchedPrimaryEmails);
        UpdateResultInfo(result.InfoMessages);
        // The organization's Exchange Online cache entry is cleared after the sync so later stages
        // read fresh data.
        _exchangeOnlineController.Value.ClearItemFromCache(itemId);
    }

    void SynchronizeDistributionLists(int itemId)
    {
        if (!CheckExchangeOnlineExists(itemId))
            return;

        // Settings are read again after CheckExchangeOnlineExists.
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        if (settings.AppPermissionsReadOnly)
        {
            _taskManager.WriteWarning($"Organization {itemId} has read-only app permissions. Skipping DList synchronization.");
            return;
        }
        var result = _office365SyncController.Value.SynchronizeO365DistributionListsForShedulerTask(itemId);
        UpdateResultInfo(result.InfoMessages);
        _exchangeOnlineController.Value.ClearItemFromCache(itemId);
    }

    void SynchronizeDomains(IEnumerable<int> itemIds)
    {
        foreach (var itemId in itemIds)
        {
            _taskManager.InterruptionPoint();

            // Null is passed as the second argument for every organization.
            var result = _office365SyncController.Value.SyncDomainsWithAAD(itemId, null);
            UpdateResultInfo(result.InfoMessages);
        }
    }
    /// <summary>
    /// Runs the subscription quantity fix and logs its messages under a per-organization heading,
    /// writing the heading only when there is at least one message.
    /// </summary>
    void FixO365SubscriptionsQuantity(int itemId)
    {
        // External tenants are governed by their own subscriptions, so they are skipped here.
        if (_organizationController.Value.GetOrganizationO365Settings(itemId).IsExternalTenantBool)
            return;

        var result = _office365SyncController.Value.FixO365SubscriptionsQuantity(itemId);
        if (result.InfoMessages.Any())
        {
            _taskManager.Write($"FixO365SubscriptionsQuantity result for ItemId={itemId}:");
            foreach (var message in result.InfoMessages)
                _taskManager.Write(message);
        }
        UpdateResultInfo(result.InfoMessages);
    }

    /// <summary>
    /// Applied to GDAP-gap organizations only; its messages are logged under a per-organization
    /// heading and also added to the letter.
    /// </summary>
    void DisableAutoRenewForSubscriptionsWithoutQuota(int itemId)
    {
        var result = _office365SyncController.Value.DisableAutoRenewForSubscriptionsWithoutQuota(itemId);
        if (result.InfoMessages.Any())
        {
            _taskManager.Write($"DisableAutoRenewForSubscriptionsWithoutQuota result for ItemId={itemId}:");
            foreach (var message in result.InfoMessages)
                _taskManager.Write(message);
        }
        UpdateResultInfo(result.InfoMessages);
    }

    /// <summary>
    /// The subscription ID repair runs before the external-tenant check, so external tenants still
    /// get their stored subscription IDs refreshed even though their budgets are not synced.
    /// </summary>
    void SyncAzureBudget(int itemId)
    {
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

        RepairAzureSubscriptionsSettings(itemId, settings);

        // External tenants don't have Azure subscriptions / budgets synced from our partner center.
        if (settings.IsExternalTenantBool)
            return;

        var result = _azureSubscriptionsController.Value.SyncAzureCustomerBudget(itemId);
        UpdateResultInfo(result.InfoMessages);
    }

    /// <summary>
    /// Brings stored Azure subscription IDs in line with the tenant. Without a TenantId or Azure
    /// settings it does nothing; an empty plan ID switches to the external-tenant path. Any
    /// exception, including one from that path, is logged as a warning and not rethrown.
    /// </summary>
    void RepairAzureSubscriptionsSettings(int itemId, OrganizationO365Settings settings)
    {
        try
        {
            if (settings.TenantId is null || settings.OrganizationAzureSettings is null)
                return;

            var azurePlanId = settings.OrganizationAzureSettings.AzurePlanId;
            if (string.IsNullOrEmpty(azurePlanId))
            {
                RepairExternalTenantAzureSubscriptions(itemId, settings);
                return;
            }

            // Only Active subscriptions of the plan count as the actual set.
            var activeIds = _azureSubscriptionsController.Value.GetCustomerAzurePlanSubscriptionsById(itemId, azurePlanId)
                .Where(s => s.Status == SubscriptionStatus.Active).ToArray();

            // Both sides are sorted and compared case-insensitively, so order and case do not
            // matter. For example, stored ["B","a"] and active ["A","b"] both sort to the same
            // sequence, compare equal, and nothing is written.
            var normalizated = (settings.OrganizationAzureSettings.SubscriptionsIds ?? Array.Empty<string>())
                .OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
            var actual = activeIds.Select(s => s.Id).OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
            if (normalizated.SequenceEqual(actual, StringComparer.OrdinalIgnoreCase))
                return;

            // Stores the IDs in the order the controller returned them, not the sorted order.
            settings.OrganizationAzureSettings.SubscriptionsIds = activeIds.Select(s => s.Id).ToArray();
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

            _taskManager.Write($"RepairAzureSubscriptionsSettings for ItemId={itemId}");
        }
        catch (Exception ex)
        {
            _taskManager.WriteWarning($"RepairAzureSubscriptionsSettings for ItemId={itemId}. {ex.Message}");
        }
    }

    /// <summary>
    /// External / OAuth-only tenants have no partner-center PlanID. Populate
    /// OrganizationAzureSettings.SubscriptionsIds from the cached Azure subscriptions.
    /// The IDs are only updated when the subscription set differs from the stored one.
    /// </summary>
    void RepairExternalTenantAzureSubscriptions(int itemId, OrganizationO365Settings settings)
    {
        var azureSubs = _microsoftOnlineServicesController.Value.GetAzureSubscriptions(itemId);
        // A null or empty subscription list leaves the stored IDs untouched.
        if (azureSubs is null || azureSubs.Count == 0)
            return;

        // Prefer the enabled subscriptions when at least one exists;
        // otherwise fall back to every subscription that has an id.
        var enabled = azureSubs
            .Where(s => !string.IsNullOrEmpty(s.SubscriptionId) &&
                        string.Equals(s.State, "Enabled", StringComparison.OrdinalIgnoreCase))
            .Select(s => s.SubscriptionId)
            .ToArray();

        var actualIds = enabled.Length > 0
            ? enabled
            : azureSubs
                .Where(s => !string.IsNullOrEmpty(s.SubscriptionId))
                .Select(s => s.SubscriptionId)
                .ToArray();

        var existing = settings.OrganizationAzureSettings.SubscriptionsIds ?? Array.Empty<string>();
        // This comparison is ordinal and order-sensitive, unlike the partner path: stored
        // ["x","y"] against actual ["y","x"] triggers a rewrite. When no subscription has an ID,
        // nothing is written, so the stored list is never cleared here.
        if (actualIds.Length == 0 || existing.AsSpan().SequenceEqual(actualIds))
            return;

        settings.OrganizationAzureSettings.SubscriptionsIds = actualIds;
        _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);

        _taskManager.Write($"RepairAzureSubscriptionsSettings (external/OAuth tenant) for ItemId={itemId}: persisted {actualIds.Length} subscription(s).");
    }

    /// <summary>
    /// Syncs the administrative units first and then their users, in that order, sending the
    /// messages from both steps to the letter.
    /// </summary>
    void SyncAdministrativeUnits(int itemId)
    {
        // Apps with read-only permissions cannot remove users from groups (write operation).
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        if (settings.AppPermissionsReadOnly)
        {
            _taskManager.WriteWarning($"Organization {itemId} has read-only app permissions. Skipping Administrative Units synchronization.");
            return;
        }

        var result = _office365SyncController.Value.SyncAdministrativeUnits(itemId);
        UpdateResultInfo(result.InfoMessages);
        result = _office365SyncController.Value.SyncAdministrativeUnitsUsers(itemId);
        UpdateResultInfo(result.InfoMessages);
    }

    #endregion

    /// <summary>
    /// Static, so it is shared by every instance of this task in the process; UpdateResultInfo and
    /// the final mail step both lock on it.
    /// </summary>
    static readonly object LockObject = new();
}
