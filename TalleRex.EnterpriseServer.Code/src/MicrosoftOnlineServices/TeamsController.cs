/*
 * Manages Microsoft Teams user plans for hosted organizations. Plan rows and their policy
 * collections are stored through Entity Framework, applied to users through a remote proxy
 * resolved per organization, and recorded as per-account rows in the TeamsUsers table. Reads fetch
 * Teams users for the organization's tenant, match them to local organization accounts by user
 * principal name, and attach each account's locally assigned plan. Plan lists for a customer are
 * gathered by walking up the owner chain, and an organization's default plan is read either from
 * the organization record or from the IsDefault flags on plan rows. Most operations log into a
 * task started on the task manager, and each method reports failure in its own way: BoolResult
 * error codes, negative ints, null, or rethrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Every dependency is passed in through the constructor. The Defer-wrapped ones are reached
    /// through .Value at each use. The data provider, context factory, security context and task
    /// manager are used directly.
    /// </summary>
    public class TeamsController : ITeamsController
    {
        /// <summary>
        /// Used for lookups outside Entity Framework: finding the user that owns an organization,
        /// reading an Exchange organization, and storing an organization's default plan id. Its
        /// readers are turned into objects with FillObjectFromDataReader.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        /// <summary>
        /// Each method creates its own EnterpriseServerContext inside a using block, so tracked
        /// entities never carry over from one call to the next.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        /// <summary>
        /// Used only by RunAssignTeamsUserPlanTask, to queue a one-time task that assigns a plan
        /// later instead of inline.
        /// </summary>
        private readonly Defer<ISchedulerController> schedulerController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        /// <summary>
        /// Provides the CheckAccount gate for methods that change plans, and the effective user id
        /// under which queued assignment tasks are created.
        /// </summary>
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// StartTask returns a disposable scope that Write and WriteError log into. WriteError also
        /// returns an exception, which several catch blocks throw directly.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Installs the Teams app and grants its consent per account. Its async calls are waited on
        /// synchronously with GetAwaiter().GetResult().
        /// </summary>
        private readonly Defer<IBotController> _botController;

        /// <summary>
        /// The constructor only stores its arguments and calls none of them.
        /// </summary>
        public TeamsController(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IUserController> userController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            IDbContextFactory dbContextFactory,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils,
            Defer<IBotController> botController,
            Defer<ISchedulerController> schedulerController)
        {
            _dataProvider = dataProvider;
            _dbContextFactory = dbContextFactory;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            this.schedulerController = schedulerController;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _userController = userController;
            _botController = botController;
        }

        #region Users

        /// <summary>
        /// Assigns the plan in Teams first, then records it locally, then optionally installs and
        /// consents the bot app. Returns success even when the bot step fails.
        /// </summary>
        public BoolResult SetTeamsUserPlan(int itemId, int accountId, int planId, bool logError = true)
        {
            // IsSuccess starts as true and changes only when SetError runs in a catch block;
            // remote failures return the provider's own result instead.
            var result = new BoolResult { IsSuccess = true };

            // Every return path in the method leaves this using block, so the task is disposed
            // however the call ends.
            using (var task = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_TEAMS_USER_PLAN"))
            {
                try
                {
                    // The inputs are logged first, so any later error in the same task can be
                    // matched to the account and plan.
                    _taskManager.Write($"itemId={itemId}; accountId={accountId}; planId={planId}");

                    // This call returns the proxy and fills organization with the O365 settings.
                    // TenantId comes from those settings and is formatted with "D", which gives 32
                    // hex digits in hyphenated groups.
                    var teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, itemId);
                    // The plan is loaded from the database with all of its policy collections. A
                    // load error is logged in its own task by FuncWithErrorLogging and then
                    // rethrown into the outer catch here.
                    var plan = GetTeamsUserPlan(planId);
                    // The account supplies both the user principal name and the Azure object id
                    // that the remote call sends.
                    var organizationUser = _organizationController.Value.GetAccount(itemId, accountId, false);

                    // A null TenantId makes ?. pass null as the tenant string. The whole plan
                    // object, with its policies, goes to the provider.
                    var setUserTeamsPlanResult = teams.SetTeamsUserPlan(organization.TenantId?.ToString("D"), organizationUser.UserPrincipalName,
                        organizationUser.AzureObjectId, plan);
                    if (!setUserTeamsPlanResult.IsSuccess)
                    {
                        // This line is written whatever logError is, so a remote failure is always
                        // visible in the task log.
                        _taskManager.Write($"Failed to update settings for {organization.TenantId?.ToString("D")}. AzureObjectId: {organizationUser.AzureObjectId}. Plan Id: {plan.Id}. Check the TenantId settings and make sure everything is set up correctly.");
                        // With logError false every failure returns an empty BoolResult instead of
                        // the provider's result carrying error codes.
                        return (logError) ? setUserTeamsPlanResult : new BoolResult();
                    }

                    // The database row is written only after the remote assignment succeeded, so a
                    // remote failure never records the plan locally.
                    try
                    {
                        // A failure in this block leaves the plan applied in Teams but not
                        // recorded locally; the remote change is not undone.
                        using (var db = _dbContextFactory.Create())
                        {
                            // Only the first row with this AccountId is updated. Any further row
                            // for the same account keeps its old plan id.
                            var teamsUser = db.TeamsUsers.FirstOrDefault(u => u.AccountId == accountId);

                            if (teamsUser != null)
                            {
                                // For an existing row, ModifiedDate is not updated.
                                teamsUser.TeamsUserPlanId = planId;
                            }
                            else
                            {
                                // A new row takes AccountId from the account returned by
                                // GetAccount and the plan id from the loaded plan. The update
                                // branch above uses the planId argument instead.
                                teamsUser = new TeamsUsersEntity
                                {
                                    AccountId = organizationUser.AccountId,
                                    TeamsUserPlanId = plan.Id,
                                    CreatedDate = DateTime.Now,
                                    ModifiedDate = DateTime.Now
                                };
                                db.TeamsUsers.Add(teamsUser);
                            }

                            // A single SaveChanges writes either the insert or the update.
                            db.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // With logError false, the exception is not logged and an empty BoolResult
                        // goes back to the caller.
                        if (!logError)
                        {
                            return new BoolResult();
                        }

                        result.SetError("CANNOT_ADD_TEAMS_USER_TO_DATABASE");
                        _taskManager.WriteError(ex);
                        return result;
                    }

                    // Bot app installation is best-effort: its failures are logged but do not
                    // change the successful result of the plan assignment.
                    try
                    {
                        // The organization settings are read again here, so a failure reading them
                        // falls into the bot catch below and does not fail the plan assignment.
                        var resultOrganization = _organizationController.Value.GetOrganizationO365Settings(itemId);
                        if (resultOrganization.InstallTelrivanForNewUsers)
                        {
                            // The app install finishes before consent is attempted. Blocking on
                            // the task keeps this method synchronous.
                            _botController.Value.AddTeamsAppForOrganizationUserIfNeeded(itemId, accountId).GetAwaiter().GetResult();
                            // Consent is granted only when the app installation step ran, so
                            // ConsentTelrivanAppForAllUsers has no effect without
                            // InstallTelrivanForNewUsers.
                            if (resultOrganization.ConsentTelrivanAppForAllUsers)
                            {
                                _botController.Value.AddOrUpdateTeamsAppConsentForOrganizationUser(itemId, accountId).GetAwaiter().GetResult();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // The exception is logged with its own message, and the method goes on to
                        // return success.
                        _taskManager.WriteError(exception, "Unable to install Telrivan app");
                    }
                    
                    // IsSuccess is already true at this point. This line is reached only after
                    // both the remote and database steps succeeded.
                    result.IsSuccess = true;
                    return result;
                }
                catch (Exception ex)
                {
                    // This outer catch handles failures in the proxy lookup, plan load and account
                    // lookup, and exceptions thrown by the remote call itself.
                    if (!logError)
                    {
                        return new BoolResult();
                    }

                    result.SetError("CANNOT_SET_USERS_PLAN");
                    _taskManager.WriteError(ex);
                    return result;
                }
            }
        }

        /// <summary>
        /// Batch version of SetTeamsUserPlan with one remote call for all users; it does not touch
        /// the bot app and always reports errors.
        /// </summary>
        public BoolResult SetTeamsUserPlanMultiply(int itemId, int[] accountIds, int planId, bool notChangeOrgWidePolicies = false)
        {
            // Here the result is changed only in the catch blocks; a remote failure returns the
            // provider's result unchanged.
            var result = new BoolResult { IsSuccess = true };

            using (RunningBackgroundTask task = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_TEAMS_USER_PLAN"))
            {
                try
                {
                    // The proxy and the tenant settings are resolved once for the whole batch.
                    MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                    // The plan is loaded once and reused for every account in accountIds.
                    TeamsUserPlan plan = GetTeamsUserPlan(planId);

                    // User principal names are collected in the same order as accountIds.
                    var organizationUserPrincipalNames = new List<string>();
                    // GetAccount is called once per account before any remote change, so one
                    // failing lookup aborts the whole batch through the outer catch.
                    foreach (var accountId in accountIds)
                    {
                        var organizationUser = _organizationController.Value.GetAccount(itemId, accountId, false);
                        organizationUserPrincipalNames.Add(organizationUser.UserPrincipalName);
                    }

                    // All users are sent in one remote call; notChangeOrgWidePolicies is passed
                    // through to the provider unchanged.
                    var setUserTeamsPlanResult = teams.SetTeamsUserPlanForUsers(organization.TenantId?.ToString("D"), organizationUserPrincipalNames.ToArray(),
                        plan, notChangeOrgWidePolicies);
                    // Unlike the single-user method, there is no logError switch here: the
                    // provider's failure result is returned as it is, and nothing is written to
                    // the database.
                    if (!setUserTeamsPlanResult.IsSuccess)
                    {
                        return setUserTeamsPlanResult;
                    }

                    try
                    {
                        using (var db = _dbContextFactory.Create())
                        {
                            // SaveChanges runs per account, so if one account fails, the earlier
                            // accounts stay saved with the new plan while the result reports an
                            // error.
                            foreach (var accountId in accountIds)
                            {
                                // Each account is looked up on its own. For example, 3 accounts
                                // mean 3 queries and 3 SaveChanges calls.
                                var teamsUser = db.TeamsUsers.FirstOrDefault(u => u.AccountId == accountId);
                                if (teamsUser != null)
                                {
                                    teamsUser.TeamsUserPlanId = planId;
                                    db.SaveChanges();
                                }
                                else
                                {
                                    // New rows here set the TeamsUserPlan navigation from Find and
                                    // leave CreatedDate and ModifiedDate unset, unlike the insert
                                    // in SetTeamsUserPlan.
                                    teamsUser = new TeamsUsersEntity
                                    {
                                        AccountId = accountId,
                                        TeamsUserPlanId = plan.Id,
                                        TeamsUserPlan = db.TeamsUserPlans.Find(plan.Id)
                                    };

                                    db.TeamsUsers.Add(teamsUser);
                                    db.SaveChanges();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reaching this line means the remote change already happened for every
                        // user in the batch.
                        result.SetError("CANNOT_ADD_TEAMS_USER_TO_DATABASE");
                        _taskManager.WriteError(ex);
                        return result;
                    }

                    // Success is reported only after every account row has been saved.
                    result.IsSuccess = true;
                    return result;
                }
                catch (Exception ex)
                {
                    // This catch also covers a failing GetAccount, which stops the batch before
                    // any remote call.
                    result.SetError("CANNOT_SET_USERS_PLAN");
                    _taskManager.WriteError(ex);
                    return result;
                }
            }
        }

        /// <summary>
        /// Applies the given plan in Teams only; nothing is recorded in the database.
        /// </summary>
        public BoolResult SetTeamsUserGeneralSettings(int itemId, int accountId, TeamsUserPlan plan)
        {
            // The plan is sent exactly as passed in, with no database lookup, so it need not be a
            // stored plan.
            var result = new BoolResult { IsSuccess = true };

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_TEAMS_USER_PLAN"))
            {
                try
                {
                    MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                    OrganizationUser organizationUser = _organizationController.Value.GetAccount(itemId, accountId, false);
                    BoolResult setUserTeamsPlanResult = teams.SetTeamsUserPlan(organization.TenantId?.ToString("D"), organizationUser.UserPrincipalName,
                        organizationUser.AzureObjectId, plan);
                    // A provider failure returns the provider's BoolResult, which carries its own
                    // error codes, instead of CANNOT_SET_USERS_PLAN.
                    if (!setUserTeamsPlanResult.IsSuccess)
                    {
                        return setUserTeamsPlanResult;
                    }

                    result.IsSuccess = true;
                    return result;
                }
                catch (Exception ex)
                {
                    result.SetError("CANNOT_SET_USERS_PLAN");
                    _taskManager.WriteError(ex);
                    return result;
                }
            }
        }

        /// <summary>
        /// Loads one plan by id, eagerly including every policy collection, and maps it with
        /// ToTeamsUserPlan. Errors are logged under their own task and rethrown.
        /// </summary>
        public TeamsUserPlan GetTeamsUserPlan(int planId)
        {
            return FuncWithErrorLogging("GET_SKYPE_ONLINE_USER_PLAN", () =>
            {
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    // Select(p => p) is an identity projection. The Include and ThenInclude chain
                    // loads all related rows before the context is disposed. The second-level
                    // loads are normalization rules per dial plan, PSTN usages per voice routing
                    // policy, and emergency numbers per emergency call routing policy.
                    return db.TeamsUserPlans
                        .Select(p => p)
                        .Include(p => p.TeamsCallingPolicies)
                        .Include(p => p.TeamsChannelsPolicies)
                        .Include(p => p.TeamsMeetingPolicies)
                        .Include(p => p.TeamsMessagingPolicies)
                        .Include(p => p.TeamsCallerIdPolicies)
                        .Include(p => p.TeamsCallParkPolicies)
                        .Include(p => p.TeamsUpdateManagementPolicies)
                        .Include(p => p.TeamsEmergencyCallingPolicies)
                        .Include(p => p.TeamsMeetingBroadcastPolicies)
                        .Include(p => p.TeamsDialPlans)
                        .ThenInclude(d => d.TeamsNormalizationRules)
                        .Include(p => p.TeamsOnlineVoiceRoutingPolicies)
                        .ThenInclude(p => p.TeamsOnlinePstnUsages)
                        .Include(p => p.TeamsEmergencyCallRoutingPolicies)
                        .ThenInclude(p => p.TeamsEmergencyNumbers)
                        .FirstOrDefault(p => p.Id == planId)
                        .ToTeamsUserPlan();
                }
            });
        }

        /// <summary>
        /// Returns the new plan's id. When CheckAccount rejects the caller as a demo admin, it
        /// returns that negative code instead. Any other failure is logged and thrown.
        /// </summary>
        public int AddTeamsUserPlan(TeamsUserPlan plan)
        {
            // A negative result from CheckAccount is returned as it is, so callers must treat any
            // negative return as a rejection rather than an id.
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // plan.Id is passed only as extra task information; the id actually stored is the one
            // generated on save.
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_TEAMS_USER_PLAN", plan.Id))
            {
                try
                {
                    // CustomerId is filled from the owner of the organization's package only when
                    // the caller left it 0 for an organization plan.
                    if (plan.ItemId > 0 && plan.CustomerId == 0)
                    {
                        // If the organization or its package cannot be read, an exception follows,
                        // and the catch logs and rethrows it.
                        var org = _organizationController.Value.GetOrganization(plan.ItemId);
                        var packageInfo = _packageController.Value.GetPackage(org.PackageId);
                        plan.CustomerId = packageInfo.UserId;
                    }

                    using (var db = _dbContextFactory.Create())
                    {
                        // The mapped entity is added with Add, which also adds any related
                        // entities reachable from it.
                        var planEntity = plan.ToTeamsUserPlansEntity();
                        db.TeamsUserPlans.Add(planEntity);
                        db.SaveChanges();

                        // Returns the id generated for the saved entity.
                        return planEntity.Id;
                    }
                }
                catch (Exception ex)
                {
                    // The catch throws the exception object that WriteError returns, so callers
                    // see an exception rather than a return code.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns 0 on success.
        /// </summary>
        public int UpdateTeamsUserPlan(TeamsUserPlan plan)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            // The mapping runs before the try block, so an exception while mapping is neither
            // logged here nor turned into -1; it reaches the caller directly.
            var planEntity = plan.ToTeamsUserPlansEntity();

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_TEAMS_USER_PLAN", planEntity.Id))
            {
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // The transaction wraps the one SaveChanges. Disposing it without Commit,
                        // as happens when SaveChanges throws, rolls the work back.
                        using (var trans = db.Database.BeginTransaction())
                        {
                            // Update attaches the mapped entity graph as modified, so the plan and
                            // its related policy entities are written as supplied by the caller.
                            db.TeamsUserPlans.Update(planEntity);
                            db.SaveChanges();
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    // Failures return -1, while a failed account check returns its own negative
                    // code.
                    return -1;
                }

                // Reached only after the commit succeeded.
                return 0;
            }
        }

        /// <summary>
        /// Deleting a missing plan is not an error. Assigned and default plans are rejected with
        /// business errors that the catch logs and rethrows.
        /// </summary>
        public int DeleteTeamsUserPlan(int planId)
        {
            // The demo-admin check runs before any task starts, so a rejection leaves no task
            // entry.
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            using (_taskManager.StartTask("SKYPE_ONLINE", "DELETE_TEAMS_USER_PLAN", planId))
            {
                try
                {
                    using (var db = _dbContextFactory.Create())
                    {
                        // Find returns an entity already tracked by this context, or otherwise
                        // queries the database by key.
                        var teamsUserPlan = db.TeamsUserPlans.Find(planId);
                        if (teamsUserPlan == null)
                        {
                            _taskManager.Write($"Teams user plan {planId} was not found - nothing to delete");
                            return 0;
                        }

                        // Only assignments to accounts that exist in ExchangeAccounts and are not
                        // shared mailboxes block deletion; TeamsUsers rows for shared mailboxes or
                        // for accounts with no ExchangeAccounts row are not counted.
                        var assignedUsersCount = db.TeamsUsers
                            .Count(u => u.TeamsUserPlanId == planId &&
                                        db.ExchangeAccounts.Any(a => a.AccountID == u.AccountId && a.AccountType != (int)ExchangeAccountType.SharedMailbox));
                        // For example, two TeamsUsers rows on this plan, one for a user mailbox
                        // and one for a shared mailbox, give a count of 1, which blocks deletion.
                        if (assignedUsersCount > 0)
                        {
                            _taskManager.Write($"Teams user plan '{teamsUserPlan.PlanName}' (Id={planId}) is assigned to {assignedUsersCount} user(s) - not deleted");
                            // The business exception thrown here is caught below and thrown again
                            // through WriteError with the deletion context message.
                            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_TEAMS_USER_PLAN_ASSIGNED_TO_USERS, $"The Teams User Plan '{teamsUserPlan.PlanName}' is assigned to {assignedUsersCount} user(s) and cannot be deleted. Assign those users another plan first.");
                        }

                        // A plan is treated as a default when it is a global default (ItemId 0 and
                        // IsDefault) or when any organization points at it through
                        // TeamsUserPlanId, even if IsDefault is false on the plan row itself.
                        if (teamsUserPlan is { ItemId: 0, IsDefault: true } || db.ExchangeOrganizations.Any(o => o.TeamsUserPlanId == planId))
                        {
                            _taskManager.Write($"Teams user plan '{teamsUserPlan.PlanName}' (Id={planId}) is a default plan - not deleted");
                            throw BusinessErrorCodes.Exception(BusinessErrorCodes.ERROR_TEAMS_USER_PLAN_IS_DEFAULT, $"The Teams User Plan '{teamsUserPlan.PlanName}' is the default plan of an organization and cannot be deleted. Set another default plan first.");
                        }

                        // This line is reached only when the plan has no counted assignment and is
                        // not a default of any kind.
                        db.TeamsUserPlans.Remove(teamsUserPlan);

                        db.SaveChanges();

                        return 0;
                    }
                }
                catch (Exception ex)
                {
                    // Every failure, including the two business errors above, leaves as the
                    // exception that WriteError returns.
                    throw _taskManager.WriteError(ex, $"Deleting Teams user plan {planId} failed");
                }
            }
        }

        public async Task<TeamsUsersPagedResult> GetTeamsUsers(int itemId)
        {
            // count int.MaxValue with startRow 0 returns every filtered user in one page.
            return await GetTeamsUsersPaged(itemId, string.Empty, string.Empty, string.Empty, "asc", 0, int.MaxValue);
        }

        /// <summary>
        /// Fetches all Teams users of the tenant, pairs each one with a local O365 account, and
        /// attaches that account's assigned plan. It then filters, sorts and pages in memory.
        /// Errors are logged and rethrown.
        /// </summary>
        public async Task<TeamsUsersPagedResult> GetTeamsUsersPaged(int itemId, string filterColumn, string filter,
            string sortColumn, string sortDirection, int startRow, int count)
        {
            var result = new TeamsUsersPagedResult { IsSuccess = true };

            using (RunningBackgroundTask task = _taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_TEAMS_USERS"))
            {
                try
                {
                    MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                    // The tenant id is formatted with the invariant culture here. All users are
                    // fetched before any filtering or paging.
                    TeamsUser[] teamsUsers = teams.GetTeamsUsers(organization.TenantId?.ToString("D", CultureInfo.InvariantCulture));
                    // All organization accounts are loaded once and then searched for every Teams
                    // user, so the work grows with the product of the two list sizes.
                    List<OrganizationUser> organizationUsers = (await _organizationController.Value.GetOrganizationAllUsers(itemId)).ToList();

                    foreach (TeamsUser teamsUser in teamsUsers)
                    {
                        // The UPN match is case-insensitive and only considers accounts flagged as
                        // O365; the first match wins if two accounts share a UPN.
                        OrganizationUser organizationUser = organizationUsers.Find(user =>
                            user.IsO365Account && string.Equals(user.UserPrincipalName, teamsUser.UserPrincipalName, StringComparison.CurrentCultureIgnoreCase));

                        if (organizationUser == null)
                        {
                            continue;
                        }

                        teamsUser.AccountId = organizationUser.AccountId;
                        // Each matched user triggers a separate database read for its assigned
                        // plan.
                        TeamsUserPlan plan = GetTeamsUserPlan(organizationUser);
                        if (plan == null)
                        {
                            continue;
                        }

                        // Clearing the plan's TeamsUsers list keeps each user from carrying back a
                        // list of other users on the same plan.
                        plan.TeamsUsers = null;
                        teamsUser.TeamsUserPlan = plan;
                    }

                    // Teams users with no matching O365 organization account keep AccountId 0 and
                    // are dropped here, so only users known to this organization are paged.
                    teamsUsers = teamsUsers.Where(t => t.AccountId > 0).ToArray();

                    // filter must not be null, because ToLower is called on it before the helper's
                    // own null handling.
                    PrepareUsersListWithSortingAndFiltering(filterColumn, sortColumn, sortDirection, filter.ToLower(CultureInfo.InvariantCulture), startRow, count, result, teamsUsers);
                }
                catch (Exception ex)
                {
                    // The error is recorded on result, but the exception is rethrown, so that
                    // result never reaches the caller.
                    result.SetError("GET_TEAMS_USERS");
                    _taskManager.WriteError(ex);

                    throw;
                }

                return result;
            }
        }

        /// <summary>
        /// Errors return null, and are logged only when withLogging is true.
        /// </summary>
        public async Task<TeamsUser> GetTeamsUser(int itemId, int accountId, bool withLogging = true)
        {
            // Fetches the remote entries for one account and returns the first. AccountId and the
            // plan are filled in when an organization account has the same user principal name.
            try
            {
                MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                OrganizationUser organizationUser = _organizationController.Value.GetAccount(itemId, accountId, false);
                // The provider returns an array, and only its first element is returned in the
                // end.
                TeamsUser[] teamsUsers = teams.GetTeamsUser(organization.TenantId?.ToString("D"), organizationUser.UserPrincipalName, organizationUser.AzureObjectId);

                // All organization accounts are loaded just to match the returned entries by user
                // principal name.
                OrganizationUser[] organizationUsers = await _organizationController.Value.GetOrganizationAllUsers(itemId);
                foreach (TeamsUser teamsUser in teamsUsers)
                {
                    // Unlike the paged listing, this match does not require IsO365Account.
                    OrganizationUser organizationUserMatch = organizationUsers.FirstOrDefault(user =>
                        string.Equals(user.UserPrincipalName, teamsUser.UserPrincipalName, StringComparison.CurrentCultureIgnoreCase));

                    if (organizationUserMatch == null)
                    {
                        continue;
                    }

                    teamsUser.AccountId = organizationUserMatch.AccountId;
                    TeamsUserPlan plan = GetTeamsUserPlan(organizationUserMatch);
                    if (plan != null)
                    {
                        teamsUser.TeamsUserPlan = plan;
                    }
                }

                // An empty array gives null, which is the same value an error produces.
                return teamsUsers.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // With withLogging false, the exception is dropped, and only the null return shows
                // that something failed.
                if (withLogging)
                {
                    var result = new TeamsUsersPagedResult { IsSuccess = true };

                    using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_TEAMS_USER"))
                    {
                        result.SetError("GET_TEAMS_USERS");
                        _taskManager.WriteError(ex);
                    }
                }

                return null;
            }
        }

        public TeamsUser GetTeamsUserGeneralSettings(int itemId, int accountId)
        {
            // The ArgumentExceptions below are also logged by FuncWithErrorLogging and then
            // rethrown to the caller.
            return FuncWithErrorLogging("GET_TEAMS_USER_GENERAL_SETTINGS", () =>
            {
                TeamsUser teamsUser = null;
                MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                OrganizationUser organizationUser = _organizationController.Value.GetAccount(itemId, accountId, false);
                if (organizationUser != null)
                {
                    // TenantId must be a non-empty GUID, and at least one of AzureObjectId or
                    // UserPrincipalName must be set before the remote lookup.
                    if (organization.TenantId == null || organization.TenantId == Guid.Empty)
                    {
                        throw new ArgumentException("'TenantId' cannot be null or empty.");
                    }

                    if (string.IsNullOrEmpty(organizationUser.AzureObjectId) && string.IsNullOrEmpty(organizationUser.UserPrincipalName))
                    {
                        throw new ArgumentException("Both 'AzureObjectId' and 'UserPrincipalName' cannot be empty. Please provide at least one.");
                    }

                    // The remote call receives both identifiers, and either one may be empty, as
                    // long as at least one is set.
                    teamsUser = teams.GetTeamsUserGeneralSettings(organization.TenantId?.ToString("D"),
                        organizationUser.UserPrincipalName, organizationUser.AzureObjectId);
                }

                // If the account lookup returned null, teamsUser stays null and null is returned
                // without any remote call.
                if (teamsUser != null)
                {
                    // AccountId is taken from the local account, not from the remote entry.
                    teamsUser.AccountId = organizationUser.AccountId;
                    TeamsUserPlan plan = GetTeamsUserPlan(organizationUser);
                    if (plan != null)
                    {
                        // TeamsUserPlanId is set to the assigned plan's Id, so callers can read
                        // the plan id without the nested object.
                        teamsUser.TeamsUserPlanId = plan.Id;
                        teamsUser.TeamsUserPlan = plan;
                        teamsUser.TeamsUserPlan.Id = plan.Id;
                        teamsUser.TeamsUserPlan.PlanName = plan.PlanName;
                        teamsUser.TeamsUserPlan.ItemId = plan.ItemId;
                        teamsUser.TeamsUserPlan.CustomerId = plan.CustomerId;
                        teamsUser.TeamsUserPlan.PlanType = plan.PlanType;
                        teamsUser.TeamsUserPlan.IsDefault = plan.IsDefault;
                    }
                }

                return teamsUser;
            });
        }

        public TeamsUserPlan GetTeamsUserPlanWithGlobalSettings(int itemId)
        {
            return FuncWithErrorLogging("GET_TEAMS_USER_PLAN_WITH_GLOBAL_SETTINGS", () =>
            {
                MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                // The plan comes from the provider for this tenant; nothing is read from the
                // database here.
                var plan = teams.GeTeamsUserPlanWithGlobalSettings(organization.TenantId?.ToString("D"));
                // The provider's plan carries no organization; ItemId is set here so the caller
                // can tie it to this organization.
                plan.ItemId = itemId;
                return plan;
            });
        }

        /// <summary>
        /// Returns null when the account has no TeamsUsers row. Errors are not caught or logged
        /// here.
        /// </summary>
        public TeamsUserPlan GetTeamsUserPlanByAccountId(int accountId)
        {
            using (var db = _dbContextFactory.Create())
            {
                // The Include paths run through the TeamsUserPlan navigation, so the assignment
                // row, its plan and every policy collection load in one query. Only the first row
                // for the account is used.
                return db.TeamsUsers
                    .Include(u => u.TeamsUserPlan.TeamsCallingPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsChannelsPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsMeetingPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsMessagingPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsCallerIdPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsCallParkPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsMeetingBroadcastPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsUpdateManagementPolicies)
                    .Include(p => p.TeamsUserPlan.TeamsEmergencyCallingPolicies)
                    .Include(u => u.TeamsUserPlan.TeamsDialPlans)
                    .ThenInclude(d => d.TeamsNormalizationRules)
                    .Include(u => u.TeamsUserPlan.TeamsOnlineVoiceRoutingPolicies)
                    .ThenInclude(p => p.TeamsOnlinePstnUsages)
                    .Include(u => u.TeamsUserPlan.TeamsEmergencyCallRoutingPolicies)
                    .ThenInclude(p => p.TeamsEmergencyNumbers)
                    .FirstOrDefault(u => u.AccountId == accountId)?.TeamsUserPlan.ToTeamsUserPlan();
            }
        }

        public List<TeamsUserPlan> GetTeamsUserPlans(int itemId, int customerId)
        {
            return FuncWithErrorLogging("GET_TEAMS_USER_PLANS", () =>
            {
                var plans = new List<TeamsUserPlan>();

                // With an itemId the customer is the user owning that organization and customerId
                // is ignored; with itemId 0 the customerId is used directly.
                UserInfo customer = itemId > 0 ? _dataProvider.GetUserByExchangeOrganizationIdInternally(itemId).FillObjectFromDataReader<UserInfo>() : _userController.Value.GetUser(customerId);
                // This ArgumentException names customerId even when the customer was looked up by
                // itemId.
                if (customer == null) throw new ArgumentException("The customer of the plans was not found.", nameof(customerId));

                // Ordinary users see their organization-specific plans first; resellers and admins
                // start at the customer-wide plans (itemId 0), which keeps organization plans of
                // other organizations out of the list.
                if (customer.Role == UserRole.User)
                {
                    GetTeamsUserPlansByCustomer(itemId, customer, ref plans);
                }
                else
                {
                    GetTeamsUserPlansByCustomer(0, customer, ref plans);
                }

                // With itemId 0, this reads organization 0. When that yields null, the collected
                // plans are returned with their stored flags.
                ExchangeOrganization exchangeOrg = _dataProvider.GetExchangeOrganization(itemId).FillObjectFromDataReader<ExchangeOrganization>();


                // to override org wide plan settings, that are stored in the organizations db entity 
                if (exchangeOrg != null)
                {
                    // Plans are rebuilt with IsDefault taken from the organization's
                    // TeamsUserPlanId, so an organization-level default overrides the IsDefault
                    // flag stored on the plan rows. The rebuilt list is returned only when one of
                    // the plans matches that id; otherwise the plans keep their stored IsDefault
                    // values.
                    var result = plans.Select(p => new TeamsUserPlan
                    {
                        Id = p.Id,
                        CallingPolicy = p.CallingPolicy,
                        ChannelsPolicy = p.ChannelsPolicy,
                        CustomerId = p.CustomerId,
                        IsDefault = p.Id == exchangeOrg.TeamsUserPlanId,
                        ItemId = p.ItemId,
                        MeetingPolicy = p.MeetingPolicy,
                        MessagingPolicy = p.MessagingPolicy,
                        PlanName = p.PlanName,
                        PlanType = p.PlanType,
                        TeamsUsers = p.TeamsUsers,
                        CallerIdPolicy = p.CallerIdPolicy,
                        CallParkPolicy = p.CallParkPolicy,
                        MeetingBroadcastPolicy = p.MeetingBroadcastPolicy,
                        UpdateManagementPolicy = p.UpdateManagementPolicy,
                        DialPlan = p.DialPlan,
                        OnlineVoiceRoutingPolicy = p.OnlineVoiceRoutingPolicy,
                        EmergencyCallingPolicy = p.EmergencyCallingPolicy,
                        EmergencyCallRoutingPolicy = p.EmergencyCallRoutingPolicy
                    }).ToList();

                    // For example, take plans 5 and 7 with the organization's TeamsUserPlanId set
                    // to 7. Plan 7 gets IsDefault true and plan 5 gets false, even if plan 5 was
                    // stored as default. With TeamsUserPlanId 9, no plan matches, and the stored
                    // flags are kept.
                    if (result.Any(p => p.IsDefault))
                    {
                        return result;
                    }
                }

                // This return covers three cases: no organization was read, no plan matched, or
                // the list is empty.
                return plans;
            });
        }

        /// <summary>
        /// Returns 1 on success. When CheckAccount rejects the caller, it returns that negative
        /// code. Other failures are logged and thrown.
        /// </summary>
        public int SetOrganizationDefaultTeamsUserPlan(int itemId, int planId)
        {
            var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemoAdmin);
            if (accountCheck < 0)
            {
                return accountCheck;
            }

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_TEAMS_DEFAULT_PLAN", itemId))
            {
                try
                {
                    // For an organization the default is stored on the organization through the
                    // data provider; for itemId 0 the IsDefault flag is moved among all plans of
                    // the same customer so exactly that plan becomes the default. An unknown
                    // planId at itemId 0 changes nothing and still returns 1.
                    if (itemId > 0)
                    {
                        // The data provider stores the plan id on the organization. Plan rows are
                        // not touched, and planId is not checked for existence.
                        _dataProvider.SetOrganizationDefaultTeamsUserPlan(itemId, planId);
                    }
                    else
                    {
                        using (EnterpriseServerContext db = _dbContextFactory.Create())
                        {
                            TeamsUserPlansEntity plan = db.TeamsUserPlans.Find(planId);
                            if (plan != null)
                            {
                                // For example, customer plans 3, 4 and 6 with planId 4 end up with
                                // IsDefault false, true and false. The query covers plans of every
                                // ItemId for that customer, not only ItemId 0.
                                foreach (TeamsUserPlansEntity p in db.TeamsUserPlans.Where(p => p.CustomerId == plan.CustomerId))
                                {
                                    p.IsDefault = p.Id == plan.Id;
                                }

                                db.SaveChanges();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }

                // Reached for both branches when no exception occurred.
                return 1;
            }
        }

        /// <summary>
        /// Returns the users on a plan within one organization.
        /// </summary>
        public async Task<List<TeamsUser>> GetTeamsUsersByPlanId(int itemId, int planId)
        {
            // For a positive planId the assignments are read from the database and limited to
            // accounts of this organization; otherwise the live Teams user list is filtered by
            // plan id.
            if (planId > 0)
            {
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    // The organization's accounts are loaded so the result can be limited to them,
                    // because a plan's TeamsUsers rows are not restricted to a single
                    // organization.
                    List<OrganizationUser> organizationUsers = _organizationController.Value.GetOrganizationUsers(itemId);

                    TeamsUserPlansEntity teamsUserPlansEntities = db.TeamsUserPlans
                        .Select(p => p)
                        .Include(p => p.TeamsUsers)
                        .FirstOrDefault(p => p.Id == planId);

                    List<TeamsUsersEntity> teamsUsersEntities = teamsUserPlansEntities?.TeamsUsers?.ToList();
                    // A missing plan or a missing collection gives an empty list instead of null.
                    teamsUsersEntities ??= new List<TeamsUsersEntity>();

                    // Each assignment row is checked against the account list with Any. The first
                    // ToList ends the LINQ query before each entity is mapped through
                    // EsMapper.ToTeamsUser.
                    List<TeamsUser> teamsUsers = teamsUsersEntities
                        .Where(u => organizationUsers.Any(ou => ou.AccountId == u.AccountId))
                        .ToList()
                        .ToList(EsMapper.ToTeamsUser);

                    return teamsUsers;
                }
            }

            // For a planId of 0 or below, the full live list is fetched. Because that path
            // attaches plans from the assignment table, a user matches only when its assigned
            // plan's Id equals planId.
            TeamsUsersPagedResult usersResult = await GetTeamsUsers(itemId);

            // Users without a plan have a null TeamsUserPlan and are left out by this filter.
            return usersResult.Value.PageUsers.Where(user => user.TeamsUserPlan?.Id == planId).ToList();
        }

        /// <summary>
        /// Returns true only when a plan was found and the scheduled task was created with a
        /// non-negative id.
        /// </summary>
        public bool AssignTeamsUserPlanIfNeed(string offerId, int itemId, int accountId)
        {
            bool result = false;

            O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId, false);
            // The method returns false when the offer is null, has null resource groups, or has no
            // group named after the Teams resource group.
            if (offer?.ResourceGroups == null || offer.ResourceGroups.All(g => g.Name != O365ResourceGroups.MicrosoftTeams.ToString()))
            {
                return false;
            }

            // A plan already assigned to the account wins over the default, so calling this again
            // reassigns the same plan rather than switching to the current default.
            TeamsUserPlan userPlan = GetTeamsUserPlanByAccountId(accountId);

            // GetTeamsUserPlans receives user.Id, but with a positive itemId it resolves the
            // customer from itemId and ignores that id.
            UserInfo user = _dataProvider.GetUserByExchangeOrganizationIdInternally(itemId).FillObjectFromDataReader<UserInfo>();
            // The plan list is loaded even when the account already has an assigned plan.
            List<TeamsUserPlan> plans = GetTeamsUserPlans(itemId, user.Id);
            if (userPlan is null)
            {
                userPlan = plans.FirstOrDefault(p => p.IsDefault);
            }

            TeamsUserPlan defaultPlan = userPlan;

            // The task is queued with sourcePlanId 0 and notChangeOrgWidePolicies false, under the
            // effective user of the current security context.
            if (defaultPlan != null)
            {
                // Assignment is deferred to a scheduled task; a negative schedule id counts as
                // failure.
                result = RunAssignTeamsUserPlanTask(_securityContext.User.EffectiveUserId, itemId, accountId, 0, defaultPlan.Id, false) >= 0;
            }

            return result;
        }

        /// <summary>
        /// Moves every user assigned to sourcePlanId onto destinationPlanId across all
        /// organizations reachable from userId's users and packages. Exceptions are logged and
        /// swallowed.
        /// </summary>
        public async Task ReStampTeamsUserPlan(int sourcePlanId, int destinationPlanId, int userId, bool notChangeOrgWidePolicies, int itemId)
        {
            // result holds the latest organization's batch result. It is replaced for each
            // organization and logged after each one.
            var result = new BoolResult { IsSuccess = true };
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "RESTAMP_TEAMS_USER_PLAN"))
            {
                try
                {
                    // The profiles under userId are visited, then each profile's packages, then
                    // each package's Exchange organizations, in that nesting.
                    List<UserInfo> profiles = _userController.Value.GetUsers(userId, true, false, false);
                    foreach (UserInfo profile in profiles)
                    {
                        var packages = _packageController.Value.GetPackages(profile.UserId);
                        if (packages == null || packages.Count == 0)
                        {
                            continue;
                        }

                        foreach (PackageInfo info in packages)
                        {
                            // Organizations are read per package. A null or empty list skips to
                            // the next package.
                            var organizations = _exchangeServerController.Value.GetExchangeOrganizations(info.PackageId, false);
                            if (organizations == null || organizations.Count == 0)
                            {
                                continue;
                            }

                            foreach (Organization organization in organizations)
                            {
                                // itemId 0 restamps every organization of every package under the
                                // user; a positive itemId restricts it to that organization.
                                if (itemId > 0 && organization.Id != itemId)
                                {
                                    continue;
                                }

                                // The settings also control the bot steps below for this
                                // organization.
                                OrganizationO365Settings organizationSettings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                                // Organizations without a tenant id are skipped since no Teams
                                // call can be made for them.
                                if (organizationSettings == null || organizationSettings.TenantId == null)
                                {
                                    continue;
                                }

                                // For a positive sourcePlanId, the users come from the assignment
                                // table and are limited to this organization's accounts.
                                List<TeamsUser> users = await GetTeamsUsersByPlanId(organization.Id, sourcePlanId);
                                if (users.Any())
                                {
                                    _taskManager.Write($"Start assign PlanId={destinationPlanId} " +
                                                       $"to these users '{users.Aggregate("", (s, user) => s + user.AccountId + "; ")}'");

                                    // One batch call is made per organization, which changes both
                                    // Teams and the database for all its users on the source plan.
                                    result = SetTeamsUserPlanMultiply(organization.Id,
                                        users.Select(a => a.AccountId).ToArray(), destinationPlanId, notChangeOrgWidePolicies);

                                    // The bot steps run even when the batch call reported errors.
                                    // Any bot exception jumps to the outer catch and ends the
                                    // whole restamp, including organizations not yet visited.
                                    if (organizationSettings.InstallTelrivanForNewUsers)
                                    {
                                        foreach (var user in users)
                                        {
                                            _botController.Value.AddTeamsAppForOrganizationUserIfNeeded(organization.Id, user.AccountId).GetAwaiter().GetResult();
                                            if (organizationSettings.ConsentTelrivanAppForAllUsers)
                                            {
                                                _botController.Value.AddOrUpdateTeamsAppConsentForOrganizationUser(organization.Id, user.AccountId).GetAwaiter().GetResult();
                                            }
                                        }
                                    }

                                    // Errors from the batch call are logged per code and do not
                                    // stop the loop over remaining organizations.
                                    foreach (var error in result.ErrorCodes)
                                    {
                                        _taskManager.WriteError(error);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception stops the remaining organizations. It is logged and not
                    // rethrown, and the method completes normally.
                    result.SetError("CANNOT_SET_USERS_PLAN");
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Queues a one-time scheduled task that carries six string parameters, and returns the
        /// schedule id that CreateOneTimeTask gives.
        /// </summary>
        public int RunAssignTeamsUserPlanTask(int userId, int itemId, int accountId, int sourcePlanId, int destinationPlanId, bool notChangeOrgWidePolicies)
        {
            // This organization's package is preferred for the task. The package list below is
            // only the fallback.
            var organization = _organizationController.Value.GetOrganization(itemId, false);
            // The caller's packages are read even when the organization is found, because the list
            // is fetched before the fallback expression is evaluated.
            var currentUserPackages = _packageController.Value.GetMyPackages(userId);

            // Every value is stored as a string. The boolean uses bool.ToString, which gives
            // "True" or "False".
            var parameters = new[]
            {
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "USER_ID",
                    ParameterValue = userId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "ITEM_ID",
                    ParameterValue = itemId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "ACCOUNT_ID",
                    ParameterValue = accountId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "PLAN_ID_SOURCE",
                    ParameterValue = sourcePlanId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Int,
                    ParameterId = "PLAN_ID_DESTINATION",
                    ParameterValue = destinationPlanId.ToString()
                },
                new ScheduleTaskParameterInfo
                {
                    DataType = ScheduleTaskParameterType.Boolean,
                    ParameterId = "NOT_CHANGE_ORG_WIDE_POLICIES",
                    ParameterValue = notChangeOrgWidePolicies.ToString()
                }
            };

            // Without an organization the task is queued under the first package of the calling
            // user; First throws when that user has no packages.
            int scheduleId = schedulerController.Value.CreateOneTimeTask(organization?.PackageId ?? currentUserPackages.First().PackageId, "SCHEDULE_TASK_ASSIGN_TEAMS_USER_PLAN", "Assign Teams User plan", parameters, int.MaxValue, 60);
            // Returned unchanged. AssignTeamsUserPlanIfNeed treats any value of 0 or more as
            // success.
            return scheduleId;
        }

        /// <summary>
        /// Returns the names of all PSTN usage rows across every plan, deduplicated with Distinct
        /// in the query and not filtered by organization or customer.
        /// </summary>
        public string[] GetTeamsPstnUsagesAll()
        {
            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                return db.TeamsOnlinePstnUsages.Select(u => u.Name).Distinct().ToArray();
            }
        }

        #endregion

        #region Teams Resource Account Policies

        /// <summary>
        /// Pushes the plan's policies to the tenant. The provider's result is returned as it is,
        /// and only exceptions become CANNOT_CREATE_TEAMS_POLICIES.
        /// </summary>
        public BoolResult CreateOrUpdateTeamsPolicies(int itemId, TeamsUserPlan plan)
        {
            var result = new BoolResult { IsSuccess = true };

            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SET_CREATE_OR_UPDATE_TEAMS_POLICIES"))
            {
                try
                {
                    MicrosoftOnlineServicesProxy teams = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings organization, itemId);
                    return teams.CreateOrUpdateTeamsPolicies(organization.TenantId?.ToString("D"), plan);
                }
                catch (Exception ex)
                {
                    result.SetError("CANNOT_CREATE_TEAMS_POLICIES");
                    _taskManager.WriteError(ex);
                    return result;
                }
            }
        }

        #endregion

        #region Local functions

        /// <summary>
        /// Offer checks repeat those inside AssignTeamsUserPlanIfNeed; both return false when the
        /// offer lacks the Teams resource group.
        /// </summary>
        public bool AssignTeamsOnlineUserPlanIfNeed(string offerId, int itemId, int accountId)
        {
            // The offer is fetched here and fetched again inside AssignTeamsUserPlanIfNeed.
            O365Offer offer = _microsoftOnlineServicesController.Value.GetO365Offer(offerId, false);
            if (offer?.ResourceGroups != null)
            {
                bool isUseTeamsOffer = offer.ResourceGroups.Exists(g => g.Name == O365ResourceGroups.MicrosoftTeams.ToString());

                if (isUseTeamsOffer)
                {
                    return AssignTeamsUserPlanIfNeed(offerId, itemId, accountId);
                }
            }

            // A null offer or null resource groups give false, as does an offer without the Teams
            // group.
            return false;
        }

        /// <summary>
        /// Finds the service id from the organization's package and builds a proxy for that service
        /// and organization id.
        /// </summary>
        private MicrosoftOnlineServicesProxy GetMicrosoftOnlineServices(Organization org)
        {
            int serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

            return _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId, org.Id);
        }

        /// <summary>
        /// Filters on one column, sorts on one column, pages the result, and replaces result.Value
        /// with the page and the filtered count.
        /// </summary>
        private void PrepareUsersListWithSortingAndFiltering(string filterColumn, string sortColumn, string sortDirection, string filter, int startRow, int count,
            TeamsUsersPagedResult result, TeamsUser[] teamsUsers)
        {
            // The caller passes filter already lowercased with the invariant culture, and a
            // trailing SQL-style '%' is stripped so "jo%" matches as a plain substring "jo". Only
            // trailing '%' characters are removed; a leading or inner '%' is matched literally.
            filter = (filter ?? "").TrimEnd('%');
            // Any sortDirection other than "asc", compared in lowercase, sorts descending. A null
            // sortDirection throws here.
            if (sortDirection.ToLower() == "asc")
            {
                // Column names are matched case-sensitively, and an unknown filterColumn falls
                // back to the plan name. A user whose chosen field is null never matches, even
                // with an empty filter. For example, a user with a null DisplayName is dropped
                // from the default listing.
                TeamsUser[] emailAddresses = teamsUsers.Where(user =>
                        string.IsNullOrEmpty(filterColumn) || filterColumn == "DisplayName"
                            ? user.DisplayName?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true
                            : filterColumn == "UserPrincipalName"
                                ? user.UserPrincipalName?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true
                                : filterColumn == "SipAddress"
                                    ? user.SipAddress?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true
                                    : user.TeamsUserPlan?.PlanName?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true)
                    .OrderBy(user => string.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName"
                        ? user.DisplayName
                        : sortColumn == "UserPrincipalName"
                            ? user.UserPrincipalName
                            : sortColumn == "SipAddress"
                                ? user.SipAddress
                                : user.TeamsUserPlan?.PlanName)
                    .ToArray();

                // RecordsCount is the number of filtered users, while PageUsers holds only the
                // requested page after Skip/Take.
                result.Value = new TeamsUsersPaged
                {
                    PageUsers = emailAddresses.Skip(startRow).Take(count).ToArray(),
                    RecordsCount = emailAddresses.Length
                };
            }
            else
            {
                // This branch mirrors the ascending one. With the default string comparer, null
                // sort keys come first when ascending and last when descending.
                TeamsUser[] emailAddresses = teamsUsers.Where(user =>
                        string.IsNullOrEmpty(filterColumn) || filterColumn == "DisplayName"
                            ? user.DisplayName?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true
                            : filterColumn == "UserPrincipalName"
                                ? user.UserPrincipalName?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true
                                : filterColumn == "SipAddress"
                                    ? user.SipAddress?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true
                                    : user.TeamsUserPlan?.PlanName?.ToLower(CultureInfo.InvariantCulture).Contains(filter) == true)
                    .OrderByDescending(user => string.IsNullOrEmpty(sortColumn) || sortColumn == "DisplayName"
                        ? user.DisplayName
                        : sortColumn == "UserPrincipalName"
                            ? user.UserPrincipalName
                            : sortColumn == "SipAddress"
                                ? user.SipAddress
                                : user.TeamsUserPlan?.PlanName)
                    .ToArray();

                // For example, 25 matches with startRow 20 and count 10 give 5 PageUsers and a
                // RecordsCount of 25.
                result.Value = new TeamsUsersPaged
                {
                    PageUsers = emailAddresses.Skip(startRow).Take(count).ToArray(),
                    RecordsCount = emailAddresses.Length
                };
            }
        }

        /// <summary>
        /// The plan comes from the local assignment table, not from what Teams reports for the
        /// user.
        /// </summary>
        private TeamsUserPlan GetTeamsUserPlan(OrganizationUser organizationUser)
        {
            // Only the account id is used. The lookup throws if organizationUser is null.
            return GetTeamsUserPlanByAccountId(organizationUser.AccountId);
        }

        /// <summary>
        /// Plans are appended to the list passed in, starting with the customer and moving up
        /// through each owner. Duplicates are not removed.
        /// </summary>
        private void GetTeamsUserPlansByCustomer(int itemId, UserInfo customer, ref List<TeamsUserPlan> plans)
        {
            // Called once per level of the owner walk.
            _taskManager.InterruptionPoint();

            // A null customer ends the recursion. That happens when the owner lookup above it
            // returns null.
            if (customer != null)
            {
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    // For example, a customer called with itemId 12 contributes plans with ItemId
                    // 12 and its own CustomerId. Its owner then contributes plans with ItemId 0
                    // and the owner's id.
                    List<TeamsUserPlansEntity> planEntities = db.TeamsUserPlans
                        .Where(p => p.ItemId == itemId && p.CustomerId == customer.Id)
                        .Select(p => p)
                        .Include(p => p.TeamsCallingPolicies)
                        .Include(p => p.TeamsChannelsPolicies)
                        .Include(p => p.TeamsMeetingPolicies)
                        .Include(p => p.TeamsMessagingPolicies)
                        .Include(p => p.TeamsCallerIdPolicies)
                        .Include(p => p.TeamsCallParkPolicies)
                        .Include(p => p.TeamsUpdateManagementPolicies)
                        .Include(p => p.TeamsMeetingBroadcastPolicies)
                        .Include(p => p.TeamsEmergencyCallingPolicies)
                        .Include(p => p.TeamsDialPlans).ThenInclude(d => d.TeamsNormalizationRules)
                        .Include(p => p.TeamsOnlineVoiceRoutingPolicies).ThenInclude(p => p.TeamsOnlinePstnUsages)
                        .Include(p => p.TeamsEmergencyCallRoutingPolicies).ThenInclude(p => p.TeamsEmergencyNumbers)
                        .ToList();

                    // The entities are mapped after the query has run, while this context is still
                    // open.
                    plans.AddRange(planEntities.ToArray(EsMapper.ToTeamsUserPlan));
                    // The owner lookup and the recursive call run inside this context's using
                    // block, so one context stays open per level of the walk.
                    UserInfo owner = _userController.Value.GetUserInternally(customer.OwnerId);

                    // Walks up the reseller chain: after the customer's own plans for this itemId,
                    // the owner's plans with itemId 0 are added, then the owner's owner's, until
                    // GetUserInternally yields null. A user whose OwnerId leads back to a visited
                    // user would recurse without end.
                    GetTeamsUserPlansByCustomer(0, owner, ref plans);
                }
            }
        }

        /// <summary>
        /// Errors are logged inside a freshly started task named by taskName and then rethrown
        /// unchanged, so callers still see the original exception.
        /// </summary>
        private T FuncWithErrorLogging<T>(string taskName, Func<T> function, object additionalInfo = null)
        {
            try
            {
                return function();
            }
            catch (Exception ex)
            {
                // The task starts only when the function fails, so successful calls leave no task
                // entry.
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName))
                {
                    if (additionalInfo != null)
                    {
                        // additionalInfo is written with ToString before the error, so it appears
                        // first in the task log.
                        _taskManager.Write(additionalInfo.ToString());
                    }

                    _taskManager.WriteError(ex);
                    // throw; keeps the original exception and stack trace. The task scope is
                    // disposed as the exception leaves the using block.
                    throw;
                }
            }
        }

        /// <summary>
        /// Logs and rethrows in the same way as FuncWithErrorLogging, for an action that has no
        /// result.
        /// </summary>
        private void ActionWithErrorLogging(string taskName, Action action, object additionalInfo = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", taskName))
                {
                    if (additionalInfo != null)
                    {
                        _taskManager.Write(additionalInfo.ToString());
                    }

                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        private Organization GetOrganizationWithException(int itemId)
        {
            // A package item of another type makes this cast throw InvalidCastException. A null
            // item stays null and reaches the ApplicationException below.
            var organization = (Organization)_packageController.Value.GetPackageItem(itemId);
            if (organization == null)
            {
                throw new ApplicationException($"Organization is null. ItemId={itemId}");
            }

            return organization;
        }

        #endregion
    }
}
