using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    // IWindowsAgentController device lookups for TalleRex.EnterpriseServer's esWindowsAgentController and DeviceConnectionAlertsTask.
    // Access is checked by the TalleRex.EnterpriseServer actions.
    public partial class WindowsAgentController
    {
        // The outages whose offline alert is due (.DevicesGeoLocationMap collects them: no alert sent, not reconnected, threshold reached).
        public Task<IReadOnlyList<DeviceConnectionAlertPending>> GetDevicesPendingOfflineAlert()
        {
            return GetPendingDeviceConnectionAlertsAsync();
        }

        // The organization item of the device with this Guid, or null when there is none.
        public int? GetDeviceOrgItemId(Guid deviceGuid)
        {
            using var db = _dbContextFactory.Create();
            return db.Device
                .Where(d => d.Guid == deviceGuid && !d.Deleted)
                .Select(d => d.ItemID)
                .FirstOrDefault();
        }

        // The device linked to an asset-manager asset, or null when no device is.
        public async Task<int?> GetDeviceIdByAssetId(int assetId)
        {
            await using var db = _dbContextFactory.Create();
            return await db.Device
                .Where(d => d.AssetId == assetId && !d.Deleted)
                .Select(d => (int?)d.ID)
                .FirstOrDefaultAsync();
        }

        // Links a device to an asset-manager asset (null unlinks it).
        public async Task UpdateDeviceAssetId(int deviceId, int? assetId)
        {
            await using var db = _dbContextFactory.Create();
            var device = await db.Device.FirstAsync(d => d.ID == deviceId);
            device.AssetId = assetId;
            await db.SaveChangesAsync();
        }

        // The device's Azure AD migration status changes as SetAzureAdMigrationStatus logs them, oldest first.
        public DeviceAzureAdMigrationLogInfo[] GetDeviceAzureAdMigrationLog(int deviceId)
        {
            using var db = _dbContextFactory.Create();
            return db.DeviceAzureAdMigrationLog
                .Where(l => l.DeviceId == deviceId)
                .OrderBy(l => l.Date).ThenBy(l => l.Id)
                .AsEnumerable()
                .Select(l => new DeviceAzureAdMigrationLogInfo
                {
                    OldStatus = (AzureAdMigrationStatus)l.OldStatus,
                    NewStatus = (AzureAdMigrationStatus)l.NewStatus,
                    Source = (AzureAdMigrationStatusSource)l.Source,
                    Description = l.Description,
                    Date = l.Date
                })
                .ToArray();
        }

        // The devices of a notification group, one page: .NotificationGroupDeviceList holds it as GetDeviceList.
        public Task<Base.Common.PagedData<DeviceInfo>> GetNotificationGroupDevices(int notificationGroupId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            return GetDeviceList(notificationGroupId, filterValue, orderBy, pageSize, pageIndex);
        }

        // The Intune device templates of the given platforms, one page: .IntuneDeviceTemplatesPaged holds it with a leading system-user
        // parameter it does not read.
        public Task<Base.Common.PagedData<IntuneDeviceTemplate>> GetIntuneDeviceTemplates(string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms)
        {
            return GetIntuneDeviceTemplates(null, platforms, filterValue, orderBy, pageSize, pageIndex);
        }

        // The user's devices, optionally of one type: .DevicesGeoLocationMap holds it as GetDevices.
        public Task<DeviceInfo[]> GetDevicesByUserId(int userId, DeviceType? deviceType)
        {
            return GetDevices(userId, deviceType);
        }
    }
}
