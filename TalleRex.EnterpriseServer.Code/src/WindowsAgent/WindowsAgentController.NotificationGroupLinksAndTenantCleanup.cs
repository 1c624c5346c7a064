using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        // Another generation (_ormSecurityService, OrgNotifications table: declared nowhere, no TalleRex.EnterpriseServer.DataBase table); nothing calls it: out of the build.
#if WA_OTHER_GENERATION
        public async Task<List<NotificationGroupsEntity>> LinkNotificationGroups(int deviceId, int[] notificationGroupIds)
        {
            using var dbContext = this._dbContextFactory.Create();
            
            // A device with no tenant cannot be checked against tenant settings, so every
            // requested group that exists is returned without being linked.
            var deviceOrgResult = await _ormSecurityService.GetDeviceOrgIdAsync(deviceId);
            if (!deviceOrgResult.IsUseable || deviceOrgResult.Result == null)
            {
                _taskManager.WriteWarning($"LinkNotificationGroups: Device {deviceId} not found, skipping status check", global::System.Array.Empty<string>());

                // Still proceed with linking - device might not exist yet
                return await dbContext.NotificationGroups
                    .Where(x => notificationGroupIds.Contains(x.NotificationGroupID))
                    .ToListAsync();
            }

            // The null case returned above, so the fallback 0 is never used here.
            int notificationGroupTenantId = deviceOrgResult.Result ?? 0;

            var statusResult = await _ormSecurityService.GetDeviceNotificationStatusesAsync(deviceId);
            // A failed or empty status lookup counts as "no groups yet", so every requested group
            // is then offered for adding.
            var currentStatuses = statusResult.IsUseable && statusResult.Result != null
                ? statusResult.Result
                : new List<int>();

            var list = new List<NotificationGroupsEntity>();

            // Groups are handled one by one in input order; duplicate ids are looked up again and
            // can be added twice to the result.
            foreach (var notificationGroupId in notificationGroupIds)
            {
                var notificationGroup = await dbContext.NotificationGroups
                    .Where(x => x.NotificationGroupID == notificationGroupId)
                    .FirstOrDefaultAsync();

                // Unknown group ids are dropped silently and never appear in the result.
                if (notificationGroup == null)
                {
                    continue;
                }

                // Check if device already has this notification
                if (currentStatuses.Contains(notificationGroupId))
                {
                    _taskManager.Write($"Device {deviceId} already has notification {notificationGroupId}, skipping", global::System.Array.Empty<string>());
                    // Groups already linked stay in the result, so callers see the full set of
                    // linked groups and not just the new ones.
                    list.Add(notificationGroup);
                    continue;
                }

                // Check if notification is disabled for this tenant
                var orgNotification = await dbContext.OrgNotifications
                    .Where(x => x.NotificationGroupId == notificationGroupId && x.OrgItemID == notificationGroupTenantId)
                    .FirstOrDefaultAsync();

                // A tenant with no OrgNotifications row counts as enabled; only an explicit
                // IsDisabled of true skips the group, and a skipped group is left out of the
                // result.
                if (orgNotification?.IsDisabled == true)
                {
                    _taskManager.Write($"Notification {notificationGroupId} is disabled for tenant {notificationGroupTenantId}, skipping", global::System.Array.Empty<string>());
                    continue;
                }

                _taskManager.Write($"Adding notification {notificationGroupId}", global::System.Array.Empty<string>());
                
                // Each add is its own call, so a failure partway leaves earlier groups linked.
                await this._ormSecurityService.UpdateDeviceNotificationGroupsAsync(deviceId, notificationGroupId, add: true);

                list.Add(notificationGroup);
            }

            return list;
        }
#endif

        /// <summary>
        /// Cleanup Intune/Entra ID/Autopilot for a device that was moved to a new tenant.
        /// This method runs as a background task and removes the device from the source tenant's MDM,
        /// Entra ID device list, and Autopilot (if registered there).
        /// </summary>
        public async Task CleanupSourceTenantDevice(Guid deviceGuid, int? orgItemId)
        {
            // Runs as a tracked task keyed by the device Guid; the throw below happens inside it,
            // so a missing device fails the task rather than returning quietly.
            using (var task = _taskManager.StartTask("WINDOWS_AGENT", "CLEANUP_SOURCE_TENANT_DEVICE", deviceGuid))
            {
                await using var dbContext = _dbContextFactory.Create();

                var deviceQuery = dbContext.Device
                    .Where(x => x.Guid == deviceGuid);

                // A null, zero or negative orgItemId means any tenant: the Guid alone picks the
                // device.
                if (orgItemId.HasValue && orgItemId.Value > 0)
                {
                    deviceQuery = deviceQuery.Where(x => x.ItemID == orgItemId.Value);
                }

                // Several rows can share one Guid, for example the old and new tenant copies after
                // a move; the most recent heartbeat wins.
                var device = await deviceQuery
                    .OrderByDescending(x => x.LastHeartbeat)
                    .FirstOrDefaultAsync();

                if (device == null)
                {
                    throw new InvalidOperationException($"Device not found for Guid {deviceGuid}");
                }

                // A device with no ItemID yields tenant 0, which is passed on to every delete call
                // below.
                var tenantId = device.ItemID ?? 0;
                var deviceInfo = await dbContext.DeviceInfo
                    .FirstOrDefaultAsync(x => x.Id == device.ID);

                var azureAdDeviceGuid = deviceInfo?.AzureAdId?.ToString();

                // Every Intune and Entra ID call below is keyed by this id, so without it nothing
                // is attempted.
                if (string.IsNullOrEmpty(azureAdDeviceGuid))
                {
                    _taskManager.WriteWarning(
                        $"CleanupSourceTenantDevice: No AzureAdId found for device {deviceGuid}, skipping cleanup.");
                    return;
                }

                // Remove from Intune managed devices first (if registered there)
                try
                {
                    await _microsoftOnlineServicesController.Value.DeleteIntuneManagedDevice(tenantId, azureAdDeviceGuid);
                    _taskManager.Write(
                        $"CleanupSourceTenantDevice: Removed Intune managed device for Azure AD device {azureAdDeviceGuid}");
                }
                catch (Exception cleanupEx)
                {
                    _taskManager.WriteWarning(
                        $"CleanupSourceTenantDevice: Failed to remove Intune managed device for {azureAdDeviceGuid}: {cleanupEx.Message}");
                }

                // Then remove from Entra ID device list; a failure is logged but does not fail the whole cleanup task.
                try
                {
                    // The Azure AD id is passed for both device arguments.
                    await _microsoftOnlineServicesController.Value.DeleteUnmanagedDevice(
                        tenantId,
                        azureAdDeviceGuid,
                        azureAdDeviceGuid);

                    _taskManager.Write(
                        $"CleanupSourceTenantDevice: Removed Azure AD device record for device {azureAdDeviceGuid}");
                }
                catch (Exception cleanupEx) when (IsDirectorySyncedDeviceError(cleanupEx))
                {
                    _taskManager.Write(
                        $"CleanupSourceTenantDevice: Azure AD device {azureAdDeviceGuid} is synced from on-premises Active Directory " +
                        $"and was not deleted here: disable or delete its computer object in AD and let Entra Connect sync.");
                }
                catch (Exception cleanupEx)
                {
                    _taskManager.WriteWarning(
                        $"CleanupSourceTenantDevice: Failed to remove Azure AD device record for {azureAdDeviceGuid}: {cleanupEx.Message}");
                }

                // Finally remove from Autopilot (registered by id, independent of the Azure AD unregister above)
                try
                {
                    // Keyed by the agent Guid, not the Azure AD id, so it still runs after either
                    // earlier step failed.
                    await _microsoftOnlineServicesController.Value.DeleteAutopilotDevice(deviceGuid);
                    _taskManager.Write(
                        $"CleanupSourceTenantDevice: Removed Autopilot record for device {azureAdDeviceGuid}");
                }
                catch (Exception cleanupEx)
                {
                    _taskManager.WriteWarning(
                        $"CleanupSourceTenantDevice: Failed to remove Autopilot record for device {azureAdDeviceGuid}: {cleanupEx.Message}");
                }
            }
        }
    }
}
