/*
 * Runs User Role operations over a list of accounts in an organization, each public method inside
 * its own background task. Every method logs its inputs, normalizes the account ids and returns an
 * empty list at once when none remain. Otherwise it builds one compliance context for the
 * organization and hands it to RunBulkStepAsync for each account in turn, with a delegate that
 * does that account's work. Results are collected in account order, and LogBulkSummary reports the
 * counts at the end. Any exception reaching a method's catch is passed to the task's WriteError,
 * and whatever that returns is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Tasks;


namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    internal sealed partial class UserRoleBulkService : IUserRoleBulkService
    {
        /// <summary>
        /// Task manager used for logging, the task item name, interruption points and error
        /// reporting throughout each bulk call.
        /// </summary>
        private readonly ITaskManager tasks;
        private readonly UserRoleComplianceService compliance;
        private readonly UserRoleApplyService apply;
        private readonly UserRoleStore store;
        private readonly UserRoleDescriber describer;
        private readonly UserRoleWriter writer;
        private readonly UserRoleHistoryService history;

        /// <summary>
        /// Stores each dependency as given; nothing is checked here, so a null one only fails when
        /// a method first uses it.
        /// </summary>
        public UserRoleBulkService(ITaskManager taskManager, UserRoleComplianceService complianceService,
            UserRoleApplyService apply, UserRoleStore store, UserRoleDescriber describer,
            UserRoleWriter writer, UserRoleHistoryService history)
        {
            this.tasks = taskManager;
            this.compliance = complianceService;
            this.apply = apply;
            this.store = store;
            this.describer = describer;
            this.writer = writer;
            this.history = history;
        }

        #region IUserRoleBulkService

        /// <summary>
        /// Assigns the role to each account and applies its settings; when includeLicenses is
        /// false, the kinds in UserRolesShared.LicenseKinds are left out.
        /// </summary>
        public async Task<IList<UserRoleBulkResult>> AssignUserRoleBulk(int itemId, IReadOnlyList<int> accountIds,
            int userRoleId, bool includeLicenses = false)
        {
            // requestedAccounts records the raw count (0 for a null list) before normalization, so
            // it can differ from the number of ids written at accountIds and processed.
            using (var taskLog = this.tasks.StartTask("USER_ROLES", "ASSIGN_USER_ROLE_BULK", itemId,
                new List<BackgroundTaskParameter>
                {
                    new BackgroundTaskParameter("userRoleId", userRoleId),
                    new BackgroundTaskParameter("includeLicenses", includeLicenses),
                    new BackgroundTaskParameter("requestedAccounts", accountIds?.Count ?? 0)
                }))
            {
                try
                {
                    var ids = UserRolesShared.NormalizeBulkAccountIds(accountIds);
                    this.tasks.WriteParameter("accountIds", string.Join(",", ids));

                    var results = new List<UserRoleBulkResult>(ids.Count);
                    // This return comes before the context is built and the role is looked up, so
                    // an empty list succeeds even for an unknown role id or a read-only context.
                    if (ids.Count == 0)
                    {
                        return results;
                    }

                    // One context is created per call and shared by every account's step, so all
                    // steps see the same role set.
                    var context = this.compliance.CreateContext(itemId);
                    // Assign and Fix demand a writable context; Unassign and RecordOnly do not
                    // call this.
                    UserRolesShared.DemandNotReadOnly(context);

                    // An unknown role id throws business error -5311 before any account is
                    // touched; the catch below reports it through WriteError.
                    var role = context.Roles.GetValueOrDefault(userRoleId) ?? throw BusinessErrorCodes.Exception(-5311);
                    this.tasks.ItemName = role.Name;

                    // A null list excludes no kinds, so licenses are applied too.
                    var excluded = includeLicenses ? null : UserRolesShared.LicenseKinds;

                    foreach (var accountId in ids)
                    {
                        this.tasks.InterruptionPoint();

                        // The role id is passed to the core call, with "BulkAssign" as the source
                        // tag; each step's result is added in the order of ids.
                        results.Add(await this.RunBulkStepAsync(accountId, "assigning User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture),
                            () => this.apply.AssignUserRoleCoreAsync(itemId, accountId, userRoleId, null, excluded, context, "BulkAssign")));
                    }

                    this.LogBulkSummary(itemId, "assign User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture), results);

                    return results;
                }
                catch (Exception exception)
                {
                    // The thrown exception is the one WriteError returns, with role and
                    // organization ids formatted in the invariant culture.
                    throw this.tasks.WriteError(exception, "Bulk assign of User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " in organization " + itemId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " failed");
                }
            }
        }

        /// <summary>
        /// Removes the role from each account, using the same context and loop as the assign path,
        /// but without the read-only demand.
        /// </summary>
        public async Task<IList<UserRoleBulkResult>> UnassignUserRoleBulk(int itemId,
            IReadOnlyList<int> accountIds, int userRoleId)
        {
            using (var taskLog = this.tasks.StartTask("USER_ROLES", "UNASSIGN_USER_ROLE_BULK", itemId,
                new List<BackgroundTaskParameter>
                {
                    new BackgroundTaskParameter("userRoleId", userRoleId),
                    new BackgroundTaskParameter("requestedAccounts", accountIds?.Count ?? 0)
                }))
            {
                try
                {
                    var ids = UserRolesShared.NormalizeBulkAccountIds(accountIds);
                    this.tasks.WriteParameter("accountIds", string.Join(",", ids));

                    var results = new List<UserRoleBulkResult>(ids.Count);
                    if (ids.Count == 0)
                    {
                        return results;
                    }

                    var context = this.compliance.CreateContext(itemId);
                    var role = context.Roles.GetValueOrDefault(userRoleId) ?? throw BusinessErrorCodes.Exception(-5311);
                    this.tasks.ItemName = role.Name;

                    foreach (var accountId in ids)
                    {
                        this.tasks.InterruptionPoint();

                        // The same "BulkAssign" source tag as the assign path is passed here for
                        // removals.
                        results.Add(await this.RunBulkStepAsync(accountId, "removing User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture),
                            () => this.apply.UnassignUserRoleCoreAsync(itemId, accountId, userRoleId, null, context, "BulkAssign")));
                    }

                    this.LogBulkSummary(itemId, "remove User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture), results);

                    return results;
                }
                catch (Exception exception)
                {
                    throw this.tasks.WriteError(exception, "Bulk removal of User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " in organization " + itemId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " failed");
                }
            }
        }

        /// <summary>
        /// Fixes compliance issues for each account, skipping the setting kinds named in
        /// excludedKinds and, unless includeLicenses is true, licenses as well.
        /// </summary>
        public async Task<IList<UserRoleBulkResult>> FixUserRoleIssuesBulk(int itemId,
            IReadOnlyList<int> accountIds, string[] excludedKinds, bool includeLicenses = false)
        {
            using (var taskLog = this.tasks.StartTask("USER_ROLES", "FIX_USER_ROLE_ISSUES_BULK", itemId,
                new List<BackgroundTaskParameter>
                {
                    new BackgroundTaskParameter("requestedAccounts", accountIds?.Count ?? 0),
                    new BackgroundTaskParameter("excludedKinds", string.Join(",", excludedKinds ?? Array.Empty<string>())),
                    new BackgroundTaskParameter("includeLicenses", includeLicenses)
                }))
            {
                try
                {
                    // Parsing runs before the account list is normalized, so it still happens when
                    // no accounts remain.
                    var excluded = UserRolesShared.ParseExcludedKinds(excludedKinds);
                    // Example: excludedKinds null and includeLicenses false gives a set holding
                    // only License; with includeLicenses true the set stays empty.
                    if (!includeLicenses)
                    {
                        excluded.Add(UserRoleSettingKind.License);
                    }

                    var ids = UserRolesShared.NormalizeBulkAccountIds(accountIds);
                    this.tasks.WriteParameter("accountIds", string.Join(",", ids));

                    var results = new List<UserRoleBulkResult>(ids.Count);
                    if (ids.Count == 0)
                    {
                        return results;
                    }

                    // No role is involved here, so there is no -5311 check and ItemName is not
                    // set.
                    var context = this.compliance.CreateContext(itemId);
                    UserRolesShared.DemandNotReadOnly(context);

                    foreach (var accountId in ids)
                    {
                        this.tasks.InterruptionPoint();

                        // An empty exclusion set is passed as null rather than as an empty set.
                        results.Add(await this.RunBulkStepAsync(accountId, "fixing User Roles issues",
                            () => this.apply.FixUserRoleIssuesCoreAsync(itemId, accountId, null, excluded.Count == 0 ? null : excluded, context)));
                    }

                    this.LogBulkSummary(itemId, "fix User Roles issues", results);

                    return results;
                }
                catch (Exception exception)
                {
                    throw this.tasks.WriteError(exception, "Bulk fix of User Roles issues in organization " + itemId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " failed");
                }
            }
        }

        /// <summary>
        /// Marks the role as assigned in the history without applying any of its settings, then
        /// rechecks each account's compliance.
        /// </summary>
        public async Task<IList<UserRoleBulkResult>> AssignUserRoleRecordOnly(int itemId,
            IReadOnlyList<int> accountIds, int userRoleId)
        {
            using (var taskLog = this.tasks.StartTask("USER_ROLES", "ASSIGN_USER_ROLE_RECORD_ONLY", itemId,
                new List<BackgroundTaskParameter>
                {
                    new BackgroundTaskParameter("userRoleId", userRoleId),
                    new BackgroundTaskParameter("requestedAccounts", accountIds?.Count ?? 0)
                }))
            {
                try
                {
                    var ids = UserRolesShared.NormalizeBulkAccountIds(accountIds);
                    this.tasks.WriteParameter("accountIds", string.Join(",", ids));

                    var results = new List<UserRoleBulkResult>(ids.Count);
                    if (ids.Count == 0)
                    {
                        return results;
                    }

                    var context = this.compliance.CreateContext(itemId);
                    // Looked up once before the loop; every step's delegate reuses role.Name for
                    // the history entry, log text and audit entry.
                    var role = context.Roles.GetValueOrDefault(userRoleId) ?? throw BusinessErrorCodes.Exception(-5311);
                    this.tasks.ItemName = role.Name;

                    foreach (var accountId in ids)
                    {
                        this.tasks.InterruptionPoint();

                        results.Add(await this.RunBulkStepAsync(accountId, "recording User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture),
                            async () =>
                            {
                                // Each account is checked for membership in the organization and
                                // for not being deleted before anything is recorded for it.
                                this.store.EnsureAccountInOrganization(itemId, accountId);
                                this.apply.DemandNotDeleted(itemId, accountId);

                                // The returned flag decides the branch: true means a new entry was
                                // written; false is treated as an existing assignment.
                                var applied = this.history.RecordAssignment(itemId, accountId, userRoleId, role.Name, "RecordOnly", null);

                                var result = new UserRoleApplyResult();

                                if (applied)
                                {
                                    this.tasks.Write("User Role '" + role.Name + "' recorded for account " + accountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " without applying its settings");

                                    // The audit entry is only written when the history call
                                    // reported a new assignment.
                                    await this.store.LogUserAsync(accountId, ObjectAuditLogActionType.Update, "User Role '" + role.Name + "' assigned without applying its settings (recorded only)", new AuditPropertyChange<string, bool>(role.Name, true));
                                }
                                else
                                {
                                    // An existing assignment is reported as skipped, using the
                                    // "Apply.AlreadyAssigned" text with the role name.
                                    result.Skipped.Add(UserRolesTexts.Get("Apply.AlreadyAssigned", role.Name));
                                }

                                // Compliance is rechecked in both branches, so a skipped account
                                // still gets a current compliance result.
                                result.Compliance = await this.compliance.RecheckAsync(context, accountId, true);

                                return result;
                            }));
                    }

                    this.LogBulkSummary(itemId, "record User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture), results);

                    return results;
                }
                catch (Exception exception)
                {
                    throw this.tasks.WriteError(exception, "Recording User Role " + userRoleId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " in organization " + itemId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " failed");
                }
            }
        }

        #endregion

        #region Shared

        /// <summary>
        /// A result counts as failed when Success is false. Example: five results where accounts 7
        /// and 9 failed produce "3 succeeded, 2 failed (accounts 7,9)", written as a warning; with
        /// no failures the accounts list is left out and the message is written as a plain entry.
        /// </summary>
        private void LogBulkSummary(int itemId, string what, IReadOnlyCollection<UserRoleBulkResult> results)
        {
            var failed = results.Where(r => !r.Success).Select(r => r.AccountId).ToList();

            var message = "User Roles bulk " + what + " in organization " + itemId.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + ": " + (results.Count - failed.Count).ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " succeeded, " + failed.Count.ToString(global::System.Globalization.CultureInfo.InvariantCulture) + " failed" + (failed.Count > 0 ? " (accounts " + string.Join(",", failed) + ")" : string.Empty);

            if (failed.Count > 0)
            {
                this.tasks.WriteWarning(message);
            }
            else
            {
                this.tasks.Write(message);
            }
        }

        #endregion
    }
}
