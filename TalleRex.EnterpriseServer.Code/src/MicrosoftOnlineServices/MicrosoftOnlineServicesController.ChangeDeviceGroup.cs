/*
 * Moves a device between Entra devices groups when its device profile changes, using the device's
 * Entra id from its DeviceInfo row. The method stops early if the new profile is missing, the
 * device has no Entra id, or a newer record of the same device exists. Otherwise it takes the
 * device out of the old profile's group, if that profile manages one and the group exists. Then,
 * if the new profile manages a group, it ensures that group under a lock, waits for it or renames
 * it as needed, adds the device and logs the resulting membership. Exceptions are logged rather
 * than rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        public async Task ChangeDeviceGroup(TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo device, int newTemplateId, TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings? oldSettings)
        {
            _taskManager.Write("Start ChangeDeviceGroup");

            try
            {
                // The context is disposed asynchronously when the method leaves, including on
                // every early return and on exceptions.
                await using var dbContext = _dbContextFactory.Create();

                // The DeviceInfo row carries the Entra (Azure AD) device id.
                var deviceInfo = await dbContext.DeviceInfo.FindAsync(device.ID);
                if (deviceInfo == null)
                {
                    _taskManager.WriteError($"DeviceInfo with ID {device.ID} not found.");
                    return;
                }

                var org = _organizationController.Value.GetOrganization(device.ItemID);
                var newSettings = _windowsAgentController.Value.GetWinAgentSettings(newTemplateId);
                // The o365Settings returned through the out parameter is passed to every later mos
                // call.
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, device.ItemID);
                // A null AzureAdId is folded into Guid.Empty, so the log line below and the check
                // after it handle both cases the same way.
                var azureAdId = deviceInfo.AzureAdId ?? Guid.Empty;
                // This runs before the newSettings null check, which is why newSettings is read
                // with the null-conditional operator here.
                _taskManager.Write($"Device '{device.Name}' (id: {device.ID}, Entra device id: {(azureAdId == Guid.Empty ? "<none>" : azureAdId.ToString())}) in organization '{org.OrganizationId}': device profile '{oldSettings?.Name}' (id: {oldSettings?.Id}) -> '{newSettings?.Name}' (id: {newTemplateId})");

                // Returning here, before the removal step, leaves the device's current group
                // membership untouched when the target profile lookup fails.
                if (newSettings == null)
                {
                    _taskManager.WriteError($"Device profile with ID {newTemplateId} not found.");
                    return;
                }
                if (azureAdId == Guid.Empty)
                {
                    // Without the Entra device id there is no way to add/remove the device from a group.
                    _taskManager.WriteWarning(
                        "Device has no Entra (Azure AD) device id recorded, so it cannot be a member of an Entra devices group. No group membership was changed.");
                    return;
                }

                var azureAdIdText = azureAdId.ToString();

                // A newer record of the same device (same AzureAdId, larger Id) takes precedence.
                var newestDeviceRecordId = await (
                    from d in dbContext.Device
                    join info in dbContext.DeviceInfo on d.ID equals info.Id
                    where d.ItemID == device.ItemID && !d.Deleted && info.AzureAdId == azureAdId && d.ID > device.ID
                    select (int?)d.ID).MaxAsync();
                // The cast to int? makes MaxAsync yield null when no row matches instead of
                // throwing. Example: records 10 and 15 share one AzureAdId; changing record 10
                // finds 15 and stops, while changing record 15 finds nothing and continues.
                if (newestDeviceRecordId.HasValue)
                {
                    _taskManager.Write($"An old record of the device: its groups follow its newest record Id: {newestDeviceRecordId}. No group membership was changed.");
                    return;
                }

                // Removal runs before the new profile is checked, so moving to a profile without a
                // group still takes the device out of the old one. A BoolValue of null or false
                // counts as not managing a group.
                if (oldSettings == null)
                {
                    _taskManager.Write("No previous device profile: nothing to remove the device from.");
                }
                else if (oldSettings[TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsKey.AzureDevicesGroupEnabled].BoolValue != true)
                {
                    _taskManager.Write($"Previous device profile '{oldSettings.Name}' (id: {oldSettings.Id}) does not manage an Entra devices group: nothing to remove the device from.");
                }
                else
                {
                    var oldGroupName = GetDeviceGroupName(org.OrganizationId, oldSettings);
                    // Resolving rather than ensuring means a missing old group is only reported,
                    // never created.
                    var oldGroup = await ResolveDevicesGroupAsync(mos, o365Settings, oldSettings, oldGroupName);
                    if (oldGroup == null)
                    {
                        // Nothing to remove the device from, and we do not need to create the group.
                        _taskManager.Write($"Devices group '{oldGroupName}' of the previous device profile '{oldSettings.Name}' (id: {oldSettings.Id}) does not exist in Entra: nothing to remove the device from.");
                    }
                    else
                    {
                        _taskManager.Write($"Removing device from devices group '{oldGroup.DisplayName}' (id: {oldGroup.ObjectId}) of device profile '{oldSettings.Name}' (id: {oldSettings.Id})");
                        await mos.RemoveDeviceFromGroupAsync(o365Settings, oldGroup.ObjectId, azureAdIdText);
                        _taskManager.Write($"Device removed from devices group '{oldGroup.DisplayName}' (id: {oldGroup.ObjectId})");
                    }
                }

                if (newSettings[TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettingsKey.AzureDevicesGroupEnabled].BoolValue != true)
                {
                    _taskManager.Write($"Device profile '{newSettings.Name}' (id: {newTemplateId}) does not manage an Entra devices group ('Create and Manage Azure AD Security Group' is off): the device is not added to any devices group.");
                    return;
                }

                var groupName = GetDeviceGroupName(org.OrganizationId, newSettings);
                _taskManager.Write($"Devices group expected for device profile '{newSettings.Name}' (id: {newTemplateId}): '{groupName}'");

                // The lock is keyed by ItemID and template id, so EnsureDevicesGroupAsync calls
                // for the same organization item and profile run one at a time. The second value
                // of the returned tuple becomes createdGroupId.
                var (group, createdGroupId) = await DevicesGroupLockService.ExecuteAsync(device.ItemID, newTemplateId, async () =>
                {
                    var groupLock = await EnsureDevicesGroupAsync(mos, o365Settings, newSettings, groupName);
                    return (groupLock.Group, groupLock.RenamedOldName);
                });

                string groupId;
                // When createdGroupId is set, it is used as the group id and the method waits for
                // that group to become readable. Otherwise the resolved group's ObjectId is used.
                if (createdGroupId != null)
                {
                    // Wait for the group to be readable before adding members.
                    groupId = createdGroupId;
                    await WaitForDevicesGroupReadableAsync(mos, o365Settings, groupId, newSettings);
                }
                else
                {
                    groupId = group.ObjectId;
                    // The comparison is ordinal, so a difference in case alone also triggers a
                    // rename, for example 'Devices-Sales' against 'devices-sales'.
                    if (!string.Equals(group.DisplayName, groupName, StringComparison.Ordinal))
                    {
                        _taskManager.Write($"Devices group '{group.DisplayName}' (id: {groupId}) no longer matches expected name '{groupName}'; renaming in place.");
                        await mos.RenameGroupByIdAsync(o365Settings, groupId, groupName);
                    }
                    else
                    {
                        _taskManager.Write($"Devices group '{groupName}' (id: {groupId}) resolved in Entra");
                    }
                }

                _taskManager.Write($"Adding device to devices group '{groupName}' (id: {groupId})");

                // Membership is keyed by the Entra device id text, not by the local device.ID.
                await mos.AddDeviceToGroupAsync(o365Settings, groupId, azureAdIdText);

                await LogDevicesGroupMembershipAsync(mos, o365Settings, groupName, groupId, azureAdIdText);

                _taskManager.Write("ChangeDeviceGroup Completed");
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers cannot tell them from success. A removal
                // that completed before the failure stays in effect.
                _taskManager.WriteError(ex, "Error in ChangeDeviceGroup");
            }
        }
    }
}
