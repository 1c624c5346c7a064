/*
 * Manages agentless Intune device profiles for an organization's Microsoft 365 tenant. It groups
 * the organization's devices by template, pushes, exports and deletes Intune device profiles, and
 * tears down a device profile's devices group together with its Autopilot, ESP, update ring and
 * update mode group state. Each operation gets a Microsoft online service object and its settings
 * from _microsoftOnlineServiceUtils by organization id, calls async methods on that object, and
 * logs progress and errors through _taskManager. Many failures are caught and logged instead of
 * thrown, so a method can report completion after a step has failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using System.Text;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Returns a map from template id to the distinct Azure AD ids of the organization's
        /// non-deleted devices, as strings. Only the newest record (highest ID) of each Azure AD id
        /// counts. Records without an Azure AD id are logged but never added to the map.
        /// </summary>
        private Dictionary<int, List<string>> GetOrganizationDevicesGroupedByTemplates(int orgItemId)
        {
            _taskManager.Write(nameof(GetOrganizationDevicesGroupedByTemplates), orgItemId.ToString());
            using (var context = _dbContextFactory.Create())
            {
                var templates = _windowsAgentController.Value.GetWinAgentSettingsDataList(orgItemId)
                    .Select(s => new { Template = s, TemplateType = (int)_windowsAgentController.Value.GetWinAgentSettings(s.Id).Type })
                    .ToArray();

                _taskManager.Write("Organization templates:");
                _taskManager.Write(string.Join("\r\n", templates.Select(t => $"Id: {t.Template.Id}, Name: {t.Template.Name}, Type: {t.TemplateType}")) ?? "");

                // The inner join keeps only devices that have a DeviceInfo row with the same id,
                // so devices without one are neither logged nor grouped.
                var devices = context.Device
                    .Where(d => d.ItemID == orgItemId && !d.Deleted)
                    .Join(
                        context.DeviceInfo,
                        d => d.ID,
                        info => info.Id,
                        (d, info) => new { d.ID, d.SettingId, d.DeviceType, info.AzureAdId }
                    )
                    .ToArray();

                var devicesLastIds = devices
                    .Where(d => d.AzureAdId is not null)
                    .GroupBy(d => d.AzureAdId.Value)
                    .ToDictionary(g => g.Key, g => g.Max(d => d.ID));

                var organizationDevicesGrouped = new Dictionary<int, List<string>>();
                _taskManager.Write("Organization devices:");
                foreach (var device in devices)
                {
                    var templateId = device.SettingId ?? templates.FirstOrDefault(t => t.TemplateType == device.DeviceType)?.Template.Id;
                    _taskManager.Write($"Id: {device.ID}, SettingId: {device.SettingId?.ToString() ?? "Empty"}, AzureAD ID: {device.AzureAdId?.ToString() ?? "Empty"}, DeviceType: {device.DeviceType}");
                    _taskManager.Write($"TemplateId: {templateId?.ToString() ?? "Empty"}");

                    // The lookup cannot miss, because every non-null Azure AD id in devices is a
                    // key of devicesLastIds.
                    if (device.AzureAdId is not null && devicesLastIds[device.AzureAdId.Value] != device.ID)
                    {
                        _taskManager.Write($"""Skipped: an old record of the device, its newest record is Id: {devicesLastIds[device.AzureAdId.Value]}""");
                        continue;
                    }

                    if (templateId.HasValue && templates.Any(t => t.Template.Id == templateId.Value))
                    {
                        if (device.AzureAdId.HasValue)
                        {
                            if (!organizationDevicesGrouped.ContainsKey(templateId.Value))
                                organizationDevicesGrouped[templateId.Value] = new List<string>();

                            if (!organizationDevicesGrouped[templateId.Value].Contains(device.AzureAdId.Value.ToString()))
                                organizationDevicesGrouped[templateId.Value].Add(device.AzureAdId.Value.ToString());
                        }
                    }
                }
                return organizationDevicesGrouped;
            }
        }

        /// <summary>
        /// The organization and service lookups are outside the try, so their exceptions reach the
        /// caller. Only a failure of the profile delete itself is logged and swallowed.
        /// </summary>
        public async Task DeleteAgentlessProfile(int orgItemId, string groupName)
        {
            _taskManager.Write("Start DeleteAgentlessProfileGroup");
            var organization = _organizationController.Value.GetOrganization(orgItemId);
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, organization.Id);
            try
            {
                await mos.DeleteIntuneDevicesProfileAsync(o365Settings, groupName);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("DeleteAgentlessProfileGroup Completed");
        }

        /// <summary>
        /// If building the profile throws, the empty profile created first is serialized instead,
        /// so the caller still gets UTF-8 JSON bytes. Platforms here is the enum name, not the
        /// value GetPlatform would give.
        /// </summary>
        public async Task<byte[]> ExportIntuneDevicesPolicy(IntuneDeviceTemplateSetting[] settings, IntuneSettingsPlatformType platform)
        {
            var profile = new TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDevicesProfile();
            try
            {
                _taskManager.Write("Start ExportIntuneDevicesPolicy");

                profile = new TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDevicesProfile
                {
                    Name = "Exported",
                    Platforms = platform.ToString(),
                    Technologies = GetTechnologies(platform),
                    Settings = await GetGraphIntuneSettings(settings)
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("ExportIntuneDevicesPolicy Completed");
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(profile));
        }

        /// <summary>
        /// Works like ExportIntuneDevicesPolicy, but the platform is fixed to Windows and the Graph
        /// settings come from the device settings overload of GetGraphIntuneSettings.
        /// </summary>
        public async Task<byte[]> ExportIntuneDevicesPolicyFromDeviceSettings(TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceIntuneSettings settings)
        {
            var profile = new TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDevicesProfile();
            try
            {
                _taskManager.Write("Start ExportIntuneDevicesPolicyFromDeviceSettings");

                profile = new TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDevicesProfile
                {
                    Name = "Exported",
                    Platforms = IntuneSettingsPlatformType.Windows.ToString(),
                    Technologies = GetTechnologies(IntuneSettingsPlatformType.Windows),
                    Settings = await GetGraphIntuneSettings(settings)
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("ExportIntuneDevicesPolicyFromDeviceSettings Completed");
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(profile));
        }


        /// <summary>
        /// profile.Name serves as the group name, the Intune profile name and both arguments of the
        /// assignment. The group must exist before the profile is assigned to it, hence the order
        /// of steps. Because the whole sequence shares one try, a failure stops the later steps and
        /// is only logged.
        /// </summary>
        public async Task SetIntuneAgentlessDevicesProfileSettings(IntuneAgentlessDeviceProfile profile)
        {
            try
            {
                _taskManager.Write("Start SetIntuneAgentlessDevicesProfileSettings");
                _taskManager.Write($"Processing profile Id: {profile.Id}, Name: {profile.Name}");
                _taskManager.Write($"Saved Settings: {JsonConvert.SerializeObject(profile.Settings)}");

                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, profile.OrgItemId);
                // A group is created only when the lookup by name returns null, so running this
                // again reuses the existing group.
                if (await mos.GetMicrosoft365GroupAsync(o365Settings, profile.Name) is null)
                {
                    await CreateDeviceGroupAsync(profile.Name, mos, o365Settings);
                }

                await mos.SetIntuneDevicesProfileAsync(o365Settings, new TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.IntuneDevicesProfile
                {
                    Name = profile.Name,
                    Platforms = GetPlatform(profile),
                    Technologies = GetTechnologies(profile.Platform),
                    Settings = await GetGraphIntuneSettings(profile.Settings),
                });

                await mos.AssignIntuneDevicesProfileAsync(o365Settings, profile.Name, profile.Name);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("SetIntuneAgentlessDevicesProfileSettings Completed");
        }

        /// <summary>
        /// Any value not listed, Windows included, maps to "windows10".
        /// </summary>
        private static string GetPlatform(IntuneAgentlessDeviceProfile profile) => profile.Platform switch
        {
            IntuneSettingsPlatformType.Android => "androidEnterprise",
            IntuneSettingsPlatformType.Mac => "macOS",
            IntuneSettingsPlatformType.iOS => "iOS",
            _ => "windows10",
        };

        /// <summary>
        /// Mac and Windows both fall through to "mdm".
        /// </summary>
        private static string GetTechnologies(IntuneSettingsPlatformType platformType) => platformType switch
        {
            IntuneSettingsPlatformType.iOS => "appleRemoteManagement",
            IntuneSettingsPlatformType.Android => "android",
            _ => "mdm",
        };

        /// <summary>
        /// Removes a device profile's devices group and the state tied to it. With profileDeleted
        /// true, the `when (!profileDeleted)` filters do not match, so a failing step throws to the
        /// caller. With it false, most errors are logged and teardown continues.
        /// </summary>
        private async Task DeleteDevicesGroup(Organization organization, WinAgentSettings settings, bool profileDeleted)
        {
            _taskManager.Write("Start DeleteDevicesGroup");

            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, organization.Id);
            // Without a service nothing is removed, not even the stored Autopilot or ESP profiles.
            if (mos is null)
            {
                _taskManager.Write($"Organization {organization.OrganizationId} has no Microsoft 365 service, no devices group to delete.");
                return;
            }

            var groupName = GetDeviceGroupName(organization.OrganizationId, settings);
            // The group may resolve to null. The steps below then skip group-specific work but
            // still remove the stored profiles.
            var group = await ResolveDevicesGroupAsync(mos, o365Settings, settings, groupName);

            try
            {
                if (group is not null)
                {
                    // Assignments refer to group.ObjectId, so they are removed before the group is
                    // deleted.
                    RemoveAllGroupAssignmentsFromWindowsAutopilotProfilesForGroup(organization.Id, group.ObjectId);
                }
            }
            catch (Exception ex) when (!profileDeleted)
            {
                _taskManager.WriteError(ex, $"Error removing Windows Autopilot profile assignments for group. Org Id:'{organization.Id}'");
            }
            // This runs outside any try, so its exceptions reach the caller whatever
            // profileDeleted is. It also runs even after a logged assignment failure.
            RemoveStoredWindowsAutopilotProfile(organization.Id, settings);

            try
            {
                if (group is not null)
                {
                    RemoveAllGroupAssignmentsFromEspProfilesForGroup(organization.Id, group.ObjectId);
                }
                // Unlike the Autopilot step, this runs only when removing the ESP assignments did
                // not throw.
                RemoveStoredEspProfile(organization.Id, settings);
            }
            catch (Exception ex) when (!profileDeleted)
            {
                _taskManager.WriteError(ex, $"Error removing ESP profile assignments for group. Org Id:'{organization.Id}'");
            }

            // Drop the stored WUfB Update Ring with the device profile.
            try
            {
                await RemoveStoredWindowsUpdateRing(organization.Id, settings, mos, o365Settings);
            }
            catch (Exception ex) when (!profileDeleted)
            {
                _taskManager.WriteError(ex, $"Error removing the stored WUfB Update Ring for device profile '{settings.Name}' (id: {settings.Id}). Continuing with the devices group teardown.");
            }

            // A deleted profile takes its update mode groups with it; otherwise they are emptied, best effort.
            if (profileDeleted)
            {
                // There is no try here, so a failure deleting the update mode groups propagates.
                await DeleteUpdateModeGroups(settings, mos, o365Settings);
            }
            else
            {
                try
                {
                    // Passing an empty member list empties the update mode groups. The group id
                    // may be null when no devices group was found.
                    await SyncUpdateModeGroups(organization, settings, group?.ObjectId, Array.Empty<string>(), mos, o365Settings);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error emptying the update mode groups of device profile '{settings.Name}' (id: {settings.Id}). Continuing with the devices group teardown.");
                }
            }

            // When no group was found there is nothing to delete, so the stored ids below are
            // still cleared.
            var groupIsGone = group is null;
            if (group is not null)
            {
                try
                {
                    await mos.DeleteMicrosoft365GroupAsync(o365Settings, group.ObjectId);
                    groupIsGone = true;
                }
                catch (Exception ex) when (!profileDeleted)
                {
                    _taskManager.WriteError(ex, $"Error deleting devices group '{group.DisplayName}' (id: {group.ObjectId}) of device profile '{settings.Name}' (id: {settings.Id}). Its id stays recorded on the profile so the next pass retries the delete rather than losing track of the group.");
                }
            }

            // Reached only when the delete failed with profileDeleted false. The stored ids are
            // kept so a later pass can retry.
            if (!groupIsGone)
            {
                _taskManager.Write("DeleteDevicesGroup Completed");
                return;
            }

            try
            {
                // All five keys are cleared in memory first and then written together by
                // SaveProfileObjectIds.
                settings[WinAgentSettingsKey.WindowsAutopilotProfileId].StringValue = string.Empty;
                settings[WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId].StringValue = string.Empty;
                settings[WinAgentSettingsKey.EspProfileId].StringValue = string.Empty;
                settings[WinAgentSettingsKey.AzureEspProfileObjectId].StringValue = string.Empty;
                settings[WinAgentSettingsKey.AzureDevicesGroupId].StringValue = string.Empty;

                SaveProfileObjectIds(settings);

                // Reading the id back after saving checks that the clear persisted. A non-empty
                // value is logged as an error but not thrown.
                var storedDevicesGroupId = TryReadStoredDevicesGroupId(settings);
                if (!string.IsNullOrEmpty(storedDevicesGroupId))
                {
                    _taskManager.WriteError($"Device profile '{settings.Name}' (id: {settings.Id}) still records devices group id {storedDevicesGroupId} after that group was deleted in Entra, so the clear did not take effect. The next pass will find a devices group id that no longer exists.");
                }
            }
            catch (Exception ex) when (!profileDeleted)
            {
                _taskManager.WriteError(ex, "Error in DeleteDevicesGroup");
            }

            _taskManager.Write("DeleteDevicesGroup Completed");
        }
    }
}
