using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    // IWindowsAgentController members for TalleRex.EnterpriseServer's esWindowsAgentController and the scheduler tasks, and the
    // helpers several parts call.
    public partial class WindowsAgentController
    {
        // The settings-catalog rows of the given ids, by id (.IntuneSettingValueEdits's template edits check and rebuild settings with them).
        private async Task<Dictionary<int, IntuneSettingsCatalogEntity>> LoadCatalog(IEnumerable<int> ids)
        {
            var idList = ids.Distinct().ToList();
            await using var dbContext = _dbContextFactory.Create();
            return await dbContext.IntuneSettingsCatalog.AsNoTracking()
                .Where(c => idList.Contains(c.Id))
                .ToDictionaryAsync(c => c.Id);
        }

        // .IntuneSettingValueEdits reads its entities through DataContext: a context of the controller's factory.
        private EnterpriseServerContext DataContext => _dataContext ??= _dbContextFactory.Create();
        private EnterpriseServerContext _dataContext;

        // .IntuneSettingValueEdits loads a long id list in pages (so no single Contains query grows too large) through this helper.
        private static class DataAccessHelperCommon
        {
            public static async Task<List<T>> GetEntitiesInBatchsAsync<T>(IEnumerable<int> ids, Func<List<int>, Task<List<T>>> loadPage, int pageSize)
            {
                var result = new List<T>();
                foreach (var page in ids.Distinct().Chunk(pageSize))
                    result.AddRange(await loadPage(page.ToList()));
                return result;
            }
        }

        // .DevicesByAccountAndAccessChecks's GetMyDevices projects the account's devices with this and filters them by ItemId.
        private static global::System.Linq.Expressions.Expression<Func<DeviceEntity, DeviceInfoExt>> MapDeviceInfoExt(int accountId)
        {
            return x => new DeviceInfoExt
            {
                ID = x.ID,
                Guid = x.Guid,
                ItemID = x.ItemID == null ? 0 : x.ItemID.Value,
                Name = x.Name,
                FriendlyName = x.FriendlyName,
                LastHeartbeat = x.LastHeartbeat,
                Deleted = x.Deleted,
                IsRemoteAd = x.IsRemoteAd,
                IoTName = x.IoTName,
                OrganizationLocationId = x.OrganizationLocationId,
                DeviceType = (DeviceType)x.DeviceType,
                SettingId = x.SettingId,
                AssetId = x.AssetId,
                IntuneCompliantStatus = (IntuneCompliantStatus)x.IntuneCompliantStatus,
                IpGeolocationDataId = x.IpGeolocationDataId,
                DisableIpBasedLocation = x.DisableIpBasedLocation,
                AzureAdMigrationStatus = (AzureAdMigrationStatus)x.AzureAdMigrationStatus,
                PrimaryUserPrincipalName = x.PrimaryUserPrincipalName,
                CloudUpdateReadiness = (CloudUpdateReadiness)x.CloudUpdateReadiness,
                CloudUpdateReadinessReasons = (CloudUpdateReadinessReasons)x.CloudUpdateReadinessReasons,
                IntuneLastSyncUtc = x.IntuneLastSyncUtc,
            };
        }

        // A DeviceInfo with the organization item under the name .DevicesByAccountAndAccessChecks's access filter reads.
        private sealed class DeviceInfoExt : DeviceInfo
        {
            [Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
            public int ItemId => ItemID;
        }

        // .DeviceLite refuses a registration on an item that is no organization with this: an access refusal like
        // SecurityContext's (UnauthorizedAccessException), so callers treat it the same.
        private sealed class ForbiddenAccessException : UnauthorizedAccessException
        {
            public ForbiddenAccessException(string message) : base(message) { }
        }

        // .DeviceStatsAndTelemetryAggregation's DEX summary statistics: the mean of the samples, 0 without any.
        private static double Average(List<double> values) => values == null || values.Count == 0 ? 0 : values.Average();

        // The percentile of the samples by linear interpolation between the closest ranks; 0 without any.
        private static double Percentile(List<double> values, double percentile)
        {
            if (values == null || values.Count == 0) return 0;
            var sorted = values.OrderBy(v => v).ToArray();
            var rank = Math.Clamp(percentile, 0d, 100d) / 100d * (sorted.Length - 1);
            var lower = (int)Math.Floor(rank);
            var upper = (int)Math.Ceiling(rank);
            return sorted[lower] + (sorted[upper] - sorted[lower]) * (rank - lower);
        }

        // 100 less the load above comfortable levels (CPU over 50 %, memory over
        // 70 %, paging over 50 %, a disk queue over 1) and the critical (10), high (5) and medium (2) events, each
        // part capped, never below 0. The summary reads 80 and up as Good, 50 and up as Fair.
        private static int ComputeDexScore(double avgCpu, double avgMem, double avgPage, double avgDisk, int criticalEvents, int highEvents, int mediumEvents)
        {
            double penalty = Math.Min(25d, Math.Max(0d, avgCpu - 50d) * 0.5d)
                + Math.Min(15d, Math.Max(0d, avgMem - 70d) * 0.5d)
                + Math.Min(10d, Math.Max(0d, avgPage - 50d) * 0.2d)
                + Math.Min(10d, Math.Max(0d, avgDisk - 1d) * 5d)
                + Math.Min(40d, criticalEvents * 10d + highEvents * 5d + mediumEvents * 2d);
            return (int)Math.Round(Math.Clamp(100d - penalty, 0d, 100d));
        }

        // .DeviceAppGroups reads an app group's risk level as an int and falls back to Unknown (0, the unset value).
        private static class DeviceAppRiskLevel
        {
            public const int Unknown = 0;
        }

        // .DevicesReports's missing-updates report rows: a row for each device and update category that has missing updates,
        // in the old layer's order of the categories.
        private List<MissingUpdateDevice> GetMissingUpdatesDevices(DeviceInfo[] devices, TalleRex.Providers.Base.HostedSolution.Organization[] organizations)
        {
            var rows = new List<MissingUpdateDevice>();
            foreach (var device in devices)
            {
                try
                {
                    var organization = organizations.FirstOrDefault(o => o.Id == device.ItemID);
                    if (organization == null || string.IsNullOrEmpty(device.Info))
                        continue;

                    var deviceInfo = JsonHelper.DeserializeExcludingNulls(device.Info);
                    if (deviceInfo == null || !deviceInfo.HasValues || !deviceInfo["SystemInfo"].HasValues || !deviceInfo["SystemInfo"]["Updates"].HasValues)
                        continue;

                    var updates = Newtonsoft.Json.JsonConvert.DeserializeObject<TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.DeviceInfo_Updates>(deviceInfo["SystemInfo"]["Updates"].ToString());
                    var categories = new (string Type, List<TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.DeviceInfo_Update> Updates)[]
                    {
                        ("CriticalUpdates", updates.CriticalUpdates), ("DefinitionUpdates", updates.DefinitionUpdates),
                        ("Drivers", updates.Drivers), ("FeaturePacks", updates.FeaturePacks),
                        ("SecurityUpdates", updates.SecurityUpdates), ("ServicePacks", updates.ServicePacks),
                        ("Tools", updates.Tools), ("UpdateRollups", updates.UpdateRollups), ("Updates", updates.Updates),
                    };
                    foreach (var category in categories.Where(c => c.Updates != null && c.Updates.Any()))
                    {
                        rows.Add(new MissingUpdateDevice
                        {
                            OrganizationName = organization.Name,
                            UpdateType = category.Type,
                            Count = category.Updates.Count,
                            DeviceName = device.Name,
                            MissingUpdateInfos = category.Updates.Select(u => new MissingUpdateInfo { Description = u.Description, Title = u.Title }).ToList()
                        });
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Device ID = {device.ID} Org ID = {device.ItemID}");
                }
            }

            return rows;
        }

        // .ComplianceSettingEditsAndApplications's agentless compliance edits: why a compliance setting id cannot be set on the organization's profile
        // (unknown id), or null. The organization is the caller's to edit.
        private string CanApplyComplianceSetting(int settingId, int? orgItemId)
        {
            if (orgItemId is > 0)
                _securityContext.CheckAccess(orgItemId.Value);
            using var dbContext = _dbContextFactory.Create();
            return dbContext.IntuneComplianceSetting.AsNoTracking().Any(s => s.Id == settingId)
                ? null
                : "no such compliance setting id";
        }

        // Whether the edited values differ from the stored settings (.ComplianceSettingEditsAndApplications writes only then).
        private static bool ApplyIfChanged(List<ProfileSettingNotApplied> refused, IEnumerable<IntuneComplianceProfileSettingItem> current, Dictionary<int, string> values)
        {
            return IntuneProfileSettingEdits.Differences(ValuesOf(current), values).Length > 0;
        }

        // .BackupReportNotifications's daily Veeam for Microsoft 365 step: a VeeamO365Reports row for each live object of each
        // live job, dated the report day: when a session last backed it up successfully, how many days ago, and against
        // the device's Veeam last-seen limit (DeviceSettings.DefaultMaxLastSeenDaysCount when unset) whether it is
        // fine (Sucess/Success), too old (LastSeenError/Error) or never seen (NotSeen/NotSeen).
        private void GenerateVeeamO365Report(DateTime date)
        {
            using var dbContext = _dbContextFactory.Create();
            var day = date.Date;
            var objects = (from o in dbContext.VeeamO365Objects
                           where o.DeltedAt == null && !o.IsArchived
                           join j in dbContext.VeeamO365Jobs on o.JobId equals j.Id
                           where j.DeltedAt == null
                           select new { o.Id, o.Type, o.Name, o.VeeamId, j.DeviceId }).ToList();

            foreach (var device in objects.GroupBy(o => o.DeviceId))
            {
                var maxDays = _windowsAgentDataProvider.GetDeviceSettings(device.Key)?.VeeamMaxLastSeenDaysCount ?? DeviceSettings.DefaultMaxLastSeenDaysCount;
                foreach (var obj in device)
                {
                    var lastSeen = (from so in dbContext.VeeamO365JobSessionObjects
                                    where so.ObjectId == obj.Id && so.Status == (int)VeeamO365JobSessionObjectStatus.Success
                                    join session in dbContext.VeeamO365JobSessions on so.SessionId equals session.Id
                                    select session.EndDateUtc ?? session.StartDateUtc).Max();
                    int? days = lastSeen == null ? null : (int)(day - lastSeen.Value.Date).TotalDays;
                    var category = lastSeen == null ? BackupReportObjectCategory.NotSeen
                        : days > maxDays ? BackupReportObjectCategory.LastSeenError
                        : BackupReportObjectCategory.Sucess;
                    var result = category == BackupReportObjectCategory.Sucess ? BackupReportObjectResult.Success
                        : category == BackupReportObjectCategory.NotSeen ? BackupReportObjectResult.NotSeen
                        : BackupReportObjectResult.Error;

                    dbContext.VeeamO365Reports.Add(new VeeamO365ReportsEntity
                    {
                        CreatedAt = day,
                        ObjectType = obj.Type,
                        ObjectName = obj.Name,
                        VeeamObjectId = obj.VeeamId,
                        Category = (int)category,
                        Result = (int)result,
                        MaxLastSeenDaysCount = maxDays,
                        LastSeenDate = lastSeen,
                        LastSeenDaysCount = days,
                        DeviceId = device.Key,
                    });
                }
            }

            dbContext.SaveChanges();
        }

        // The parts call AddDeviceCommand(deviceId, command) and with expiryUtcTime:/isDeleteOnCommandExpired:/
        // commandExpiredDateTimeUtc:; the one written (.DeviceStatusFilterAndCommands) takes allowMulitpleForDevice (it does not read it)
        // and expiryTimeUtc.
        public int AddDeviceCommand(int deviceId, object command, DateTime? expiryUtcTime = null, bool isDeleteOnCommandExpired = false, DateTime? commandExpiredDateTimeUtc = null)
        {
            return AddDeviceCommand(deviceId, command, true, null, expiryUtcTime ?? commandExpiredDateTimeUtc);
        }

        // The devices a DevicesFilter selects (the grids, facets, status counts and dashboards read it): the
        // DeviceFull view narrowed to the filter's organizations (else the caller's scope), deletion state,
        // profile, search text, property filter, status and advanced criteria. Access is checked by the callers
        // (CheckDevicesFilterAccess).
        private IQueryable<DeviceFullEntity> GetDevicesFilteredQuery(EnterpriseServerContext dbContext, DevicesFilter filter)
        {
            IQueryable<DeviceFullEntity> result = dbContext.DeviceFull.AsNoTracking();

            if (filter.OrgItemIds != null && filter.OrgItemIds.Length > 0)
            {
                var orgItemIds = filter.OrgItemIds.Distinct().ToArray();
                result = result.Where(d => d.ItemID != null && orgItemIds.Contains(d.ItemID.Value));
            }
            else if (filter.OrgItemId is > 0)
            {
                result = result.Where(d => d.ItemID == filter.OrgItemId.Value);
            }
            else
            {
                var scope = GetFleetWideOrgItemIdsScope(dbContext, filter.UserId);
                if (scope != null)
                    result = result.Where(d => d.ItemID != null && scope.Contains(d.ItemID.Value));
            }

            var deleted = filter.Deleted ?? false;
            result = result.Where(d => d.Deleted == deleted);

            if (filter.SettingId is > 0)
                result = result.Where(d => d.SettingId == filter.SettingId.Value);

            if (!string.IsNullOrWhiteSpace(filter.FilterValue))
            {
                var value = filter.FilterValue.Trim();
                switch ((filter.FilterColumn ?? string.Empty).ToLowerInvariant())
                {
                    case "name":
                        result = result.Where(d => d.Name.Contains(value) || (d.FriendlyName != null && d.FriendlyName.Contains(value)));
                        break;
                    case "user":
                    case "username":
                    case "currentuser":
                        result = result.Where(d => (d.CurrentUser != null && d.CurrentUser.Contains(value)) || (d.DeviceUser != null && d.DeviceUser.Contains(value)));
                        break;
                    default:
                        result = result.Where(d => d.Name.Contains(value)
                            || (d.FriendlyName != null && d.FriendlyName.Contains(value))
                            || (d.CurrentUser != null && d.CurrentUser.Contains(value))
                            || (d.DeviceUser != null && d.DeviceUser.Contains(value))
                            || (d.OsCaption != null && d.OsCaption.Contains(value)));
                        break;
                }
            }

            result = ApplyPropertyFilter(result, dbContext, filter.PropertyFilter);
            result = ApplyDeviceFilterStatus(result, filter.FilterStatus);
            result = ApplyAdvancedCriteria(result, filter.Criteria);

            if (filter.FilterNoScore)
                result = result.Where(d => d.DexBand == null);
            else if (filter.FilterBands != null && filter.FilterBands.Length > 0)
            {
                var bands = filter.FilterBands.Select(b => (byte?)(byte)b).ToArray();
                result = result.Where(d => bands.Contains(d.DexBand));
            }
            else if (filter.FilterBand.HasValue)
            {
                var band = (byte?)(byte)filter.FilterBand.Value;
                result = result.Where(d => d.DexBand == band);
            }

            return result;
        }

        // The grid statuses the DeviceFull columns decide. The ones that rest on each device's settings
        // profile (orphan period, low-space limit, latest agent, SLA days) use the view's own flags.
        private static IQueryable<DeviceFullEntity> ApplyDeviceFilterStatus(IQueryable<DeviceFullEntity> result, DeviceFilterStatus status)
        {
            var onlineDate = GetDeviceOnlineDate();
            switch (status)
            {
                case DeviceFilterStatus.OnlineDevices: return result.Where(d => d.LastHeartbeat >= onlineDate);
                case DeviceFilterStatus.OfflineDevices: return result.Where(d => d.LastHeartbeat < onlineDate);
                case DeviceFilterStatus.OrphanedDevices: return result.Where(d => d.ItemID == null || d.LastHeartbeat == DateTime.MinValue);
                case DeviceFilterStatus.LowDriveSpace: return result.Where(d => d.LowestDiskFreeSpace != null && d.LowestDiskFreeSpace < LowDriveSpaceStatusGb);
                case DeviceFilterStatus.FirewallNotOptimal: return result.Where(d => !d.IsFirewallOptimal);
                case DeviceFilterStatus.AntiVirusNotOptimal: return result.Where(d => !d.IsAntivirusOptimal);
                case DeviceFilterStatus.MissingUpdates: return result.Where(d => d.CriticalUpdatesEarliestDate != null || d.HasOptionalUpdate == true || d.HasFailedUpdates);
                case DeviceFilterStatus.WorkStation: return result.Where(d => d.DeviceType == (int)DeviceType.Workstation);
                case DeviceFilterStatus.Server: return result.Where(d => d.DeviceType == (int)DeviceType.Server);
                case DeviceFilterStatus.NotConnectedToAzure: return result.Where(d => !d.AzureAdJoined);
                case DeviceFilterStatus.NotLoggedInWithAzure: return result.Where(d => d.PrimaryUserObjectId == null);
                case DeviceFilterStatus.NotJoinedToIntune: return result.Where(d => d.IntuneCompliantStatus == (int)IntuneCompliantStatus.NotAvailable);
                case DeviceFilterStatus.NotMeetingSla: return result.Where(d => !d.IsOperationSystemMeetSla);
                case DeviceFilterStatus.EndOfServicing: return result.Where(d => !d.IsOperationSystemMeetSla);
                case DeviceFilterStatus.PendingReboot: return result.Where(d => d.RebootPending);
                case DeviceFilterStatus.Wifi: return result.Where(d => d.ConnectionType == (byte)TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.NetworkAdapterConnectionTypeEnum.Wifi);
                case DeviceFilterStatus.Wired: return result.Where(d => d.ConnectionType == (byte)TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.NetworkAdapterConnectionTypeEnum.Wired);
                case DeviceFilterStatus.AgentsNotUpToDate:
                default: return result;
            }
        }

        // The low-space limit for a grid without a profile: the default the agent settings use, in GB.
        private const int LowDriveSpaceStatusGb = 10;

        public DevicesPaged GetDevicesPagedByFilter(DevicesFilterPaged filter)
        {
            CheckDevicesFilterAccess(filter);
            using var dbContext = _dbContextFactory.Create();

            var query = GetDevicesFilteredQuery(dbContext, filter);
            var count = query.Count();

            var orderBy = (filter.OrderBy ?? string.Empty).Trim();
            var desc = orderBy.EndsWith(" desc", StringComparison.OrdinalIgnoreCase);
            var column = orderBy.Split(' ')[0].ToLowerInvariant();
            var ordered = column switch
            {
                "lastheartbeat" => desc ? query.OrderByDescending(d => d.LastHeartbeat) : query.OrderBy(d => d.LastHeartbeat),
                "friendlyname" => desc ? query.OrderByDescending(d => d.FriendlyName) : query.OrderBy(d => d.FriendlyName),
                "currentuser" or "username" => desc ? query.OrderByDescending(d => d.CurrentUser) : query.OrderBy(d => d.CurrentUser),
                "oscaption" => desc ? query.OrderByDescending(d => d.OsCaption) : query.OrderBy(d => d.OsCaption),
                "agentversion" => desc ? query.OrderByDescending(d => d.AgentVersion) : query.OrderBy(d => d.AgentVersion),
                "devicetype" => desc ? query.OrderByDescending(d => d.DeviceType) : query.OrderBy(d => d.DeviceType),
                _ => desc ? query.OrderByDescending(d => d.Name) : query.OrderBy(d => d.Name),
            };
            query = ordered.ThenBy(d => d.ID);

            if (filter.PageSize > 0)
                query = query.Skip(Math.Max(filter.PageIndex, 0) * filter.PageSize).Take(filter.PageSize);

            var rows = (from d in query
                        join l in dbContext.OrganizationLocations on d.OrganizationLocationId equals l.Id into locations
                        from l in locations.DefaultIfEmpty()
                        select new { d, LocationName = l != null ? l.LocationName : null })
                .ToList();

            var organizationNames = rows.Where(r => r.d.ItemID != null).Select(r => r.d.ItemID.Value).Distinct()
                .ToDictionary(id => id, id => _organizationController.Value.GetOrganization(id)?.Name);
            var items = rows.Select(r => ToDeviceInfo(r.d,
                r.d.ItemID != null && organizationNames.TryGetValue(r.d.ItemID.Value, out var name) ? name : null,
                r.LocationName)).ToArray();
            if (filter.WithInfo)
            {
                foreach (var item in items)
                    item.Info = GetDevice(item.ID, true)?.Info;
            }

            return new DevicesPaged { Count = count, Items = items };
        }

        private static DeviceInfo ToDeviceInfo(DeviceFullEntity d, string organizationName, string locationName)
        {
            return new DeviceInfo
            {
                ID = d.ID,
                Guid = d.Guid,
                ItemID = d.ItemID ?? 0,
                Name = d.Name,
                FriendlyName = d.FriendlyName,
                LastHeartbeat = d.LastHeartbeat,
                Deleted = d.Deleted,
                IsRemoteAd = d.IsRemoteAd,
                Settings = d.Settings,
                IoTName = d.IoTName,
                OrganizationLocationId = d.OrganizationLocationId,
                DeviceType = (DeviceType)d.DeviceType,
                SettingId = d.SettingId,
                AssetId = d.AssetId,
                IntuneCompliantStatus = (IntuneCompliantStatus)d.IntuneCompliantStatus,
                IpGeolocationDataId = d.IpGeolocationDataId,
                UpdateInProcess = d.UpdateInProcess,
                DisableIpBasedLocation = d.DisableIpBasedLocation,
                ExcludeFromIntuneCompliance = d.ExcludeFromIntuneCompliance,
                ExclusionReason = d.ExclusionReason,
                ExclusionReasonUpdatedBy = d.ExclusionReasonUpdatedBy,
                ExclusionReasonUpdatedOn = d.ExclusionReasonUpdatedOn,
                AzureAdMigrationStatus = (AzureAdMigrationStatus)d.AzureAdMigrationStatus,
                AzureAdMigrationStatusDescription = d.AzureAdMigrationStatusDescription,
                PrimaryUserPrincipalName = d.PrimaryUserPrincipalName,
                CloudUpdateReadiness = (CloudUpdateReadiness)d.CloudUpdateReadiness,
                CloudUpdateReadinessReasons = (CloudUpdateReadinessReasons)d.CloudUpdateReadinessReasons,
                CloudUpdateReadinessEvaluatedUtc = d.CloudUpdateReadinessEvaluatedUtc,
                IntuneLastSyncUtc = d.IntuneLastSyncUtc,
                OrganizationName = organizationName,
                OrganizationLocationName = locationName,
                UserName = d.CurrentUser,
                DeviceUser = d.DeviceUser,
                CloudUpdateTransitionStatus = (CloudUpdateTransitionStatus?)d.CloudUpdateTransitionStatus,
                CloudUpdateTransitionError = d.CloudUpdateTransitionError,
            };
        }

        // The Windows Update dashboard's rows: the filtered devices' OS and last update, one page (the dashboard
        // part fills the statuses). PageSize int.MaxValue (or 0) reads every device.
        public DeviceUpdateDiagnosticsResult GetDeviceUpdateDiagnostics(DevicesFilterPaged filter)
        {
            CheckDevicesFilterAccess(filter);
            using var dbContext = _dbContextFactory.Create();

            var query = GetDevicesFilteredQuery(dbContext, filter);
            var count = query.Count();

            var orderBy = (filter.OrderBy ?? string.Empty).Trim();
            var desc = orderBy.EndsWith(" desc", StringComparison.OrdinalIgnoreCase);
            var ordered = orderBy.Split(' ')[0].ToLowerInvariant() switch
            {
                "lastheartbeat" => desc ? query.OrderByDescending(d => d.LastHeartbeat) : query.OrderBy(d => d.LastHeartbeat),
                "oscaption" => desc ? query.OrderByDescending(d => d.OsCaption) : query.OrderBy(d => d.OsCaption),
                "osbuildnumber" => desc ? query.OrderByDescending(d => d.OsBuildNumber) : query.OrderBy(d => d.OsBuildNumber),
                "dateoflastwindowsupdate" => desc ? query.OrderByDescending(d => d.DateOfLastWindowsUpdate) : query.OrderBy(d => d.DateOfLastWindowsUpdate),
                _ => desc ? query.OrderByDescending(d => d.Name) : query.OrderBy(d => d.Name),
            };
            query = ordered.ThenBy(d => d.ID);
            if (filter.PageSize > 0 && filter.PageSize < int.MaxValue)
                query = query.Skip(Math.Max(filter.PageIndex, 0) * filter.PageSize).Take(filter.PageSize);

            var onlineDate = GetDeviceOnlineDate();
            var rows = query.Select(d => new DeviceUpdateDiagnostic
            {
                DeviceId = d.ID,
                Guid = d.Guid,
                Name = d.FriendlyName ?? d.Name,
                OrgItemId = d.ItemID,
                LastHeartbeat = d.LastHeartbeat,
                Online = d.LastHeartbeat >= onlineDate,
                OsCaption = d.OsCaption,
                OsBuildNumber = d.OsBuildNumber,
                DateOfLastWindowsUpdate = d.DateOfLastWindowsUpdate,
            }).ToList();

            var organizationNames = rows.Where(r => r.OrgItemId != null).Select(r => r.OrgItemId.Value).Distinct()
                .ToDictionary(id => id, id => _organizationController.Value.GetOrganization(id)?.Name);
            foreach (var row in rows)
                row.OrganizationName = row.OrgItemId != null && organizationNames.TryGetValue(row.OrgItemId.Value, out var name) ? name : null;

            return new DeviceUpdateDiagnosticsResult { Count = count, Items = rows };
        }

        // The number of devices the filter selects for each grid status (All counts them all).
        public Dictionary<DeviceFilterStatus, int> GetDeviceGridStatusFilters(DevicesFilter filter)
        {
            CheckDevicesFilterAccess(filter);
            using var dbContext = _dbContextFactory.Create();

            var result = new Dictionary<DeviceFilterStatus, int>();
            foreach (var status in Enum.GetValues<DeviceFilterStatus>())
            {
                var statusFilter = filter.Clone();
                statusFilter.FilterStatus = status;
                result[status] = GetDevicesFilteredQuery(dbContext, statusFilter).Count();
            }

            return result;
        }

        // The organization locations the filtered devices are assigned to, each once, by name.
        public OrganizationLocation[] GetDevicesOrgLocations(DevicesFilter filter)
        {
            CheckDevicesFilterAccess(filter);
            using var dbContext = _dbContextFactory.Create();

            var locationIds = GetDevicesFilteredQuery(dbContext, filter)
                .Where(d => d.OrganizationLocationId != null)
                .Select(d => d.OrganizationLocationId.Value)
                .Distinct();

            return dbContext.OrganizationLocations.AsNoTracking()
                .Where(l => locationIds.Contains(l.Id))
                .OrderBy(l => l.LocationName)
                .AsEnumerable()
                .Select(l => new OrganizationLocation
                {
                    Id = l.Id,
                    ItemId = l.ItemId,
                    LocationName = l.LocationName,
                    LocationId = l.LocationId,
                    ManagerAccountId = l.ManagerAccountId,
                    ExcludeFromManagerRequirement = l.ExcludeFromManagerRequirement,
                    UpdateAddressOfAllAssociatedLocationUsers = l.UpdateAddressOfAllAssociatedLocationUsers,
                    AzureObjectId = l.AzureObjectId,
                    LocationCode = l.LocationCode
                })
                .ToArray();
        }

        // The DEX summary of each device of the page (at most MaxDexFleetDevices), as GetDeviceDexSummary makes it.
        public DeviceDexSummary[] GetDeviceDexSummariesByFilter(DevicesFilterPaged filter, DateTime dateStart, DateTime dateEnd)
        {
            if (filter.PageSize <= 0 || filter.PageSize > MaxDexFleetDevices)
                filter.PageSize = MaxDexFleetDevices;
            filter.WithInfo = false;

            var devices = GetDevicesPagedByFilter(filter).Items ?? Array.Empty<DeviceInfo>();
            return devices
                .Select(d => GetDeviceDexSummary(d.ID, dateStart, dateEnd))
                .Where(s => s != null)
                .ToArray();
        }

        // The device's DEX events of the period, at or above minSeverity, counted by category (default),
        // severity, source, application or day.
        public DexEventCounts GetDeviceDexEventCounts(int deviceId, DateTime dateStart, DateTime dateEnd, string groupBy, int? minSeverity)
        {
            var events = GetDeviceDexEvents(deviceId, dateStart, dateEnd, null, null, null, 0, int.MaxValue)?.Data ?? Array.Empty<DeviceDexEvent>();
            if (minSeverity.HasValue)
                events = events.Where(e => (int)e.Severity >= minSeverity.Value).ToArray();

            Func<DeviceDexEvent, string> key = (groupBy ?? string.Empty).ToLowerInvariant() switch
            {
                "severity" => e => e.Severity.ToString(),
                "source" => e => e.Source.ToString(),
                "application" => e => e.ApplicationName,
                "day" => e => e.OccurredAt.ToString("yyyy-MM-dd"),
                _ => e => e.Category,
            };

            return new DexEventCounts
            {
                DeviceId = deviceId,
                From = dateStart,
                To = dateEnd,
                GroupBy = string.IsNullOrEmpty(groupBy) ? "category" : groupBy,
                Total = events.Length,
                Groups = events
                    .GroupBy(e => key(e) ?? string.Empty)
                    .Select(g => new DexCategoryCount { Category = g.Key, Count = g.Count() })
                    .OrderByDescending(g => g.Count).ThenBy(g => g.Category)
                    .ToArray()
            };
        }

        // Each organization's devices as id and name (all the actor's organizations when none are named), as
        // OrganizationController.GetAllOrgUsers does for users.
        public OrgEntities[] GetAllOrgDevices(int[] orgItemIds)
        {
            var organizations = orgItemIds != null && orgItemIds.Length > 0
                ? orgItemIds.Distinct().Select(id => _organizationController.Value.GetOrganization(id)).Where(o => o != null)
                : _organizationController.Value.GetAllOrganizationsForActor(_securityContext.User.UserId);

            using var dbContext = _dbContextFactory.Create();
            return organizations.Select(org => new OrgEntities
            {
                OrgItemId = org.Id,
                OrgItemName = org.Name,
                Entities = dbContext.Device.AsNoTracking()
                    .Where(d => d.ItemID == org.Id && !d.Deleted)
                    .OrderBy(d => d.Name)
                    .Select(d => new IntKeyValue { Key = d.ID, Value = d.FriendlyName ?? d.Name })
                    .ToArray()
            }).ToArray();
        }

        // .SoftwareReportsAndWinAgentSettings holds it as GetOrganizationMissingUpdatesInfos (the old layer's GetOrganizationMissingUpdatesInfoReport does the same).
        public List<OrganizationMissingUpdatesInfo> GetOrganizationMissingUpdatesInfoReport(DevicesWithOrg devicesWithOrg)
        {
            return GetOrganizationMissingUpdatesInfos(devicesWithOrg.Devices, devicesWithOrg.Organizations);
        }

        // Each organization's devices take the
        // compliance of the Intune managed device of the same name; without Microsoft 365 all are not available.
        public void UpdateIntuneCompliantStatuses()
        {
            _taskManager.Write("UpdateIntuneCompliantStatuses - started...");
            foreach (var itemId in _windowsAgentDataProvider.GetDeviceItemIds())
            {
                try
                {
                    _taskManager.Write($"Starting UpdateIntuneCompliantStatuses for ItemId={itemId}");

                    TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD.ManagedDeviceInfo[] aadDevices;
                    try
                    {
                        aadDevices = _microsoftOnlineServicesController.Value.GetManagedDevices(itemId);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Write(ex.Message);
                        aadDevices = null;
                    }

                    if (aadDevices == null)
                    {
                        _taskManager.Write($"MOS is not configured for itemId={itemId}");
                        _windowsAgentDataProvider.SetIntuneCompliantStatusByItemId(itemId, IntuneCompliantStatus.NotAvailable);
                        continue;
                    }

                    _taskManager.Write($"AAD Devices count: {aadDevices.Length}");
                    var devicesPaged = GetDevicesPaged(itemId, null, null, null, 0, int.MaxValue, false, withInfo: false);
                    _taskManager.Write($"Org Devices count: {devicesPaged?.Items?.Length}");

                    foreach (var device in devicesPaged?.Items ?? Array.Empty<DeviceInfo>())
                    {
                        var aadDevice = aadDevices.FirstOrDefault(o => o.DisplayName == device.Name);
                        var status = aadDevice?.IsCompliant == null
                            ? IntuneCompliantStatus.NotAvailable
                            : aadDevice.IsCompliant.Value ? IntuneCompliantStatus.Compliant : IntuneCompliantStatus.NotCompliant;
                        if (status != device.IntuneCompliantStatus)
                        {
                            _taskManager.Write($"DeviceId= {device.ID}, IntuneCompliantStatus = {status}");
                            _windowsAgentDataProvider.SetIntuneCompliantStatus(device.ID, status);
                        }
                    }
                }
                catch (Exception e)
                {
                    _taskManager.WriteWarning(e.ToString());
                }
                _taskManager.Write($"End UpdateIntuneCompliantStatuses for ItemId={itemId}");
            }
            _taskManager.Write("UpdateIntuneCompliantStatuses - finished...");
        }

        // The organization's Intune deployment settings without the userless key itself (the view is what the
        // portal and the AI API read).
        public WindowsAgentIntuneDeploySettingsView GetWindowsAgentIntuneDeploySettings(int orgItemId)
        {
            _securityContext.CheckAccess(orgItemId);
            var settings = _organizationController.Value.GetWindowsAgentIntuneDeploySettings(orgItemId) ?? new WindowsAgentIntuneDeploySettings();
            return new WindowsAgentIntuneDeploySettingsView
            {
                UserlessDomain = settings.UserlessDomain,
                UserlessCreatedUtc = settings.UserlessCreatedUtc,
                UserlessExpirationUtc = settings.UserlessExpirationUtc,
                IsUserlessExpired = settings.IsUserlessExpired,
                AssignRequiredAllDevices = settings.AssignRequiredAllDevices,
                AssignRequiredAllUsers = settings.AssignRequiredAllUsers,
                LinkToEsp = settings.LinkToEsp
            };
        }

        // Stores the assignment choices of the view; the userless key stays as it is (the view does not carry it).
        public void SetWindowsAgentIntuneDeploySettings(int orgItemId, WindowsAgentIntuneDeploySettingsView settings)
        {
            _securityContext.CheckAccess(orgItemId);
            var stored = _organizationController.Value.GetWindowsAgentIntuneDeploySettings(orgItemId) ?? new WindowsAgentIntuneDeploySettings();
            stored.AssignRequiredAllDevices = settings.AssignRequiredAllDevices;
            stored.AssignRequiredAllUsers = settings.AssignRequiredAllUsers;
            stored.LinkToEsp = settings.LinkToEsp;
            _organizationController.Value.SetWindowsAgentIntuneDeploySettings(orgItemId, stored);
        }

        // Brings a deleted device back into its organization's lists.
        public void RecoverDeletedDevice(int id)
        {
            using var dbContext = _dbContextFactory.Create();
            var device = dbContext.Device.First(d => d.ID == id);
            if (device.ItemID.HasValue)
                _securityContext.CheckAccess(device.ItemID.Value);
            else
                _securityContext.CheckAccessFleetWide();

            device.Deleted = false;
            dbContext.SaveChanges();
        }

        // True when the source tenant no longer holds the device's Entra ID record (what CleanupSourceTenantDevice removes).
        public async Task<bool> IsSourceTenantDeviceDeleted(Guid deviceGuid, int? orgItemId = null)
        {
            await using var dbContext = _dbContextFactory.Create();
            var query = dbContext.Device.Where(x => x.Guid == deviceGuid);
            if (orgItemId is > 0)
                query = query.Where(x => x.ItemID == orgItemId.Value);

            var device = await query.OrderByDescending(x => x.LastHeartbeat).FirstOrDefaultAsync()
                ?? throw new InvalidOperationException($"Device not found for Guid {deviceGuid}");
            _securityContext.CheckAccess(device.ItemID ?? 0);

            var azureAdId = (await dbContext.DeviceInfo.FirstOrDefaultAsync(x => x.Id == device.ID))?.AzureAdId;
            if (azureAdId == null)
                return true;

            return !await _microsoftOnlineServicesController.Value.IsAzureAdDeviceExists(device.ItemID ?? 0, azureAdId.Value.ToString());
        }

        // The organization's Entra join provisioning package; in migration mode,
        // the destination organization's.
        public async Task<byte[]> GenerateJoinAadPackage(Guid deviceGuid, int? orgItemId = null)
        {
            await using var dbContext = _dbContextFactory.Create();
            var query = dbContext.Device.Where(x => x.Guid == deviceGuid && !x.Deleted);
            if (orgItemId is > 0)
                query = query.Where(x => x.ItemID == orgItemId.Value);

            var itemId = await query.OrderByDescending(x => x.LastHeartbeat).Select(x => x.ItemID).FirstOrDefaultAsync()
                ?? throw new InvalidOperationException($"Device not found for Guid {deviceGuid}");
            _securityContext.CheckAccess(itemId);

            var settings = _organizationController.Value.GetOrganizationGeneralSettings(itemId);
            var targetItemId = settings?.OrgMigrationModeEnabled == true && settings.OrgMigrationModeDestinationOrgItemId is > 0
                ? settings.OrgMigrationModeDestinationOrgItemId.Value
                : itemId;

            return await _microsoftOnlineServicesController.Value.GenerateJoinAadProvisioningPackage(targetItemId);
        }

        // The device's migration status set to Enabled by the current user.
        public async Task<bool> EnableAzureAdMigration(int deviceId)
        {
            return await SetDeviceAzureAdMigrationEnabled(deviceId, AzureAdMigrationStatus.Enabled);
        }

        public async Task<bool> DisableAzureAdMigration(int deviceId)
        {
            return await SetDeviceAzureAdMigrationEnabled(deviceId, AzureAdMigrationStatus.Disabled);
        }

        private async Task<bool> SetDeviceAzureAdMigrationEnabled(int deviceId, AzureAdMigrationStatus status)
        {
            _securityContext.CheckDeviceAccess(deviceId);
            Guid deviceGuid;
            int? itemId;
            await using (var dbContext = _dbContextFactory.Create())
            {
                var device = await dbContext.Device.Where(x => x.ID == deviceId).Select(x => new { x.Guid, x.ItemID }).FirstAsync();
                deviceGuid = device.Guid;
                itemId = device.ItemID;
            }

            await SetAzureAdMigrationStatus(deviceGuid, status, $"By {_securityContext.User?.Identity?.Name}", itemId);
            return true;
        }

        // The organization's migration mode (OrganizationGeneralSettings.OrgMigrationModeEnabled).
        public Task<bool> IsOrgAzureAdMigrationEnabled(int orgItemId)
        {
            _securityContext.CheckAccess(orgItemId);
            var settings = _organizationController.Value.GetOrganizationGeneralSettings(orgItemId);
            return Task.FromResult(settings?.OrgMigrationModeEnabled ?? false);
        }

        // The job sessions that handled the report row's object on its device, newest first, one page, with their logs.
        public PagedData<VeeamO365ReportObjectSessionRow> GetVeeamO365ReportObjectSessions(int pageIndex, int pageSize, int reportId)
        {
            using var dbContext = _dbContextFactory.Create();
            var report = dbContext.VeeamO365Reports.AsNoTracking().First(r => r.Id == reportId);
            _securityContext.CheckDeviceAccess(report.DeviceId);

            var query = from o in dbContext.VeeamO365JobSessionObjects
                        join s in dbContext.VeeamO365JobSessions on o.SessionId equals s.Id
                        join j in dbContext.VeeamO365Jobs on s.JobId equals j.Id
                        where j.DeviceId == report.DeviceId && o.VeeamObjectId == report.VeeamObjectId
                        orderby s.StartDateUtc descending, s.Id descending
                        select new { s.Id, s.StartDateUtc, s.EndDateUtc, JobName = j.Name, SessionStatus = s.Status, ObjectStatus = o.Status };

            var total = query.Count();
            var rows = (pageSize > 0 ? query.Skip(Math.Max(pageIndex, 0) * pageSize).Take(pageSize) : query).ToList();
            var sessionIds = rows.Select(r => r.Id).ToArray();
            var logs = dbContext.VeeamO365JobSessionLogs.AsNoTracking()
                .Where(l => sessionIds.Contains(l.SessionId))
                .ToList()
                .GroupBy(l => l.SessionId)
                .ToDictionary(g => g.Key, g => g.OrderBy(l => l.StartDateUtc)
                    .Select(l => new VeeamO365JobSessionLog { VeeamId = l.VeeamId, StartDateUtc = l.StartDateUtc, EndDateUtc = l.EndDateUtc, Title = l.Title })
                    .ToList());

            return new PagedData<VeeamO365ReportObjectSessionRow>
            {
                Total = total,
                Data = rows.Select(r => new VeeamO365ReportObjectSessionRow
                {
                    SessionId = r.Id,
                    StartDate = r.StartDateUtc,
                    EndDate = r.EndDateUtc,
                    JobName = r.JobName,
                    SessionStatus = (VeeamO365JobSessionStatus)r.SessionStatus,
                    ObjectStatus = (VeeamO365JobSessionObjectStatus)r.ObjectStatus,
                    Logs = logs.TryGetValue(r.Id, out var l) ? l : new List<VeeamO365JobSessionLog>()
                }).ToArray()
            };
        }
    }
}
