/*
 * Previews and carries out User Role changes for one hosted account: assigning a role, removing
 * it, and fixing its missing settings. The preview builders compare the requirements of the
 * account's assigned roles with and without the role. They evaluate only the difference against
 * the account's current state and turn it into changes with selection flags and warnings. The Core
 * methods start a background task, rebuild the same preview, record the history entry first, apply
 * the selected changes through the writer, write an audit entry and recheck compliance. Fix paths
 * share SelectFixesAsync and FixAsync, and read-only tenants take preview and forget paths that
 * never call the writer.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;

/// <summary>Previews, assigns, removes and fixes the User Roles of hosted users, as audited background tasks.</summary>
internal sealed class UserRoleApplyService : IUserRoleApplyService
{
    /// <summary>
    /// Business error code raised whenever a role id is not in the context's role map; the preview,
    /// assign and unassign paths all use it.
    /// </summary>
    private const int ErrorUserRoleNotFound = -5311;
    private const int ErrorUserRoleAccountNotFound = -5314;
    private const int ErrorUserRoleAccountDeleted = -5343;
    /// <summary>
    /// Default history source, so every public entry point records its assignment or removal as
    /// manual; Core callers may pass another source.
    /// </summary>
    private const string SourceManual = "Manual";

    private readonly ITaskManager taskManager;
    /// <summary>
    /// Resolved lazily through Value, and only when the O365 settings or the account itself are
    /// needed.
    /// </summary>
    private readonly Defer<IOrganizationController> organizationController;
    private readonly UserRoleStore store;
    private readonly UserRoleComplianceService complianceService;
    private readonly UserRoleEvaluator evaluator;
    private readonly UserRoleDescriber describer;
    private readonly UserRoleWriter writer;
    private readonly UserRoleHistoryService history;
    private readonly UserRoleDefinitionService definitions;

    public UserRoleApplyService(
        ITaskManager taskManager,
        Defer<IOrganizationController> organizationController,
        UserRoleStore store,
        UserRoleComplianceService complianceService,
        UserRoleEvaluator evaluator,
        UserRoleDescriber describer,
        UserRoleWriter writer,
        UserRoleHistoryService history,
        UserRoleDefinitionService definitions)
    {
        this.taskManager = taskManager;
        this.organizationController = organizationController;
        this.store = store;
        this.complianceService = complianceService;
        this.evaluator = evaluator;
        this.describer = describer;
        this.writer = writer;
        this.history = history;
        this.definitions = definitions;
    }

    // ==================
    //    preview
    // ==================

    public async Task<UserRoleChangePreview> PreviewAssignUserRole(int itemId, int accountId, int userRoleId)
    {
        // Runs before the context is built, so the account check comes before any role lookup.
        store.EnsureAccountInOrganization(itemId, accountId);

        var context = complianceService.CreateContext(itemId);
        // An id missing from the context's roles throws instead of producing an empty preview.
        var role = context.Roles.GetValueOrDefault(userRoleId)
                   ?? throw BusinessErrorCodes.Exception(ErrorUserRoleNotFound);

        return (await BuildAssignPreviewAsync(context, accountId, role)).Preview;
    }

    public async Task<UserRoleChangePreview> PreviewRemoveUserRole(int itemId, int accountId, int userRoleId)
    {
        store.EnsureAccountInOrganization(itemId, accountId);

        var context = complianceService.CreateContext(itemId);
        var role = context.Roles.GetValueOrDefault(userRoleId)
                   ?? throw BusinessErrorCodes.Exception(ErrorUserRoleNotFound);

        // No tenant state is evaluated here: the preview carries no changes, only ForgetOnly,
        // matching the forget path that UnassignUserRoleCoreAsync takes for the same tenants.
        if (context.IsReadOnly)
        {
            // nothing gets revoked on the tenant — just a plain "Remove User Role"
            return new UserRoleChangePreview
            {
                AccountId = accountId,
                RoleId = role.Id,
                RoleName = role.Name,
                IsAssign = false,
                IsReadOnlyTenant = true,
                ForgetOnly = true,
            };
        }

        return (await BuildRemovePreviewAsync(context, accountId, role)).Preview;
    }

    /// <summary>One compliance check: what the assigned set would become with + without the role.</summary>
    private async Task<(UserRoleChangePreview Preview, Dictionary<string, Requirement> WantedByKey)> BuildAssignPreviewAsync(
        ComplianceContext context, int accountId, UserRoleDefinition role)
    {
        // The roles currently assigned and a state object for this account; the evaluator reads
        // the state to decide whether each requirement is present.
        var assigned = evaluator.GetAssignedRoles(context, accountId);
        var state = writer.CreateState(context, accountId);
        var preview = new UserRoleChangePreview
        {
            AccountId = accountId,
            RoleId = role.Id,
            RoleName = role.Name,
            IsAssign = true,
            IsReadOnlyTenant = context.IsReadOnly
        };
        // Case-insensitive, like every key set in this class, so keys that differ only in case
        // collapse into one entry.
        var wantedByKey = new Dictionary<string, Requirement>(StringComparer.OrdinalIgnoreCase);

        // Re-assigning a role yields an empty preview and an empty map, so nothing can be selected
        // or applied.
        if (assigned.Any(r => r.Id == role.Id))
        {
            // already assigned — nothing to change
            return (preview, wantedByKey);
        }

        // The diff works on merged requirement sets: for example, if a role already assigned
        // requires a given license, adding another role that requires it too creates no new key,
        // and that license never appears as a change.
        var beforeMerged = UserRoleMerger.Merge(assigned);
        var afterRoles = assigned.ToList();
        afterRoles.Add(role);
        var afterMerged = UserRoleMerger.Merge(afterRoles);

        var beforeKeys = UserRoleRequirements.BuildRequirements(assigned, beforeMerged)
            .Select(r => r.Key).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var newRequirements = UserRoleRequirements.BuildRequirements(afterRoles, afterMerged)
            .Where(r => !beforeKeys.Contains(r.Key)).ToList();

        // Conflicts are compared by their identity string, so only conflicts that the new role
        // introduces reach the preview.
        var beforeConflicts = beforeMerged.Conflicts.Select(UserRolesShared.ConflictIdentity)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        preview.Conflicts = afterMerged.Conflicts.Where(c => !beforeConflicts.Contains(UserRolesShared.ConflictIdentity(c))).ToList();

        foreach (var (requirement, evaluation, failure) in
            await evaluator.EvaluateRequirementsAsync(context, state, newRequirements.Where(r => !r.IsConflict)))
        {
            // A null evaluation, as when the check failed, does not match this pattern, so it
            // falls through and is listed.
            if (evaluation is { Present: true })
            {
                continue; // already met
            }

            // Every requirement that is not present goes into the map, selectable or not;
            // SelectChanges receives the whole map together with the preview's changes.
            wantedByKey[requirement.Key] = requirement;

            // Null means the writer lacks no permission for this requirement; otherwise it is the
            // reason text used as a warning.
            var missing = writer.MissingPermissionReason(requirement, revoke: false);
            // Selected only when the check succeeded, the evaluator can fix it, the tenant is
            // writable and no permission is missing; CanApply takes the same value.
            var selectedByDefault = failure is null && evaluation is { CanFix: true } && !context.IsReadOnly && missing is null;
            preview.Changes.Add(new UserRoleChange
            {
                Key = requirement.Key,
                Kind = requirement.Kind,
                Field = requirement.Field,
                Target = requirement.Target,
                DisplayName = describer.DisplayValue(context, requirement.Kind, requirement.Field, requirement.Target, requirement.SiteList),
                Action = requirement.Kind is UserRoleSettingKind.SharedFolder
                    or UserRoleSettingKind.SharePointPermission
                    ? UserRoleChangeAction.RemoveOthers // brings the Exchange folder / document library to exactly this permission
                    : UserRoleChangeAction.Set,
                Value = describer.DisplayExpected(context, requirement),
                Description = writer.AddDescription(context, requirement),
                SelectedByDefault = selectedByDefault,
                CanApply = selectedByDefault,
                Warning = failure != null ? UserRolesTexts.Get("Warning.CouldNotVerifyState", UserRolesShared.ReasonText(failure))
                    : selectedByDefault ? PurchaseWarning(context, requirement)
                    : evaluation?.CanFix == false ? evaluation.CannotFixReason
                    : context.IsReadOnly ? UserRolesTexts.Get("Reason.ReadOnlyTenant")
                    : missing
            });
        }

        return (preview, wantedByKey);
    }

    /// <summary>
    /// Returns text only for License requirements when seats may be purchased; every other kind, or
    /// a full-quota subscription, gives null.
    /// </summary>
    internal string PurchaseWarning(ComplianceContext context, Requirement requirement)
    {
        if (requirement.Kind != UserRoleSettingKind.License || !MayPurchaseSeats(context))
        {
            return null;
        }

        return "May order a new subscription seat from Microsoft (billable) if no seat is free.";
    }

    /// <summary>Seats may be ordered unless the organization's Microsoft 365 subscription is a full-quota one;
    /// remembered per context.</summary>
    private bool MayPurchaseSeats(ComplianceContext context)
    {
        // When the O365 settings are null, the comparison with true still gives true, so an
        // organization without settings counts as one that may purchase seats.
        return UserRolesShared.Remember(context, "may-purchase-seats", () =>
            organizationController.Value.GetOrganizationO365Settings(context.ItemId)?.FullQuotaSubscription != true);
    }

    private async Task<(UserRoleChangePreview Preview, Dictionary<string, Requirement> RemovedByKey)> BuildRemovePreviewAsync(
        ComplianceContext context, int accountId, UserRoleDefinition role)
    {
        // Only the requirements that vanish when the role is removed are evaluated; callers reach
        // this builder only for writable tenants.
        var assigned = evaluator.GetAssignedRoles(context, accountId);
        var state = writer.CreateState(context, accountId);
        var preview = new UserRoleChangePreview
        {
            AccountId = accountId,
            RoleId = role.Id,
            RoleName = role.Name,
            IsAssign = false,
            IsReadOnlyTenant = context.IsReadOnly
        };
        var removedByKey = new Dictionary<string, Requirement>(StringComparer.OrdinalIgnoreCase);

        // Removing a role the account does not have yields an empty preview and map.
        if (assigned.All(r => r.Id != role.Id))
        {
            return (preview, removedByKey);
        }

        // Builds the keys that stay required without the role; a setting also demanded by another
        // assigned role keeps its key, so it is not revoked.
        var afterRoles = assigned.Where(r => r.Id != role.Id).ToList();
        var afterMerged = UserRoleMerger.Merge(afterRoles);
        var afterKeys = UserRoleRequirements.BuildRequirements(afterRoles, afterMerged).Select(r => r.Key)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Disappearing keys are those of the full current set missing from the set without the
        // role; conflicts are never revoked.
        var disappearing = UserRoleRequirements.BuildRequirements(assigned, UserRoleMerger.Merge(assigned))
            .Where(r => !r.IsConflict && !afterKeys.Contains(r.Key)).ToList();

        foreach (var (requirement, evaluation, failure) in
            await evaluator.EvaluateRequirementsAsync(context, state, disappearing))
        {
            // Skipped only when the check succeeded and the setting is absent; a failed check goes
            // on and ends up in Kept as unverified.
            if (failure is null && evaluation is not { Present: true })
            {
                continue; // already gone — nothing to revoke
            }

            var change = new UserRoleChange
            {
                Key = requirement.Key,
                Kind = requirement.Kind,
                Field = requirement.Field,
                Target = requirement.Target,
                DisplayName = describer.DisplayValue(context, requirement.Kind, requirement.Field, requirement.Target, requirement.SiteList),
                Action = UserRoleChangeAction.Remove,
                Value = describer.DisplayExpected(context, requirement)
            };

            var missing = writer.MissingPermissionReason(requirement, revoke: true);
            // With no failure, evaluation is non-null here, because a null evaluation with no
            // failure was skipped above. The order is failed check, kind not revocable, then
            // granted through a group.
            var keptReason = failure != null ? UserRolesTexts.Get("Kept.Unverified", UserRolesShared.ReasonText(failure))
                : !UserRolesShared.RevocableKinds.Contains(requirement.Kind) ? UserRolesTexts.Get("Kept.NotRevocable")
                : evaluation.Inherited ? UserRolesTexts.Get("Kept.ViaGroup")
                : null;

            // Revocable settings become changes and enter the map SelectChanges uses; the rest are
            // listed under Kept and can never be applied.
            if (keptReason == null)
            {
                change.Description = writer.RemoveDescription(context, requirement);
                change.CanApply = !context.IsReadOnly && missing == null;
                change.SelectedByDefault = change.CanApply;
                change.Warning = change.CanApply ? null : context.IsReadOnly ? UserRolesTexts.Get("Reason.ReadOnlyTenant") : missing;
                removedByKey[requirement.Key] = requirement;
                preview.Changes.Add(change);
            }
            else
            {
                change.Description = writer.KeptDescription(context, requirement);
                change.SelectedByDefault = false;
                change.CanApply = false;
                change.Warning = keptReason;
                preview.Kept.Add(change);
            }
        }

        return (preview, removedByKey);
    }

    // ==================
    //    assign / unassign / fix
    // ==================

    public Task<UserRoleApplyResult> AssignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys)
    {
        // Public entry: no excluded kinds, a freshly built context and the manual history source.
        return AssignUserRoleCoreAsync(itemId, accountId, userRoleId, changeKeys, null, null);
    }

    /// <summary><paramref name="excludedKinds"/>: the kinds left to a later pass — changes of other kinds are applied,
    /// the left-out ones come out as skipped results.
    /// <paramref name="sharedContext"/>: a context (and its memo) shared by a planned run.</summary>
    internal async Task<UserRoleApplyResult> AssignUserRoleCoreAsync(int itemId, int accountId, int userRoleId, string[] changeKeys, IReadOnlySet<UserRoleSettingKind> excludedKinds,
        ComplianceContext sharedContext, string historySource = SourceManual)
    {
        // Task parameters for the log; null change keys are written as "default".
        var task = taskManager.StartTask("USER_ROLES", "ASSIGN_USER_ROLE", itemId, new List<BackgroundTaskParameter>
        {
            new BackgroundTaskParameter("accountId", accountId), new BackgroundTaskParameter("userRoleId", userRoleId),
            new BackgroundTaskParameter("changeKeys", changeKeys == null ? "default" : string.Join(",", changeKeys)),
            new BackgroundTaskParameter("leftOutKinds", excludedKinds == null ? string.Empty : string.Join(",", excludedKinds))
        });

        try
        {
            store.EnsureAccountInOrganization(itemId, accountId);
            // Only the assign path refuses a deleted account; unassign does not call this check.
            DemandNotDeleted(itemId, accountId);
            // A shared context lets a planned run reuse one context and its memo, such as the
            // seat-purchase answer, across accounts.
            var context = sharedContext ?? complianceService.CreateContext(itemId);
            // Assignment is refused outright on a read-only tenant, unlike removal, which falls
            // back to forgetting the assignment.
            UserRolesShared.DemandNotReadOnly(context);

            var role = context.Roles.GetValueOrDefault(userRoleId)
                       ?? throw BusinessErrorCodes.Exception(ErrorUserRoleNotFound);
            taskManager.ItemName = role.Name;
            taskManager.WriteParameter("userPrincipalName", GetAccountOrThrow(context, accountId).UserPrincipalName);

            // The preview is rebuilt from current state at apply time, so selection works on what
            // is missing now, not on what an earlier preview showed.
            var (preview, wantedByKey) = await BuildAssignPreviewAsync(context, accountId, role);
            taskManager.WriteParameter("settingKinds", UserRolesShared.DescribeKinds(preview.Changes));

            // recorded (with its provenance) right away — FixUserRoleIssues may run later
            if (!history.RecordAssignment(itemId, accountId, userRoleId, role.Name, historySource))
            {
                // A false result from RecordAssignment counts as already assigned: no changes are
                // applied and no audit entry is written, only a compliance recheck.
                taskManager.Write($"User Role '{role.Name}' is already assigned to account {accountId}: nothing to apply");

                return new UserRoleApplyResult { Compliance = await complianceService.RecheckAsync(context, accountId) };
            }

            var skipped = new List<string>();
            // SelectChanges picks the changes to apply from the preview and the given keys, and
            // collects left-out entries in skipped, which are added to the result after applying.
            var changes = UserRolesShared.SelectChanges(preview.Changes, changeKeys, wantedByKey, excludedKinds, skipped);
            UserRoleApplyResult result;
            try
            {
                // The history entry already exists at this point, so a failure here leaves the
                // role recorded with its settings partly applied.
                result = await writer.ApplyAsync(context, accountId, changes, revoke: false, enforcePermissions: true);
            }
            catch (Exception exception)
            {
                // Audited through TryLogUserAsync so that a logging failure cannot hide the
                // original exception, which is rethrown unchanged.
                await TryLogUserAsync(accountId, $"User Role '{role.Name}' assigned; applying its settings failed ({UserRolesShared.ReasonText(exception)})", new
                {
                    role = role.Name,
                    failedReason = UserRolesShared.ReasonText(exception)
                });
                throw;
            }

            // The audit message and content include the skipped entries, so they are added before
            // logging.
            result.Skipped.AddRange(skipped);
            await store.LogUserAsync(accountId, ObjectAuditLogActionType.HSUPDATE,
                UserRolesShared.BuildAuditMessage($"User Role '{role.Name}' assigned", result), new
                {
                    role = role.Name,
                    applied = result.Applied,
                    failed = result.Failed,
                    skipped = result.Skipped
                });
            // Compliance is rechecked last, after the audit entry, and returned with the result.
            result.Compliance = await complianceService.RecheckAsync(context, accountId);

            return result;
        }
        catch (Exception exception)
        {
            // WriteError returns the exception to throw; all failures, including business errors,
            // leave through it.
            throw taskManager.WriteError(exception, $"Assigning User Role {userRoleId} to account {accountId} of organization {itemId} failed");
        }
        finally
        {
            (task as IDisposable)?.Dispose();
        }
    }

    public Task<UserRoleApplyResult> UnassignUserRole(int itemId, int accountId, int userRoleId, string[] changeKeys)
    {
        // Public entry with a freshly built context and the manual history source.
        return UnassignUserRoleCoreAsync(itemId, accountId, userRoleId, changeKeys, null);
    }

    /// <summary><paramref name="sharedContext"/>: a context (and its memo) shared by a planned run.</summary>
    internal async Task<UserRoleApplyResult> UnassignUserRoleCoreAsync(int itemId, int accountId, int userRoleId, string[] changeKeys,
        ComplianceContext sharedContext, string historySource = SourceManual)
    {
        var task = taskManager.StartTask("USER_ROLES", "UNASSIGN_USER_ROLE", itemId, new List<BackgroundTaskParameter>
        {
            new BackgroundTaskParameter("accountId", accountId), new BackgroundTaskParameter("userRoleId", userRoleId),
            new BackgroundTaskParameter("changeKeys", changeKeys == null ? "default" : string.Join(",", changeKeys))
        });

        try
        {
            // No deleted-account or read-only refusal here: a read-only tenant is handled below by
            // only forgetting the assignment.
            store.EnsureAccountInOrganization(itemId, accountId);
            var context = sharedContext ?? complianceService.CreateContext(itemId);
            var role = context.Roles.GetValueOrDefault(userRoleId)
                       ?? throw BusinessErrorCodes.Exception(ErrorUserRoleNotFound);
            taskManager.ItemName = role.Name;
            taskManager.WriteParameter("userPrincipalName", GetAccountOrThrow(context, accountId).UserPrincipalName);

            if (context.IsReadOnly)
            {
                // nothing can be revoked on the tenant — just forget the assignment (a plain "Remove User Role")
                return await ForgetAssignmentAsync(context, itemId, accountId, role, historySource);
            }

            var (preview, removedByKey) = await BuildRemovePreviewAsync(context, accountId, role);
            taskManager.WriteParameter("settingKinds", UserRolesShared.DescribeKinds(preview.Changes));

            // A false result from RecordRemoval means the role was not assigned; nothing is
            // revoked and no audit entry is written.
            if (!history.RecordRemoval(itemId, accountId, userRoleId, role.Name, historySource))
            {
                taskManager.Write($"User Role '{role.Name}' is not assigned to account {accountId}: nothing to revoke");

                return new UserRoleApplyResult { Compliance = await complianceService.RecheckAsync(context, accountId) };
            }

            var skipped = new List<string>();
            // Removal has no excluded kinds; every revocable change in the preview can be
            // selected.
            var changes = UserRolesShared.SelectChanges(preview.Changes, changeKeys, removedByKey, null, skipped);
            UserRoleApplyResult result;
            try
            {
                result = await writer.ApplyAsync(context, accountId, changes, revoke: true, enforcePermissions: true);
            }
            catch (Exception exception)
            {
                // The removal is already recorded, so the audit states that revoking failed, then
                // the exception is rethrown.
                await TryLogUserAsync(accountId, $"User Role '{role.Name}' removed; revoking its settings failed ({UserRolesShared.ReasonText(exception)})", new
                {
                    role = role.Name,
                    failedReason = UserRolesShared.ReasonText(exception)
                });
                throw;
            }

            result.Skipped.AddRange(skipped);
            await store.LogUserAsync(accountId, ObjectAuditLogActionType.HSUPDATE,
                UserRolesShared.BuildAuditMessage($"User Role '{role.Name}' removed", result), new
                {
                    role = role.Name,
                    applied = result.Applied,
                    failed = result.Failed,
                    skipped = result.Skipped
                });
            result.Compliance = await complianceService.RecheckAsync(context, accountId);

            return result;
        }
        catch (Exception exception)
        {
            throw taskManager.WriteError(exception, $"Removing User Role {userRoleId} from account {accountId} of organization {itemId} failed");
        }
        finally
        {
            (task as IDisposable)?.Dispose();
        }
    }

    /// <summary>Forgets the assignment without touching the tenant — the right behaviour when the organization has no writable
    /// Microsoft 365 integration. Still audited, so the removal is visible like a plain "Remove User Role".</summary>
    private async Task<UserRoleApplyResult> ForgetAssignmentAsync(ComplianceContext context, int itemId, int accountId,
        UserRoleDefinition role, string historySource)
    {
        // Nothing is evaluated or written to the tenant; only history, the audit entry and the
        // recheck follow.
        taskManager.Write($"The tenant of organization {itemId} is read-only: User Role '{role.Name}' is only removed from account {accountId}, nothing is revoked");
        var result = new UserRoleApplyResult();

        // If no removal was recorded, the result carries neither skipped text nor an audit entry,
        // but compliance is still rechecked.
        if (!history.RecordRemoval(itemId, accountId, role.Id, role.Name, historySource))
        {
            taskManager.Write($"User Role '{role.Name}' is not assigned to account {accountId}: nothing to remove");
        }
        else
        {
            // The single skipped entry tells the caller that none of the role's settings were
            // revoked.
            result.Skipped.Add(UserRolesTexts.Get("Apply.NothingRevoked", role.Name));
            await store.LogUserAsync(accountId, ObjectAuditLogActionType.HSUPDATE,
                $"User Role '{role.Name}' removed without revoking its settings (the organization's Microsoft 365 integration is read-only)", new
                {
                    role = role.Name,
                    readOnlyTenantNothingRevoked = true
                });
        }

        result.Compliance = await complianceService.RecheckAsync(context, accountId);
        return result;
    }

    public Task<UserRoleApplyResult> FixUserRoleIssues(int itemId, int accountId, string[] issueKeys)
    {
        // Null issue keys mean fixing every fixable issue; no kinds are excluded.
        return FixUserRoleIssuesCoreAsync(itemId, accountId, issueKeys, null, null);
    }

    /// <param name="excludedKinds">The kinds left to a later pass; <paramref name="sharedContext"/>: a context (and its memo) shared by a planned run.</param>
    internal async Task<UserRoleApplyResult> FixUserRoleIssuesCoreAsync(int itemId, int accountId, string[] issueKeys, IReadOnlySet<UserRoleSettingKind> excludedKinds, ComplianceContext sharedContext)
    {
        var task = taskManager.StartTask("USER_ROLES", "FIX_USER_ROLE_ISSUES", itemId, new List<BackgroundTaskParameter>
        {
            new BackgroundTaskParameter("accountId", accountId), new BackgroundTaskParameter("issueKeys", issueKeys == null ? "all" : string.Join(",", issueKeys)),
            new BackgroundTaskParameter("leftOutKinds", excludedKinds == null ? string.Empty : string.Join(",", excludedKinds))
        });

        try
        {
            store.EnsureAccountInOrganization(itemId, accountId);
            var context = sharedContext ?? complianceService.CreateContext(itemId);
            // Fixing writes to the tenant, so read-only tenants are refused.
            UserRolesShared.DemandNotReadOnly(context);
            taskManager.WriteParameter("userPrincipalName", GetAccountOrThrow(context, accountId).UserPrincipalName);

            // No issue keys are excluded by prefix here; only the explicit keys and excluded kinds
            // narrow the fix.
            var result = await FixAsync(context, accountId, issueKeys, enforcePermissions: true, null, excludedKinds);

            // A result with only skipped entries writes no audit entry.
            if (result.Applied.Count > 0 || result.Failed.Count > 0)
            {
                // The singular title is used only when exactly one issue key was passed; null keys
                // count as many.
                var title = issueKeys is { Length: 1 } ? "User Roles compliance issue fixed" : "User Roles compliance issues fixed";
                await store.LogUserAsync(accountId, ObjectAuditLogActionType.HSUPDATE,
                    UserRolesShared.BuildAuditMessage(title, result), new
                    {
                        applied = result.Applied,
                        failed = result.Failed,
                        skipped = result.Skipped
                    });
            }

            result.Compliance = await complianceService.RecheckAsync(context, accountId);

            return result;
        }
        catch (Exception exception)
        {
            throw taskManager.WriteError(exception, $"Fixing User Roles issues of account {accountId} of organization {itemId} failed");
        }
        finally
        {
            (task as IDisposable)?.Dispose();
        }
    }

    /// <summary>After a user's creation: applies the missing settings of its User Roles (when asked and the tenant is writable)
    /// and logs whatever still waits for the mailbox.</summary>
    public async Task CompleteUserRolesAfterCreate(int itemId, int accountId, bool applyMissingSettings, string[] excludedIssueKeys = null)
    {
        // Everything runs inside this try, so no error escapes to the caller creating the user.
        try
        {
            // An account with no role assignments needs neither a fix nor a pending report.
            if (definitions.GetUserRoleAssignments(itemId, accountId).Length == 0)
            {
                return;
            }

            // Checked through the store before any context exists, so a read-only tenant never
            // builds one here.
            if (applyMissingSettings && store.IsReadOnlyTenant(itemId))
            {
                taskManager.Write("User Roles settings not applied: the organization's Microsoft 365 integration is read-only");
            }
            else if (applyMissingSettings)
            {
                taskManager.Write($"Apply User Roles settings start (account {accountId})");
                // Fixes all issues (null keys) without enforcing permissions, leaving out keys
                // that start with any of the excluded prefixes.
                var result = await FixAsync(complianceService.CreateContext(itemId), accountId, null, enforcePermissions: false,
                    excludedIssueKeys);

                if (result.Applied.Count > 0 || result.Failed.Count > 0)
                {
                    await store.LogUserAsync(accountId, ObjectAuditLogActionType.HSUPDATE,
                        UserRolesShared.BuildAuditMessage("User Roles settings applied by automated onboarding", result), new
                        {
                            applied = result.Applied,
                            failed = result.Failed
                        });
                }

                // Each failure is also written as a task warning, besides the audit entry.
                foreach (var failure in result.Failed)
                {
                    taskManager.WriteWarning($"User Roles: {failure}");
                }

                taskManager.Write("Apply User Roles settings end");
            }

            // settings still waiting for the mailbox are reported as pending
            var check = await complianceService.CheckUserCompliance(itemId, accountId);

            if (check.PendingCount > 0)
            {
                taskManager.Write($"User Roles: {check.PendingCount} setting(s) of account {accountId} wait for the mailbox and " +
                                  "are not applied yet (run Fix once the mailbox exists): " +
                                  string.Join("; ", check.Issues.Where(i => i.IsPending).Select(i => i.Description)));
            }
        }
        catch (Exception exception)
        {
            // never breaks the user's creation
            taskManager.WriteError(exception, $"Error on applying User Roles after user creation (account {accountId} of organization {itemId})");
        }
    }

    // ==================
    //    shared helpers
    // ==================

    /// <summary>Which compliance issues the Fix should touch: fixable missing settings are fixed, those of the left-out kinds
    /// are reported skipped. Anything else that is wrong — a design conflict, an unfixable kind, a failed check — is
    /// reported as not fixed, but only when issues were selected explicitly.</summary>
    internal async Task<FixSelection> SelectFixesAsync(ComplianceContext context, int accountId, string[] issueKeys, string[] excludedIssueKeys,
        IReadOnlySet<UserRoleSettingKind> excludedKinds)
    {
        // Evaluates every requirement of the merged assigned roles, conflicts included, then
        // filters them.
        var assigned = evaluator.GetAssignedRoles(context, accountId);
        var state = writer.CreateState(context, accountId);
        // Null when no keys were given, which means every issue is in scope.
        var wanted = issueKeys?.ToHashSet(StringComparer.OrdinalIgnoreCase);
        var toFix = new List<Requirement>();
        var notFixed = new List<string>();
        var skipped = new List<string>();

        foreach (var (requirement, evaluation, failure) in
            await evaluator.EvaluateRequirementsAsync(context, state, UserRoleRequirements.BuildRequirements(assigned, UserRoleMerger.Merge(assigned))))
        {
            if (wanted != null && !wanted.Contains(requirement.Key))
            {
                continue;
            }

            // Prefix match, ignoring case: an excluded entry drops every requirement whose key
            // starts with it.
            if ((excludedIssueKeys ?? []).Any(x => requirement.Key.StartsWith(x, StringComparison.OrdinalIgnoreCase)))
            {
                continue; // excluded by the caller
            }

            // Only requirements evaluated as absent and fixable, and not conflicts, are fixed; a
            // null evaluation never matches.
            if (evaluation is { Present: false, CanFix: true } && !requirement.IsConflict)
            {
                // Kinds left to a later pass are reported as skipped instead of being fixed.
                if (excludedKinds != null && excludedKinds.Contains(requirement.Kind))
                {
                    skipped.Add($"{writer.AddDescription(context, requirement)} (left out of this fix)");
                    continue; // left to a later pass
                }

                toFix.Add(requirement);
                continue;
            }

            // everything else that is wrong/missing — a conflict, an unfixable kind, a failed check — is reported as
            // not fixed (with the reason), only when asked for explicitly: a full fix must not list plain correct settings
            if (wanted != null && evaluation is not { Present: true })
            {
                // The reason is, in order: failed check, conflict resolution hint, the evaluator's
                // cannot-fix reason, or a generic fallback.
                var why = failure != null
                    ? $"could not verify the current state ({UserRolesShared.ReasonText(failure)})"
                    : requirement.IsConflict ? UserRolesShared.ConflictResolutionHint(requirement)
                    : evaluation?.CannotFixReason ?? "cannot be fixed automatically";
                notFixed.Add($"{writer.AddDescription(context, requirement)} ({why})");
            }
        }

        // Requirements to apply, reasons for those not fixed, and skipped entries.
        return new FixSelection(toFix, notFixed, skipped);
    }

    private async Task<UserRoleApplyResult> FixAsync(ComplianceContext context, int accountId, string[] issueKeys, bool enforcePermissions, string[] excludedIssueKeys = null, IReadOnlySet<UserRoleSettingKind> excludedKinds = null)
    {
        // Not-fixed and skipped entries are added after applying; an exception from ApplyAsync
        // propagates and leaves no partial result.
        var selection = await SelectFixesAsync(context, accountId, issueKeys, excludedIssueKeys, excludedKinds);
        var result = await writer.ApplyAsync(context, accountId, selection.ToFix, revoke: false, enforcePermissions: enforcePermissions);
        result.Failed.AddRange(selection.NotFixed);
        result.Skipped.AddRange(selection.Skipped);

        return result;
    }

    private async Task TryLogUserAsync(int accountId, string message, object content)
    {
        try
        {
            // Any exception from logging is swallowed so the caller's own exception or result
            // stands.
            await store.LogUserAsync(accountId, ObjectAuditLogActionType.HSUPDATE, message, content);
        }
        catch
        {
            // the audit must never break the change
        }
    }

    // ==================
    //    shared helpers
    // ==================

    internal void DemandNotDeleted(int itemId, int accountId)
    {
        // Throws the deleted-account business error whenever the compliance service reports the
        // account as deleted.
        if (complianceService.IsDeletedAccount(itemId, accountId))
        {
            throw BusinessErrorCodes.Exception(ErrorUserRoleAccountDeleted);
        }
    }

    private OrganizationUser GetAccountOrThrow(ComplianceContext context, int accountId)
    {
        // A null account from the organization controller becomes the account-not-found business
        // error.
        return organizationController.Value.GetAccount(context.ItemId, accountId) ?? throw BusinessErrorCodes.Exception(ErrorUserRoleAccountNotFound);
    }
}
