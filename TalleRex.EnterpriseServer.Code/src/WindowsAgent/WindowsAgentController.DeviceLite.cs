/*
 * Reads devices in a reduced "lite" shape, optionally with a decrypted API key, and registers a
 * device GUID inside a given organization. Each query opens its own context from
 * _dbContextFactory. It projects entities through shared expression mappers, so EF Core runs the
 * projection in SQL, and passes the result through CheckDeviceAccess before returning. Lookups by
 * GUID alone take the row with the latest heartbeat, because one GUID can have a row per
 * organization. Registration checks caller access and that the target is an organization. It then
 * revives a soft-deleted row or clones fields from a row the caller can see, and tolerates a
 * concurrent insert of the same pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using NodaTime.Extensions;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Returns a predicate that remembers CanAccessOrg per item id, so filtering a list calls
        /// CanAccessOrg once per distinct id. The cache lives only as long as the returned
        /// delegate. For ids 5, 7, 5, CanAccessOrg runs for 5 and 7, and the second 5 is answered
        /// from the dictionary.
        /// </summary>
        private Func<int, bool> CreateOrgAccessFilter()
        {
            var answers = new Dictionary<int, bool>();
            return itemId =>
            {
                if (!answers.TryGetValue(itemId, out var canAccess))
                {
                    canAccess = CanAccessOrg(itemId);
                    answers[itemId] = canAccess;
                }
                return canAccess;
            };
        }

        /// <summary>
        /// Uses the organization-scoped lookup only for a positive id; null, zero or a negative id
        /// falls back to the lookup by GUID alone.
        /// </summary>
        private DeviceInfoLite GetDeviceLiteOrgAware(Guid guid, int? orgItemId)
        {
            if (orgItemId.HasValue && orgItemId.Value > 0)
            {
                return GetDeviceLiteForOrg(guid, orgItemId.Value);
            }
            return GetDeviceLite(guid);
        }

        /// <summary>
        /// Returns true only when the item exists and its type is OrganizationItemTypeId. Every
        /// other outcome returns false and, unless throttled, writes a warning task with the entry
        /// point, item and device. itemProof stays "no such item" for a non-positive id or a
        /// missing row; otherwise it names the type id and the type's name.
        /// </summary>
        public bool IsOrganizationItem(int itemId, string entryPoint, Guid? deviceGuid = null)
        {

            string itemProof = "no such item";
            if (itemId > 0)
            {
                using var dbContext = _dbContextFactory.Create();
                // Projects only the type id without tracking, since the row is read once and never
                // saved.
                var item = dbContext.ServiceItems
                    .AsNoTracking()
                    .Where(i => i.ItemID == itemId)
                    .Select(i => new { i.ItemTypeID })
                    .FirstOrDefault();
                if (item != null)
                {
                    if (item.ItemTypeID == OrganizationItemTypeId)
                    {
                        return true;
                    }

                    // Prefers DisplayName, falls back to TypeName, and the message shows "unknown"
                    // when the type row is missing.
                    var brandKey = dbContext.ServiceItemTypes
                        .AsNoTracking()
                        .Where(t => t.ItemTypeID == item.ItemTypeID)
                        .Select(t => t.DisplayName ?? t.TypeName)
                        .FirstOrDefault();
                    itemProof = $"item type {((int?)item.ItemTypeID)?.ToString() ?? "(none)"} ({brandKey ?? "unknown"})";
                }
            }

            // Hot path (throttled): this probe is per-request and the verdict is stable, so
            // audit a given item at most once a minute.
            var hotKey = $"agent_notorg_audit_{itemId}_{entryPoint}_{deviceGuid}";
            // The key includes entry point and device, so the same item refused from another entry
            // point or for another device is audited separately. A cache hit still returns false;
            // only the audit is skipped.
            if (_agentHotPathCache.TryGetValue(hotKey, out _))
            {
                return false;
            }
            // The mark is set before the task is written, so repeats within the minute are
            // suppressed from this point on.
            _agentHotPathCache.Set(hotKey, true, TimeSpan.FromMinutes(1));

            // The task stays open until the method returns, and the parameters and warning below
            // are written through _taskManager while it is open.
            using var task = _taskManager.StartTask("WINDOWS_AGENT", "DEVICE_ITEM_NOT_ORGANIZATION", itemId);
            _taskManager.WriteParameter("EntryPoint", entryPoint);
            _taskManager.WriteParameter("ItemId", itemId);
            _taskManager.WriteParameter("DeviceGuid", deviceGuid?.ToString() ?? "(none)");
            _taskManager.WriteWarning($"{entryPoint}: refused, item {itemId} is not an organization ({itemProof}). Device {deviceGuid?.ToString() ?? "(none)"}.");
            return false;
        }

        /// <summary>
        /// Turns a false verdict into ForbiddenAccessException, so registration stops before any
        /// database write.
        /// </summary>
        private void RequireOrganizationItem(int itemId, string entryPoint, Guid? deviceGuid)
        {
            if (!IsOrganizationItem(itemId, entryPoint, deviceGuid))
            {
                throw new ForbiddenAccessException($"Item {itemId} is not an organization: a device cannot be registered on it.");
            }
        }

        /// <summary>
        /// Makes sure a non-deleted row exists for the pair (guid, orgItemId). The order matters:
        /// the access and organization checks throw before any query, an existing row ends the
        /// method, and the quota is checked only when a new row will be inserted.
        /// </summary>
        public void EnsureDeviceForOrg(Guid guid, int orgItemId)
        {
            // The caller must be allowed to act on the chosen organization;
            // the agent token on its own is not authority here.
            _securityContext.CheckAccess(orgItemId);
            RequireOrganizationItem(orgItemId, "EnsureDeviceForOrg", guid);

            using var dbContext = _dbContextFactory.Create();
            // The lookup includes deleted rows, so a soft-deleted registration is revived instead
            // of a second row being inserted for the same pair.
            var existing = dbContext.Device.FirstOrDefault(x => x.Guid == guid && x.ItemID == orgItemId);
            if (existing != null)
            {
                if (existing.Deleted)
                {
                    existing.Deleted = false;
                    // Reviving also refreshes the heartbeat; a row that is already active is left
                    // untouched, heartbeat included.
                    existing.LastHeartbeat = DateTime.Now;
                    dbContext.SaveChanges();
                }
                return; // Already registered in the org: nothing else to do.
            }

            // No entry for this org yet: clone the fields of a readable existing row when there is one,
            // otherwise register fresh with defaults.
            if (!CheckDeviceQuota(orgItemId, guid, Guid.Empty))
            {
                // The quota refusal comes before the insert, so nothing is written for an
                // organization over its quota.
                throw new InvalidOperationException("Device quota exceeded for target organization");
            }
            // Candidate rows to copy Name, DeviceType and SettingId from are non-deleted rows with
            // the same GUID in any organization.
            var visibleRowsQuery = dbContext.Device.Where(x => x.Guid == guid && !x.Deleted);
            if (!_securityContext.IsAdministrator)
            {
                // Only rows in organizations the user may access.
                var isAccessibleItem = CreateOrgAccessFilter();
                // Distinct organization ids are fetched from the database and then filtered in
                // memory with the memoizing predicate; a row with no ItemID counts as id 0.
                var ownOrgIds = visibleRowsQuery.Select(x => x.ItemID ?? 0).Distinct().ToList()?.Where(isAccessibleItem).ToList();
                visibleRowsQuery = visibleRowsQuery.Where(x => ownOrgIds.Contains(x.ItemID ?? 0));
            }
            // No ordering is applied, so when several rows are visible, any of them may be the
            // template. With none visible, the name falls back to the GUID text and DeviceType to
            // 0.
            var existingDevice = visibleRowsQuery.FirstOrDefault();
            try
            {
                dbContext.Device.Add(new DeviceEntity
                {
                    Guid = guid,
                    Name = existingDevice?.Name ?? guid.ToString(),
                    ItemID = orgItemId,
                    LastHeartbeat = DateTime.Now,
                    DeviceType = existingDevice?.DeviceType ?? 0,
                    SettingId = existingDevice?.SettingId,
                });
                // This can throw when another request inserts the same pair first. The filter
                // below matches the constraint name in the inner message, and any other database
                // error propagates.
                dbContext.SaveChanges();
            }
            catch (DbUpdateException ex) when (ex.InnerException?.Message?.Contains("UQ_Device_Guid_ItemID") ?? false)
            {
                // A concurrent heartbeat inserted the same (guid, orgItemId) first; the row exists, so this is a no-op.
                return;
            }
        }

        /// <summary>
        /// Restricts the lookup to the caller's accessible organizations before the result reaches
        /// CheckDeviceAccess.
        /// </summary>
        public DeviceInfoLiteApiKey GetDeviceLiteWithApiKey(Guid guid)
        {
            var device = FindDeviceLiteWithApiKey(guid, onlyAccessibleOrganizations: true);
            return CheckDeviceAccess(device);
        }

        /// <summary>
        /// MapDeviceInfoLiteApiKey decrypts the key inside the projection, which is why the query
        /// runs inside the OpenCryptoKey callback. Returns null when no non-deleted row matches;
        /// among several rows, the newest heartbeat wins.
        /// </summary>
        private DeviceInfoLiteApiKey? FindDeviceLiteWithApiKey(Guid guid, bool onlyAccessibleOrganizations = false)
        {
            using var dbContext = _dbContextFactory.Create();
            return dbContext.OpenCryptoKey(x =>
            {
                var query = x.Device.Where(d => d.Guid == guid && !d.Deleted);

                if (onlyAccessibleOrganizations)
                    query = OfAccessibleOrganizations(query);

                return query
                    .OrderByDescending(d => d.LastHeartbeat)
                    .AsNoTracking()
                    .Select(MapDeviceInfoLiteApiKey())
                    .FirstOrDefault();
            });
        }

        /// <summary>
        /// Scopes the query by the given organization id rather than by the caller's accessible
        /// organizations. The result, null when nothing matches, is still passed to
        /// CheckDeviceAccess.
        /// </summary>
        public DeviceInfoLiteApiKey? GetDeviceLiteWithApiKeyForOrg(Guid guid, int orgItemId)
        {
            using var dbContext = _dbContextFactory.Create();

            var device = dbContext.OpenCryptoKey(x =>
              x.Device.Where(y => y.Guid == guid && !y.Deleted && y.ItemID == orgItemId)
                      .OrderByDescending(d => d.LastHeartbeat)
                      .AsNoTracking()
                      .Select(MapDeviceInfoLiteApiKey())
                      .FirstOrDefault());

            return CheckDeviceAccess(device);
        }
        public DeviceInfoLiteApiKey? GetDeviceLiteWithApiKey(int id)
        {
            using var dbContext = _dbContextFactory.Create();

            // Looks up by primary key and, unlike the GUID lookups, includes deleted rows.
            var device = dbContext.OpenCryptoKey(x =>
              x.Device.Where(y => y.ID == id)
                      .AsNoTracking()
                      .Select(MapDeviceInfoLiteApiKey())
                      .FirstOrDefault());

            return CheckDeviceAccess(device);
        }

        /// <summary>
        /// Finds the device info row by Azure AD id, then the device by that row's GUID, then
        /// returns the first user whose name ends with deviceUser. For example, a name
        /// "DOMAIN\alice" matches "alice". Returns null when any step finds nothing.
        /// </summary>
        public DeviceUserInfo? FindDeviceUserByAzureAdIdAndUsername(Guid azureAdId, string deviceUser)
        {
            using var dbContext = _dbContextFactory.Create();

            var deviceInfo = dbContext.DeviceInfo
                .Include(d => d.IdNavigation)
                .AsNoTracking()
                .FirstOrDefault(x => x.AzureAdId != null && x.AzureAdId == azureAdId);

            if (deviceInfo == null)
                return null;
            
            var device = GetDevice(deviceInfo.IdNavigation.Guid);
            if (device != null)
            {
                var users = GetDeviceUsers(deviceInfo.Id, device.ItemID);
                if (users != null  && users.Any())
                {
                    return users.FirstOrDefault(u => u.Name.EndsWith(deviceUser));
                }
            }

            return null;
        }

        public DeviceInfoLite GetDeviceLite(int id)
        {
            using var dbContext = _dbContextFactory.Create();

            // First throws when no row has this id instead of returning null; deleted rows are
            // included.
            var device = dbContext.Device.Where(x => x.ID == id).AsNoTracking().Select(MapDeviceInfoLite()).First();

            return CheckDeviceAccess(device);
        }

        public async Task<DeviceInfoLite> GetDeviceLiteAsync(Guid guid)
        {

            await using var dbContext = _dbContextFactory.Create();

            // FirstAsync throws InvalidOperationException when the GUID has no row in an
            // accessible organization. Deleted rows are not excluded here, and the newest
            // heartbeat is chosen.
            var device = await OfAccessibleOrganizations(dbContext.Device.Where(x => x.Guid == guid))
                .OrderByDescending(x => x.LastHeartbeat)
                .AsNoTracking()
                .Select(MapDeviceInfoLite())
                .FirstAsync();

            return CheckDeviceAccess(device);
        }

        public async Task<DeviceInfoLite> GetDeviceLiteAsync(int id)
        {
            await using var dbContext = _dbContextFactory.Create();

            // Primary-key lookup including deleted rows; FirstAsync throws when the id does not
            // exist.
            var device = await dbContext.Device
                .Where(x => x.ID == id)
                .AsNoTracking()
                .Select(MapDeviceInfoLite())
                .FirstAsync();

            return CheckDeviceAccess(device);
        }

        /// <summary>
        /// Maps device entity to limited device info (lite version).
        /// </summary>
        private static Expression<Func<DeviceEntity, DeviceInfoLite>> MapDeviceInfoLite()
        {
            // Kept as an expression so EF Core can translate it into a SQL projection. IsApiKeySet
            // is true only for a non-null, non-empty key, so the key itself never enters this
            // shape; a null ItemID maps to 0.
            return x => new DeviceInfoLite
            {
                Guid = x.Guid,
                Id = x.ID,
                ItemId = x.ItemID == null ? 0 : x.ItemID.Value,
                Name = x.Name,
                DeviceType = (TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType)x.DeviceType,
                FriendlyName = x.FriendlyName,
                LastHeartbeat = x.LastHeartbeat,
                OrganizationLocationId = x.OrganizationLocationId,
                SettingId = x.SettingId,
                IoTName = x.IoTName,
                IpGeolocationDataId = x.IpGeolocationDataId,
                IsRemoteAd = x.IsRemoteAd,
                Deleted = x.Deleted,
                IsApiKeySet = x.ApiKey == null || x.ApiKey == "" ? false : true,
                IntuneCompliantStatus = (IntuneCompliantStatus)x.IntuneCompliantStatus,
                DisableIpBasedLocation = x.DisableIpBasedLocation,
                CloudUpdateReadiness = (TalleRex.EnterpriseServer.Base.WindowsAgent.CloudUpdateReadiness)x.CloudUpdateReadiness,
                CloudUpdateReadinessReasons = (TalleRex.EnterpriseServer.Base.WindowsAgent.CloudUpdateReadinessReasons)x.CloudUpdateReadinessReasons,
            };
        }

        /// <summary>
        /// Maps device entity to limited device info with ApiKey.
        /// </summary>
        private static Expression<Func<DeviceEntity, DeviceInfoLiteApiKey>> MapDeviceInfoLiteApiKey()
        {
            // A null or empty stored key becomes null, and any other value is decrypted with
            // NewFieldDecrypt within the query. Unlike the plain lite shape, this one carries no
            // cloud-update readiness fields.
            return x => new DeviceInfoLiteApiKey
            {
                Guid = x.Guid,
                Id = x.ID,
                ItemId = x.ItemID == null ? 0 : x.ItemID.Value,
                Name = x.Name,
                DeviceType = (TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType)x.DeviceType,
                FriendlyName = x.FriendlyName,
                LastHeartbeat = x.LastHeartbeat,
                OrganizationLocationId = x.OrganizationLocationId,
                SettingId = x.SettingId,
                IoTName = x.IoTName,
                IpGeolocationDataId = x.IpGeolocationDataId,
                IsRemoteAd = x.IsRemoteAd,
                Deleted = x.Deleted,
                ApiKey = x.ApiKey == null || x.ApiKey == "" ? null : EnterpriseServerContext.NewFieldDecrypt(x.ApiKey),
                IntuneCompliantStatus = (IntuneCompliantStatus)x.IntuneCompliantStatus,
                DisableIpBasedLocation = x.DisableIpBasedLocation,
            };
        }

        private static Expression<Func<DeviceEntity, DeviceInfoLiteExt>> MapDeviceInfoLiteExt()
        {
            // Reads ScreenConnectId through the DeviceInfo navigation, which EF Core translates
            // into a join inside the projection.
            return x => new DeviceInfoLiteExt
            {
                Guid = x.Guid,
                Id = x.ID,
                ItemId = x.ItemID == null ? 0 : x.ItemID.Value,
                Name = x.Name,
                DeviceType = (TalleRex.EnterpriseServer.Base.WindowsAgent.Base.DeviceType)x.DeviceType,
                FriendlyName = x.FriendlyName,
                LastHeartbeat = x.LastHeartbeat,
                OrganizationLocationId = x.OrganizationLocationId,
                SettingId = x.SettingId,
                IoTName = x.IoTName,
                IpGeolocationDataId = x.IpGeolocationDataId,
                IsRemoteAd = x.IsRemoteAd,
                Deleted = x.Deleted,
                ScreenConnectId = x.DeviceInfo.ScreenConnectId,
                DisableIpBasedLocation = x.DisableIpBasedLocation
            };
        }
    }
}
