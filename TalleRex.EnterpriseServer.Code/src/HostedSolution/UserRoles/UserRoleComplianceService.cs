using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    internal sealed class UserRoleComplianceService : IUserRoleComplianceService
    {
        private readonly IDbContextFactory dbContextFactory;
        private readonly ITaskManager taskManager;
        private readonly UserRoleStore store;
        private readonly UserRoleEvaluator evaluator;
        private readonly UserRoleWriter writer;

        public UserRoleComplianceService(IDbContextFactory dbContextFactory, ITaskManager taskManager,
            UserRoleStore store, UserRoleEvaluator evaluator, UserRoleWriter writer)
        {
            this.dbContextFactory = dbContextFactory;
            this.taskManager = taskManager;
            this.store = store;
            this.evaluator = evaluator;
            this.writer = writer;
        }

        private void SaveComplianceStatus(UserRoleComplianceResult result)
        {
            // Single-account convenience wrapper - delegates to the batch path, one connection/transaction.
            SaveComplianceStatuses(new[] { result });
        }

        // Save all the given results in one connection/transaction. An account with no assigned roles has its row removed.
        // A duplicate-key failure on the first attempt (a concurrent runner inserted the same row) is logged and retried
        // once as updates; any other failure is logged and rethrown.
        internal void SaveComplianceStatuses(IReadOnlyCollection<UserRoleComplianceResult> results)
        {
            // An empty batch returns before any context is created, so FlushPending can call this
            // again right after a clear without touching the database.
            if (results.Count == 0)
                return;

            // Duplicate account IDs in results collapse to one key here. Within the loop below,
            // later results for the same account overwrite the fields staged by earlier ones.
            var accountIds = results.Select(r => r.AccountId).Distinct().ToList();
            int attempt = 1;
            // Runs at most twice. The duplicate-key filter only matches on attempt 1, so a second
            // failure of any kind reaches the general catch and is rethrown.
            while (true)
            {
                // Each attempt gets a fresh context, so the retry re-reads the rows a concurrent
                // runner committed instead of reusing the failed change tracker.
                using (var context = dbContextFactory.Create())
                {
                    // Load the rows that already exist for these accounts BEFORE staging (NOT AsNoTracking: this context tracks what it loads, and
                    // the update below mutates the SAME instance the tracker holds).
                    var existing = context.UserRoleComplianceStatus
                        .Where(s => accountIds.Contains(s.AccountId))
                        .ToDictionary(s => s.AccountId);

                    foreach (var result in results)
                    {
                        // An account without a stored row leaves row null, which sends it to the
                        // insert branch.
                        existing.TryGetValue(result.AccountId, out var row);
                        // No assigned roles means no row should exist. A missing row needs no
                        // delete, so this result is simply skipped.
                        if (result.AssignedRoles.Count == 0)
                        {
                            if (row != null)
                                context.UserRoleComplianceStatus.Remove(row);
                            continue;
                        }
                        if (row == null)
                        {
                            // New account: add the row and track it so later results in this same batch reuse it instead of
                            // adding it twice.
                            row = new UserRoleComplianceStatusEntity { AccountId = result.AccountId };
                            context.UserRoleComplianceStatus.Add(row);
                            existing[result.AccountId] = row;
                        }
                        // These fields are set on both new and loaded rows, so one assignment
                        // block serves inserts and tracked updates.
                        row.IssueCount = result.IssueCount;
                        row.WarningCount = result.Warnings.Count;
                        row.CheckedDate = result.CheckedDate;
                        row.Issues = UserRoleStatusSerializer.SerializeIssues(result.Issues);
                        row.Warnings = UserRoleStatusSerializer.SerializeWarnings(result.Warnings);
                    }

                    try
                    {
                        context.SaveChanges();
                        return;
                    }
                    catch (DbUpdateException ex) when (attempt == 1 && UserRolesShared.IsDuplicateKey(ex))
                    {
                        // A concurrent runner inserted the same AccountId row between our read and
                        // insert - the next attempt reads it back and takes the tracked-update path.
                        taskManager.WriteWarning(ex, $"Saving {results.Count} User Roles compliance status(es) hit a duplicate key (a concurrent check saved " +
                            $"the same user first) - retrying as updates. Accounts: {string.Join(", ", accountIds)}");
                    }
                    catch (Exception ex)
                    {
                        // Rethrown after logging. The sweep's FlushPending catches and logs this
                        // again, so a failed batch never stops the sweep.
                        taskManager.WriteError(ex, $"Saving {results.Count} User Roles compliance status(es) failed. Accounts: {string.Join(", ", accountIds)}");
                        throw;
                    }
                }
                attempt++;
            }
        }

        public async Task<UserRoleComplianceResult> CheckUserCompliance(int itemId, int accountId)
        {
            // Throws before any evaluation if the account is not part of this organization.
            store.EnsureAccountInOrganization(itemId, accountId);
            var context = CreateContext(itemId, organizationMode: false);
            var result = await evaluator.EvaluateUserAsync(context, accountId);
            // Never persist a compliance row for a soft-deleted account - the live per-user check is still allowed,
            // only the status write is skipped.
            if (!IsDeletedAccount(itemId, accountId))
                SaveComplianceStatus(result);
            return ApplyCallerPermissions(result);
        }

        private UserRoleComplianceResult ApplyCallerPermissions(UserRoleComplianceResult result)
        {
            // Only issues that are still fixable, not conflicts and not pending are re-checked
            // against the caller's permissions. The others keep their CanFix as evaluated.
            foreach (var issue in result.Issues.Where(i => i.CanFix && !i.IsConflict && !i.IsPending))
            {
                // A null Target is passed as an empty string. A non-null reason means the caller
                // lacks the permission to fix this issue.
                var reason = writer.MissingPermissionReason(new Requirement { Kind = issue.Kind, Field = issue.Field, Target = issue.Target ?? string.Empty }, false);
                if (reason != null)
                {
                    // Mutates the issue objects held by the result, so the returned result and the
                    // input are the same instance.
                    issue.CanFix = false;
                    issue.CannotFixReason = reason;
                }
            }
            return result;
        }

        internal bool IsDeletedAccount(int itemId, int accountId)
        {
            var accountTypes = store.GetOrganizationAccountTypes(itemId, new[] { accountId });
            // An account with no type returned counts as not type 11, so its status is saved.
            return accountTypes.TryGetValue(accountId, out var accountType) && accountType == 11;
        }

        internal async Task<UserRoleComplianceResult> RecheckAsync(ComplianceContext context, int accountId, bool afterChange = true)
        {
            if (afterChange)
                context.InvalidateMembershipReads(); // The preceding fix round may have changed memberships - re-resolve them.
            var result = await evaluator.EvaluateUserAsync(context, accountId);
            // No type-11 check is made here, unlike CheckUserCompliance.
            SaveComplianceStatus(result);
            return ApplyCallerPermissions(result);
        }

        public async Task<List<UserRoleComplianceResult>> CheckOrganizationCompliance(int itemId, CancellationToken cancellationToken = default)
        {
            var run = await RunOrganizationComplianceCheck(itemId, cancellationToken);
            // A budget timeout becomes an exception for this caller. Results already computed have
            // been saved by the run, but they are not returned.
            if (run.TimedOut)
                throw new OperationCanceledException(cancellationToken);
            return run.Results;
        }

        public async Task<UserRoleComplianceRun> RunOrganizationComplianceCheck(int itemId, CancellationToken cancellationToken = default)
        {
            var sw = Stopwatch.StartNew();
            var run = new UserRoleComplianceRun();
            // This context is shared by every account in the sweep, so role definitions are loaded
            // once and role warnings accumulate across the run.
            var context = CreateContext(itemId, organizationMode: true, cancellationToken: cancellationToken);
            // Results are saved in batches of 50 as the loop goes, and whatever is left is saved on timeout, cancellation
            // or completion, so statuses already computed are never thrown away.
            var pending = new List<UserRoleComplianceResult>();
            // Errors are logged and swallowed, and pending is cleared either way, so a batch that
            // failed to save is not retried in a later flush.
            void FlushPending()
            {
                var affected = pending.Select(r => r.AccountId).ToList();
                try
                {
                    SaveComplianceStatuses(pending);
                }
                catch (Exception ex)
                {
                    taskManager.WriteError(ex, $"Saving User Roles compliance statuses failed for organization {itemId} " +
                        $"({affected.Count} accounts: {string.Join(",", affected)})");
                }
                pending.Clear();
            }

            // Pre-pass over the organization's role assignments: status rows of accounts that no longer have any role
            // assignment here are deleted before any evaluation work runs, and this cleanup is not subject to the timeout.
            List<(int, List<int>)> ordered;
            using (var context_db = dbContextFactory.Create())
            {
                var allAccounts = context_db.UserRoleAssignments.AsNoTracking()
                    .Where(a => a.Account!.ItemID == itemId && a.UserRole!.OrgItemId == itemId)
                    .Select(a => new { a.AccountId, a.UserRoleId, AccountType = a.Account!.AccountType })
                    .ToList();
                // An account with any type-11 row is excluded entirely. Skipped starts at this
                // count, and unreached accounts are added only on cancellation.
                var deletedIds = allAccounts.Where(r => r.AccountType == 11).Select(r => r.AccountId).ToHashSet();
                var assignments = allAccounts
                    .Where(r => !deletedIds.Contains(r.AccountId))
                    .GroupBy(r => r.AccountId)
                    .ToDictionary(g => g.Key, g => g.Select(r => r.UserRoleId).ToList());
                run.Skipped = deletedIds.Count;
                var accountIds = assignments.Keys.ToList();
                // Status rows of type-11 accounts are left in place. Only rows of other accounts
                // that lack an assignment in this organization are removed.
                var orphanStatuses = context_db.UserRoleComplianceStatus
                    .Where(s => s.Account!.ItemID == itemId && s.Account.AccountType != 11 && !accountIds.Contains(s.AccountId))
                    .ToList();
                if (orphanStatuses.Count > 0)
                {
                    context_db.UserRoleComplianceStatus.RemoveRange(orphanStatuses);
                    // Saved immediately, before the time-budget loop, so the cleanup completes
                    // even if the sweep later times out.
                    context_db.SaveChanges();
                }

                // Oldest CheckedDate first (accounts without a status row sort first), then account ID for determinism:
                // every run picks the stalest accounts first.
                var lastChecked = context_db.UserRoleComplianceStatus.AsNoTracking()
                    .Where(s => s.Account!.ItemID == itemId)
                    .Select(s => new { s.AccountId, s.CheckedDate })
                    .ToDictionary(s => s.AccountId, s => s.CheckedDate);
                // Accounts with no status row map to DateTime.MinValue and come first. For
                // example, accounts 7 (no row), 3 (checked yesterday) and 5 (checked last week)
                // run in the order 7, 5, 3.
                ordered = assignments
                    .OrderBy(a => lastChecked.TryGetValue(a.Key, out var t) ? t : DateTime.MinValue)
                    .ThenBy(a => a.Key)
                    .Select(a => (a.Key, a.Value))
                    .ToList();
            }

            try
            {
                try
                {
                    foreach (var (accountId, roleIds) in ordered)
                    {
                        // Checked once per account, so an account whose evaluation has started
                        // finishes unless the evaluator itself observes the token.
                        cancellationToken.ThrowIfCancellationRequested();
                        try
                        {
                            // Role IDs missing from the loaded roles are dropped. The rest are
                            // sorted by name, ignoring case, then by ID, so evaluation order does
                            // not depend on assignment order.
                            var effective = roleIds.Where(context.Roles.ContainsKey).Select(id => context.Roles[id]).OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase).ThenBy(r => r.Id).ToList();
                            var result = await evaluator.EvaluateUserAsync(context, accountId, effective);
                            run.Results.Add(result);
                            pending.Add(result);
                            run.Attempted++;
                        }
                        catch (OperationCanceledException ex) when (UserRolesShared.IsTaskCancel(ex, cancellationToken))
                        {
                            // Task cancellation leaves the loop and reaches the timeout handling
                            // below instead of being counted as a per-account failure.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            run.Attempted++; // It WAS attempted - failing counts here would look like never-attempted Skipped in the run summary.
                            run.Failed++;
                            run.FailedAccountIds.Add(accountId);
                            taskManager.WriteError(ex, $"User Roles compliance check failed for account {accountId} of organization {itemId}");
                        }
                        // Checked after failures too. A failed account adds nothing to pending, so
                        // batches hold only successful results.
                        if (pending.Count >= 50)
                            FlushPending();
                    }
                }
                catch (OperationCanceledException)
                {
                    run.TimedOut = true;
                    // Attempted includes failed accounts, so this counts exactly the accounts the
                    // loop never reached.
                    run.Skipped += ordered.Count - run.Attempted; // Accounts the loop never reached.
                    // Cancellation through the given token is the time budget: partial results are returned so the caller
                    // can report and reschedule. Any other cancellation propagates after saving and logging what was done.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        // The elapsed time and summary are produced here because the rethrow skips
                        // the normal-path logging below.
                        run.ElapsedMs = sw.ElapsedMilliseconds;
                        FlushPending();
                        LogSweepSummary(context, itemId, run);
                        throw;
                    }
                }
            }
            finally
            {
                // Runs again after the flush on the rethrow path, where pending is already empty
                // and the save returns at once.
                FlushPending(); // Covers normal completion and cancellation alike.
            }
            run.ElapsedMs = sw.ElapsedMilliseconds;
            LogSweepSummary(context, itemId, run);
            return run;
        }

        // End-of-run telemetry for the sweep: one summary line, plus one line per drifted account listing its issue keys.
        private void LogSweepSummary(ComplianceContext context, int itemId, UserRoleComplianceRun run)
        {
            // Role definition warnings collected during the run are returned with it.
            run.RoleWarnings = context.RoleWarnings.Values.ToList();
            var withIssues = run.Results.Where(r => r.IssueCount > 0).ToList();
            var warned = run.Results.Count(r => r.Warnings.Count > 0);
            var summary = $"User Roles compliance run for organization {itemId}{(run.TimedOut ? " stopped early" : string.Empty)}: " +
                $"attempted {run.Attempted}, drifted {withIssues.Count}, unverified {warned}, failed {run.Failed}, " +
                $"skipped {run.Skipped}, elapsed {run.ElapsedMs} ms";
            // Timed-out or partially failed runs log at warning level; neither write stops at an interruption point.
            if (run.TimedOut || run.Failed > 0)
                taskManager.WriteWarningWithoutInterruptionPoint(summary);
            else
                taskManager.WriteWithoutInterruptionPoint(summary);
            foreach (var result in withIssues)
                taskManager.WriteWithoutInterruptionPoint($"User Roles drift: account {result.AccountId} {result.UserPrincipalName}: " +
                    string.Join(", ", result.Issues.Select(i => i.Key)));
        }

        /// <summary>
        /// Roles are keyed by ID. Duplicate IDs from the store would make ToDictionary throw.
        /// </summary>
        internal ComplianceContext CreateContext(int itemId, bool organizationMode = false, CancellationToken cancellationToken = default) => new ComplianceContext
        {
            ItemId = itemId,
            OrganizationMode = organizationMode,
            CancellationToken = cancellationToken,
            IsReadOnly = store.IsReadOnlyTenant(itemId),
            Roles = store.LoadRoles(itemId).ToDictionary(r => r.Id)
        };

        // CheckUserCompliance for each of the selected users (at most MaxBulkAccounts, one context shared), the statuses
        // saved in one batch (none for a deleted account); a user that cannot be checked is counted as failed with the
        // reason, and the others still run. Drifted/unverified count as the organization sweep's summary counts them.
        public async Task<UserRoleBulkCheckSummary> CheckUserRolesComplianceBulk(int itemId, IReadOnlyList<int> accountIds)
        {
            var ids = UserRolesShared.NormalizeBulkAccountIds(accountIds);
            var summary = new UserRoleBulkCheckSummary();
            if (ids.Count == 0)
                return summary;
            var context = CreateContext(itemId);
            var results = new List<UserRoleComplianceResult>();
            foreach (var accountId in ids)
            {
                try
                {
                    store.EnsureAccountInOrganization(itemId, accountId);
                    var result = await evaluator.EvaluateUserAsync(context, accountId);
                    if (!IsDeletedAccount(itemId, accountId))
                        results.Add(result);
                    summary.Checked++;
                    if (result.IssueCount > 0)
                        summary.Drifted++;
                    if (result.Warnings.Count > 0)
                        summary.Unverified++;
                    summary.Users.Add(new UserRoleBulkCheckUser { AccountId = accountId, DisplayName = result.DisplayName,
                        UserPrincipalName = result.UserPrincipalName, IssueCount = result.IssueCount, WarningCount = result.Warnings.Count });
                }
                catch (Exception ex) when (!UserRolesShared.IsTaskCancel(ex))
                {
                    summary.Failed++;
                    summary.Users.Add(new UserRoleBulkCheckUser { AccountId = accountId, Error = UserRolesShared.FailureText(ex) });
                    taskManager.WriteWarning(ex, $"User Roles compliance check failed for account {accountId} of organization {itemId}");
                }
            }
            SaveComplianceStatuses(results);
            return summary;
        }
    }
}
