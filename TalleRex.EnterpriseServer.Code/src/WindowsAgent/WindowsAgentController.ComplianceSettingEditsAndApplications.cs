#nullable disable
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Polly;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi;
namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<int> CreateIntuneComplianceProfileWithSettings(string name, IntuneComplianceProfilePlatform platform, IntuneSettingValueChange[] settings)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw CallerFacingError.Mark(new ArgumentException("Give the template a name."), 400, null);
            // The template must carry at least one setting. The catalogue is loaded only for the
            // ids being set.
            IntuneProfileSettingEdits.EnsureSomething(settings, false);
            var catalogues = await LoadComplianceSettings(settings.Select(s => s.SettingId));
            var (values, refused) = IntuneProfileSettingEdits.Apply(new(), settings, a => WhyNotComplianceSetting(a, platform, catalogues));
            // Any refused setting stops creation before anything is saved.
            RefuseAll(refused);
            var toCreate = new IntuneComplianceDevicesProfile
            {
                Id = 0,
                Name = name.Trim(),
                Platform = platform,
                Settings = ToComplianceSettings(values)
            };
            // A returned id of zero or less is taken as a failed save, and no read-back is tried.
            var newId = await SetIntuneComplianceProfile(toCreate);
            var created = newId > 0 ? await GetIntuneComplianceProfile(newId) : null;
            // The values are read back after saving and compared with those requested, so a save
            // that silently drops a value is reported.
            IntuneProfileSettingEdits.EnsureSaved(values, created == null ? null : ValuesOf(created.Settings), "Intune compliance template");
            return newId;
        }

        public async Task<ProfileSettingsEditResult> UpdateIntuneComplianceAgentlessProfileSettingValues(int profileId, IntuneSettingValueChange[] changes)
        {
            var existing = await GetIntuneComplianceAgentlessProfile(profileId);
            if (existing == null) return ProfileSettingsEditResult.Missing;
            // Changes are applied over the stored values, and each one is checked against the
            // profile's organisation.
            var (values, refused) = IntuneProfileSettingEdits.Apply(ValuesOf(existing.Settings), changes, a => CanApplyComplianceSetting(a, existing.OrgItemId));
            // When nothing changed, the call returns success without writing. Refusals are then
            // not passed back to the caller.
            if (!ApplyIfChanged(refused, existing.Settings, values)) return ProfileSettingsEditResult.Ok();
            existing.Settings = ToComplianceSettings(values);
            var saved = await SetIntuneComplianceAgentlessProfile(existing);
            // The profile is reloaded by the id the save returns, not by profileId.
            var after = await GetIntuneComplianceAgentlessProfile(saved);
            IntuneProfileSettingEdits.EnsureSaved(values, after == null ? null : ValuesOf(after.Settings), $"agentless compliance profile {profileId}");
            return ProfileSettingsEditResult.Ok(refused);
        }

        public async Task<int> CreateIntuneComplianceAgentlessProfileWithSettings(int orgItemId, IntuneComplianceProfilePlatform platform, IntuneDeviceOwnershipType ownership, IntuneSettingValueChange[] settings)
        {
            // Access to the organisation is checked before any catalogue load or write.
            _securityContext.CheckAccess(orgItemId);
            IntuneProfileSettingEdits.EnsureSomething(settings, false);
            var catalogues = await LoadComplianceSettings(settings.Select(s => s.SettingId));
            var (values, refused) = IntuneProfileSettingEdits.Apply(new(), settings, a => WhyNotComplianceSetting(a, platform, catalogues));
            RefuseAll(refused);
            var toCreate = new IntuneComplianceAgentlessProfile
            {
                Id = 0,
                OrgItemId = orgItemId,
                Platform = platform,
                Ownership = ownership,
                Settings = ToComplianceSettings(values)
            };
            var newId = await SetIntuneComplianceAgentlessProfile(toCreate);
            var created = newId > 0 ? await GetIntuneComplianceAgentlessProfile(newId) : null;
            IntuneProfileSettingEdits.EnsureSaved(values, created == null ? null : ValuesOf(created.Settings), "agentless compliance profile");
            return newId;
        }
        public async Task<ApplicationInfo> GetApplicationById(int? orgItemId, int id)
        {
            try
            {
                using var db = _dbContextFactory.Create();
                var appEntity = await db.Applications
                                        .AsNoTracking()
                                        .Where(a => a.Id == id)
                                        .Where(a => orgItemId == null ||
                                                    a.Device.Any(d => !d.Deleted && d.ItemID == orgItemId.Value))
                                        .FirstOrDefaultAsync();
                // When no application matches, or it is not installed on a live device of the
                // given organisation, appEntity is null and the result depends on the
                // ToApplicationInfo extension's handling of null.
                return appEntity.ToApplicationInfo();
            }
            catch (Exception ex)
            {
                // Errors are written to a task log under the application id and then rethrown, so
                // callers still see the failure.
                using (_taskManager.StartTask("DEVICE", "GetApplicationById", id))
                {
                    _taskManager.Write($"Error occurred while getting app {id}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public async Task<PagedData<ApplicationInfo>> GetApplicationsPaged(int? orgItemId, bool isIntuneAppsOnly, int pageSize, int pageIndex, string searchColumn,
            string searchInput, string orderBy) =>
            await GetApplicationsPaged(orgItemId, isIntuneAppsOnly, pageSize, pageIndex, searchColumn, searchInput,
                orderBy, includeDevices: false);

        /// <summary>
        /// Shared by the public paging call and the export. includeDevices adds the names of each
        /// application's devices and merges counts across devices.
        /// </summary>
        private async Task<PagedData<ApplicationInfo>> GetApplicationsPaged(int? orgItemId, bool isIntuneAppsOnly, int pageSize, int pageIndex, string searchColumn,
            string searchInput, string orderBy, bool includeDevices)
        {
            try
            {
#if WA_OTHER_GENERATION
                using var db = _dbContextFactory.Create();
                IQueryable<ApplicationsEntity> query;

                if (isIntuneAppsOnly)
                {
                    // For Intune applications, orgItemId is compared with the device id of the
                    // Intune link. A null orgItemId matches no row here.
                    query =
                    from id in db.ApplicationIntuneDevices
                    join ai in db.ApplicationIntune on id.ApplicationIntuneId equals ai.Id
                    where id.DeviceId == orgItemId
                    select ai.Application;

                    // The search text is only applied when it is not exactly the empty string. A
                    // null search therefore still reaches Contains, and whitespace is searched as
                    // given.
                    if (searchInput != string.Empty)
                        query = query.Where(q => q.Name != null && q.Name.Contains(searchInput));
                }
                else
                {
                    query = db.Applications.AsNoTracking();

                    if (orgItemId.HasValue)
                    {
                        query = query.Where(a => a.Device.Any(d => !d.Deleted && d.ItemID == orgItemId));
                        if (searchInput != string.Empty)
                            query = query.Where(a => a.Name != null && a.Name.Contains(searchInput));
                    }
                    else if (searchInput != string.Empty)
                    {
                        query = query.Where(a => a.Name != null && a.Name.Contains(searchInput));
                    }

                    // Hide applications whose updates are blocked.
                    var blockedIds = await GetBlockedApplicationIds(db, orgItemId);
                    if (blockedIds.Length > 0)
                        query = query.Where(a => !blockedIds.Contains(a.Id));
                }

                // The total is counted after all filters but before ordering and paging, so it
                // reflects every matching application, not just the current page.
                var totalCount = await query.CountAsync();

                orderBy ??= string.Empty;
                // Only the first matching case applies. Name is tested before Vendor, so an
                // orderBy naming both sorts by Name. An orderBy with no " ASC" or " DESC" suffix
                // falls back to ordering by Id, which keeps Skip/Take stable.
                query = (orderBy.Contains(" ASC", StringComparison.OrdinalIgnoreCase),
                         orderBy.Contains(" DESC", StringComparison.OrdinalIgnoreCase),
                         orderBy.ToUpperInvariant()) switch
                {
                    var a when a.Item1 && orderBy.Contains("Name", StringComparison.OrdinalIgnoreCase) => query.OrderBy(a => a.Name),
                    var a when a.Item2 && orderBy.Contains("Name", StringComparison.OrdinalIgnoreCase) => query.OrderByDescending(a => a.Name),
                    var a when a.Item1 && orderBy.Contains("Vendor", StringComparison.OrdinalIgnoreCase) => query.OrderBy(a => a.Vendor),
                    var a when a.Item2 && orderBy.Contains("Vendor", StringComparison.OrdinalIgnoreCase) => query.OrderByDescending(a => a.Vendor),
                    var a when a.Item1 && orderBy.Contains("DeviceCount", StringComparison.OrdinalIgnoreCase) => query.OrderBy(a => a.DeviceNum),
                    var a when a.Item2 && orderBy.Contains("DeviceCount", StringComparison.OrdinalIgnoreCase) => query.OrderByDescending(a => a.DeviceNum),
                    var a when a.Item1 && orderBy.Contains("CreatedOn", StringComparison.OrdinalIgnoreCase) => query.OrderBy(a => a.CreatedOn),
                    var a when a.Item2 && orderBy.Contains("CreatedOn", StringComparison.OrdinalIgnoreCase) => query.OrderByDescending(a => a.CreatedOn),
                    _ => query.OrderBy(a => a.Id)
                };

                // pageIndex is zero-based. For example, pageSize 25 and pageIndex 2 skip 50 rows
                // and take the next 25. With pageSize int.MaxValue, only pageIndex 0 avoids an
                // overflowing product.
                var pagedQuery = query
                    .Skip(pageIndex * pageSize)
                    .Take(pageSize);

                if (isIntuneAppsOnly)
                {
                    // Intune rows are joined to devices of the same organisation item, so an
                    // application whose DeviceId points elsewhere is left out of the page.
                    // TotalCount was taken before this join and may therefore exceed the rows
                    // returned.
                    var rows = await
                        (from app in pagedQuery
                         join dev in db.Device on app.DeviceId equals dev.ID
                         where dev.ItemID == orgItemId
                         select new
                         {
                             appEntity = app,
                             deviceName = dev.DeviceName
                         }).ToArrayAsync();

                    var list = rows.Select(r => r.appEntity.ToApplicationInfo(r.deviceName)).ToArray();

                    return new PagedData<ApplicationInfo>
                    {
                        Data = list,
                        TotalCount = totalCount,
                        PageIndex = pageIndex,
                        PageSize = pageSize
                    };
                }
                else
                {
                    // This delegate turns one application entity and an optional device name into
                    // an ApplicationInfo. It is built differently depending on whether device
                    // names are wanted.
                    var funcOneAppAndInfo = default(Func<ApplicationInfo, ApplicationsEntity, string, ApplicationInfo>);
                    // Device names are joined in only when an organisation is given, because the
                    // join filters devices by that organisation's item id.
                    if (includeDevices && orgItemId.HasValue)
                    {
                        funcOneAppAndInfo = (acc, a, deviceName) =>
                        {
                            var appInfo = acc ?? a.ToApplicationInfo();
                            // ShouldUpdate is set here on every row, so with several rows the last
                            // one processed decides the value unless the branch below overrides
                            // it.
                            appInfo.ShouldUpdate = a.ShouldUpdate;
                            if (string.IsNullOrEmpty(appInfo.Version)) appInfo.Version = a.Version;
                            if (string.IsNullOrEmpty(appInfo.Vendor)) appInfo.Vendor = a.Vendor;
                            // A count of zero means no device count has been set yet, so the
                            // entity's own count is taken as it stands.
                            if (appInfo.DeviceCount == 0)
                            {
                                appInfo.DeviceCount = a.DeviceNum;
                            }
                            else
                            {
                                // A single-device row whose version matches the one already held
                                // (ignoring case) keeps a count of one instead of doubling it. Any
                                // other case adds this row's device count and takes its
                                // ShouldUpdate flag.
                                if (appInfo.DeviceCount == 1 && a.DeviceNum == 1 &&
                                    appInfo.Version != null && a.Version != null &&
                                    string.Equals(appInfo.Version, a.Version, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    appInfo.DeviceCount = a.DeviceNum;
                                }
                                else
                                {
                                    appInfo.DeviceCount += a.DeviceNum;
                                    appInfo.ShouldUpdate = a.ShouldUpdate;
                                }
                            }
                            if (deviceName != null)
                            {
                                // Device names may arrive as a semicolon-separated list. Each part
                                // becomes its own entry. An empty name still adds one empty entry.
                                var split = deviceName.Split(';');
                                if (appInfo.DevicesNames == null)
                                {
                                    appInfo.DevicesNames = split.ToList();
                                }
                                else
                                {
                                    foreach (var s in split)
                                    {
                                        appInfo.DevicesNames.Add(s);
                                    }
                                }

                            }
                            return appInfo;
                        };

                        var dbContext = db;
                        var rows = await (from app in pagedQuery
                                          join devap in dbContext.DeviceApplication
                                              on app.Id equals devap.ApplicationId
                                          join dev in dbContext.Device
                                              on devap.DeviceId equals dev.ID
                                          where dev.ItemID == orgItemId
                                          select new
                                          {
                                              appEntity = app,
                                              deviceName = dev.DeviceName
                                          })
                                          .OrderBy(a => a.appEntity.Id)
                                          .ToArrayAsync();

                        // Rows were ordered by application id before being read, so groups appear
                        // in that order. The paging was applied to the applications before the
                        // device join, so a page holds up to pageSize applications, not pageSize
                        // rows.
                        var grouped = rows.GroupBy(x => x.appEntity.Id);
                        var apps = new List<ApplicationInfo>();
                        foreach (var group in grouped)
                        {
                            // Each row is folded into the running result, so one entry per
                            // application id comes out of every group. Device names from all of
                            // its rows are gathered into that entry.
                            var appInfo = group.Aggregate(
                                                new ApplicationInfo
                                                {
                                                    Id = group.First().appEntity.Id,
                                                    Name = group.First().appEntity.Name
                                                },
                                                (acc, row) => funcOneAppAndInfo(acc, row.appEntity, row.deviceName));
                            apps.Add(appInfo);
                        }

                        return new PagedData<ApplicationInfo>
                        {
                            Data = apps.ToArray(),
                            TotalCount = totalCount,
                            PageIndex = pageIndex,
                            PageSize = pageSize
                        };
                    }
                    else
                    {
                        funcOneAppAndInfo = (acc, a, deviceName) => a.ToApplicationInfo();

                        var list = await pagedQuery.ToArrayAsync();

                        return new PagedData<ApplicationInfo>
                        {
                            Data = list.Select(a => funcOneAppAndInfo(null, a, null)).ToArray(),
                            TotalCount = totalCount,
                            PageIndex = pageIndex,
                            PageSize = pageSize
                        };
                    }
                }
#else
                // Another generation's applications (device counts, created dates, Intune links, update flags) are
                // stored in no TalleRex.EnterpriseServer.DataBase table: the page is read from Applications and ApplicationsDevices; Intune-only asks
                // for links nothing stores, so its page is empty.
                using var db = _dbContextFactory.Create();
                IQueryable<ApplicationsEntity> query = db.Applications.AsNoTracking();
                if (isIntuneAppsOnly)
                    query = query.Where(a => false);
                if (orgItemId.HasValue)
                    query = query.Where(a => a.Device.Any(d => !d.Deleted && d.ItemID == orgItemId));
                if (!string.IsNullOrEmpty(searchInput))
                    query = query.Where(a => a.Name != null && a.Name.Contains(searchInput));
                var blockedIds = await GetBlockedApplicationIds(db, orgItemId);
                if (blockedIds.Length > 0)
                    query = query.Where(a => !blockedIds.Contains(a.Id));

                var totalCount = await query.CountAsync();
                orderBy ??= string.Empty;
                var desc = orderBy.Contains(" DESC", StringComparison.OrdinalIgnoreCase);
                query = orderBy.Contains("Vendor", StringComparison.OrdinalIgnoreCase)
                    ? (desc ? query.OrderByDescending(a => a.Vendor) : query.OrderBy(a => a.Vendor))
                    : orderBy.Contains("DeviceCount", StringComparison.OrdinalIgnoreCase)
                        ? (desc ? query.OrderByDescending(a => a.Device.Count(d => !d.Deleted)) : query.OrderBy(a => a.Device.Count(d => !d.Deleted)))
                        : orderBy.Contains("Name", StringComparison.OrdinalIgnoreCase)
                            ? (desc ? query.OrderByDescending(a => a.Name) : query.OrderBy(a => a.Name))
                            : query.OrderBy(a => a.Id);

                var rows = await query.Skip(pageIndex * pageSize).Take(pageSize)
                    .Select(a => new
                    {
                        App = a,
                        DeviceCount = a.Device.Count(d => !d.Deleted && (orgItemId == null || d.ItemID == orgItemId)),
                        DeviceNames = includeDevices && orgItemId.HasValue
                            ? a.Device.Where(d => !d.Deleted && d.ItemID == orgItemId).Select(d => d.Name).ToList()
                            : null
                    })
                    .ToArrayAsync();

                return new PagedData<ApplicationInfo>
                {
                    Data = rows.Select(r =>
                    {
                        var info = r.App.ToApplicationInfo();
                        info.DeviceCount = r.DeviceCount;
                        info.DevicesNames = r.DeviceNames?.ToArray();
                        return info;
                    }).ToArray(),
                    TotalCount = totalCount,
                    PageIndex = pageIndex,
                    PageSize = pageSize
                };
#endif
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("DEVICE", "GetApplications", orgItemId ?? 0))
                {
                    _taskManager.Write($"Error occurred while getting app devices from {orgItemId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>The ids of applications whose updates are blocked: the blocks of the given
        /// organisation plus the global ones, or only the global ones when no organisation is given.</summary>
        private async Task<int[]> GetBlockedApplicationIds(EnterpriseServerContext db, int? orgItemId) =>
            orgItemId.HasValue
                ? await db.ApplicationsWithBlockedUpdates.AsNoTracking()
                    .Where(a => a.OrgItemId.HasValue && a.OrgItemId.Value == orgItemId.Value ||
                                !a.OrgItemId.HasValue)
                    .Select(a => a.ApplicationId).ToArrayAsync()
                : await db.ApplicationsWithBlockedUpdates.AsNoTracking()
                    .Where(a => !a.OrgItemId.HasValue)
                    .Select(a => a.ApplicationId).ToArrayAsync();

        public async Task<PagedData<ApplicationDeviceInfo>> GetApplicationDevicesPaged(
            int? orgItemId, int applicationId, int pageSize, int pageIndex,
            string searchColumn, string searchInput, string orderBy)
        {
            try
            {
#if WA_OTHER_GENERATION
                var swGetAppDevicesTotal = global::System.Diagnostics.Stopwatch.GetTimestamp();
                var swQuery = swGetAppDevicesTotal;
                using var db = _dbContextFactory.Create();
                // orgItemId.Value is read inside the query, so this method needs an organisation.
                // Archived and deleted devices are excluded from both the count and the page.
                var devicesQuery = db.DeviceApplication
                    .AsNoTracking()
                    .Where(x => x.ApplicationId == applicationId &&
                                x.Device.ItemID == orgItemId.Value &&
                                !x.Device.Archived &&
                                !x.Device.Deleted);
                var totalCount = await devicesQuery.CountAsync();
                // Both timers start from the same timestamp, so after the count they report the
                // same elapsed span under two names. The total is logged again once the rows are
                // read.
                BrilalinApp.SlowMethodTimeSpanSendLog(swQuery, nameof(GetApplicationDevicesPaged) + "_Query");
                BrilalinApp.SlowMethodTimeSpanSendLog(swGetAppDevicesTotal, nameof(GetApplicationDevicesPaged));
                orderBy ??= string.Empty;
                // The tuple's third item is not used by any case. Device name takes precedence
                // over operating system, and anything else orders by the link id so paging stays
                // stable.
                devicesQuery = (orderBy.Contains(" ASC", StringComparison.OrdinalIgnoreCase),
                                orderBy.Contains(" DESC", StringComparison.OrdinalIgnoreCase),
                                orderBy.ToUpperInvariant()) switch
                {
                    var x when x.Item1 && orderBy.Contains("DeviceName", StringComparison.OrdinalIgnoreCase) => devicesQuery.OrderBy(x => x.Device.DeviceName),
                    var x when x.Item2 && orderBy.Contains("DeviceName", StringComparison.OrdinalIgnoreCase) => devicesQuery.OrderByDescending(x => x.Device.DeviceName),
                    var x when x.Item1 && orderBy.Contains("OperatingSystem", StringComparison.OrdinalIgnoreCase) => devicesQuery.OrderBy(x => x.Device.OperatingSystem),
                    var x when x.Item2 && orderBy.Contains("OperatingSystem", StringComparison.OrdinalIgnoreCase) => devicesQuery.OrderByDescending(x => x.Device.OperatingSystem),
                    _ => devicesQuery.OrderBy(x => x.Id)
                };
                var pagedDevicesQuery = devicesQuery
                    .Skip(pageIndex * pageSize)
                    .Take(pageSize);
                var rows = await (from appDevs in pagedDevicesQuery
                                  select new
                                  {
                                      AppDevice = new
                                      {
                                          appDevs.Device.DeviceName,
                                          appDevs.Version,
                                          appDevs.ConnectStatus,
                                          appDevs.Device.OperatingSystem,
                                          appDevs.Device.ProductTypeID,
                                          appDevs.DeletedFired,
                                          appDevs.Device.LastLoggedUser,
                                          appDevs.Device.ConnectionTimestampUTC,
                                          appDevs.Device.OrgItemReferenceId,
                                          appDevs.Device.ID,
                                          appDevs.Device.LastConnect,
                                          appDevs.Device.PingResult,
                                      },
                                      OrgItemReferenceId = appDevs.Device.Organization.OrgId,
                                  })
                                  .ToArrayAsync();
                BrilalinApp.SlowMethodTimeSpanSendLog(swGetAppDevicesTotal, nameof(GetApplicationDevicesPaged));
                return new PagedData<ApplicationDeviceInfo>
                {
                    Data = rows.Select(r => new ApplicationDeviceInfo
                    {
                        DeviceName = r.AppDevice.DeviceName,
                        Version = r.AppDevice.Version,
                        ConnectStatus = r.AppDevice.ConnectStatus,
                        OperatingSystem = r.AppDevice.OperatingSystem,
                        OrganizationId = r.OrgItemReferenceId,
                        ProductType = r.AppDevice.ProductTypeID == null ? null : ((ProductType)r.AppDevice.ProductTypeID.Value).ToString(),
                        UninstallStatus = r.AppDevice.DeletedFired,
                        LastLoggedUser = r.AppDevice.LastLoggedUser,
                        ConnectionTimestampUTC = r.AppDevice.ConnectionTimestampUTC,
                        OrgItemReferenceId = r.AppDevice.OrgItemReferenceId,
                        DeviceId = r.AppDevice.ID,
                        LastConnect = r.AppDevice.LastConnect,
                        PingResult = r.AppDevice.PingResult,
                    }).ToArray(),
                    TotalCount = totalCount,
                    PageIndex = pageIndex,
                    PageSize = pageSize
                };
#else
                // The application's devices as another generation stored them (connect status, product type, last user,
                // ping) are in no TalleRex.EnterpriseServer.DataBase table: the page lists the live devices ApplicationsDevices links to the application.
                using var db = _dbContextFactory.Create();
                var query = db.Device.AsNoTracking().Where(d => !d.Deleted && d.Application.Any(a => a.Id == applicationId));
                if (orgItemId.HasValue)
                    query = query.Where(d => d.ItemID == orgItemId.Value);
                if (!string.IsNullOrEmpty(searchInput))
                    query = query.Where(d => d.Name.Contains(searchInput) || (d.FriendlyName != null && d.FriendlyName.Contains(searchInput)));
                var totalCount = await query.CountAsync();
                var rows = await query.OrderBy(d => d.Name).ThenBy(d => d.ID)
                    .Skip(pageIndex * pageSize).Take(pageSize)
                    .Select(d => new { d.ID, d.Name, d.FriendlyName })
                    .ToArrayAsync();
                return new PagedData<ApplicationDeviceInfo>
                {
                    Data = rows.Select(r => new ApplicationDeviceInfo { DeviceId = r.ID, DeviceName = r.Name, FriendlyName = r.FriendlyName }).ToArray(),
                    TotalCount = totalCount,
                    PageIndex = pageIndex,
                    PageSize = pageSize
                };
#endif
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("DEVICE", "GetApplicationDevicesPaged", applicationId))
                {
                    _taskManager.Write($"Error occurred while getting app devices for app {applicationId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }
        public async Task<Dictionary<int, int>> GetApplicationIdsByIntuneAppIds(int? orgItemId, int[] intuneAppIds)
        {
            try
            {
                using var db = _dbContextFactory.Create();
                // Duplicates are removed first because ToDictionary throws on a repeated key. Each
                // id maps to its negation, for example 7 maps to -7. The database context is
                // opened but not queried.
                return intuneAppIds.Distinct().ToDictionary(
                    a => a,
                    a => -a);
            }
            catch (Exception ex)
            {
                using (_taskManager.StartTask("DEVICE", "GetApplicationIdsByIntuneAppIds", orgItemId ?? 0))
                {
                    _taskManager.Write($"Error occurred while getting app devices by intune app ids from {orgItemId}");
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public async Task<byte[]> ExportApplications(int? orgItemId)
        {
            // One page of size int.MaxValue starting at 0 fetches every application. Devices are
            // included only for a single organisation, which also adds the Devices column.
            var result = await GetApplicationsPaged(
                orgItemId: orgItemId,
                isIntuneAppsOnly: false,
                pageSize: int.MaxValue,
                pageIndex: 0,
                searchColumn: string.Empty,
                searchInput: string.Empty,
                orderBy: string.Empty,
                includeDevices: orgItemId.HasValue);

            // An empty list yields an empty byte array instead of a workbook with only headers.
            if (!result.Data.Any())
                return Array.Empty<byte>();

            // The graphics surface and font are used to measure text so column widths fit the
            // widest cell.
            var bmp = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
            var myFont = _exchangeServerController.Value.GetSimpleFont();

            var headersSw = new List<string>
                        {
                            "Name",
                            "Versions",
                            "Vendor",
                            "Device Count"
                        };
            if (orgItemId.HasValue)
                headersSw.Add("Devices");
            // Row indexes are one-based spreadsheet rows. The header takes row 1 and data starts
            // at row 2.
            uint rowIndex = 1;
            var headerRow = _exchangeServerController.Value.SingleRow(bmp, myFont, out var maxColumnWidths, rowIndex++,
                headersSw.ToArray());

            var rowsData = new List<Row>();
            foreach (var app in result.Data)
            {
                // Every text cell is passed through RemoveInvalidXmlChars because the workbook is
                // XML, and characters XML cannot hold would break the file. The device count is
                // formatted with the invariant culture so digits don't vary by server locale.
                var rowSw = new List<string>
                            {
                                RemoveInvalidXmlChars(app.Name ?? string.Empty),
                                RemoveInvalidXmlChars(app.Version ?? string.Empty),
                                RemoveInvalidXmlChars(app.Vendor ?? string.Empty),
                                app.DeviceCount.ToString(CultureInfo.InvariantCulture)
                            };

                if (orgItemId.HasValue)
                {
                    if (app.DevicesNames == null || !app.DevicesNames.Any())
                    {
                        rowSw.Add(string.Empty);
                    }
                    else
                    {
                        rowSw.Add(string.Join(", ",
                                app.DevicesNames.Select(deviceName => RemoveInvalidXmlChars(deviceName ?? string.Empty))));
                    }

                }

                var appRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(
                    bmp, myFont, out var newColumnWidths, rowIndex++,
                    rowSw.ToArray());

                // Column widths grow to the largest value seen so far across the header and every
                // row.
                _exchangeServerController.Value.MergeColumnInfo(maxColumnWidths, newColumnWidths);

                rowsData.Add(appRow);
            }

            return _exchangeServerController.Value.GenerateExcelReportGeneral(
                "AllApplications.xlsx",
                headerRow,
                rowsData.ToArray(),
                maxColumnWidths,
                null,
                null);
        }

        public async Task<byte[]> ExportApplicationDevices(int? orgItemId, int applicationId)
        {
            // The export reuses the paged query with a single page holding everything. Like that
            // query, it needs an organisation.
            var result = await GetApplicationDevicesPaged(
                orgItemId: orgItemId,
                applicationId: applicationId,
                pageSize: int.MaxValue,
                pageIndex: 0,
                searchColumn: string.Empty,
                searchInput: string.Empty,
                orderBy: string.Empty);

            if (!result.Data.Any())
                return Array.Empty<byte>();
            var bmp = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
            var myFont = _exchangeServerController.Value.GetSimpleFont();
            var headerSw = new List<string>
                        {
                            "Customer Organization",
                            "Device Name",
                            "Friendly Name",
                            "Operating System",
                            "Status",
                            "App Version",
                            "Current User",
                        };
            uint rowIndex = 1;
            var headerRow = _exchangeServerController.Value.SingleRow(bmp, myFont, out var maxColumnWidths,
                rowIndex++,
                headerSw.ToArray());

            var rows = new List<Row>();

            foreach (var device in result.Data)
            {
                // Friendly name, connect status, app version and current user are read from
                // ApplicationDeviceInfo members that the paged query does not set, so those
                // columns show whatever defaults those members hold.
                var rowSw = new List<string>
                            {
                                RemoveInvalidXmlChars(device.OrganizationId ?? string.Empty),
                                RemoveInvalidXmlChars(device.DeviceName ?? string.Empty),
                                RemoveInvalidXmlChars(device.FriendlyName ?? string.Empty),
                                RemoveInvalidXmlChars(device.OperatingSystem ?? string.Empty),
                                RemoveInvalidXmlChars(device.DeviceConnectStatus.ToString()),
                                RemoveInvalidXmlChars(device.AppVersion ?? string.Empty),
                                RemoveInvalidXmlChars(device.CurrentUser ?? string.Empty),
                            };
                var appRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(bmp, myFont,
                    out var newColumnWidths, rowIndex++,
                    rowSw.ToArray());

                _exchangeServerController.Value.MergeColumnInfo(maxColumnWidths, newColumnWidths);

                rows.Add(appRow);
            }
            return _exchangeServerController.Value.GenerateExcelReportGeneral(
                $"Application_{applicationId}_Devices.xlsx",
                headerRow,
                rows.ToArray(),
                maxColumnWidths,
                null,
                null);
        }

        public async Task SetDeviceApplications(int deviceId, List<DeviceInfo_App> applications)
        {
            // Null or empty name, vendor and version become empty strings so later matching and
            // storage never see null in these fields.
            var apps = applications.Select(a => new DeviceInfo_App
            {
                Name = !string.IsNullOrEmpty(a.Name)
                        ? a.Name : string.Empty,
                Vendor = !string.IsNullOrEmpty(a.Vendor)
                        ? a.Vendor : string.Empty,
                Version = !string.IsNullOrEmpty(a.Version)
                        ? a.Version : string.Empty,
                WinAgentSettingsKey = a.WinAgentSettingsKey
            }).ToArray();
            using var dbContext = _dbContextFactory.Create();
            // The device's applications are loaded with it so that the update and removal steps
            // can compare against the current set.
            var device = dbContext.Device
                            .Where(d => d.ID == deviceId)
                            .Include(d => d.Application)
                            .FirstOrDefault();
            // An unknown device id does nothing and returns normally.
            if (device is not null)
            {
                // The settings-key name-to-id map is cached for four hours across calls. Keys
                // added within that window are not seen until the entry expires. The map is built
                // from this call's context only when the cache is empty.
                var winAgentSettingsKeysLookup = _agentHotPathCache.GetOrCreate("WinAgentSettingsKeysLookup", entry =>
                {
                    entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(4);
                    // ToDictionary throws if two settings keys share a name.
                    return dbContext.WinAgentSettingsKeys.AsNoTracking()
                            .ToDictionary(k => k.Name, k => k.Id);
                });

                // The three steps run in order: shared application records first, then this
                // device's links, then removal of links no longer reported. Each step is wrapped
                // separately so a failure in one does not stop the next, and no error reaches the
                // caller.
                try
                {
                    await UpdateApplications(apps, dbContext, winAgentSettingsKeysLookup);
                }
                catch (Exception)
                {
                }
                try
                {
                    await UpdateDeviceApplications(apps, dbContext, device, winAgentSettingsKeysLookup);
                }
                catch (Exception)
                {
                }
                try
                {
                    await RemoveMissingDeviceApplications(apps, dbContext, device);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
