/*
 * Keeps Intune Enrollment Status Page (ESP) profiles and their group assignments in line with the
 * setup chosen for a group, and queues and runs PST eDiscovery searches. There are two setup
 * paths. The template path compares the profile id stored in WinAgentSettings against a database
 * template, recreates the profile when it differs, assigns the group, and strips the group from
 * every other profile. The Azure path discards any template-made profile and points the group at
 * an existing Intune profile instead. Both paths work from BuildEspProfileAssignmentsDictionary,
 * which maps each profile id to that group's assignments. For eDiscovery, StartEDiscoverySearch
 * saves a pending request and schedules a one-time task, which later calls RunEDiscoverySearch
 * with the request id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using Microsoft.EntityFrameworkCore.Storage;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using Newtonsoft.Json;
using PstEDiscoveryStatusEnum = TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.PstEDiscoverySearchStatus;


namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Makes sure the group is targeted by exactly one ESP built from template templateId. The
        /// id of the profile created for it is kept in settings under AzureEspProfileObjectId, so
        /// later runs can reuse that profile. Every failure is logged and swallowed rather than
        /// thrown to the caller.
        /// </summary>
        private void SetupEspProfileForGroupProfileTemplate(int orgId, WinAgentSettings settings, string groupId, int templateId)
        {
            try
            {
                _taskManager.Write($"Setting up ESP profile from template {templateId} for group {groupId}");

                // Step 1: fetch all profiles from Intune
                IntuneEnrollmentStatusPage[] allProfiles = GetEnrollmentStatusPages(orgId) ?? new IntuneEnrollmentStatusPage[0];
                _taskManager.Write($"ESP: fetched {allProfiles.Length} profile(s) from Intune");

                // The dictionary is built once, before any change in Intune, and is then kept in
                // step by hand (see the Remove after a delete) rather than fetched again.
                Dictionary<string, List<IntuneEnrollmentStatusPageAssignment>> profilesWithAssignments = BuildEspProfileAssignmentsDictionary(allProfiles, groupId);

                // Step 2: load template from DB
                string storedProfileId = settings[WinAgentSettingsKey.AzureEspProfileObjectId].StringValue ?? string.Empty;
                _taskManager.Write($"ESP: storedProfileId='{storedProfileId}'");

                // The stored id is matched ignoring case. The code then uses profileEntity.Id
                // rather than storedProfileId, so later dictionary lookups, which are
                // case-sensitive, use the exact key.
                var profileEntity = !string.IsNullOrEmpty(storedProfileId)
                    ? allProfiles.FirstOrDefault(p => string.Equals(p.Id, storedProfileId, StringComparison.OrdinalIgnoreCase))
                    : null;

                _taskManager.Write($"ESP: selectedProfile=" + (profileEntity != null ? $"'{profileEntity.DisplayName}' (id: {profileEntity.Id})" : "not found"));
                using (var context = _dbContextFactory.Create())
                {
                    // AsNoTracking suffices because the template is only read. The context stays
                    // open for the rest of the method but is not used again.
                    IntuneEspProfileEntity templateEntity = context.IntuneEspProfile.AsNoTracking().FirstOrDefault(p => p.Id == templateId);
                    if (templateEntity == null)
                    {
                        _taskManager.WriteError($"ESP template {templateId} not found in DB");
                        return;
                        

                    }

                    // Step 3: decide whether to create or reuse
                    // Create a new profile if no profile has ever been stored, or if the previously stored
                    // profile no longer exists in Intune (e.g. it was deleted externally). Without this
                    // fallback the code would assume the missing profile "matches" the template and skip
                    // both creation and assignment, leaving the group with no ESP at all.
                    bool isNewProfileNeeded = string.IsNullOrEmpty(storedProfileId) || profileEntity == null;
                    _taskManager.Write($"ESP: isNewProfileNeeded={isNewProfileNeeded}");

                    // If the profile exists but was manually modified in Intune, recreate it
                    if (!isNewProfileNeeded && !DoesEspProfileMatchTemplate(profileEntity, templateEntity))
                    {
                        _taskManager.Write($"ESP: existing profile '{profileEntity.Id}' does not match template — will recreate");
                        try
                        {
                            DeleteEnrollmentStatusPage(orgId, profileEntity.Id);
                            // The deleted profile is dropped from the dictionary so
                            // RemoveGroupFromOtherEspProfiles does not try to delete assignments
                            // on it. This only happens when the delete did not throw.
                            profilesWithAssignments.Remove(profileEntity.Id);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Write($"Warning: Error deleting old ESP profile {profileEntity.Id}: {ex.Message}");
                        }
                        // A new profile is created even if the delete failed. The old profile then
                        // stays in the dictionary, and its assignment for this group is removed
                        // later by RemoveGroupFromOtherEspProfiles.
                        isNewProfileNeeded = true;
                    }

                    if (isNewProfileNeeded)
                    {
                        IntuneEnrollmentStatusPage createdProfile = CreateEspProfileFromTemplate(orgId, templateEntity);
                        if (createdProfile == null)
                        {
                            _taskManager.WriteError("Failed to create ESP profile from template");
                            return;
                        }

                        _taskManager.Write($"ESP: profile created with id='{createdProfile.Id}'");
                        // The new id is stored and saved before the group is assigned, so the next
                        // run finds this profile even if assignment fails.
                        settings[WinAgentSettingsKey.AzureEspProfileObjectId].StringValue = createdProfile.Id;
                        SaveProfileObjectIds(settings);
                        AssignGroupToEspProfile(orgId, createdProfile.Id, groupId);
                        RemoveGroupFromOtherEspProfiles(orgId, profilesWithAssignments, createdProfile.Id, groupId);
                    }
                    else
                    {
                        _taskManager.Write($"ESP: profile '{profileEntity.Id}' matches template — ensuring assignment exists");
                        // The lists hold only this group's assignments. A missing key, meaning the
                        // profile had null Assignments, or an empty list both mean the group is
                        // not yet assigned here.
                        if (!profilesWithAssignments.TryGetValue(profileEntity.Id, out var assignmentsForProfile) || !assignmentsForProfile.Any())
                        {
                            AssignGroupToEspProfile(orgId, profileEntity.Id, groupId);
                        }
                        else
                        {
                            _taskManager.Write($"ESP: group '{groupId}' is already assigned to profile '{profileEntity.Id}'");
                        }
                        // The group is assigned to the chosen profile before it is removed from
                        // the others, so it is never left with no ESP between the two steps.
                        RemoveGroupFromOtherEspProfiles(orgId, profilesWithAssignments, profileEntity.Id, groupId);
                    }
                }
            }
            catch (Exception e)
            {
                // Interpolating the exception writes its full ToString, stack trace included, into
                // the task log.
                _taskManager.WriteError($"Error in SetupEspProfileForGroup_ProfileTemplate: {e}");
            }
        }

        /// <summary>
        /// Points the group at an ESP that already exists in Intune, espProfileId, instead of one
        /// built from a template.
        /// </summary>
        private void SetupEspProfileForGroupAzureProfile(int orgId, WinAgentSettings settings, string groupId, string espProfileId)
        {
            try
            {
                _taskManager.Write($"Setting up ESP profile {espProfileId} (Azure) for group {groupId}");
                // Any template-made profile is removed and its stored id cleared first, before
                // profiles are fetched. If espProfileId is that same stored id, it will no longer
                // be found, and the group loses all its ESP assignments.
                RemoveStoredEspProfile(orgId, settings);

                IntuneEnrollmentStatusPage[] allProfiles = GetEnrollmentStatusPages(orgId) ?? new IntuneEnrollmentStatusPage[0];
                Dictionary<string, List<IntuneEnrollmentStatusPageAssignment>> profilesWithAssignments = BuildEspProfileAssignmentsDictionary(allProfiles, groupId);

                IntuneEnrollmentStatusPage selectedProfile = allProfiles.FirstOrDefault(p =>
                    string.Equals(p.Id, espProfileId, StringComparison.OrdinalIgnoreCase));

                if (selectedProfile == null)
                {
                    _taskManager.Write($"Warning: ESP profile {espProfileId} not found in Azure, removing all assignments");
                    // When the requested profile is missing, the group is detached from every
                    // profile rather than left on a stale one.
                    RemoveAllEspGroupAssignments(orgId, profilesWithAssignments, groupId);
                    return;
                }

                // The key is selectedProfile.Id as returned by Intune, so it matches the
                // dictionary key exactly even if espProfileId differed in case.
                if (!profilesWithAssignments.TryGetValue(selectedProfile.Id, out var assignmentsForProfile) || !assignmentsForProfile.Any())
                {
                    AssignGroupToEspProfile(orgId, selectedProfile.Id, groupId);
                }
                RemoveGroupFromOtherEspProfiles(orgId, profilesWithAssignments, selectedProfile.Id, groupId);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, "Error in SetupEspProfileForGroup_AzureProfile");
            }
        }

        /// <summary>
        /// Display names get EspCynedexPrefix; DoesEspProfileMatchTemplate expects the same prefix, so
        /// both must change together. An empty SelectedMobileAppIds string becomes null rather than
        /// an empty array.
        /// </summary>
        private IntuneEnrollmentStatusPage CreateEspProfileFromTemplate(int orgId, IntuneEspProfileEntity template)
        {
            // Of the values taken from the template, only SelectedMobileAppIds needs conversion:
            // it is stored as JSON text and turned into an array, for example "[\"x\",\"y\"]"
            // becomes two ids. The text "[]" gives an empty array, not null.
            var profile = new IntuneEnrollmentStatusPage
            {
                DisplayName = EspCynedexPrefix + template.DisplayName,
                Description = template.Description,
                ShowInstallationProgress = template.ShowInstallationProgress,
                BlockDeviceSetupRetryByUser = template.BlockDeviceSetupRetryByUser,
                AllowDeviceResetOnInstallFailure = template.AllowDeviceResetOnInstallFailure,
                AllowLogCollectionOnInstallFailure = template.AllowLogCollectionOnInstallFailure,
                CustomErrorMessage = template.CustomErrorMessage,
                InstallProgressTimeoutInMinutes = template.InstallProgressTimeoutInMinutes,
                AllowDeviceUseOnInstallFailure = template.AllowDeviceUseOnInstallFailure,
                SelectedMobileAppIds = string.IsNullOrEmpty(template.SelectedMobileAppIds)
                    ? null
                    : JsonConvert.DeserializeObject<string[]>(template.SelectedMobileAppIds),
                AllowNonBlockingAppInstallation = template.AllowNonBlockingAppInstallation,
                InstallQualityUpdates = template.InstallQualityUpdates,
                TrackInstallProgressForAutopilotOnly = template.TrackInstallProgressForAutopilotOnly,
                DisableUserStatusTrackingAfterFirstUser = template.DisableUserStatusTrackingAfterFirstUser
            };

            // A null result is how the template path detects failure, so it logs an error and
            // stops.
            return CreateEnrollmentStatusPage(orgId, profile);
        }

        /// <summary>
        /// Display names and app Ids are compared ignoring case, app Ids also ignoring order, and
        /// a null text is treated as empty; every other compared field must be exactly equal.
        /// </summary>
        private bool DoesEspProfileMatchTemplate(IntuneEnrollmentStatusPage profile, IntuneEspProfileEntity template)
        {
            // For example, a template named "Kiosk" is expected in Intune as EspCynedexPrefix
            // followed by "Kiosk". Differences in letter case in the display name alone never
            // force a recreate.
            string expectedDisplayName = EspCynedexPrefix + template.DisplayName;
            return string.Equals(profile.DisplayName, expectedDisplayName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(profile.Description ?? string.Empty, template.Description ?? string.Empty, StringComparison.Ordinal)
                && string.Equals(profile.CustomErrorMessage ?? string.Empty, template.CustomErrorMessage ?? string.Empty, StringComparison.Ordinal)
                && EspAppIdsMatch(profile.SelectedMobileAppIds, template.SelectedMobileAppIds)
                && profile.ShowInstallationProgress == template.ShowInstallationProgress
                && profile.BlockDeviceSetupRetryByUser == template.BlockDeviceSetupRetryByUser
                && profile.AllowDeviceResetOnInstallFailure == template.AllowDeviceResetOnInstallFailure
                && profile.AllowLogCollectionOnInstallFailure == template.AllowLogCollectionOnInstallFailure
                && profile.InstallProgressTimeoutInMinutes == template.InstallProgressTimeoutInMinutes
                && profile.AllowDeviceUseOnInstallFailure == template.AllowDeviceUseOnInstallFailure
                && profile.AllowNonBlockingAppInstallation == template.AllowNonBlockingAppInstallation
                && profile.InstallQualityUpdates == template.InstallQualityUpdates
                && profile.TrackInstallProgressForAutopilotOnly == template.TrackInstallProgressForAutopilotOnly
                && profile.DisableUserStatusTrackingAfterFirstUser == template.DisableUserStatusTrackingAfterFirstUser;
        }

        /// <summary>
        /// Decides whether the profile's app ids equal the template's JSON array as sets. Malformed
        /// JSON throws from DeserializeObject, which the template path's outer catch logs.
        /// </summary>
        private static bool EspAppIdsMatch(IEnumerable<string> profileAppIds, string templateAppIdsJson)
        {
            // Empty text, or JSON that deserializes to null such as "null", both become an empty
            // array.
            string[] templateAppIds = string.IsNullOrEmpty(templateAppIdsJson)
                ? new string[0]
                : JsonConvert.DeserializeObject<string[]>(templateAppIdsJson) ?? new string[0];
            // SetEquals ignores order and duplicates, and the set ignores case. For example,
            // profile ids ["B","a","a"] match template JSON ["A","b"]. A null profile list matches
            // empty template JSON.
            return new HashSet<string>(profileAppIds ?? new string[0], StringComparer.OrdinalIgnoreCase).SetEquals(templateAppIds);
        }

        /// <summary>
        /// Adds a group-target assignment to one ESP profile and then reads the assignments back
        /// only to log whether the group appears.
        /// </summary>
        private void AssignGroupToEspProfile(int orgId, string profileId, string groupId)
        {
            // The default ESP ("…_DefaultWindows10EnrollmentCompletionPageConfiguration") is
            // implicitly assigned to all devices and does not allow group assignments.
            if (!string.IsNullOrEmpty(profileId) &&
                profileId.EndsWith(DefaultEspProfileIdSuffix, StringComparison.OrdinalIgnoreCase))
            {
                _taskManager.Write($"ESP: skipping group assignment for default profile '{profileId}' — the default ESP is implicitly assigned to all devices and does not allow group targeting");
                return;
            }

            _taskManager.Write($"ESP: assigning group '{groupId}' to profile '{profileId}'");
            // The Target Type string is the Microsoft Graph type name for an assignment aimed at a
            // single group.
            CreateEnrollmentStatusPageAssignment(orgId, profileId, new IntuneEnrollmentStatusPageAssignment
            {
                Target = new IntuneWindowsAutopilotProfileAssignmentTarget
                {
                    Type = "#microsoft.graph.groupAssignmentTarget",
                    GroupId = groupId
                }
            });

            // Verify the assignment was actually persisted.
            try
            {
                // Verification goes straight to the online service for fresh assignments. Its
                // outcome and any exception are only logged and never change what the caller does
                // next.
                var verifyService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings verifySettings, orgId);
                var verifyAssignments = verifyService?.GetEnrollmentStatusPageAssignments(verifySettings, profileId);
                // Targets with a null Target are skipped by the null-conditional operator, and
                // group ids are compared ignoring case.
                bool verified = verifyAssignments != null && verifyAssignments.Any(a =>
                    string.Equals(a.Target?.GroupId, groupId, StringComparison.OrdinalIgnoreCase));
                _taskManager.Write(verified
                    ? $"ESP: assignment verified — group '{groupId}' is assigned to profile '{profileId}'"
                    : $"ESP: WARNING — assignment not found after call for group '{groupId}' / profile '{profileId}' (assignments count: {verifyAssignments?.Length ?? 0})");
            }
            catch (Exception verifyEx)
            {
                _taskManager.Write($"ESP: could not verify assignment: {verifyEx.Message}");
            }
        }

        /// <summary>
        /// Deletes every listed assignment on every profile except selectedProfileId. Because the
        /// lists were filtered to one group, other groups' assignments are untouched. For example,
        /// given {A:[a1], B:[b1], C:[]} with A selected, only b1 is deleted.
        /// </summary>
        private void RemoveGroupFromOtherEspProfiles(int orgId, Dictionary<string, List<IntuneEnrollmentStatusPageAssignment>> profilesWithAssignments, string selectedProfileId, string groupId)
        {
            // Profile keys are compared to the selected id ignoring case, unlike the dictionary's
            // own lookups.
            foreach (var profileAssignments in profilesWithAssignments.Where(k => !string.Equals(k.Key, selectedProfileId, StringComparison.OrdinalIgnoreCase)))
            {
                foreach (var assignment in profileAssignments.Value)
                {
                    // Each deletion has its own try, so one failed delete is logged and the loop
                    // goes on with the rest.
                    try
                    {
                        DeleteEnrollmentStatusPageAssignment(orgId, profileAssignments.Key, assignment.Id);
                    }
                    catch (Exception exception)
                    {
                        _taskManager.WriteError(exception, $"Error removing ESP assignment {assignment.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// Same loop as above without excluding any profile. The groupId parameter is not read
        /// here, because the filtering by group was done when the dictionary was built.
        /// </summary>
        private void RemoveAllEspGroupAssignments(int orgId, Dictionary<string, List<IntuneEnrollmentStatusPageAssignment>> profilesWithAssignments, string groupId)
        {
            foreach (var profileAssignments in profilesWithAssignments)
            {
                foreach (var assignment in profileAssignments.Value)
                {
                    try
                    {
                        DeleteEnrollmentStatusPageAssignment(orgId, profileAssignments.Key, assignment.Id);
                    }
                    catch (Exception exception)
                    {
                        _taskManager.WriteError(exception, $"Error removing ESP assignment {assignment.Id}");
                    }
                }
            }
        }

        /// <summary>
        /// Standalone way to detach a group from all ESPs. It fetches current profiles itself, and
        /// all errors are logged, not thrown.
        /// </summary>
        private void RemoveAllGroupAssignmentsFromEspProfilesForGroup(int orgId, string groupId)
        {
            try
            {
                IntuneEnrollmentStatusPage[] allProfiles = GetEnrollmentStatusPages(orgId) ?? new IntuneEnrollmentStatusPage[0];
                var profilesWithAssignments = BuildEspProfileAssignmentsDictionary(allProfiles, groupId);
                RemoveAllEspGroupAssignments(orgId, profilesWithAssignments, groupId);
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "Error RemoveAllGroupAssignmentsFromEspProfilesForGroup");
            }
        }

        /// <summary>
        /// Does nothing when no id is stored. Otherwise it asks Intune to delete that profile and
        /// then forgets the id.
        /// </summary>
        private void RemoveStoredEspProfile(int orgId, WinAgentSettings settings)
        {
            string storedProfileId = settings[WinAgentSettingsKey.AzureEspProfileObjectId].StringValue ?? string.Empty;
            if (string.IsNullOrEmpty(storedProfileId))
                return;

            try
            {
                DeleteEnrollmentStatusPage(orgId, storedProfileId);
            }
            catch (Exception exception)
            {
                _taskManager.Write($"Warning: Error deleting stored ESP profile {storedProfileId}: {exception.Message}");
            }

            // The stored id is cleared and saved even if the delete above threw, so a failed
            // delete is not retried on later runs.
            settings[WinAgentSettingsKey.AzureEspProfileObjectId].StringValue = string.Empty;
            SaveProfileObjectIds(settings);
        }

        /// <summary>
        /// Profiles with null Assignments are left out. Every other profile gets a list, possibly
        /// empty, of only the assignments whose Target.GroupId equals groupId ignoring case. A
        /// duplicate or null profile Id makes ToDictionary throw, which the callers' catch blocks
        /// log.
        /// </summary>
        private static Dictionary<string, List<IntuneEnrollmentStatusPageAssignment>> BuildEspProfileAssignmentsDictionary(
            IntuneEnrollmentStatusPage[] profiles, string groupId)
        {
            return profiles
                .Where(p => p.Assignments != null)
                .ToDictionary(
                    p => p.Id,
                    p => p.Assignments
                        .Where(a => a.Target != null && string.Equals(a.Target.GroupId, groupId, StringComparison.OrdinalIgnoreCase))
                        .ToList());
        }

        /// <summary>
        /// Only Pending and Running requests count, so finished requests do not block a new search.
        /// Status is stored as a byte, hence the cast from the enum through int.
        /// </summary>
        public bool IsEDiscoverySearchInProgress(int accountId)
        {
            using (var context = _dbContextFactory.Create())
            {
                return context.PstEDiscoverySearchRequests.Any(r =>
                    r.AccountId == accountId &&
                    (r.Status == (byte)(int)PstEDiscoveryStatusEnum.Pending ||
                     r.Status == (byte)(int)PstEDiscoveryStatusEnum.Running));
            }
        }

        public int StartEDiscoverySearch(
            int packageId,
            int orgItemId,
            int accountId,
            int[] archiveIds,
            PstSearchFilters filters,
            string sendReportTo,
            int createdBy)
        {
            // A second search for the same mailbox is refused with BasePanelException while one is
            // pending or running.
            if (IsEDiscoverySearchInProgress(accountId))
                throw new TalleRex.Providers.Base.Exceptions.BasePanelException("An eDiscovery search is already in progress for this mailbox.");

            // Null archiveIds are stored as "[]" and null filters as a default PstSearchFilters
            // serialized to JSON. The search starts at archive index 0 with Pending status.
            var searchRequest = new PstEDiscoverySearchRequestsEntity
            {
                OrgItemId = orgItemId,
                AccountId = accountId,
                ArchiveIds = JsonConvert.SerializeObject(archiveIds ?? Array.Empty<int>()),
                Filters = JsonConvert.SerializeObject(filters ?? new PstSearchFilters()),
                SendReportTo = sendReportTo,
                Status = (byte)(int)PstEDiscoveryStatusEnum.Pending,
                CurrentArchiveIndex = 0,
                CreatedBy = createdBy,
                CreatedDate = DateTime.UtcNow,
            };

            using (var context = _dbContextFactory.Create())
            {
                context.PstEDiscoverySearchRequests.Add(searchRequest);
                // The request's Id is read only after SaveChanges, because the scheduled task
                // parameter below needs the saved row's Id.
                context.SaveChanges();
            }

            var scheduleTaskParameters = new[]
            {
                new ScheduleTaskParameterInfo
                {
                    // The task receives the request id as an Int32 parameter, formatted with the
                    // invariant culture so it parses the same on any server locale.
                    TaskId = ScheduleTaskParamters.EDiscoverySearchTask.ScheduleTaskId,
                    DataType = ScheduleTaskParameterType.Int32,
                    ParameterId = ScheduleTaskParamters.EDiscoverySearchTask.SearchRequestIdParameter,
                    ParameterValue = searchRequest.Id.ToString(CultureInfo.InvariantCulture)
                }
            };

            _schedulerController.Value.CreateOneTimeTask(
                packageId,
                ScheduleTaskParamters.EDiscoverySearchTask.ScheduleTaskId,
                $"PST eDiscovery Search (account {accountId})",
                scheduleTaskParameters,
                0,
                5);

            // The returned value is the same request id that the scheduled task later passes to
            // RunEDiscoverySearch.
            return searchRequest.Id;
        }

        /// <summary>
        /// Entry point of the scheduled task. It reloads the request, cancels it if its creator is
        /// gone, and otherwise runs the search as that creator.
        /// </summary>
        public void RunEDiscoverySearch(int searchRequestId)
        {
            // The task scope is disposed when the using block ends, so every log line below,
            // including early returns, is written inside it.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "RunEDiscoverySearch", searchRequestId))
            {
                PstEDiscoverySearchRequestsEntity request;
                using (var context = _dbContextFactory.Create())
                {
                    request = context.PstEDiscoverySearchRequests.FirstOrDefault(r => r.Id == searchRequestId);
                }

                // A missing row is only a warning, since the request may already have been
                // completed and removed.
                if (request == null)
                {
                    _taskManager.WriteWarning($"EDiscoverySearchRequest {searchRequestId} not found - already completed?");
                    return;
                }

                bool creatorExists;
                using (var context = _dbContextFactory.Create())
                {
                    // The creator check uses its own short-lived context, separate from the one
                    // that loaded the request.
                    creatorExists = context.Users.Any(u => u.UserID == request.CreatedBy);
                }

                if (!creatorExists)
                {
                    // The user who started the search no longer exists: delete the orphaned request
                    // so it does not keep IsEDiscoverySearchInProgress true for the same mailbox.
                    DeleteSearchRequest(searchRequestId);
                    _taskManager.WriteWarning(
                        $"EDiscoverySearchRequest {searchRequestId} (AccountId={request.AccountId}) cancelled: the user who started it " +
                        $"(UserId={request.CreatedBy}) was deleted. Start the search again if it is still needed.");
                    return;
                }

                // The request loaded above is passed in rather than read again, and
                // RunEDiscoverySearchCore runs under the creator's identity.
                _securityContext.ExecuteBehalf(request.CreatedBy, () => RunEDiscoverySearchCore(searchRequestId, request));
            }
        }
    }
}
