/*
 * Reads Intune device profiles through a Microsoft Online Services proxy, builds nested Graph
 * setting payloads from template settings and settings-catalog rows, and creates, renames or
 * deletes the Entra device groups tied to Windows agent settings templates. Group lookup and
 * creation for a template run inside DevicesGroupLockService, keyed by organization and template
 * id, so concurrent callers settle on one group. Waiting for a new group to become readable, and
 * wiring up Autopilot and ESP profiles, happen after the lock is released. Most entry points log
 * start and completion through _taskManager and log caught exceptions; only
 * DeleteDeviceProfileGroups rethrows them.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using Newtonsoft.Json;
using Mapster;
using Task = System.Threading.Tasks.Task;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

/// <summary>
/// Microsoft Online Services
/// </summary>
public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    #region Intune Devices Profiles

    /// <summary>
    /// Gets all existing intune devices profiles
    /// </summary>
    /// <param name="orgItemId"></param>
    /// <returns></returns>
    public async Task<IntuneDevicesProfile[]> GetIntuneDevicesProfiles(int orgItemId)
    {
        _taskManager.Write("Start GetIntuneDevicesProfiles");

        // Starts empty so that a failed proxy lookup or Graph call gives the caller an empty array
        // rather than null.
        IntuneDevicesProfile[] result = [];
        try
        {
            // Resolves the proxy and also outputs the organization's O365 settings, which every
            // proxy call below needs.
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            result = await mos.GetIntuneDevicesProfilesAsync(o365Settings);
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "Error in GetIntuneDevicesProfiles");
        }

        _taskManager.Write("GetIntuneDevicesProfiles Completed");

        return result;
    }

    #endregion

    #region Intune Device Profile

    /// <summary>
    /// Recursively turns template settings into Graph setting nodes. Entries with a null
    /// IntuneSetting are skipped. Each node's value comes from its type: "integer" reads the first
    /// option's value as an int, or 0 when there are no options; "string" reads it as a string, or
    /// empty; any other type becomes false.
    /// </summary>
    private async Task<List<IntuneDeviceProfileSetting>> GetGraphIntuneSettings(IntuneDeviceTemplateSetting[] intuneSettings)
    {
        var result = new List<IntuneDeviceProfileSetting>();

        // LINQ GroupBy keeps keys in first-seen order, so settings from the same tab are emitted
        // together even when they are interleaved in the input.
        var groups = intuneSettings.GroupBy(g => g.TabImplementationId);
        foreach (var group in groups)
        {
            var items = group.Where(w => w.IntuneSetting != null).Select(w => w.IntuneSetting).ToArray();
            foreach (var item in items)
            {
                // A null Children list is treated as empty, so leaf nodes get an empty list rather
                // than null.
                var children = await GetGraphIntuneSettings(item.Children ?? []);

                object value = item.Type switch
                {
                    "integer" => item.Options is not null && item.Options.Length > 0 ? item.Options[0].OptionValue.Get<int>() : 0,
                    "string" => item.Options is not null && item.Options.Length > 0 ? item.Options[0].OptionValue.Get<string>() : string.Empty,
                    _ => false
                };

                result.Add(new IntuneDeviceProfileSetting
                {
                    Id = item.TemplateItemId,
                    Value = value,
                    Children = children
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the catalog-based payload. Only non-deleted templates with SettingTemplateId 1 are
    /// used, in Sort order. Each catalog setting is mapped, gets its options from the database
    /// JSON, and is then filled from the user's entries whose TemplateItemId equals the setting id
    /// as a string.
    /// </summary>
    private async Task<List<IntuneDeviceProfileSetting>> GetGraphIntuneSettings(DeviceIntuneSettings intuneSettings)
    {
        // Use settings catalog templates which contain _@odata.type and correct setting_id mapping
        using var context = _dbContextFactory.Create();
        // The filtered Include loads only non-deleted settings in Sort order, so both the mapped
        // list and the FirstOrDefault lookup below see the same subset.
        var settingsCatalogTemplates = await context.IntuneSettingsCatalogTemplates
            .Include(t => t.IntuneSettingsCatalogSettings
                .Where(s => !s.Deleted)
                .OrderBy(s => s.Sort))
            .Where(x => x.SettingTemplateId == 1 && !x.Deleted)
            .OrderBy(x => x.Sort)
            .ToListAsync();

        var result = new List<IntuneDeviceProfileSetting>();

        foreach (var template in settingsCatalogTemplates)
        {
            // Mapster copies the entity rows into DTOs. Options are overwritten below from the raw
            // JSON column.
            var settings = template.IntuneSettingsCatalogSettings.Adapt<List<IntuneDeviceProfileSetting>>();
            foreach (var setting in settings)
            {
                // Find matching user intune settings by TemplateItemId
                var matchingSettings = intuneSettings.Where(s => s.TemplateItemId == setting.Id.ToString()).ToList();

                // Merge Options from database into the setting
                var dbSetting = template.IntuneSettingsCatalogSettings.FirstOrDefault(s => s.SettingId == setting.Id);
                if (dbSetting?.Options != null)
                {
                    // The Options column holds JSON. Here it is read as preset values, while
                    // GetDefaultValue reads the same text as IntuneOption entries.
                    setting.Options = JsonConvert.DeserializeObject<IntuneDeviceProfilePresetValue[]>(dbSetting.Options);
                }

                if (setting.Type is "iem" or "string")
                {
                    // For these types only the first matching user entry counts. With no match the
                    // value stays null, and the setting is then kept only if it has Children or
                    // Options.
                    setting.Value = matchingSettings.FirstOrDefault()?.Value;
                }
                else if (setting.Options is not null)
                {
                    if (matchingSettings.Count == 0)
                    {
                        // With no user entries, the default is the ItemId of the option flagged as
                        // default. It is used only for settings whose OData type contains
                        // "choice".
                        var defaultValue = GetDefaultValue(dbSetting);

                        // Handle edge case where setting has no user value but has a metadata default.
                        // This happens when the user never configured this setting in the UI but the
                        // template defines a default. We synthesize a choice so the IEM payload is well-formed.
                        if (!string.IsNullOrEmpty(defaultValue) && dbSetting?.ODataType.Contains("choice") == true)
                        {
                            // Builds one synthetic entry whose single child is the default option
                            // id, so the pairing loop below attaches that default to the first
                            // usable option.
                            matchingSettings.Add(new DeviceIntuneSettings.DeviceIntuneSetting(setting.Id.ToString(), true)
                            {
                                Children = [new DeviceIntuneSettings.DeviceIntuneSetting(defaultValue, true)]
                            });
                        }
                    }

                    // Pairs each matching user entry with the next option slot. Example: Options
                    // [null, A, B] with two entries. The first sees slot 0 empty, moves to 1 and
                    // uses A, ending at 2. The second uses B, ending at 3. A third entry finds
                    // index 3 out of range and the walk stops.
                    var index = 0;
                    foreach (var setting2 in matchingSettings)
                    {
                        // At most one null slot is skipped per entry, so two nulls in a row end
                        // the walk at the break below.
                        if (index < setting.Options.Length && setting.Options[index] == null)
                        {
                            index++;
                        }

                        var option = index < setting.Options.Length ? setting.Options[index] : null;

                        if (option is null)
                        {
                            break;
                        }

                        // Only entries that have children change the option. An entry without
                        // children still uses up a slot.
                        if (setting2.Children is { Count: > 0 })
                        {
                            option.Children = await GetGraphIntuneSettings(setting2.Children.ToArray());
                        }

                        index++;
                    }
                }

                // Settings that end with no Value, no Children and no Options are left out of the
                // payload.
                if (setting.Value is not null || setting.Children is not null || setting.Options is not null)
                {
                    result.Add(setting);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the ItemId of the first option whose value is "1" or, ignoring case, "True".
    /// Example: [{ItemId "a", Value "0"}, {ItemId "b", Value "true"}] gives "b". Empty or null
    /// JSON, an empty array, or no flagged option all give an empty string.
    /// </summary>
    private string GetDefaultValue(IntuneSettingsCatalogEntity setting)
    {
        if (string.IsNullOrEmpty(setting.Options))
        {
            return string.Empty;
        }

        var options = JsonConvert.DeserializeObject<IntuneOption[]>(setting.Options);
        // Deserializing the JSON text "null" yields a null array, which this check handles
        // together with an empty one.
        if (options == null || !options.Any())
        {
            return string.Empty;
        }

        // Find the first option with default = "1" (or true)
        var defaultOption = options.FirstOrDefault(o =>
            o.OptionValue != null
            && !string.IsNullOrEmpty(o.OptionValue.Value)
            && (o.OptionValue.Value.Equals("1") || o.OptionValue.Value.Equals(true.ToString(), StringComparison.InvariantCultureIgnoreCase)));

        return defaultOption?.ItemId ?? string.Empty;
    }

    #endregion

    #region Devices Groups

    /// <summary>
    /// Delete or create devices group depends of executionMode
    /// </summary>
    /// <returns></returns>
    public async Task SyncDevicesGroups(Organization organization, WinAgentSettingsDataModel template)
    {
        // A null settings object does not match the read-only pattern, so it does not stop the
        // sync. Only an explicit read-only flag skips it.
        _taskManager.Write("Start SyncDevicesGroups");

        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
        if (o365Settings is {AppPermissionsReadOnly: true})
        {
            _taskManager.WriteWarning($"Organization {organization.Id} has read-only app permissions. Skipping SyncDevicesGroups.");
            return;
        }

        // Reloads the stored settings by id. Both the stored copy and the passed-in template go to
        // ProcessTemplate. A missing record is logged as an ordinary message and the sync stops.
        var windowsAgent = _windowsAgentController.Value.GetWinAgentSettings(template.Id);
        if (windowsAgent is null)
        {
            _taskManager.Write($"Settings with ID {template.Id} not found for organization {organization.OrganizationId} ({organization.Id}).");
            return;
        }

        await ProcessTemplate(organization, template, windowsAgent);
    }

    /// <summary>
    /// Deletes the created device group
    /// </summary>
    /// <returns></returns>
    public async Task DeleteDevicesGroup(int orgItemId, int templateId)
    {
        // The task scope is disposed when the method exits, so it covers early returns and logged
        // errors too.
        using var task = _taskManager.StartTask(MicrosoftOnlineServices, "DELETE_DEVICES_GROUP", templateId, orgItemId);

        try
        {
            _taskManager.Write("Start DeleteDevicesGroup");

            //Get settings
            var settings = _windowsAgentController.Value.GetWinAgentSettings(templateId);
            if (settings == null)
            {
                _taskManager.WriteError($"Template with ID {templateId} not found.");
                return;
            }

            // Templates in WUFB or Autopatch cloud update mode still rely on their devices group,
            // so it is left in place.
            var authMode = settings[WinAgentSettingsKey.CloudUpdateMode].IntValue;

            if (authMode is (int) CloudUpdateModeEnum.WUFB or (int) CloudUpdateModeEnum.Autopatch)
            {
                _taskManager.Write(
                    $"DeleteDevicesGroup skipped: template '{settings.Name}' is in CloudUpdateMode " +
                    $"'{(CloudUpdateModeEnum?) settings[WinAgentSettingsKey.CloudUpdateMode].IntValue}', which needs the devices group.");

                return;
            }

            // The organization is loaded here and passed on without a null check.
            var org = _organizationController.Value.GetOrganization(orgItemId);

            // The shared overload receives the already-loaded settings. The flag is false here and
            // true in DeleteDeviceProfileGroups.
            await DeleteDevicesGroup(org, settings, false);

            _taskManager.Write("DeleteDevicesGroup completed");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error in DeleteDevicesGroup");
        }
    }

    #endregion

    #region Device Profiles

    /// <summary>
    /// Deletes the created device profile group
    /// </summary>
    /// <returns></returns>
    public async Task DeleteDeviceProfileGroups(int orgItemId, int templateId)
    {
        // Unlike DeleteDevicesGroup, lookup and validation failures are thrown and then rethrown
        // after logging, so the caller sees them.
        using var task = _taskManager.StartTask(MicrosoftOnlineServices, "DELETE_DEVICE_PROFILE_GROUPS", templateId, orgItemId);

        try
        {
            _taskManager.Write("Start DeleteDeviceProfileGroups");

            //Get settings
            var deviceProfile = _windowsAgentController.Value.GetWinAgentSettings(templateId) ??
                                throw new ArgumentException($"Device profile with ID {templateId} not found.");

            // Ownership check: the profile's ItemId must equal the requested organization item id.
            if (deviceProfile.ItemId != orgItemId)
            {
                throw new ArgumentException($"Device profile with ID {templateId} doesn't belong to organization {orgItemId}.");
            }

            // Only profiles of type Device can be removed here.
            if (deviceProfile.Type != WinAgentSettingsType.Device)
            {
                throw new ArgumentException($"Device profile with ID {templateId} is not a custom profile and can't be deleted.");
            }

            using (var entities = _dbContextFactory.Create())
            {
                // Deletion is refused with business error -3702 while any non-deleted device still
                // points at this profile. The context is disposed before the Graph calls that
                // follow.
                if (entities.Device.Any(d => d.SettingId == templateId && !d.Deleted))
                {
                    throw BusinessErrorCodes.Exception(-3702);
                }
            }

            var org = _organizationController.Value.GetOrganization(orgItemId);

            await DeleteDevicesGroup(org, deviceProfile, true);

            _taskManager.Write("DeleteDeviceProfileGroups completed");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error in DeleteDeviceProfileGroups");
            throw;
        }
    }

    #endregion

    /// <summary>
    /// Creates a new devices group if it doesn't exist
    /// </summary>
    public async Task CreateDevicesGroup(int orgItemId, int templateId)
    {
        using var task = _taskManager.StartTask(MicrosoftOnlineServices, "CREATE_DEVICES_GROUP", templateId, orgItemId);

        try
        {
            _taskManager.Write("Start CreateDevicesGroup");

            // Runs before any lookup. Anything it throws ends up in the catch below and is logged,
            // not rethrown.
            EnsureGraphWritePermissionsForDevicesGroup(orgItemId);

            var template = _windowsAgentController.Value.GetWinAgentSettings(templateId);
            if (template == null)
            {
                _taskManager.WriteError($"Template with ID {templateId} not found.");
                return;
            }

            var organization = _organizationController.Value.GetOrganization(orgItemId);
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            // The expected name depends on the organization id and the template, so a stored group
            // can drift from it.
            var groupName = GetDeviceGroupName(organization.OrganizationId, template);

            // Inside the lock, exactly one element of the returned tuple is non-null: either the
            // resolved existing group or the id of a newly created group.
            var (existingGroup, newGroupId) = await DevicesGroupLockService.ExecuteAsync<(Microsoft365Group, string)>(
                orgItemId,
                templateId,
                async () =>
                {
                    var existingGroup = await ResolveDevicesGroupAsync(mos, o365Settings, template, groupName);
                    if (existingGroup != null)
                    {
                        return (existingGroup, null);
                    }

                    var createdGroupId = await CreateDeviceGroupAsync(groupName, mos, o365Settings);
                    // The new id is persisted before the lock is released, so the stored template
                    // reflects the group created under that lock.
                    PersistDevicesGroupId(template, createdGroupId, groupName, "the profile save");
                    return (null, createdGroupId);
                });

            // Settings profiles scoped to the new group are created outside the lock so they wait
            // for the group and then wire up their own membership; the lock keeps that slow retry
            // window out of the shared group operation's critical section.
            if (newGroupId != null)
            {
                // The wait and the profile setup run only for a newly created group, using
                // organization.Id, after the lock has been released.
                await WaitForDevicesGroupReadableAsync(mos, o365Settings, newGroupId, template);
                SetupWindowsAutopilotProfileForGroup(organization.Id, template, newGroupId);
                SetupEspProfileForGroup(organization.Id, template, newGroupId);
            }
            else if (!string.Equals(existingGroup!.DisplayName, groupName, StringComparison.Ordinal))
            {
                // A rename failure here is not caught locally and reaches the outer catch, unlike
                // the best-effort rename in EnsureUpdateModeGroupExists.
                _taskManager.Write($"Devices group '{existingGroup.DisplayName}' (id: {existingGroup.ObjectId}) no longer matches expected name '{groupName}'; renaming in place.");
                await mos.RenameGroupByIdAsync(o365Settings, existingGroup.ObjectId, groupName);
            }

            _taskManager.Write("CreateDevicesGroup completed");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error in CreateDevicesGroup");
        }
    }

    /// <summary>
    /// Ensures one of the cloud update mode devices groups (WUfB or Autopatch) exists and
    /// returns its ID. A group whose display name no longer matches
    /// <paramref name="groupName"/> is renamed in place.
    /// </summary>
    private async Task<string> EnsureUpdateModeGroupExists(Organization organization, WinAgentSettings template, WinAgentSettingsKey groupIdKey, string groupName, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
    {
        // Takes the same per-organization and per-template lock as CreateDevicesGroup, with the id
        // read from the Organization object.
        var (existingGroup, newGroupId) = await DevicesGroupLockService.ExecuteAsync<(Microsoft365Group, string)>(
            organization.Id,
            template.Id,
            async () =>
            {
                // Re-reads the stored settings inside the lock and adopts any non-empty group id
                // saved since this template object was loaded. An empty stored id leaves the
                // in-memory value unchanged.
                var storedGroupId = _windowsAgentController.Value.GetWinAgentSettings(template.Id)?[groupIdKey].StringValue;
                if (!string.IsNullOrEmpty(storedGroupId))
                {
                    template[groupIdKey].StringValue = storedGroupId;
                }

                // Resolves against the id held under the given key, which is either the WUfB key
                // or the Autopatch key.
                var existingGroup = await ResolveUpdateModeGroupAsync(mos, o365Settings, template, groupIdKey, groupName);
                if (existingGroup != null)
                {
                    return (existingGroup, null);
                }

                var groupId = await CreateDeviceGroupAsync(groupName, mos, o365Settings);

                //Ensure the template stores the created group's ID. Concurrent saves of the
                //same template re-read the stored IDs above, so they converge on this group.
                template[groupIdKey].StringValue = groupId;
                // Saves the object ids while the lock is still held.
                SaveProfileObjectIds(template);
                _taskManager.Write($"Update mode devices group: {groupName} (id: {groupId}) created");
                return (null, groupId);
            });

        if (newGroupId != null)
        {
            // The readiness wait happens outside the lock, so other templates' group work is not
            // held up by its retries.
            await WaitForDevicesGroupReadableAsync(mos, o365Settings, newGroupId, template);
            return newGroupId;
        }

        var group = existingGroup!;
        // The rename compares names case-sensitively, so a difference in casing alone also
        // triggers it.
        if (!string.Equals(group.DisplayName, groupName, StringComparison.Ordinal))
        {
            //Best-effort rename: a group deleted or renamed concurrently isn't worth failing
            //the whole template save over
            try
            {
                _taskManager.Write($"Update mode devices group '{group.DisplayName}' (id: {group.ObjectId}) no longer matches expected name '{groupName}'; renaming in place.");
                await mos.RenameGroupByIdAsync(o365Settings, group.ObjectId, groupName);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error renaming update mode devices group '{group.DisplayName}' (id: {group.ObjectId}) to '{groupName}'. Continuing with this group under its current name.");
            }
        }

        return group.ObjectId;
    }

    /// <summary>
    /// Keeps the member group of the cloud update mode selected by the given setting up to
    /// date - the dedicated WUfB or Autopatch group - and returns the WUfB group's ID, which
    /// WUfB API deployments create content for (null for other modes).
    /// </summary>
    private async Task<string> SyncUpdateModeGroups(Organization organization, WinAgentSettings settings, string devicesGroupId, string[] devices, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365Settings)
    {
        var mode = settings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>();
        var fallbackMode = settings[WinAgentSettingsKey.CloudUpdateSettings].Get<CloudUpdateSettings>()?.FallbackMode ?? CloudUpdateFallbackModeEnum.None;

        //Devices that aren't cloud ready yet are skipped
        var readinessByDevice = GetCloudUpdateReadinessByAzureAdId(organization.Id);
        // A device counts only if the readiness map has an entry for it at ReadyForWufb or higher.
        // Example: devices [a, b, c], where a is ReadyForWufb, b is lower and c is absent, gives
        // [a]. In the code shown, this result is used only in the log line below.
        var modeDevices = devices.Where(d => readinessByDevice.TryGetValue(d, out var isReady) && isReady >= CloudUpdateReadiness.ReadyForWufb).ToArray();

        _taskManager.Write($"Update mode groups: mode={mode}, devices running it: {modeDevices.Length} of {devices.Length}");

        // Both groups are ensured whatever the mode, WUfB first and then Autopatch, each in its
        // own locked pass.
        var wufbGroupId = await EnsureUpdateModeGroupExists(organization, settings, WinAgentSettingsKey.WufbDevicesGroupId, WinAgentSettings.GetWufbDevicesGroupName(organization.OrganizationId, settings), mos, o365Settings);
        await EnsureUpdateModeGroupExists(organization, settings, WinAgentSettingsKey.AutopatchDevicesGroupId, WinAgentSettings.GetAutopatchDevicesGroupName(organization.OrganizationId, settings), mos, o365Settings);

        // Only the WUfB group id is returned, and only when the mode is WUFB.
        return mode == CloudUpdateModeEnum.WUFB ? wufbGroupId : null;
    }
}
