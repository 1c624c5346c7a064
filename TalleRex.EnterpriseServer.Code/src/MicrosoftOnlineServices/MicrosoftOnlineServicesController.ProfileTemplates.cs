/*
 * Keeps one Windows agent device profile in step with Microsoft 365 through the Graph proxy: it
 * resolves or creates the profile's Entra ID devices group, then syncs the update mode groups, the
 * Windows Autopilot profile, the ESP profile, the Windows Update Ring and the group's device
 * members. ProcessTemplate drives the whole pass, and each later step sits in its own try/catch,
 * so one failing step is logged and the next one still runs. The settings object is the shared
 * state. It holds the stored Graph object ids, and SaveProfileObjectIds is called right after each
 * id change. Before a stored id is reused or deleted, it is checked with
 * IsGraphObjectOwnedByProfile.
 */
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using System.Data;
using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Mail;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        // ---------------------------------------------------------------------
        // Update Mode groups (Windows Update for Business and Autopatch):
        // delete the auto-created Entra ID groups this profile owns and forget
        // their stored ids.
        // ---------------------------------------------------------------------
        private async Task DeleteUpdateModeGroups(WinAgentSettings settings, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
        {
            // Handles two pairs, the WUfB group and the Autopatch group, in the same way. The mode
            // value is used only for the labels in messages.
            foreach (var (groupIdKey, groupMode) in new[] { (WinAgentSettingsKey.WufbDevicesGroupId, CloudUpdateModeEnum.WufbPolicyManaged), (WinAgentSettingsKey.AutopatchDevicesGroupId, CloudUpdateModeEnum.AutopatchPolicyManaged) })
            {
                var storedGroupId = settings[groupIdKey].StringValue;
                // An empty id means this profile has no group recorded for that mode, so there is
                // nothing to delete.
                if (string.IsNullOrEmpty(storedGroupId))
                    continue;

                // If the id fails the ownership check, it is cleared but the group is not deleted.
                if (!IsGraphObjectOwnedByProfile(settings, groupIdKey, storedGroupId, $"{groupMode} group"))
                {
                    // ID stored without a matching profile marker = leftover from an
                    // older build. Forget it without deleting the possibly-unrelated group.
                    settings[groupIdKey].StringValue = string.Empty;
                    // Saved at once, so if the next pair throws, this cleared id is still
                    // persisted.
                    SaveProfileObjectIds(settings);
                    continue;
                }

                // Null means the group could not be found, so only the stored id is cleared below.
                var group = await TryGetDevicesGroupByIdAsync(mos, o365Settings, storedGroupId, settings);
                if (group != null)
                {
                    // If deletion throws, the exception leaves this method before the id is
                    // cleared, so the id stays stored and the next pass tries again.
                    await mos.DeleteMicrosoft365GroupAsync(o365Settings, group.ObjectId);
                    _taskManager.Write($"{groupMode} group '{group.DisplayName}' (id: {group.ObjectId}) deleted");
                }

                // Reached whether or not the group was found, so the profile stops pointing at a
                // group it no longer owns.
                settings[groupIdKey].StringValue = string.Empty;
                SaveProfileObjectIds(settings);
            }
        }

        /// <summary>
        /// Runs in this order: a fast exit, service lookup, group resolve or create under a lock,
        /// then cleanup or the per-feature syncs, each isolated from the others.
        /// </summary>
        private async Task ProcessTemplate(Organization organization, WinAgentSettings settings, string[] devices)
        {
            // ---------------------------------------------------------------
            // Resolve the configured cloud update mode:
            //  - 'CloudUpdateMode.WufbPolicyManaged'      = Windows Update for Business.
            //  - 'CloudUpdateMode.AutopatchPolicyManaged' = Microsoft Autopatch.
            // ---------------------------------------------------------------
            bool isAutopatch = settings[WinAgentSettingsKey.CloudUpdateMode].IntValue == (int)CloudUpdateModeEnum.AutopatchPolicyManaged;
            // Only these two enum values count as cloud managed. Any other stored value leaves
            // both flags false.
            bool isWufb = settings[WinAgentSettingsKey.CloudUpdateMode].IntValue == (int)CloudUpdateModeEnum.WufbPolicyManaged;
            bool isCloudManaged = isAutopatch || isWufb;

            // ---------------------------------------------------------------
            // Fast exit: a profile with no devices group enabled, no cloud update
            // mode, no stored group id and no assigned devices has nothing to sync,
            // so skip the Graph round-trips outright.
            // ---------------------------------------------------------------
            bool hasClassicGroupSettings = settings[WinAgentSettingsKey.AzureDevicesGroupEnabled].BoolValue == true
                    || isCloudManaged
                    || !string.IsNullOrEmpty(settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue)
                    || !string.IsNullOrEmpty(settings[WinAgentSettingsKey.WufbDevicesGroupId].StringValue)
                    || !string.IsNullOrEmpty(settings[WinAgentSettingsKey.AutopatchDevicesGroupId].StringValue)
                    || devices.Length > 0;
            // For example, with the devices group off, neither cloud mode, all three stored ids
            // empty and zero devices, the method returns before any Graph call is made.
            if (!hasClassicGroupSettings)
            {
                _taskManager.Write($"Nothing to sync for template '{settings.Name}': group management is off, no devices group is recorded and no devices are assigned.");
                return;
            }

            // ---------------------------------------------------------------
            // Resolve the Microsoft 365 service of the organization
            // ---------------------------------------------------------------
            MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, organization.Id);

            // Anything other than true is treated as disabled.
            var devicesGroupEnabled = settings[WinAgentSettingsKey.AzureDevicesGroupEnabled].BoolValue == true;

            // A null proxy means the organization has no Microsoft 365 service. The out
            // o365Settings is not used on this path.
            if (mos == null)
            {
                // Without a Microsoft 365 service there is no custom Entra ID device group at all,
                // so there is nothing here to apply and an existing device profile cannot be synced.
                var noServiceWarning = $"Template '{settings.Name}': organization {organization.OrganizationId} has no Microsoft 365 service, devices group not synced.";

                // The message is raised to a warning only when the profile actually asked for a
                // devices group. Otherwise it is informational.
                if (devicesGroupEnabled)
                {
                    _taskManager.WriteWarning(noServiceWarning);
                }
                else
                {
                    _taskManager.Write(noServiceWarning);
                }

                return;
            }

            // ---------------------------------------------------------------
            // Ensure that the correct Graph api write permissions are set on the account that performs the operations.
            // ---------------------------------------------------------------
            EnsureGraphWritePermissionsForDevicesGroup(organization.Id);
            // LogExistingDevices catches its own exceptions, so a failed device listing does not
            // stop the sync.
            await LogExistingDevices(mos, o365Settings);

            // This expected name is used for lookup, for creation and for the rename check below.
            string groupName = GetDeviceGroupName(organization.OrganizationId, settings);
            _taskManager.Write($"Processing group: {groupName}");
            _taskManager.Write($"AzureDevicesGroupEnabled: {devicesGroupEnabled}");

            // The lock is keyed by organization id and profile id, so parallel passes for the same
            // profile cannot both see no group and create two. The result is either an existing
            // group, or the id of a group just created, or two nulls.
            var (group, groupIdSourceFromSettings) = await DevicesGroupLockService.ExecuteAsync(organization.Id, settings.Id, async () =>
            {
                // Returns null when no group is found for this profile.
                var groupInfo = await ResolveDevicesGroupAsync(mos, o365Settings, settings, groupName);

                // Early return if no group is needed and no group exists
                if (groupInfo == null && !devicesGroupEnabled && !isCloudManaged)
                {
                    // Nothing exists and nothing is wanted, so neither a group nor an id comes
                    // back.
                    return (null as Microsoft365Group, null as string);
                }

                // In case the group does not exist, create it
                if (groupInfo == null)
                {
                    _taskManager.Write($"Creating devices group: {groupName}");

                    // Returns the object id of the new group, which is used below in place of a
                    // group object.
                    var groupIdSource = await CreateDeviceGroupAsync(groupName, mos, o365Settings);

                    // Record the group before the lock is released.
                    PersistDevicesGroupId(settings, groupIdSource, groupName, "the devices group sync pass");

                    // No group object is returned for a new group. Only its id is carried, and the
                    // code later waits for the group to become readable.
                    return (null as Microsoft365Group, groupIdSource);
                }

                return (groupInfo, null as string);
            });

            // This also logs false right after a group was created, because only its id was
            // returned.
            _taskManager.Write($"Group exists: {group != null}");

            if (groupIdSourceFromSettings != null)
            {
                // Only a group created in this pass is waited on, so later Graph calls that use
                // its id do not run before the group can be read.
                await WaitForDevicesGroupReadableAsync(mos, o365Settings, groupIdSourceFromSettings, settings);
            }

            // A group is created only when it is enabled or a cloud mode is set, so in this branch
            // the created-id value is always null.
            if (!devicesGroupEnabled && !isCloudManaged)
            {
                // Everything group-derived is off: delete the group.
                if (group != null)
                {
                    // profileDeleted false marks this as a settings change rather than removal of
                    // the profile.
                    await DeleteDevicesGroup(organization, settings, profileDeleted: false);
                    _taskManager.Write("SyncDevicesGroups Completed");
                }
                else
                {
                    // No devices group exists, but leftover update mode groups still must be emptied.
                    try
                    {
                        // A null devices group id and an empty device list empty the update mode
                        // groups of their members.
                        await SyncUpdateModeGroups(organization, settings, null, [], mos, o365Settings);
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteError(e, $"Error emptying the update mode groups of device profile '{settings.Name}' (id: {settings.Id})");
                    }
                }

                return;
            }
            // Past the branch above, either group or groupIdSourceFromSettings is non-null, so
            // groupId always gets a value.
            string groupId;
            if (groupIdSourceFromSettings != null)
            {
                groupId = groupIdSourceFromSettings;
            }
            else
            {
                // An existing group's object id is used as is. Only its display name may be
                // corrected.
                groupId = group.ObjectId;

                // The settings may point at a different name (manual edit / stale). The underlying
                // AAD group id is unchanged, so renaming by id is safe and keeps the synced name tidy.
                if (!string.Equals(group.DisplayName, groupName, StringComparison.Ordinal))
                {
                    // A failed rename is logged and not rethrown, so the sync carries on with the
                    // group under its current name.
                    try
                    {
                        _taskManager.Write($"Devices group '{group.DisplayName}' (id: {groupId}) no longer matches expected name '{groupName}'; renaming in place.");
                        await mos.RenameGroupByIdAsync(o365Settings, groupId, groupName);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error renaming devices group '{group.DisplayName}' (id: {groupId}) to '{groupName}'. Continuing with this group under its current name.");
                    }
                }
            }

            // A group created in this pass already has the expected name, so the name-collision
            // check runs only for groups that already existed.
            if (groupIdSourceFromSettings == null)
            {
                await WarnIfAnotherGroupHoldsExpectedNameAsync(mos, o365Settings, settings, groupName, groupId);
            }

            // Stays null if the update mode sync throws, which affects the update ring step below.
            string wufbGroupId = null;

            // ---------------------------------------------------------------
            // Update Mode Groups: sync the WUfB and Autopatch devices groups.
            // ---------------------------------------------------------------
            try
            {
                // Returns the WUfB group id used as the update ring target.
                wufbGroupId = await SyncUpdateModeGroups(organization, settings, groupId, devices, mos, o365Settings);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error syncing the update mode groups of device profile '{settings.Name}' (id: {settings.Id})");
            }

            // Sync Windows Autopilot Profile
            // SetupWindowsAutopilotProfileForGroup handles all cleanup internally:
            //   - no profile selected: removes this group from every profile assignment and
            //     deletes any orphaned template-created profile.
            try
            {
                // A synchronous call that also catches its own exceptions, so the outer catch here
                // is a second net.
                SetupWindowsAutopilotProfileForGroup(organization.Id, settings, groupId);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error syncing the Windows Autopilot profile for group '{groupName}'");
            }

            // Sync ESP Profile.
            try
            {
                SetupEspProfileForGroup(organization.Id, settings, groupId);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error syncing the ESP profile for group '{groupName}'");
            }

            // Sync Windows Update Ring. Skipped in WUfB mode when no WUfB group id was resolved.
            if (!isWufb || wufbGroupId != null)
            {
                try
                {
                    // For example, in WUfB mode, if SyncUpdateModeGroups threw, wufbGroupId is
                    // null and the ring step is skipped. In Autopatch or any other mode, it runs
                    // with whatever id came back, including null.
                    await SetupWindowsUpdateRingForGroup(settings, organization, wufbGroupId, mos, o365Settings);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e, $"Error syncing the Windows Update Ring for device profile '{settings.Name}' (id: {settings.Id})");
                }
            }

            // ---------------------------------------------------------------
            // Devices mode: sync devices into group
            // ---------------------------------------------------------------
            try
            {
                // Syncs membership of the main devices group even if earlier feature steps failed.
                await SetGroupDevicesLoggedAsync(organization, mos, o365Settings, groupId, groupName, devices);
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error in SetGroupDevicesAsync for group '{groupName}'");
            }
        }

        // =====================================================================
        // HELPER METHODS
        // =====================================================================

        private async Task LogExistingDevices(MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
        {
            // Every exception is written as a plain log line, not as an error or warning, and the
            // caller never sees it.
            try
            {
                var devices = await mos.GetManagedDevicesAsync(o365Settings);
                _taskManager.Write("Azure Devices:");
                // All devices are joined with CRLF into a single log entry rather than one entry
                // per device.
                _taskManager.Write(
                    string.Join("\r\n", devices.Select(d =>
                        $"Name: {d.DisplayName}, DeviceId: {d.DeviceId}")));
            }
            catch (Exception ex)
            {
                _taskManager.Write(ex.ToString());
            }
        }

        // Resolves the device list for a template and delegates to ProcessTemplate(Organization, WinAgentSettings, string[]).
        private async Task ProcessTemplate(Organization organization, WinAgentSettingsDataModel template, WinAgentSettings settings)
        {
            // The device list is fetched before the sync starts, and an empty list still counts
            // toward the fast-exit check.
            await ProcessTemplate(organization, settings, GetTemplateDevices(organization.Id, template));
        }

        // =========================================
        // WINDOWS UPDATE RING FUNCTIONS
        // =========================================

        private static string GetWindowsUpdateRingName(string organizationId, WinAgentSettings settings)
        {
            // For example, organization "org1" and profile "Kiosk" give
            // "org1-Kiosk-WUfB-UpdateRing". Renaming the profile changes the expected ring name.
            return $"{organizationId}-{settings.Name}-WUfB-UpdateRing";
        }

        /// <summary>
        /// Deletes the ring whose id this profile has stored, then forgets that id.
        /// </summary>
        private async Task RemoveStoredWindowsUpdateRing(int orgId, WinAgentSettings settings, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
        {
            string storedRingId = settings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue;

            // Nothing is stored, so there is no ring to delete and no save is needed.
            if (string.IsNullOrEmpty(storedRingId))
                return;

            try
            {
                _taskManager.Write($"Deleting orphaned WUfB Update Ring '{storedRingId}'. Org Id:'{orgId}'.");
                await mos.DeleteWindowsUpdateRingAsync(o365Settings, storedRingId);
            }
            catch (Exception ex)
            {
                // A failed delete is only a warning, and the method goes on to clear the stored id
                // anyway.
                _taskManager.WriteWarning(ex, $"Error deleting orphaned WUfB Update Ring '{storedRingId}' for Org Id:'{orgId}'");
            }
            // The id is cleared even after a failed delete, so a ring that could not be deleted is
            // no longer tracked by this profile.
            settings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue = string.Empty;
            SaveProfileObjectIds(settings);
        }

        // =====================================================================
        // AUTOPILOT PROFILE FUNCTIONS
        // =====================================================================

        private void SetupWindowsAutopilotProfileForGroup(int orgId, WinAgentSettings settings, string groupId)
        {
            try
            {
                // The null-conditional Trim keeps a missing value null, and whitespace-only input
                // becomes empty, which selects the cleanup path.
                string windowsAutopilotProfileId = settings[WinAgentSettingsKey.WindowsAutopilotProfileId].StringValue?.Trim();

                _taskManager.Write($"Setting up Windows Autopilot profile '{windowsAutopilotProfileId}' for group '{groupId}'. Org Id:'{orgId}'.");

                // With no profile selected, the group is taken off every Autopilot profile
                // assignment and the profile this template created is removed.
                if (string.IsNullOrEmpty(windowsAutopilotProfileId))
                {
                    _taskManager.Write($"No Windows Autopilot profile selected for group '{groupId}'. Org Id:'{orgId}'. Performing cleanup.");

                    // No Autopilot profile selected — remove any group assignments this profile may have had
                    _taskManager.Write($"Removing group '{groupId}' from all Windows Autopilot profile assignments.");
                    RemoveAllGroupAssignmentsFromWindowsAutopilotProfilesForGroup(orgId, groupId);

                    _taskManager.Write($"Checking for orphaned template-created Windows Autopilot profile to delete.");

                    // Also remove the template-based Autopilot profile if one was created.
                    RemoveStoredWindowsAutopilotProfile(orgId, settings);

                    _taskManager.Write($"Cleanup completed for group '{groupId}'. Org Id:'{orgId}'.");
                    return;
                }

                int windowsAutopilotProfileTemplateId;

                // A value that parses as an int is read as a local template id, for example "42".
                // Anything else is treated as an Azure Autopilot profile id used directly.
                bool bIsWindowsAutopilotProfileTemplateId = int.TryParse(windowsAutopilotProfileId, out windowsAutopilotProfileTemplateId);
                if (!bIsWindowsAutopilotProfileTemplateId)
                {
                    _taskManager.Write($"Processing Azure profile ID '{windowsAutopilotProfileId}' for group '{groupId}'. Org Id:'{orgId}'.");
                    SetupWindowsAutopilotProfileForGroup_AzureProfile(orgId, settings, groupId, windowsAutopilotProfileId);
                }
                else
                {
                    // Wait wraps exceptions from the template flow in an AggregateException, which
                    // reaches the catch below.
                    _taskManager.Write($"Processing profile template ID '{windowsAutopilotProfileTemplateId}' for group '{groupId}'. Org Id:'{orgId}'.");

                    // Template flow calls await, which would deadlock with .Result if we call it directly from a sync context.
                    // Marshaling the await onto a thread pool thread.
                    Task.Run(async () => await SetupWindowsAutopilotProfileForGroup_ProfileTemplate(orgId, settings, groupId, windowsAutopilotProfileTemplateId)).Wait();
                }
            }
            catch (Exception ex)
            {
                // All failures stop here, so an Autopilot error never reaches the catch in
                // ProcessTemplate.
                _taskManager.WriteError(ex, $"Error in SetupWindowsAutopilotProfileForGroup. Org Id:'{orgId}'. GroupId:'{groupId}'.");
            }
        }

        /// <summary>
        /// Has three outcomes: create a profile when none is usable, replace a profile that no
        /// longer matches the template, or keep a matching profile and only fix its assignments.
        /// Each outcome ends by removing this group from every other profile.
        /// </summary>
        private async Task SetupWindowsAutopilotProfileForGroup_ProfileTemplate(int orgId, WinAgentSettings settings, string groupId, int templateId)
        {
            // Fetch the profile template record first so we can display the template's display name in logs alongside the numeric templateId.
            TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate template = await _windowsAgentController.Value.GetWindowsAutopilotTemplate(orgId, templateId);

            // A null result is treated as no profiles, so the lookups below work on an empty set.
            var allProfiles = GetWindowsAutopilotProfiles(orgId, includeAssignments: true) ?? Array.Empty<IntuneWindowsAutopilotProfile>();
            // Maps each profile id to its assignments that target this group. Profiles with null
            // Assignments get no entry, and duplicate profile ids would make ToDictionary throw.
            var allAssignments = allProfiles
                .Where(p => p.Assignments != null)
                .ToDictionary(p => p.Id, p => p.Assignments.Where(a => IsWindowsAutopilotProfileGroupAssignmentForTarget(a, groupId)).ToList());

            string azureWindowsAutopilotProfileObjectId = settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue?.Trim();

            // Only accept the stored profile id when this profile created it;
            // anything else is dropped so a new profile is created below.
            if (!string.IsNullOrEmpty(azureWindowsAutopilotProfileObjectId)
                && !IsGraphObjectOwnedByProfile(settings, WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId, azureWindowsAutopilotProfileObjectId, "Windows Autopilot profile"))
            {
                // Cleared only in memory here. The create path below writes the new id and saves.
                azureWindowsAutopilotProfileObjectId = string.Empty;
                settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = string.Empty;
            }

            // Profile ids are compared case-insensitively.
            IntuneWindowsAutopilotProfile assignedProfile = string.IsNullOrEmpty(azureWindowsAutopilotProfileObjectId)
                ? null
                : allProfiles.FirstOrDefault(p => string.Equals(p.Id, azureWindowsAutopilotProfileObjectId, StringComparison.CurrentCultureIgnoreCase));

            // Either no usable id is stored, or the stored profile no longer exists in Azure. Both
            // cases create a fresh profile.
            if (string.IsNullOrEmpty(azureWindowsAutopilotProfileObjectId) || assignedProfile == null)
            {
                _taskManager.Write(string.IsNullOrEmpty(azureWindowsAutopilotProfileObjectId)
                    ? $"Creating new Azure Windows Autopilot profile for template '{template?.Name}' (Id: '{templateId}'). Org Id: '{orgId}', GroupId: '{groupId}'."
                    : $"Azure Windows Autopilot profile with Id '{azureWindowsAutopilotProfileObjectId}' not found in Azure. Creating new profile for template '{template?.Name}' (Id: '{templateId}'). Org Id: '{orgId}', GroupId: '{groupId}'.");

                // The new id is saved before the assignment, so if assignment throws, the profile
                // is still tracked and is not recreated on the next pass.
                var newProfile = CreateWindowsAutopilotProfileFromTemplate(orgId, settings, template);
                settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = newProfile.Id;
                SaveProfileObjectIds(settings);

                AssignGroupToWindowsAutopilotProfile(orgId, newProfile, groupId);
                // The new profile is excluded, so the group ends up assigned only to it.
                RemoveGroupFromOtherWindowsAutopilotProfiles(orgId, allAssignments, newProfile.Id, groupId);
                return;
            }

            // A profile that no longer matches the template is replaced instead of edited in
            // place.
            if (!DoesWindowsAutopilotProfileMatchTemplate(assignedProfile, template, settings))
            {
                _taskManager.Write($"Azure Windows Autopilot profile '{assignedProfile.DisplayName}' (Id: '{assignedProfile.Id}') doesn't match template '{template.Name}' (Id: '{templateId}'). Deleting old profile and creating new one. Org Id: '{orgId}', GroupId: '{groupId}'.");

                try
                {
                    _taskManager.Write($"Deleting old Azure Windows Autopilot profile '{assignedProfile.DisplayName}' (Id: '{assignedProfile.Id}').");
                    // If deletion throws, the old profile stays in allAssignments, so the cleanup
                    // at the end still removes this group from it. The stored id is then
                    // overwritten by the new profile's id.
                    DeleteWindowsAutopilotProfile(orgId, assignedProfile.Id);
                    allAssignments.Remove(assignedProfile.Id);
                    settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = string.Empty;
                    SaveProfileObjectIds(settings);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning(ex, $"Error deleting old profile. Will proceed with creating new profile.");
                }

                var newProfile = CreateWindowsAutopilotProfileFromTemplate(orgId, settings, template);
                settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = newProfile.Id;
                SaveProfileObjectIds(settings);

                AssignGroupToWindowsAutopilotProfile(orgId, newProfile, groupId);
                RemoveGroupFromOtherWindowsAutopilotProfiles(orgId, allAssignments, newProfile.Id, groupId);
                return;
            }

            _taskManager.Write($"Azure Windows Autopilot profile '{assignedProfile.DisplayName}' (Id: '{assignedProfile.Id}') matches template '{template.Name}' (Id: '{templateId}'). Verifying assignments. Org Id: '{orgId}', GroupId: '{groupId}'.");

            // A missing entry (the profile had null assignments) and an empty list both mean the
            // group is not assigned yet.
            if (!allAssignments.TryGetValue(assignedProfile.Id, out var existingAssignments) || !existingAssignments.Any())
            {
                _taskManager.Write($"Group '{groupId}' not assigned to profile '{assignedProfile.DisplayName}'. Adding assignment.");
                AssignGroupToWindowsAutopilotProfile(orgId, assignedProfile, groupId);
            }
            else
            {
                _taskManager.Write($"Group '{groupId}' is already assigned to profile '{assignedProfile.DisplayName}'.");
            }

            // Runs even when the assignment was already present, so leftover assignments of this
            // group on other profiles are removed on every pass.
            RemoveGroupFromOtherWindowsAutopilotProfiles(orgId, allAssignments, assignedProfile.Id, groupId);
        }
    }
}
