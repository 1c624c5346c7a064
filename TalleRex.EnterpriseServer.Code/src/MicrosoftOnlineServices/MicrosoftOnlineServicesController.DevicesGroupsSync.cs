/*
 * Keeps an organization's device groups and Intune device configuration in step with Microsoft
 * online services, and counts the devices in those groups. Template sync hands each device
 * template and its computer names to ProcessTemplate. Agentless sync makes sure a group named
 * after each agentless profile exists and sets its members from the managed devices that match the
 * profile's ownership and platform. The group resolvers read an Entra object id stored on a device
 * profile. When that id is gone, or another profile with a lower id also records it, they fall
 * back to a lookup by name and persist the corrected id through SaveProfileObjectIds. The sync
 * entry points return early when the organization's app permissions are read-only.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    /// <summary>
    /// Works through templates one at a time, in ascending id order, so the processing order is
    /// repeatable between runs. A failure in one template is logged and the loop moves on to the
    /// next.
    /// </summary>
    public async Task SyncOrganizationDevicesGroups(Organization organization)
    {
        _taskManager.Write("Start SyncOrganizationDevicesGroups");
        var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
        // When no O365 settings exist, the property pattern does not match, so the sync still
        // runs; only an explicit read-only flag stops it.
        if (organizationO365Settings is { AppPermissionsReadOnly: true })
        {
            _taskManager.WriteWarning($"Organization {organization.Id} has read-only app permissions. Skipping SyncOrganizationDevicesGroups.");
            return;
        }

        // Returns computer names keyed by template id; the keys below are compared against
        // template ids.
        var devicesByTemplates = GetOrganizationDevicesGroupedByTemplates(organization.Id);
        // Also process templates the organization does not have devices for yet.
        var allTemplateIds = _windowsAgentController.Value
            .GetWinAgentSettingsDataList(organization.Id)
            .Select(t => t.Id)
            .Union(devicesByTemplates.Keys)
            .OrderBy(id => id)
            .ToArray();
        // The id list is the union of the organization's configured templates and the templates
        // that devices report. For example, configured {3, 5} and devices under {5, 7} give 3, 5,
        // 7.
        foreach (var templateId in allTemplateIds)
        {
            var settings = _windowsAgentController.Value.GetWinAgentSettings(templateId);
            // An id that comes only from device data may have no settings record; such a template
            // is logged and skipped.
            if (settings is null)
            {
                _taskManager.Write($"Settings with ID {templateId} not found for organization {organization.OrganizationId} ({organization.Id}).");
                continue;
            }

            // Templates with no devices are still passed on, with an empty array.
            var computers = devicesByTemplates.TryGetValue(templateId, out var computerNames)
                ? computerNames.ToArray()
                : [];
            _taskManager.Write($"Processing template Id: {templateId}, Name: {settings.Name}, devices: {computers.Length}");

            // One template failing must not abort the whole org sync.
            try
            {
                // Awaited inside the loop, so templates never run concurrently.
                await ProcessTemplate(organization, settings, computers);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error processing device profile '{settings.Name}' (id: {templateId}) for organization {organization.OrganizationId} ({organization.Id}). Continuing with the remaining device profiles.");
            }
        }

        _taskManager.Write("SyncOrganizationDevicesGroups Completed");
    }

    /// <summary>
    /// The agentless profiles are fetched before the read-only check, so that request is made even
    /// when the method then returns.
    /// </summary>
    public async Task SyncOrganizationAgentlessDevices(Organization organization)
    {
        _taskManager.Write("Start SyncOrganizationAgentlessDevices");
        var profiles = await _windowsAgentController.Value.GetIntuneDeviceAgentlessProfiles(String.Empty, String.Empty, Int32.MaxValue, 0, [], organization.Id);

        var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, organization.Id);
        if (organizationO365Settings is { AppPermissionsReadOnly: true })
        {
            _taskManager.WriteWarning($"Organization {organization.Id} has read-only app permissions. Skipping SyncOrganizationAgentlessDevices.");
            return;
        }
        // The managed device list is read once and shared by every profile below.
        var devices = GetManagedDevices(organization.Id);
        if (profiles is not null)
        {
            foreach (var profile in profiles.Data)
            {
                try
                {
                    // Each profile has its own try block, so one failing profile is logged and the
                    // rest are still processed.
                    await ProcessOrganizationAgentlessProfile(profile, mos, organizationO365Settings, devices);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e);
                }
            }
        }

        _taskManager.Write("SyncOrganizationAgentlessDevices Completed");
    }

    /// <summary>
    /// Adds up the device counts of every template with Intune assignment enabled, reading each
    /// template's group by the name built from OrganizationId and the settings. For example, two
    /// enabled templates whose groups hold 4 and 3 devices give 7. A group whose lookup throws
    /// counts as 0.
    /// </summary>
    public async Task<int> GetOrganizationIntuneConfiguredDevicesCount(int orgItemId, bool suppressErrorLog = false)
    {
        var templates = _windowsAgentController.Value.GetWinAgentSettingsDataList(orgItemId);
        var organization = _organizationController.Value.GetOrganization(orgItemId);

        var result = 0;
        foreach (var t in templates)
        {
            var settings = _windowsAgentController.Value.GetWinAgentSettings(t.Id);
            // A missing settings record makes this null, so that template is skipped rather than
            // throwing.
            var deviceIntuneSettings = settings?[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>();
            if (deviceIntuneSettings is { IntuneAssignmentEnabled: true })
            {
                var devicesCount = await GetGroupDevicesCount(orgItemId, GetDeviceGroupName(organization.OrganizationId, settings), suppressErrorLog);
                result += devicesCount;
            }
        }

        return result;
    }

    /// <summary>
    /// The single-template form of the count. It returns 0 when assignment is off, and it always
    /// logs lookup failures as errors because suppressErrorLog keeps its default.
    /// </summary>
    public async Task<int> GetOrganizationTemplateIntuneConfiguredDevicesCount(int orgItemId, WinAgentSettingsDataModel template)
    {
        _taskManager.Write($"Template: {template.Name}, ID: {template.Id}");
        var organization = _organizationController.Value.GetOrganization(orgItemId);
        var settings = _windowsAgentController.Value.GetWinAgentSettings(template.Id);
        var deviceIntuneSettings = settings?[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>();
        if (deviceIntuneSettings is not { IntuneAssignmentEnabled: true })
        {
            _taskManager.Write($"Intune assignment is not enabled");
            return 0;
        }

        _taskManager.Write($"Template: {template.Name}, ID: {template.Id}");
        var devicesCount = await GetGroupDevicesCount(orgItemId, GetDeviceGroupName(organization.OrganizationId, settings));
        _taskManager.Write($"Template: {template.Name}, devices count: {devicesCount}");
        return devicesCount;
    }

    /// <summary>
    /// Agentless profiles use their Name directly as the group name, which is the same name
    /// ProcessOrganizationAgentlessProfile creates and fills.
    /// </summary>
    public async Task<int> GetOrganizationIntuneConfiguredAgentlessDevicesCount(int orgItemId, bool suppressErrorLog = false)
    {
        var result = 0;

        var profiles = await _windowsAgentController.Value.GetIntuneDeviceAgentlessProfiles(string.Empty, string.Empty, Int32.MaxValue, 0, [], orgItemId);
        if (profiles is not null && profiles.Data is not null)
        {
            foreach (var profile in profiles.Data)
            {
                var devicesCount = await GetGroupDevicesCount(orgItemId, profile.Name, suppressErrorLog);
                result += devicesCount;
            }
        }

        return result;
    }

    /// <summary>
    /// The result is the length of the group's device id array. Any exception, including one from
    /// obtaining the service, yields 0. suppressErrorLog turns the error entry into a warning that
    /// carries the exception details.
    /// </summary>
    private async Task<int> GetGroupDevicesCount(int orgItemId, string groupName, bool suppressErrorLog = false)
    {
        try
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, orgItemId);
            return (await mos.GetGroupDevicesIdsAsync(organizationO365Settings, groupName)).Length;
        }
        catch (Exception e)
        {
            if (!suppressErrorLog)
            {
                _taskManager.WriteError(e);
            }
            else
            {
                _taskManager.WriteWarning($"Warning: GetGroupDevicesCount. OrgItemId: {orgItemId}. Group Name:{groupName}. Details:{e}.");
            }
            return 0;
        }
    }

    /// <summary>
    /// Makes sure a group named after the profile exists, then sends the ids of the matching
    /// devices to SetGroupDevicesAsync and logs its outcome for each device. The devices array is
    /// the whole organization list; the filtering happens here.
    /// </summary>
    public async Task ProcessOrganizationAgentlessProfile(IntuneAgentlessDeviceProfile profile, MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings o365Settings, ManagedDeviceInfo[] devices)
    {
        // A null profile or a blank name cannot map to a group, so it is warned about and skipped;
        // the null-conditional operators keep the message itself from throwing.
        if (string.IsNullOrWhiteSpace(profile?.Name))
        {
            _taskManager.WriteWarning($"Skipping agentless device profile Id {profile?.Id} for org {o365Settings?.TenantDefaultDomain}: profile has no Name, cannot resolve a device group.");
            return;
        }

        // The group is looked up by its display name and created only when that lookup returns
        // null.
        if (await mos.GetMicrosoft365GroupAsync(o365Settings, profile.Name) is null)
        {
            var newGroup = await CreateDeviceGroupAsync(profile.Name, mos, o365Settings);
            _taskManager.Write("Devices group: " + profile.Name + " created with Id: " + newGroup);
        }

        // A device qualifies when it has a DeviceId, passes CheckOwnership, and its
        // OperatingSystem contains the profile's Platform enum name, ignoring case.
        var ids = devices
            .Where(d => !string.IsNullOrEmpty(d.DeviceId) && CheckOwnership(profile, d.Ownership) &&
                        d.OperatingSystem.Contains(profile.Platform.ToString(), StringComparison.InvariantCultureIgnoreCase))
            .Select(d => d.DeviceId.ToString())
            .ToArray();

        // The result carries the group's name and id, the device ids that succeeded, and an error
        // message keyed by device id.
        var setResult = await mos.SetGroupDevicesAsync(o365Settings, profile.Name, ids);

        var groupLabel = $"'{setResult.GroupName}' (id: {setResult.GroupId})";

        if (setResult.SucceededDeviceIds.Length > 0)
        {
            _taskManager.Write($"SetGroupDevices: added {setResult.SucceededDeviceIds.Length} device(s) to group {groupLabel}: [{string.Join(", ", setResult.SucceededDeviceIds)}]");
        }

        if (setResult.HasErrors)
        {
            // Resolve device names for friendlier diagnostics.
            var nameById = devices
                .Where(d => !string.IsNullOrEmpty(d.DeviceId))
                .GroupBy(d => d.DeviceId)
                .ToDictionary(g => g.Key, g => g.First().DisplayName);

            // The devices are grouped by DeviceId before ToDictionary so that duplicate entries
            // cannot throw a duplicate-key exception; the first DisplayName wins.
            foreach (var kvp in setResult.Errors)
            {
                // Error keys that match no device, or a device with an empty name, are shown as
                // "(unknown)".
                var deviceName = nameById.TryGetValue(kvp.Key, out var n) && !string.IsNullOrEmpty(n)
                    ? n
                    : "(unknown)";
                var msg = $"ProcessOrganizationAgentlessProfile SetGroupDevices: failed to add device '{deviceName}' (id: {kvp.Key}) to group {groupLabel}: {kvp.Value}";
                // Only this exact message is downgraded to a warning; every other failure is
                // logged as an error.
                if (kvp.Value == "Device not found in Azure AD devices.")
                {
                    _taskManager.WriteWarning(msg);
                }
                else
                {
                    _taskManager.WriteError(msg);
                }
            }
        }
    }

    /// <summary>
    /// Passes the same name for all three name arguments and returns the string the proxy gives
    /// back, which the caller logs as the new group's id.
    /// </summary>
    private static async Task<string> CreateDeviceGroupAsync(string name, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings organizationO365Settings)
    {
        return await mos.CreateO365SecurityGroupIfNotExistsAsync(organizationO365Settings, name, name, name);
    }

    /// <summary>
    /// Returns the profile's devices group, or null. The stored id is tried first. If it no longer
    /// resolves, or a lower-id profile also records it, the id is cleared and the group is found by
    /// expectedGroupName. The settings are saved only when the id changed. Example: stored id X was
    /// deleted in Entra and no group has the expected name, so the id is saved as empty and null is
    /// returned.
    /// </summary>
    private async Task<Microsoft365Group> ResolveDevicesGroupAsync(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings organizationO365Settings, WinAgentSettings settings, string expectedGroupName)
    {
        var storedGroupId = settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue;

        var group = await TryGetDevicesGroupByIdAsync(mos, organizationO365Settings, storedGroupId, settings);
        var clearedUnusableGroupId = false;
        // A lookup by id returns null only for an empty id or a Graph not-found error; any other
        // error propagates to the caller.
        if (!string.IsNullOrEmpty(storedGroupId) && group is null)
        {
            settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue = string.Empty;
            storedGroupId = string.Empty;
            clearedUnusableGroupId = true;
        }
        else if (group is not null && !IsGraphObjectOwnedByProfile(settings, WinAgentSettingsKey.AzureDevicesGroupId, storedGroupId, $"Devices group '{group.DisplayName}'"))
        {
            // Another profile owns this id, so this profile drops it and falls through to the
            // lookup by name.
            settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue = string.Empty;
            storedGroupId = string.Empty;
            group = null;
            clearedUnusableGroupId = true;
        }

        if (group is null)
        {
            // The same proxy call serves the lookup by name as the lookup by id.
            group = await mos.GetMicrosoft365GroupAsync(organizationO365Settings, expectedGroupName);
            if (group is not null && !IsGraphObjectOwnedByProfile(settings, WinAgentSettingsKey.AzureDevicesGroupId, group.ObjectId, $"Devices group '{group.DisplayName}'"))
            {
                // The name-matched group is recorded on another device profile.
                group = null;
            }

            // The comparison ignores case, so an id that differs only in casing does not trigger a
            // save.
            if (group is not null && !string.Equals(storedGroupId, group.ObjectId, StringComparison.OrdinalIgnoreCase))
            {
                settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue = group.ObjectId;
                SaveProfileObjectIds(settings);
            }
            else if (group is null && clearedUnusableGroupId)
            {
                // Persists the cleared id even when no group was found, so the unusable id is not
                // read again on the next run.
                SaveProfileObjectIds(settings);
            }
        }

        return group;
    }

    /// <summary>
    /// Only a not-found error code from Graph is turned into null; any other BusinessErrorException
    /// or other exception reaches the caller.
    /// </summary>
    private async Task<Microsoft365Group> TryGetDevicesGroupByIdAsync(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings organizationO365Settings, string groupId, WinAgentSettings settings)
    {
        if (string.IsNullOrEmpty(groupId))
        {
            return null;
        }
        try
        {
            return await mos.GetMicrosoft365GroupAsync(organizationO365Settings, groupId);
        }
        catch (BusinessErrorException e) when (e.Errors != null && e.Errors.Any(e => string.Equals(e?.Code, GraphResourceNotFoundCode, StringComparison.OrdinalIgnoreCase)))
        {
            // The group behind the recorded id no longer exists in Entra. Logged as a warning, not an error;
            // the caller then clears the id and falls back to resolving the group by its expected name.
            _taskManager.WriteWarning($"Devices group id {groupId} recorded on device profile '{settings.Name}' (id: {settings.Id}) no longer exists in Entra (it was deleted there). Clearing the recorded id; the profile's group is resolved by name and re-created if it is still missing.");
            return null;
        }
    }

    /// <summary>
    /// True when the object id recorded on this profile is not recorded on any other device profile,
    /// or when this profile has the lowest id among the profiles sharing it.
    /// Otherwise a warning is written and false is returned.
    /// </summary>
    private bool IsGraphObjectOwnedByProfile(WinAgentSettings settings, WinAgentSettingsKey key, string objectId, string what)
    {
        var otherProfilesSharingTheId = GetOtherProfilesSharingObjectId(settings, key, objectId);
        if (otherProfilesSharingTheId.Length == 0)
        {
            return true;
        }
        else
        {
            var lowestProfileId = otherProfilesSharingTheId.Min();
            // Example: profile 5 shares the id with profiles 9 and 12. The lowest of those is 9,
            // and 5 < 9, so profile 5 keeps the id. Profile 12 sees 5 and 9, gets false and logs
            // the warning. A profile with id 0 or below never keeps a shared id.
            if (settings.Id > 0 && settings.Id < lowestProfileId)
            {
                return true;
            }
            else
            {
                _taskManager.WriteWarning($"{what} (id: {objectId}) is recorded on device profile '{settings.Name}' (id: {settings.Id}) and on device profile(s) {string.Join(", ", otherProfilesSharingTheId)}. Such an object belongs to a single device profile, so profile {lowestProfileId} keeps it and profile '{settings.Name}' gets its own. This is a copied object id - it happens to profiles created with 'Copy from' before the profile editor stopped copying Entra/Intune object ids.");
                return false;
            }
        }
    }

    /// <summary>
    /// Checks the organization's own templates first, then the server level ones;
    /// every candidate is checked, not the first one that defines the setting.
    /// </summary>
    private int[] GetOtherProfilesSharingObjectId(WinAgentSettings settings, WinAgentSettingsKey key, string objectId)
    {
        // An empty id counts as shared by no one, so the caller treats it as owned.
        if (string.IsNullOrEmpty(objectId))
        {
            return Array.Empty<int>();
        }
        var sharingProfileIds = new List<int>();
        // For a profile that is itself server level, only the null pass runs, so server templates
        // are not scanned twice.
        foreach (var itemId in settings.ItemId is not null ? new int?[] { settings.ItemId, null } : new int?[] { null })
        {
            foreach (var dataModel in _windowsAgentController.Value.GetWinAgentSettingsDataList(itemId))
            {
                // Skips the profile itself, and skips any id already found, so a template listed
                // in both passes is counted once.
                if (dataModel.Id == settings.Id || sharingProfileIds.Contains(dataModel.Id))
                {
                    continue;
                }
                var candidate = _windowsAgentController.Value.GetWinAgentSettings(dataModel.Id);
                // The candidate's stored value is trimmed and compared ignoring case; objectId is
                // not trimmed here.
                if (candidate is not null && string.Equals(candidate[key].StringValue?.Trim(), objectId, StringComparison.OrdinalIgnoreCase))
                {
                    sharingProfileIds.Add(dataModel.Id);
                }
            }
        }
        return sharingProfileIds.ToArray();
    }

    /// <summary>
    /// Like ResolveDevicesGroupAsync, but the settings key is chosen by the caller and there is no
    /// check on sharing between profiles. When the stored id does not resolve, the group found by
    /// name, or an empty string, is stored and saved if it differs.
    /// </summary>
    private async Task<Microsoft365Group> ResolveUpdateModeGroupAsync(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings organizationO365Settings, WinAgentSettings settings,
        WinAgentSettingsKey groupIdKey, string expectedGroupName)
    {
        var groupId = settings[groupIdKey].StringValue;

        var group = await TryGetDevicesGroupByIdAsync(mos, organizationO365Settings, groupId, settings);
        if (group is null)
        {
            group = await mos.GetMicrosoft365GroupAsync(organizationO365Settings, expectedGroupName);

            // Null and empty are normalized to the same value, so a missing group over an empty
            // stored id causes no save.
            if (!string.Equals(groupId ?? String.Empty, group?.ObjectId ?? String.Empty, StringComparison.OrdinalIgnoreCase))
            {
                settings[groupIdKey].StringValue = group?.ObjectId ?? String.Empty;
                SaveProfileObjectIds(settings);
            }
        }

        return group;
    }

    /// <summary>
    /// Removes the devices group from the Autopatch group when it is one of its transitive members.
    /// </summary>
    private async Task EnsureAutopatchGroupUnnesting(MicrosoftOnlineServicesProxy mos,
        OrganizationO365Settings organizationO365Settings, string autopatchGroupId, string devicesGroupId)
    {
        // The read is retried through IntuneGroupMembershipOps. A null member list, or one without
        // devicesGroupId (compared ignoring case), means there is nothing to remove.
        var currentMembers = await IntuneGroupMembershipOps.RetryReadAsync(() =>
            mos.GetO365GroupTransitiveMemberIdsAsync(organizationO365Settings, autopatchGroupId),
            _taskManager, "Autopatch group un-nesting - read current members");
        if (currentMembers is null || !currentMembers.Contains(devicesGroupId, StringComparer.OrdinalIgnoreCase))
        {
            return;
        }

        await IntuneGroupMembershipOps.RetryRemoveAsync(mos, organizationO365Settings, autopatchGroupId,
            devicesGroupId, _taskManager, "Autopatch group un-nesting");
    }

    /// <summary>
    /// Both matches any device. An empty device ownership matches only No. Otherwise the enum name
    /// must equal the device's ownership string, ignoring case.
    /// </summary>
    private bool CheckOwnership(IntuneAgentlessDeviceProfile profile, string deviceOwnership)
    {
        if (profile.OwnershipType == IntuneDeviceOwnershipType.Both)
        {
            return true;
        }

        if (String.IsNullOrEmpty(deviceOwnership))
        {
            return profile.OwnershipType == IntuneDeviceOwnershipType.No;
        }
        else
        {
            return profile.OwnershipType.ToString().Equals(deviceOwnership, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    /// <summary>
    /// The steps run in order: ownership check, settings read, read-only check, then the profile
    /// and its assignment. Turning the profile off deletes it and skips the assignment. Turning
    /// assignment off keeps the profile but removes its assignment to the device group. "Completed"
    /// is logged only when the assignment is made.
    /// </summary>
    public async Task SyncIntuneDevicesTemplateSettings(int orgItemId, int templateId)
    {
        _taskManager.Write("Start SyncIntuneDevicesTemplateSettings");
        var settings = _windowsAgentController.Value.GetWinAgentSettings(templateId);
        // The template must belong to orgItemId before any of its settings are read or changed
        // remotely.
        _securityContext.CheckTemplateBelongsToOrganization(settings.ItemId, orgItemId);
        _taskManager.Write($"Processing template Id: {templateId}, Name: {settings.Name}");
        var intuneSettings = settings[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>();
        // Templates without Intune settings stop here without writing the completion line.
        if (intuneSettings is null) return;

        _taskManager.Write("Saved Settings: " + JsonConvert.SerializeObject(intuneSettings));

        var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationO365Settings, orgItemId);
        if (organizationO365Settings is { AppPermissionsReadOnly: true })
        {
            _taskManager.WriteWarning($"Organization {orgItemId} has read-only app permissions. Skipping SyncIntuneDevicesTemplateSettings.");
            return;
        }
        var organization = _organizationController.Value.GetOrganization(orgItemId);
        var profileName = GetProfileName(organization.OrganizationId, settings);
        if (!intuneSettings.IntuneProfileEnabled)
        {
            _taskManager.Write("Profile creation is not enabled");
            // The remote profile is removed by the name derived from OrganizationId and the
            // template.
            await mos.DeleteIntuneDevicesProfileAsync(organizationO365Settings, profileName);
            return;
        }
        // The profile is created or updated with the fixed windows10 platform and mdm technology;
        // its settings come from converting the saved DeviceIntuneSettings.
        await mos.SetIntuneDevicesProfileAsync(organizationO365Settings,
            new IntuneDevicesProfile()
            {
                Name = GetProfileName(organization.OrganizationId, settings),
                Platforms = "windows10",
                Technologies = "mdm",
                Settings = await GetGraphIntuneSettings(intuneSettings)
            });
        if (!intuneSettings.IntuneAssignmentEnabled)
        {
            _taskManager.Write("Assignment creation is not enabled");
            // The return here skips the assign call that follows.
            await mos.RemoveIntuneDevicesProfileAssignmentAsync(organizationO365Settings, profileName, GetDeviceGroupName(organization.OrganizationId, settings));
            return;
        }

        await mos.AssignIntuneDevicesProfileAsync(organizationO365Settings, profileName, GetDeviceGroupName(organization.OrganizationId, settings));

        _taskManager.Write("SyncIntuneDevicesTemplateSettings Completed");
    }
}
