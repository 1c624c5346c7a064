using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Background;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.EntityFrameworkCore;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Pushes a master User Role template to provider's organizations and reports the
    /// per-organization outcome. Each organization gets its own task with log entries,
    /// so an organization whose push fails is visible in the task log while the others
    /// are still processed. A push can also be started in the background; its progress is
    /// kept in the memory cache and can be polled by its push id.
    /// </summary>
    internal sealed class UserRoleTemplatePushService : IUserRoleTemplatePushService
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly UserRoleTemplateService _templates;
        private readonly UserRoleStore _store;
        private readonly UserRoleTemplateResolver _resolver;
        private readonly IMemoryCache? _memoryCache;
        private readonly Defer<IBackgroundController>? _backgroundController;

        public UserRoleTemplatePushService(IDbContextFactory dbContextFactory, ITaskManager taskManager,
            Defer<IOrganizationController> organizationController, UserRoleTemplateService templates,
            UserRoleStore store, UserRoleTemplateResolver resolver, IMemoryCache? memoryCache = null,
            Defer<IBackgroundController>? backgroundController = null)
        {
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
            _organizationController = organizationController;
            _templates = templates;
            _store = store;
            _resolver = resolver;
            _memoryCache = memoryCache;
            _backgroundController = backgroundController;
        }

        public UserRoleTemplateApplyResult ApplyUserRoleTemplate(int userId, int templateId, int[] serviceLevelIds,
            int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false)
            => PushTemplate(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations,
                overwriteLocalChanges, preview: false);

        public UserRoleTemplateApplyResult PreviewUserRoleTemplatePush(int userId, int templateId,
            int[] serviceLevelIds, int[] orgItemIds, bool allOrganizations)
            => PushTemplate(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations,
                overwriteLocalChanges: false, preview: true);

        /// <summary>
        /// Pushes (applies) the template into the selected organizations, or previews the push
        /// (preview = true - the same rules and path - nothing is saved).
        /// Every organization always gets its own entry in the result; an organization that is
        /// skipped (edited locally, name taken, its service level does not pass the filter...) or
        /// fails is reported there instead of stopping the whole push.
        /// </summary>
        private UserRoleTemplateApplyResult PushTemplate(int userId, int templateId, int[] serviceLevelIds,
            int[] orgItemIds, bool allOrganizations, bool overwriteLocalChanges, bool preview, PushTracker? tracker = null)
        {
            using var task = _taskManager.StartTask("USER_ROLES",
                preview ? "PREVIEW_USER_ROLE_TEMPLATE_PUSH" : "APPLY_USER_ROLE_TEMPLATE");
            try
            {
                var template = _templates.LoadTemplates(userId, includeCounts: false, onlyTemplateId: templateId)
                    .FirstOrDefault()
                               ?? throw BusinessErrorCodes.Exception(-5317);
                _taskManager.ItemName = template.Role.Name;
                tracker?.SetTemplate(template.Role.Name);

                // Null arrays are treated as empty, and duplicate ids collapse into one, so each
                // organization is pushed at most once.
                var selectedOrgs = (orgItemIds ?? Array.Empty<int>()).ToHashSet();
                var filterServiceLevels = (serviceLevelIds ?? Array.Empty<int>()).ToHashSet();
                // At least one of organizations, service levels or allOrganizations must be given;
                // otherwise error -5323 is thrown before any logging or result is created.
                if (selectedOrgs.Count == 0 && filterServiceLevels.Count == 0 && !allOrganizations)
                    throw BusinessErrorCodes.Exception(-5323);

                _taskManager.Write((preview ? "Previewing push of" : "Pushing")
                          + $" User Role template '{template.Role.Name}' (Id={templateId}, owner {template.OwnerUserId} '{template.OwnerUsername}') "
                          + $"for provider {userId}: organizations [{string.Join(", ", selectedOrgs.OrderBy(i => i))}], "
                          + $"service levels [{string.Join(", ", filterServiceLevels.OrderBy(i => i))}], "
                          + $"all organizations {allOrganizations}, overwrite local changes {overwriteLocalChanges}");

                var result = new UserRoleTemplateApplyResult { TemplateId = templateId, TemplateName = template.Role.Name, IsPreview = preview };
                var visibleOrganizations = _templates.GetProviderOrganizations(userId);

                // Selected organizations that are not in the provider's tree any more - report them,
                // push cannot reach them
                foreach (var missingId in selectedOrgs.Where(id => !visibleOrganizations.ContainsKey(id)).OrderBy(id => id))
                {
                    var missing = new UserRoleTemplateOrgResult
                    {
                        OrgItemId = missingId,
                        Outcome = preview ? UserRoleTemplateApplyOutcome.WouldSkip : UserRoleTemplateApplyOutcome.Skipped,
                        Messages = { UserRolesTexts.Get("Push.NotInTree") }
                    };
                    result.Organizations.Add(missing);
                    tracker?.Finish(missing);
                    _taskManager.WriteWarning($"Organization {missingId} is not in the hosting tree of provider {userId} - skipped");
                }

                // The selected organizations of the provider, ordered by name
                var targets = visibleOrganizations.Values
                    .Where(o => selectedOrgs.Count == 0 || selectedOrgs.Contains(o.Id))
                    .OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList();
                // The total includes the organizations already reported as not in the tree, since
                // the tracker has already counted them as finished.
                tracker?.SetTotal(result.Organizations.Count + targets.Count);

                var serviceLevels = filterServiceLevels.Count > 0
                    ? ReadServiceLevels(targets.Select(o => o.Id).ToList())
                    : new Dictionary<int, int?>();

                foreach (var org in targets)
                {
                    var orgResult = new UserRoleTemplateOrgResult { OrgItemId = org.Id, OrganizationName = org.Name };
                    result.Organizations.Add(orgResult);
                    try
                    {
                        // An organization with no settings or no service level never passes a
                        // non-empty service-level filter. With an empty filter, no settings are
                        // read at all.
                        if (filterServiceLevels.Count > 0 &&
                            (!serviceLevels.TryGetValue(org.Id, out var levelId) || !levelId.HasValue || !filterServiceLevels.Contains(levelId.Value)))
                        {
                            orgResult.Outcome = preview ? UserRoleTemplateApplyOutcome.WouldSkip : UserRoleTemplateApplyOutcome.Skipped;
                            orgResult.Messages.Add(UserRolesTexts.Get("Push.ServiceLevelNotSelected"));
                            _taskManager.Write($"Organization {org.Id} '{org.Name}': skipped, its service level is not selected");
                            continue;
                        }

                        // One organization gets its own task with its own progress and log entries
                        // in the task manager, so a failure of one organization is visible in
                        // the hosting task log while the other organizations are still processed
                        using var orgTask = preview ? null : _taskManager.StartTask("USER_ROLES",
                            "APPLY_USER_ROLE_TEMPLATE_TO_ORGANIZATION", org.Id);
                        if (!preview)
                            _taskManager.ItemName = template.Role.Name;
                        try
                        {
                            ApplyTemplateToOrganization(template.Role, org.Id, orgResult, overwriteLocalChanges, preview);
                            LogOrganizationOutcome(template.Role, org, orgResult);
                        }
                        catch (Exception ex) when (ex is BusinessErrorException be && BusinessErrorCodes.HasCode(be, -5318))
                        {
                            // The same template was pushed twice at the same time (two requests,
                            // double-click, two users) and the second insert hit the unique key.
                            // The copy is there, so it is a skip.
                            orgResult.Outcome = preview ? UserRoleTemplateApplyOutcome.WouldSkip : UserRoleTemplateApplyOutcome.Skipped;
                            orgResult.Messages.Add(UserRolesShared.DescribeError(ex));
                            _taskManager.WriteWarning($"Organization {org.Id} '{org.Name}': the copy of template {templateId} was created by another request at the same time (duplicate key)");
                        }
                        catch (Exception ex)
                        {
                            orgResult.Outcome = UserRoleTemplateApplyOutcome.Failed;
                            orgResult.Messages.Add(UserRolesShared.DescribeError(ex));
                            _taskManager.WriteError(ex, $"Pushing User Role template '{template.Role.Name}' to '{org.Name}' (organization {org.Id}) failed");
                        }
                    }
                    finally
                    {
                        // Runs for skipped, failed and completed organizations alike, so the
                        // tracker's done count reaches its total even when organizations fail.
                        tracker?.Finish(orgResult);
                    }
                }

                LogPushSummary(result, preview);
                return result;
            }
            catch (Exception ex)
            {
                // Only errors outside the per-organization handling end up here, such as a missing
                // template or no selection; they are logged and rethrown.
                throw _taskManager.WriteError(ex, $"{(preview ? "Previewing" : "Pushing")} User Role template {templateId} for provider {userId} failed");
            }
        }

        /// <summary>
        /// Service level of all selected organizations (null = no service level is set).
        /// More than 100 organizations are read in one query instead of one query per
        /// organization; fewer organizations are read one by one.
        /// </summary>
        private Dictionary<int, int?> ReadServiceLevels(List<int> targetIds)
        {
            // Above 100 targets, all organizations' settings are read in one call and filtered to
            // the targets; when an id appears more than once, the first entry wins. At 100 or
            // fewer, each target is read with its own call.
            if (targetIds.Count > 100)
            {
                var wanted = targetIds.ToHashSet();
                return (_organizationController.Value.GetAllOrganizationSettingsWithOrgId<OrganizationGeneralSettings>("GeneralSettings") ?? Array.Empty<Tuple<int, OrganizationGeneralSettings>>())
                    .Where(s => wanted.Contains(s.Item1))
                    .GroupBy(s => s.Item1)
                    .ToDictionary(g => g.Key, g => g.First().Item2?.OrganizationServiceLevelId);
            }
            return targetIds.ToDictionary(
                id => id,
                id => _organizationController.Value.GetOrganizationSettings<OrganizationGeneralSettings>(id, "GeneralSettings")?.OrganizationServiceLevelId);
        }

        /// <summary>
        /// Writes one organization's push outcome and its changes into the task manager
        /// log, so it is visible in the hosting task log.
        /// </summary>
        private void LogOrganizationOutcome(UserRoleDefinition template, TalleRex.Providers.Base.HostedSolution.Organization org, UserRoleTemplateOrgResult orgResult)
        {
            _taskManager.Write($"Organization {org.Id} '{org.Name}': User Role template '{template.Name}' -> {orgResult.Outcome}"
                      + (orgResult.UserRoleId.HasValue ? $" (User Role {orgResult.UserRoleId})" : string.Empty)
                      + (orgResult.HasLocalChanges ? ", the copy has local changes" : string.Empty));
            foreach (var change in orgResult.Changes)
                _taskManager.Write($"  {orgResult.Outcome} - {change}");
            foreach (var message in orgResult.Messages)
                _taskManager.Write($"  {message}");
        }

        /// <summary>
        /// Summary line at the end of the push - so the task log has one line with the numbers of
        /// created/updated/skipped/failed organizations.
        /// </summary>
        private void LogPushSummary(UserRoleTemplateApplyResult result, bool preview)
        {
            int Count(params UserRoleTemplateApplyOutcome[] outcomes) =>
                result.Organizations.Count(o => outcomes.Contains(o.Outcome));
            // Counts only preview updates with local changes; in a real push those organizations
            // are counted under SkippedLocalChanges instead.
            int localChanges = result.Organizations.Count(o => o.Outcome == UserRoleTemplateApplyOutcome.WouldUpdate && o.HasLocalChanges);
            int failed = Count(UserRoleTemplateApplyOutcome.Failed);

            var summary = !preview
                ? $"Template pushed: {Count(UserRoleTemplateApplyOutcome.Created)} created, {Count(UserRoleTemplateApplyOutcome.Updated)} updated, "
                  + $"{Count(UserRoleTemplateApplyOutcome.Unchanged)} unchanged, {Count(UserRoleTemplateApplyOutcome.Skipped, UserRoleTemplateApplyOutcome.SkippedLocalChanges)} skipped "
                  + $"({Count(UserRoleTemplateApplyOutcome.SkippedLocalChanges)} because of local changes), {failed} failed"
                : $"Push preview: {Count(UserRoleTemplateApplyOutcome.WouldCreate)} would be created, {Count(UserRoleTemplateApplyOutcome.WouldUpdate)} would be updated "
                  + $"({localChanges} of them with local changes), {Count(UserRoleTemplateApplyOutcome.Unchanged)} unchanged, {Count(UserRoleTemplateApplyOutcome.WouldSkip)} would be skipped, {failed} failed";
            // The summary is written as a warning whenever at least one organization failed.
            if (failed > 0) _taskManager.WriteWarning(summary);
            else _taskManager.Write(summary);
        }

        /// <summary>
        /// Writes the resolved template into the organization's copy. An organization that
        /// already has a copy (found by the template's TemplateId) is updated if its copy still
        /// matches the template's last applied hash, and is skipped (with an explanation
        /// in the result) if its copy has been edited locally - unless overwriteLocalChanges.
        /// An organization without a copy gets one.
        /// </summary>
        private void ApplyTemplateToOrganization(UserRoleDefinition template, int itemId, UserRoleTemplateOrgResult orgResult,
            bool overwriteLocalChanges, bool preview)
        {
            // Resolve against the target organization. Problems come back in the resolver's messages.
            UserRoleDefinition resolved = _resolver.ResolveForOrganization(template, itemId, orgResult.Messages);
            UserRoleDefinitionRules.NormalizeAndValidate(resolved, isTemplate: false);

            using var context = _dbContextFactory.Create();

            var existingCopy = context.UserRoles
                .AsNoTracking()
                .Where(r => r.OrgItemId == itemId && r.TemplateId == template.Id)
                .Select(r => new { r.Id, r.TemplateAppliedHash })
                .FirstOrDefault();

            // The name the copy should have (trimmed to match the DB unique key).
            var trimmedName = (resolved.Name ?? string.Empty).Trim();
            UserRoleDefinition target;
            if (existingCopy == null)
            {
                // No copy - but the organization may already have a User Role with the same
                // name (created by hand, or its copy was deleted separately). The DB unique
                // key (OrgItemId, Name) would otherwise break the push of every such
                // organization with a database error.
                if (context.UserRoles.Any(r => r.OrgItemId == itemId && r.Name == trimmedName))
                {
                    orgResult.Outcome = preview ? UserRoleTemplateApplyOutcome.WouldSkip : UserRoleTemplateApplyOutcome.Skipped;
                    orgResult.Messages.Add(UserRolesTexts.Get("Push.NameTaken", trimmedName));
                    return;
                }
                orgResult.Outcome = preview ? UserRoleTemplateApplyOutcome.WouldCreate : UserRoleTemplateApplyOutcome.Created;
                if (preview)
                    return;

                target = resolved;
                // Id 0 makes SaveRoleEntity insert a new row; the predicate r.Id == 0 matches no
                // existing role.
                target.Id = 0;
            }
            else
            {
                var existing = _store.LoadRoles(itemId, new[] { existingCopy.Id }).Single();
                orgResult.UserRoleId = existing.Id;

                var existingSnapshot = UserRoleTemplateRules.ToTravelSafe(existing);
                // A copy whose travel-safe form already equals the resolved template is Unchanged
                // in both preview and push, even when it has local changes; nothing is written
                // except possibly the baseline hash.
                if (UserRoleTemplateRules.TravelSafeEquals(existing, resolved))
                {
                    orgResult.Outcome = UserRoleTemplateApplyOutcome.Unchanged;
                    if (!preview)
                        RecordBaselineHash(itemId, existing, existingCopy.TemplateAppliedHash);
                    return;
                }

                // Would the copy collide with another User Role of this organization (one created
                // by hand, for example)? Updating it would break the unique key (OrgItemId, Name).
                if (context.UserRoles.Any(r => r.OrgItemId == itemId && r.Id != existing.Id && r.Name == trimmedName))
                {
                    orgResult.Outcome = preview ? UserRoleTemplateApplyOutcome.WouldSkip : UserRoleTemplateApplyOutcome.Skipped;
                    orgResult.Messages.Add(UserRolesTexts.Get("Push.RenamedNameTaken", trimmedName));
                    return;
                }

                orgResult.Changes = UserRoleDefinitionDiff.Describe(existingSnapshot, UserRoleTemplateRules.ToTravelSafe(resolved));
                orgResult.HasLocalChanges = UserRoleTemplateRules.HasLocalChanges(existing, existingCopy.TemplateAppliedHash);

                // A preview reports WouldUpdate before the local-changes check, so the preview
                // lists copies with local changes as updates with HasLocalChanges set. The summary
                // counts them in "with local changes" rather than as skipped.
                if (preview)
                {
                    orgResult.Outcome = UserRoleTemplateApplyOutcome.WouldUpdate;
                    return;
                }
                // A locally edited copy is overwritten only when overwriteLocalChanges is set;
                // otherwise the outcome is SkippedLocalChanges and the changes computed above stay
                // in the result for reporting.
                if (orgResult.HasLocalChanges && !overwriteLocalChanges)
                {
                    orgResult.Outcome = UserRoleTemplateApplyOutcome.SkippedLocalChanges;
                    orgResult.Messages.Add(UserRolesTexts.Get("Push.LocalChanges"));
                    return;
                }

                target = UserRoleTemplateRules.CopyTravelSafe(resolved, existing);
                // A copy that already matches the template - a repeated push, concurrent pushes -
                // was reported as Unchanged above: "Updated" means a write.
                orgResult.Outcome = UserRoleTemplateApplyOutcome.Updated;
            }

            // Stored with the UserRoles row: later pushes tell a copy that only lags behind the
            // template (match = travel-safe hash of this pushed target) from one that was
            // edited locally (mismatch).
            UserRolesEntity saved;
            try
            {
                saved = _store.SaveRoleEntity(context, target, r => r.Id == target.Id && r.OrgItemId == itemId, e =>
                {
                    e.OrgItemId = itemId;
                    e.OwnerUserId = null;
                    e.TemplateId = template.Id;
                    e.TemplateAppliedDate = DateTime.UtcNow;
                    // The hash is of the target that was actually written. For an update this is
                    // CopyTravelSafe(resolved, existing), so the baseline matches the stored copy.
                    e.TemplateAppliedHash = UserRoleTemplateRules.ComputeTravelSafeHash(target);
                });
            }
            catch (DbUpdateException ex) when (UserRolesShared.MapDuplicateKey(ex) != null)
            {
                throw UserRolesShared.MapDuplicateKey(ex);
            }
            orgResult.UserRoleId = saved.Id;

            // The saved role may check its users differently now: drop their cached compliance
            // statuses and queue a recheck; a new copy may need the compliance schedule.
            try
            {
                var (accountIds, userIds) = UserRolesShared.GetAssignedAccountIds(context, saved.Id);
                // When no accounts are assigned, no statuses are removed and no recheck is queued.
                // The compliance schedule is reconciled only for a newly created copy.
                if (accountIds.Count > 0)
                {
                    var statuses = context.UserRoleComplianceStatus
                        .Where(s => accountIds.Contains(s.AccountId))
                        .ToList();
                    context.UserRoleComplianceStatus.RemoveRange(statuses);
                    context.SaveChanges();
                    _taskManager.Write($"{statuses.Count} cached compliance status(es) of User Role {saved.Id} dropped");
                    _store.QueueRecheckOfAssignedUsers(itemId, saved.Id, userIds);
                }
                if (orgResult.Outcome == UserRoleTemplateApplyOutcome.Created)
                    _organizationController.Value.ReconcileActiveUserRolesComplianceCheckTaskForOrg(itemId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"User Role {saved.Id} of organization {itemId} was saved, but refreshing its users' cached statuses or the compliance schedule failed");
                orgResult.Messages.Add(UserRolesTexts.Get("Push.StatusRefreshFailed"));
            }
        }

        /// <summary>
        /// Travel-safe hash of the template resolved against the organization, or null when the
        /// template cannot be resolved for it.
        /// </summary>
        internal string? ResolvedTemplateBaselineHash(UserRoleDefinition template, int itemId)
        {
            try
            {
                // Problems from the resolver go into a list that is thrown away; only exceptions
                // lead to the null result.
                return UserRoleTemplateRules.ComputeTravelSafeHash(_resolver.ResolveForOrganization(template, itemId, new List<string>()));
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"The template baseline for organization {itemId} could not be worked out; the copy is created without one");
                return null;
            }
        }

        /// <summary>
        /// Stores the hash of a copy that already matches the template, so later pushes do not
        /// see it as edited locally.
        /// </summary>
        private void RecordBaselineHash(int itemId, UserRoleDefinition existing, string storedHash)
        {
            var hash = UserRoleTemplateRules.ComputeTravelSafeHash(existing);
            // Hashes are compared case-insensitively; when the stored hash already matches, no
            // context is opened and nothing is written.
            if (string.Equals(storedHash, hash, StringComparison.OrdinalIgnoreCase))
                return;
            try
            {
                using var context = _dbContextFactory.Create();
                // The role is looked up by both id and organization, so an id belonging to another
                // organization is never updated. A missing row is left as is.
                var entity = context.UserRoles.FirstOrDefault(r => r.Id == existing.Id && r.OrgItemId == itemId);
                if (entity != null)
                {
                    entity.TemplateAppliedHash = hash;
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"The push baseline of User Role {existing.Id} of organization {itemId} could not be recorded");
            }
        }

        /// <summary>
        /// Starts the push (or its preview) in the background and returns its status. A push of
        /// the same template by the same provider that is still running is joined instead.
        /// Without a memory cache the push runs at once and its finished status is returned.
        /// </summary>
        public UserRoleTemplatePushStatus StartUserRoleTemplatePush(int userId, int templateId, int[] serviceLevelIds,
            int[] orgItemIds, bool allOrganizations = false, bool overwriteLocalChanges = false, bool preview = false)
        {
            // The template and the selection are checked here so that a bad request fails at once,
            // not later inside the background push.
            if (_templates.LoadTemplates(userId, includeCounts: false, onlyTemplateId: templateId).FirstOrDefault() == null)
                throw BusinessErrorCodes.Exception(-5317);
            if ((orgItemIds ?? Array.Empty<int>()).Length == 0 &&
                (serviceLevelIds ?? Array.Empty<int>()).Length == 0 && !allOrganizations)
                throw BusinessErrorCodes.Exception(-5323);

            if (_memoryCache == null)
            {
                // With no cache there is no tracker to poll; the push runs synchronously, PushId
                // is empty, and Started is set to the finish time.
                var direct = PushTemplate(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations,
                    overwriteLocalChanges, preview);
                return new UserRoleTemplatePushStatus
                {
                    PushId = string.Empty,
                    State = UserRoleTemplatePushState.Completed,
                    Total = direct.Organizations.Count,
                    Done = direct.Organizations.Count,
                    Started = DateTime.Now,
                    Result = direct
                };
            }

            var runningKey = UserRolesShared.RunningPushKey(userId, templateId, preview);
            PushTracker tracker;
            lock (UserRolesShared.PushStartLock)
            {
                // A push is joined only while its tracker is still cached, still running and
                // younger than PushJoinMaxAge; otherwise a new push id replaces the running key.
                // The check and the two Set calls are under one lock, so two concurrent starts of
                // the same template and mode cannot both miss the running entry and start two
                // pushes.
                if (_memoryCache.TryGetValue<string>(runningKey, out var runningId) && runningId != null
                    && _memoryCache.TryGetValue<PushTracker>(UserRolesShared.PushStatusKey(userId, runningId), out var running)
                    && running.IsRunning && DateTime.Now - running.StartedAt < UserRolesShared.PushJoinMaxAge)
                {
                    _taskManager.Write($"User Role template {templateId}: a {(preview ? "preview" : "push")} is already running for provider {userId} ({runningId}) - joined");
                    return running.Snapshot();
                }

                tracker = new PushTracker(Guid.NewGuid().ToString("N"));
                tracker.Describe(templateId, preview);
                _memoryCache.Set(UserRolesShared.PushStatusKey(userId, tracker.PushId), tracker, UserRolesShared.PushStatusKeepTime);
                _memoryCache.Set(runningKey, tracker.PushId, UserRolesShared.PushStatusKeepTime);
            }

            _taskManager.Write($"User Role template {templateId}: {(preview ? "preview" : "push")} {tracker.PushId} started in the background for provider {userId}");
            // The arrays are copied before they are captured, so the background push uses the
            // values as they were at start.
            var levels = (serviceLevelIds ?? Array.Empty<int>()).ToArray();
            var orgs = (orgItemIds ?? Array.Empty<int>()).ToArray();
            var pushId = tracker.PushId;
            if (_backgroundController == null)
            {
                // With no background controller the push runs on the calling thread, so the
                // snapshot returned below is already finished.
                RunUserRoleTemplatePush(pushId, userId, templateId, levels, orgs, allOrganizations, overwriteLocalChanges, preview);
            }
            else
            {
                try
                {
                    _backgroundController.Value.Start<IUserRolesController>(controller =>
                        controller.RunUserRoleTemplatePush(pushId, userId, templateId, levels, orgs,
                            allOrganizations, overwriteLocalChanges, preview));
                }
                catch (Exception ex)
                {
                    // The tracker is failed and the running key cleared before rethrowing, so a
                    // later start does not join a push that never began.
                    tracker.Fail(UserRolesShared.DescribeError(ex));
                    _memoryCache.Remove(runningKey);
                    throw _taskManager.WriteError(ex, $"Starting the background {(preview ? "preview" : "push")} of User Role template {templateId} failed");
                }
            }
            return tracker.Snapshot();
        }

        /// <summary>
        /// Runs a push started by StartUserRoleTemplatePush and records its outcome in its tracker.
        /// </summary>
        public void RunUserRoleTemplatePush(string pushId, int userId, int templateId, int[] serviceLevelIds,
            int[] orgItemIds, bool allOrganizations, bool overwriteLocalChanges, bool preview)
        {
            // Returns without work when the tracker has expired from the cache or was already
            // started; TryStart makes a second call with the same push id a no-op, so one push id
            // is never run twice.
            if (_memoryCache == null
                || !_memoryCache.TryGetValue<PushTracker>(UserRolesShared.PushStatusKey(userId, pushId), out var tracker)
                || !tracker.TryStart())
                return;

            try
            {
                var result = PushTemplate(userId, templateId, serviceLevelIds, orgItemIds, allOrganizations,
                    overwriteLocalChanges, preview, tracker);
                tracker.Complete(result);
            }
            catch (Exception ex)
            {
                tracker.Fail(UserRolesShared.DescribeError(ex));
            }
            finally
            {
                // The running key is removed only if it still points at this push id. A newer push
                // may have replaced it after this one was no longer joinable, and removing it then
                // would let a third start run alongside that newer push.
                var runningKey = UserRolesShared.RunningPushKey(userId, templateId, preview);
                if (_memoryCache.TryGetValue<string>(runningKey, out var runningId) && runningId == pushId)
                    _memoryCache.Remove(runningKey);
            }
        }

        public UserRoleTemplatePushStatus? GetUserRoleTemplatePushStatus(int userId, string pushId)
        {
            UserRolesShared.DemandTemplateUser(userId);
            if (_memoryCache == null || string.IsNullOrWhiteSpace(pushId))
                return null;
            // The push id is trimmed and keyed together with the user, so a provider can poll only
            // its own pushes; an unknown or expired push returns null.
            if (!_memoryCache.TryGetValue<PushTracker>(UserRolesShared.PushStatusKey(userId, pushId.Trim()), out var tracker))
                return null;
            return tracker.Snapshot();
        }
    }
}
