/*
 * Reads device and Intune settings data for the Windows agent controller, with each method opening
 * its own database context from the factory and disposing it before returning. The device check
 * picks the most recent matching device and looks up its stored Azure AD identifier. Only when
 * that identifier is present does it ask the Microsoft Online services controller whether the
 * device exists there. The two template lookups load catalog or compliance setting rows for a set
 * of settings ids and key them by that id.
 */
using System.Data;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Newtonsoft.Json;
using System.IO.Compression;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController: IWindowsAgentController
    {
        public async Task<bool> IsTrustedTangentDevice(Guid deviceGuid, int? orgItemId)
        {
            var entityServerContext = _dbContextFactory.Create();
            DeviceEntity? device = null;

            try
            {
                IQueryable<DeviceEntity> devicesQuery = entityServerContext.Device.Where(x => x.Guid == deviceGuid);

                // A null or non-positive org item id skips the item filter, so for orgItemId 0 or
                // null a device with this guid in any item can be chosen.
                if((orgItemId ?? 0) > 0)
                    devicesQuery = devicesQuery.Where(x => x.ItemID == orgItemId);

                // Several rows may share the guid, and the one with the latest heartbeat is used.
                device = await devicesQuery.OrderByDescending(x => x.LastHeartbeat).FirstOrDefaultAsync();

                // An unknown device yields true rather than an error.
                if (device == null)
                    return true;

                // A device without an item id passes 0 to the Azure AD check.
                var deviceId = device.ItemID ?? 0;

                // Device info is matched on the device row's ID, not its ItemID.
                var deviceInfo = await entityServerContext.DeviceInfo.FirstOrDefaultAsync(x => x.Id == device.ID);

                string? deviceAzureAdId = deviceInfo?.AzureAdId?.ToString();

                // Without a stored Azure AD id there is nothing to ask remotely, so the result is
                // true.
                if(string.IsNullOrEmpty(deviceAzureAdId))
                    return true;

                // The result is the inverse of existence: true when the Azure AD device is not
                // found, false when it is.
                return !await _microsoftOnlineServicesController.Value.IsAzureAdDeviceExists(deviceId, deviceAzureAdId);
            }
            finally
            {
                // Runs on every exit path, including both early returns and exceptions from the
                // queries or the remote check.
                if (entityServerContext != null)
                    await entityServerContext.DisposeAsync();
            }
        }

        public async Task<Dictionary<int, IntuneSettingsCatalogEntity>> GetIntuneConfigSettingCatalogDataForTemplates(IEnumerable<int> ids)
        {
            await using (var context = _dbContextFactory.Create())
            {
                // Ids with no catalog row are simply absent from the map, and two rows sharing a
                // settings id make ToDictionaryAsync throw.
                var mapIdsAndConfigSetting = await context.IntuneSettingsCatalog
                    .Where(x => ids.Contains(x.IntuneSettings.Id))
                    .Select(x => x as IntuneSettingsCatalogEntity)
                    .ToDictionaryAsync(x => x!.IntuneSettings.Id);
                
                return mapIdsAndConfigSetting;
            }
        }

        public async Task<Dictionary<int, IntuneComplianceSettingEntity>> GetIntuneComplianceSettingDataForTemplates(IEnumerable<int> ids)
        {
            await using (var context = _dbContextFactory.Create())
            {
                // Same keying as the catalog lookup, but over compliance setting rows.
                var mapIdsAndConfigSetting = await context.IntuneComplianceSetting
                    .Where(x => ids.Contains(x.IntuneSettings.Id))
                    .Select(x => x as IntuneComplianceSettingEntity)
                    .ToDictionaryAsync(x => x!.IntuneSettings.Id);

                return mapIdsAndConfigSetting;
            }
        }

        public async Task<IntuneSetting[]> GetIntuneSettingsByIds(string[] setingsIds)
        {
            string ids = $"{String.Join(", ", setingsIds)}";

            string queryStr = @$"
                SELECT *
                FROM dbo.IntuneSettings settings
                LEFT JOIN dbo.IntuneSettingsCatalog catalog ON catalog.IntuneSettingsId = settings.Id
                LEFT JOIN dbo.IntuneSettingsCustomOMA custom ON custom.IntuneSettingsId = settings.Id
                WHERE settings.Id IN ({ids});";

            await using (var context = _dbContextFactory.Create())
            {

                return [];
            }
        }


        public async Task<ImportedIntuneSettings> ImportIntuneTemplateWindows(IntuneSettingsPlatformType platform, byte[] fileContent)
        {
            await using (var context = _dbContextFactory.Create())
            {

                return new ImportedIntuneSettings();
            }
        }
        public async Task<ImportedIntuneSettings> ImportIntuneTemplatePerSettingsIds(int[] templateIds, IntuneSettingsPlatformType platform)
        {
            await using (var context = _dbContextFactory.Create())
            {

                return new ImportedIntuneSettings();
            }
        }
    }
}
