/*
 * Validates and applies batches of Microsoft 365 licence changes for an organization's users, and
 * writes a client-visible audit entry for each licence that is assigned, removed or swapped.
 * ChangeO365UsersLicenses decodes each action string into a ChangeLicenseAction and checks the
 * whole plan with ValidateChangePlan. That check adds up the net seat demand per offer and
 * compares it with the package quota before anything is touched. If the plan fits, the actions run
 * grouped as removals, then additions, then changes, and any swap that failed is retried as a
 * remove followed by an add. The audit helpers never throw. A LicenseAuditScope lets a caller hold
 * back the per-half entries and write one combined summary instead.
 */
using Microsoft.Kiota.Abstractions;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using NodaTime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using Microsoft.AspNetCore.Mvc.Authorization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using SBSC = TalleRex.Providers.Base.MicrosoftOnlineServices.SubscriptionStateAction;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class Office365LicensesController : IOffice365LicensesController
    {
        /// <summary>
        /// Task name that GetLicenseAuditReason looks for among the running tasks to label a
        /// removal as caused by a sync with Microsoft 365.
        /// </summary>
        private const string SyncUserWithO365TaskName = "SYNC_USER_WITH_O365";
        private const string MosAddO365LicenseToUserTeamsUseplan = "MOS_ADD_O365_LICENSE_TO_USER_TEAMS_USEPLAN";
        public const string RenewingSubscriptionError = "Your subscription is being renewed at this time. Please try again license assign after 24 hours about.";

        private const string OrganizationNotFound = "Organization not found";
        private const string QUOTA_IS_EXHAUSTED = "Quota is exhausted";
        /// <summary>
        /// Sentinel for an unlimited quota. ValidateChangePlan also uses it when GetOfferQuota
        /// returns no quota at all.
        /// </summary>
        private const int UnlimitedQuota = -1;
        /// <summary>
        /// Appended after the offer name in a plan block, for offers with no quota or an unlimited
        /// one.
        /// </summary>
        private const string NoSeatCeilingMessage = "no maximum quota is configured for this offer. "
            + "Microsoft licences are always finite, so a seat limit must be set on the hosting plan or space add-on before licences can be assigned.";

        /// <summary>
        /// Labels stored in result ActionType. CHANGE_LICENSE is compared against result ActionType
        /// to find the swaps that failed and must be retried.
        /// </summary>
        private const string ADD_LICENSE = "Add License";
        private const string REMOVE_LICENSE = "Remove License";
        private const string CHANGE_LICENSE = "Change License";

        public const string AddLicenseToUserTask = "ADD_LICENSE_TO_USER";
        public const string OfferIdTaskParameter = "OFFER_ID";
        public const string DeleteUserO365LicenseTask = "DELETE_USER_O365_LICENSE";
        public const string ChangeLicenseOfUserTask = "CHANGE_LICENSE_OF_USER";

        private readonly IDataProvider _dataProvider;
        readonly Defer<TalleRex.EnterpriseServer.Code.ExchangeServer.IExchangeServerController> _exchangeServerController;
        readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        readonly Defer<IOffice365SyncController> _office365SyncController;
        readonly Defer<TalleRex.EnterpriseServer.Code.HostedSolution.IOrganizationController> _organizationController;
        private readonly SecurityContext _securityContext;
        readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        readonly Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> _userController;
        readonly Defer<ITeamsController> _teamsController;
        private OperationCanceledException _canceledException;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IBotController> _botController;
        private readonly Defer<ISchedulerController> _schedulerController;
        readonly IConnectWiseController _connectWiseController;
        readonly IConnectWisePolicy _connectWisePolicy;
        private readonly ITaskController _taskController;
        private readonly Defer<IObjectAuditLogController> _objectAuditLogController;
        private readonly IClock _clock;
        private readonly ISubscriptionLockService _subscriptionLockService;
        private readonly ISubscriptionQuantityService _subscriptionQuantityService;
        private int _maxThreadsNumber;
        private const int LicenseQueryTimeBudgetMs = 30000;
        private const int MaxOrganizationsWithMicrosoftCounts = 25;
        private const int DefaultLicensePageSize = 500;
        private const int MaxLicensePageSize = 2000;

        /// <summary>
        /// Writes a client-visible audit entry for a licence that was assigned to, or removed
        /// from, the user. System-initiated reasons that are known at the call-site (user
        /// creation) are passed in. Scheduler-driven changes derive a reason from the running
        /// BRILALIN task, so an administrator action is distinguished from an automatic one.
        /// </summary>
        private void AuditLicenseAssigned(LicenseAuditScope auditScope, int accountId, string licenseName,
            string offerId, bool isUserNew)
        {
            try
            {
                // With a scope whose caller writes the entry, only the Assigned flag is set, so
                // AuditLicenseChangedByRemoveAndAdd can report both halves together. A null scope
                // falls through and writes the entry at once.
                if (auditScope?.CallerWritesEntry == true)
                {
                    auditScope.Assigned = true;
                    return;
                }

                // A new user always gets "user created". Otherwise the reason comes from the
                // running task and may be null, which leaves no suffix. Example: "License 'E3'
                // assigned (user restored)".
                var reason = isUserNew ? "user created" : GetLicenseAuditReason(true);
                WriteLicenseAuditEntry(accountId, $"License '{GetLicenseAuditName(licenseName, offerId)}' assigned"
                    + FormatLicenseAuditReason(reason));
            }
            catch (Exception ex) // auditing is best-effort and must never abort a free operation
            {
                // Any failure, including one from the offer lookup in GetLicenseAuditName, is only
                // written as a warning.
                WriteLicenseAuditWarning(ex);
            }
        }

        /// <summary>
        /// Removal counterpart of AuditLicenseAssigned, with the same scope handling. When the
        /// scope names a BaseLicenseName, that name replaces any task-derived reason, giving for
        /// example "License 'X' removed automatically because 'Y' was removed".
        /// </summary>
        private void AuditLicenseRemoved(LicenseAuditScope auditScope, int accountId, string licenseName, string offerId)
        {
            try
            {
                // Records only that the removal happened, so the caller can write the combined
                // summary.
                if (auditScope?.CallerWritesEntry == true)
                {
                    auditScope.Removed = true;
                    return;
                }

                var name = GetLicenseAuditName(licenseName, offerId);
                // An empty or null BaseLicenseName, or a null scope, selects the ordinary message
                // with an optional reason suffix.
                var message = string.IsNullOrEmpty(auditScope?.BaseLicenseName)
                    ? $"License '{name}' removed" + FormatLicenseAuditReason(GetLicenseAuditReason(false))
                    : $"License '{name}' removed automatically because '{auditScope.BaseLicenseName}' was removed";
                WriteLicenseAuditEntry(accountId, message);
            }
            catch (Exception ex) // auditing is best-effort and must never abort a free operation
            {
                WriteLicenseAuditWarning(ex);
            }
        }

        /// <summary>
        /// Used for a direct swap. The names are logged exactly as passed, with no offer lookup and
        /// no reason suffix.
        /// </summary>
        private void AuditLicenseChanged(int accountId, string oldLicenseName, string newLicenseName)
        {
            try
            {
                WriteLicenseAuditEntry(accountId, $"License '{oldLicenseName}' changed to '{newLicenseName}'");
            }
            catch (Exception ex) // auditing is best-effort and must never abort a free operation
            {
                WriteLicenseAuditWarning(ex);
            }
        }

        /// <summary>
        /// Records a swap when it ran the remove-then-add fallback: a change may have been
        /// performed as two separate operations, so summarise what each part actually did rather
        /// than reporting either half on its own.
        /// </summary>
        private void AuditLicenseChangedByRemoveAndAdd(LicenseAuditScope auditScope, int accountId,
            string oldLicenseName, string newLicenseName)
        {
            try
            {
                // Without a scope nothing is written. With a scope where neither flag was set,
                // nothing is written either, because no branch below matches.
                if (auditScope == null) return;

                // When both halves succeeded, the entry reads like a direct change. When only one
                // half succeeded, the entry says which part happened, so a half-finished swap is
                // not reported as complete.
                if (auditScope.Removed && auditScope.Assigned)
                {
                    WriteLicenseAuditEntry(accountId, $"License '{oldLicenseName}' changed to '{newLicenseName}'");
                }
                else if (auditScope.Removed)
                {
                    WriteLicenseAuditEntry(accountId,
                        $"License '{oldLicenseName}' removed (part of a change to '{newLicenseName}')");
                }
                else if (auditScope.Assigned)
                {
                    WriteLicenseAuditEntry(accountId,
                        $"License '{newLicenseName}' assigned (part of a change from '{oldLicenseName}')");
                }
            }
            catch (Exception ex) // auditing is best-effort and must never abort a free operation
            {
                WriteLicenseAuditWarning(ex);
            }
        }

        /// <summary>
        /// Every licence entry is logged as an Update on the MailboxUser object, keyed by the
        /// account id formatted in the invariant culture.
        /// </summary>
        private void WriteLicenseAuditEntry(int accountId, string message)
        {
            _objectAuditLogController.Value.Log(
                ObjectAuditLogObjectType.MailboxUser,
                accountId.ToString(CultureInfo.InvariantCulture),
                ObjectAuditLogActionType.Update,
                message);
        }

        private string GetLicenseAuditName(string licenseName, string offerId)
        {
            // A non-empty licence name is used as is. If both the name and the offer id are empty,
            // the empty name is returned and no lookup is made.
            if (!string.IsNullOrEmpty(licenseName) || string.IsNullOrEmpty(offerId))
            {
                return licenseName;
            }

            var offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId, false);
            // Falls back to the raw offer id when the offer is not found or has no display name.
            return !string.IsNullOrEmpty(offer?.DisplayName) ? offer.DisplayName : offerId;
        }

        private static string FormatLicenseAuditReason(string reason)
        {
            // A null or empty reason yields an empty string, so the message gets no empty
            // parentheses.
            return !string.IsNullOrEmpty(reason) ? $" ({reason})" : string.Empty;
        }

        /// <summary>
        /// Derives a reason for a client-visible audit entry from the BRILALIN task that is running
        /// on this thread. Null means the change was made freehand (for example through the
        /// services panel) and no reason is attached.
        /// </summary>
        private string GetLicenseAuditReason(bool assigned)
        {
            // Reads the tasks tied to the current async-local task guid. With none, the change
            // counts as manual and gets no reason.
            var tasks = _taskController.GetTasks(_taskManager.AsyncLocalGuid);
            if (tasks == null || tasks.Count == 0) return null;

            // For removals, a sync task anywhere in the list takes precedence over any
            // schedule-based reason.
            if (!assigned && tasks.Exists(t => t.TaskName == SyncUserWithO365TaskName))
            {
                return "user removed from Microsoft 365";
            }

            // Only the first task carrying a positive ScheduleId is consulted.
            var scheduledTask = tasks.Find(t => t.ScheduleId > 0);
            if (scheduledTask == null) return null;

            var scheduleTaskId = _schedulerController.Value.GetScheduleInternal(scheduledTask.ScheduleId)?.TaskId;
            // "user restored" applies only to assignments and "user disabled" only to removals.
            // Any other schedule task yields null.
            if (assigned && scheduleTaskId == "SCHEDULE_TASK_RESTORE_USER") return "user restored";
            if (!assigned && scheduleTaskId == ScheduleTaskParamters.ImplementDisableUserOptionsTask.ScheduleTaskId)
            {
                return "user disabled";
            }

            return null;
        }

        private void WriteLicenseAuditWarning(Exception ex)
        {
            try
            {
                // WriteWarning itself may throw when there is no task context. The empty catch
                // keeps the audit helpers from ever throwing.
                _taskManager.WriteWarning(ex, "Unable to write the licence change to the user's audit log");
            }
            catch
            {
                // No task context to write to.
            }
        }

        /// <summary>
        /// An offer with no seat ceiling at all - no quota, or an unlimited one - cannot be
        /// provisioned against, because Microsoft licences are always finite.
        /// </summary>
        private static bool OfferHasNoSeatCeiling(QuotaValueInfo quota)
        {
            // Example: a null quota or an allocated value of -1 returns true. An allocated value
            // of 0 returns false and is then caught by the ordinary seat check, because 0 used
            // plus 1 needed exceeds 0.
            return quota == null || quota.QuotaAllocatedValue == UnlimitedQuota;
        }

        /// <summary>
        /// Stores the dependencies. Those wrapped in Defer are reached through .Value only at the
        /// point of use.
        /// </summary>
        public Office365LicensesController(
            SecurityContext securityContext,
            Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> userController,
            Defer<TalleRex.EnterpriseServer.Code.HostedSolution.IOrganizationController> organizationController,
            Defer<TalleRex.EnterpriseServer.Code.ExchangeServer.IExchangeServerController> exchangeServerController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<ISystemController> systemController,
            Defer<IBotController> botController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            Defer<IOffice365SyncController> office365SyncController,
            Defer<ITeamsController> teamsController,
            IDbContextFactory dbContextFactory,
            Defer<IPackageController> packageController,
            IClock clock,
            IConnectWiseController connectWiseController, IConnectWisePolicy connectWisePolicy, ITaskController taskController,
            Defer<IObjectAuditLogController> objectAuditLogController,
            ISubscriptionLockService subscriptionLockService,
            ISubscriptionQuantityService subscriptionQuantityService)
        {
            _office365SyncController = office365SyncController;
            _dbContextFactory = dbContextFactory;
            _packageController = packageController;
            _clock = clock;
            _connectWiseController = connectWiseController;
            _connectWisePolicy = connectWisePolicy;
            _taskController = taskController;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _systemController = systemController;
            _teamsController = teamsController;
            _botController = botController;
            _schedulerController = schedulerController;
            _objectAuditLogController = objectAuditLogController;
            _subscriptionLockService = subscriptionLockService;
            _subscriptionQuantityService = subscriptionQuantityService;
        }

        private void SetSubscriptionQuantity(
            MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings,
            int itemId,
            O365Offer offer,
            MosSubscription subscription,
            int quantity,
            SubscriptionStateAction stateAction,
            int maxAllowedValue)
        {
            // Forwards the request to the quantity service with the offer id and the subscription
            // id, formatted with "D" in the invariant culture. maxAllowedValue passes the seat
            // ceiling through.
            _subscriptionQuantityService.SetQuantity(
                mos,
                settings,
                itemId,
                offer.OfferId,
                subscription.Id.ToString("D", CultureInfo.InvariantCulture),
                quantity,
                stateAction,
                maxAllowedValue);
        }

        private int ResolveBaselineQuantity(int itemId, string offerId, int reportedQuantity)
        {
            // A pending quantity recorded by the service overrides the quantity reported by
            // Microsoft. Example: reported 10 and pending 12 gives 12, while reported 10 with
            // nothing pending gives 10.
            return _subscriptionQuantityService.GetPendingQuantity(itemId, offerId).GetValueOrDefault(reportedQuantity);
        }

        /// <summary>
        /// See <see cref="IOffice365LicensesController.ValidateO365LicenseChangePlan"/>.
        /// A read-only pre-flight of a change plan: decodes the same actions
        /// <see cref="ChangeO365UsersLicenses"/> acts on, then projects their net seat demand per
        /// offer onto the package quota through <see cref="IMicrosoftOnlineServicesController.GetOfferQuota"/>.
        /// No licence is read, bought or changed.
        /// </summary>
        public O365LicenseChangePlanValidation ValidateO365LicenseChangePlan(int itemId, string[] actionsData)
        {
            // A null array throws. Each string is decoded by the ChangeLicenseAction constructor,
            // exactly as ChangeO365UsersLicenses decodes it.
            ArgumentNullException.ThrowIfNull(actionsData);

            return ValidateChangePlan(itemId,
                actionsData.Select(d => new ChangeLicenseAction(d)).ToArray());
        }

        private O365LicenseChangePlanValidation ValidateChangePlan(int itemId, ChangeLicenseAction[] actions)
        {
            var validation = new O365LicenseChangePlanValidation();
            // Offer ids are compared without regard to case, so "abc" and "ABC" add to one demand
            // line.
            var demand = new Dictionary<string, O365OfferQuotaProjection>(StringComparer.OrdinalIgnoreCase);

            // Returns the demand line for an offer, creating it on first use. A null offer id is
            // keyed as the empty string.
            O365OfferQuotaProjection Line(string offerId)
            {
                var key = offerId ?? string.Empty;
                if (!demand.TryGetValue(key, out var line))
                {
                    line = new O365OfferQuotaProjection { OfferId = key };
                    demand[key] = line;
                }
                return line;
            }

            foreach (var action in actions)
            {
                // A mismatched action blocks the whole plan and adds no seat demand.
                if (action.ItemId != itemId)
                {
                    // A mismatched plan must not pass the check on the wrong org's quota.
                    validation.IsAllowed = false;
                    validation.Blocks.Add($"Action for account {action.AccountId} targets organization {action.ItemId}, "
                        + $"but this plan is being validated for organization {itemId}.");
                    continue;
                }

                // Unknown action types are ignored rather than validated against the wrong seats.
                switch (action.ActionType)
                {
                    case ActionType.AddLicense:
                        Line(action.NewLicenseOfferId).SeatsRequested++;
                        break;
                    case ActionType.RemoveLicense:
                        // A removal with no old offer id is counted against its new offer id.
                        Line(string.IsNullOrEmpty(action.OldLicenseOfferId)
                            ? action.NewLicenseOfferId
                            : action.OldLicenseOfferId).SeatsReleased++;
                        break;
                    // A change requests one seat on the new offer and releases one on the old.
                    // Example: three adds of A, one remove of A and a change A→B give A 3
                    // requested and 2 released, so net 1, and B net 1.
                    case ActionType.ChangeLicense:
                        Line(action.NewLicenseOfferId).SeatsRequested++;
                        Line(action.OldLicenseOfferId).SeatsReleased++;
                        break;
                }
            }

            foreach (var line in demand.Values)
            {
                // The net can be zero or negative when releases outweigh requests. Such lines are
                // never blocked.
                line.NetSeats = line.SeatsRequested - line.SeatsReleased;

                // A line with an empty offer id is skipped before Offers.Add, so it never appears
                // in the validation result.
                if (string.IsNullOrEmpty(line.OfferId)) continue;

                var offer = _microsoftOnlineServicesController.Value.GetO365Offer(line.OfferId, false);
                line.OfferName = offer?.DisplayName;

                // GetOfferQuota is the existing provisioning ceiling: the package item quota an
                // Office365 offer is built on, least the seats already in use.
                var quota = _microsoftOnlineServicesController.Value.GetOfferQuota(itemId, line.OfferId);
                // A missing quota reads as 0 used and unlimited, so SeatsAvailable becomes -1.
                line.QuotaUsed = quota?.QuotaUsedValue ?? 0;
                line.QuotaAllocated = quota?.QuotaAllocatedValue ?? UnlimitedQuota;
                line.SeatsAvailable = line.QuotaAllocated == UnlimitedQuota
                    ? -1
                    : line.QuotaAllocated - line.QuotaUsed;

                // Example: net 2 with a null quota blocks, even though the unlimited branch below
                // would have allowed it.
                if (line.NetSeats > 0 && OfferHasNoSeatCeiling(quota))
                {
                    // Without a ceiling the seat check below could never fire, so the purchase
                    // is blocked here.
                    line.ExceedsQuota = true;
                    validation.IsAllowed = false;
                    validation.Blocks.Add($"'{line.OfferName ?? line.OfferId}': {NoSeatCeilingMessage}");
                }
                else if (line.QuotaAllocated != UnlimitedQuota
                    && line.NetSeats > 0
                    && line.QuotaUsed + line.NetSeats > line.QuotaAllocated)
                {
                    // An error is raised when there are no more free seats.
                    line.ExceedsQuota = true;
                    validation.IsAllowed = false;
                    validation.Blocks.Add($"'{line.OfferName ?? line.OfferId}': {line.NetSeats} seat(s) needed "
                        + $"but {Math.Max(line.SeatsAvailable, 0)} available "
                        + $"({line.QuotaUsed}/{line.QuotaAllocated} of the package quota already used).");
                }

                validation.Offers.Add(line);
            }

            return validation;
        }

        private ChangeO365LicenseResultObject[] BuildQuotaBlockedResults(ChangeLicenseAction[] actions,
            O365LicenseChangePlanValidation validation)
        {
            // Every block message is joined into one reason. That reason is attached to every
            // action, including those whose own offer would have fit.
            var reason = string.Join(" ", validation.Blocks);
            // One timestamp, in local time from the injected clock, is shared by all results.
            var now = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;

            return actions.Select(a =>
            {
                var item = new ChangeO365LicenseResultObject
                {
                    AccountId = a.AccountId,
                    DateTime = now,
                    LicenseOfferId = string.IsNullOrEmpty(a.NewLicenseOfferId) ? a.OldLicenseOfferId : a.NewLicenseOfferId
                };
                // Any action type other than remove or add is labelled as a change.
                item.ActionType = a.ActionType == ActionType.RemoveLicense
                    ? REMOVE_LICENSE
                    : a.ActionType == ActionType.AddLicense
                        ? ADD_LICENSE
                        : CHANGE_LICENSE;
                item.AddError(reason, null);
                return item;
            }).ToArray();
        }

        public ChangeO365LicenseResultObject[] ChangeO365UsersLicenses(string[] actionsData, UserInfo selectedUser)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CHANGE_OFFICE365_USERS_LICENSES"))
            {
                var result = new List<ChangeO365LicenseResultObject>();
                try
                {
                    var actions = actionsData.Select(d => new ChangeLicenseAction(d)).ToArray();
                    // The progress maximum is the number of actions. The retry below moves the
                    // current value back so the swaps it re-runs fit within that maximum.
                    _taskManager.IndicatorMaximum = actionsData.Length;
                    _taskManager.IndicatorCurrent = 0;

                    // Every ChangeLicenseAction carries its own ItemId, so resolve the plan's
                    // organization from the actions themselves and confirm each one is targeted at it.
                    var organizationId = actions.Length == 0 ? 0 : actions[0].ItemId;
                    var plan = ValidateChangePlan(organizationId, actions);
                    // A blocked plan changes nothing. Each block is written as a task error and
                    // per-action failure results are returned instead of an exception.
                    if (!plan.IsAllowed)
                    {
                        foreach (var block in plan.Blocks)
                        {
                            _taskManager.WriteError(block);
                        }
                        _taskManager.WriteError("Licence change cancelled before any change was made - the plan does not fit the "
                            + "package quota. No seats were bought and no licences were changed.");

                        return BuildQuotaBlockedResults(actions, plan);
                    }

                    // Actions run grouped by type in a fixed order, removals, then additions, then
                    // changes, whatever their order in actionsData.
                    var toDelete = actions.Where(a => a.ActionType == ActionType.RemoveLicense).ToArray();
                    DoLicenseActions(toDelete, result, DeleteO365LicenseFromUsers, ActionType.RemoveLicense);

                    var toAdd = actions.Where(a => a.ActionType == ActionType.AddLicense).ToArray();
                    DoLicenseActions(toAdd, result, AddO365LicenseToUsers, ActionType.AddLicense);

                    var toChange = actions.Where(a => a.ActionType == ActionType.ChangeLicense).ToArray();
                    DoLicenseActions(toChange, result, ChangeO365LicenseToUsers, ActionType.ChangeLicense);

                    // When Microsoft will not take a direct swap, the old offer is removed first
                    // and the new one added second. Retrying only the swaps that failed keeps a
                    // good change intact when other parts of the batch fail.
                    if (result.Exists(i => i.ActionType == CHANGE_LICENSE && !i.IsSuccess))
                    {
                        _taskManager.Write("Change license failed. Try to remove and add license.");

                        // A failed change result is matched back to its action by the new offer id
                        // and the account id. Both must equal the action's NewLicenseOfferId and
                        // AccountId.
                        var failedChanges = actions
                            .Where(a => a.ActionType == ActionType.ChangeLicense)
                            .Where(a => result.Any(r => r.ActionType == CHANGE_LICENSE && !r.IsSuccess
                                && r.LicenseOfferId == a.NewLicenseOfferId && r.AccountId == a.AccountId))
                            .ToArray();

                        // The failed change results are dropped, so the remove and add results
                        // from the retry take their place. Successful changes are kept.
                        result = result
                            .Where(i => i.ActionType != CHANGE_LICENSE || i.IsSuccess)
                            .ToList();

                        // Rewinds the progress indicator by the number of swaps being retried
                        // before the first retry pass.
                        _taskManager.IndicatorCurrent -= failedChanges.Length;
                        RetryFailedChangesAsRemoveThenAdd(failedChanges, result);
                    }

                    return result.ToArray();
                }
                catch (Exception ex)
                {
                    // Logs the error to the task and rethrows. The using block still ends the
                    // task.
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the removal pass for all failed swaps and then the addition pass for all of them.
        /// The addition pass runs even for accounts whose removal failed, and an empty array does
        /// nothing.
        /// </summary>
        private void RetryFailedChangesAsRemoveThenAdd(ChangeLicenseAction[] failedChanges, List<ChangeO365LicenseResultObject> result)
        {
            if (failedChanges.Length == 0) return;

            DoLicenseActions(failedChanges, result, DeleteO365LicenseFromUsers, ActionType.RemoveLicense);
            // Rewinds the indicator again so the addition pass covers the same range as the
            // removal pass.
            _taskManager.IndicatorCurrent -= failedChanges.Length;
            DoLicenseActions(failedChanges, result, AddO365LicenseToUsers, ActionType.AddLicense);
        }
    }
}
