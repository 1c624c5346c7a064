/*
 * Builds one page of Windows Update diagnostics for the active devices the caller may see.
 * Optional filters are layered onto a deferred query, the total is counted before paging, and one
 * page ordered by device ID is loaded with its agent info decrypted. Location names and SLA
 * setting rows for that page are then fetched in two batched lookups keyed on the page's device
 * and setting IDs. Each row is sorted into a bucket and enriched from the agent info JSON, and a
 * location re-check trims only the returned page.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO.Compression;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<CounterReply<DeviceUpdateDiagnostic>> GetDeviceUpdateDiagnosticAsync(int enterpriseServerUserId, bool scopeAccess, int? organizationId, int? itemId,
            int offset, int limit, string? deviceStatus, string? deviceName, string? osCaption, string? locationName)
        {
            CounterReply<DeviceUpdateDiagnostic> result = new CounterReply<DeviceUpdateDiagnostic>();

            // Base filter: WinAgent active devices, filtered by organization and hierarchical scope
            IQueryable<DeviceFullEntity> baseFilter = this.dbContext.DeviceFull.Where(d => d.Active == true && d.OrItemID == null
                && this.dbContext.IsDeviceAvailable(d.ID, enterpriseServerUserId, scopeAccess, organizationId, itemId));

            IQueryable<DeviceFullEntity> filtered = baseFilter;
            if (deviceStatus != null)
            {
                // Parsing ignores case, and a string that matches no DeviceStatus member throws
                // instead of being ignored.
                DeviceStatus status = Enum.Parse<DeviceStatus>(deviceStatus, true);
                if (status == DeviceStatus.Attention)
                {
                    // A device needs attention if any one of these flags is set.
                    filtered = filtered.Where(d => d.HasFailedUpdates == true || d.CriticalUpdatesEarliestDate != null || d.HasWuHealthError == true || d.HasOptionalUpdate == true);
                }
                else
                {
                    // Any status other than Attention keeps only devices whose last heartbeat
                    // falls within the last AppConsts.Minutes5 minutes.
                    filtered = filtered.Where(d => d.LastHeartbeat >= DateTime.UtcNow.AddMinutes(-AppConsts.Minutes5));
                }
            }

            if (deviceName != null)
                filtered = filtered.Where(d => d.Name!.Contains(deviceName));
            if (osCaption != null)
                filtered = filtered.Where(d => d.OsCaption!.Contains(osCaption) || d.OsBuildNumber!.Contains(osCaption));
            if (locationName != null)
                filtered = filtered.Where(d => d.OrganizationLocationId != null
                    && this.dbContext.OrganizationLocations.Any(l => l.ID == d.OrganizationLocationId && l.LocationName!.Contains(locationName)));

            // Ordering by ID before Skip/Take keeps the pages from overlapping. The query stays
            // deferred until it is materialised below. SettingId is 0 when the device has no
            // settings value.
            var paged = filtered.OrderBy(d => d.ID)
                .Skip(offset)
                .Take(limit)
                .Select(d => new
                {
                    d,
                    SettingId = this.dbContext.DeviceSettingsValues.Where(x => x.DeviceId == d.ID).Select(x => x.SettingId).FirstOrDefault() ?? 0,
                    OrgName = d.OrganizationName,
                    d.Info,
                    d.PackageID
                });

            // The count runs on the filtered query, not the paged one, so it is the total across
            // every page.
            result.Count = filtered.Count();

            // ToList runs the paged query once, and every later step works on this in-memory page.
            var pagedRows = paged.Select(x => new
            {
                x.d.ID,
                x.d.Guid,
                x.d.Name,
                x.d.LastHeartbeat,
                x.d.OsCaption,
                x.d.OsBuildNumber,
                x.d.IsOperationSystemMeetSla,
                x.d.CriticalUpdatesEarliestDate,
                x.d.HasFailedUpdates,
                x.d.HasWuHealthError,
                x.d.HasOptionalUpdate,
                x.d.RebootPending,
                x.d.DateOfLastWindowsUpdate,
                x.d.CloudUpdateReadiness,
                x.d.ScreenConnectId,
                ItemID = x.d.ItemID ?? 0,
                PackageID = x.PackageID ?? 0,
                x.SettingId,
                x.OrgName,
                Info = EnterpriseServerContext.CYNEDEXDecryptBigString(x.Info)
            }).ToList();

            var deviceIds = pagedRows.Select(r => r.ID).ToList();

            // Step 2: compute LocationName and SettingId
            var locationNamesByDeviceId = this.dbContext.Device.Where(d => deviceIds.Contains(d.ID) && d.OrganizationLocationId != null)
                .Join(this.dbContext.OrganizationLocations, d => d.OrganizationLocationId, l => l.ID, (d, l) => new { d.ID, l.LocationName }).ToDictionary(x => x.ID, x => x.LocationName);

            var settingIds = pagedRows.Select(r => r.SettingId).Distinct().ToList();
            // Settings are looked up once per distinct SettingId. Rows with SettingId 0 usually
            // find no entry and fall back to the defaults below.
            var settings = this.dbContext.WinAgentSettingsValuesExpandedDecrypted.Where(s => settingIds.Contains(s.SettingId)).ToDictionary(s => s.SettingId);

            foreach (var r in pagedRows)
            {
                settings.TryGetValue(r.SettingId, out var settingRow);
                // Without a settings row, the SLA is 30 days and the OS version check is off.
                int slaDays = settingRow?.SLAForNumberOfDays ?? 30;
                bool checkOsVersion = settingRow?.CheckOSVersion ?? false;

                // The effective SLA days depend on the setting row and the device's cloud update
                // readiness, and they decide whether the earliest critical update counts as late.
                int? effectiveSlaDays = GetCriticalUpdateSlaDays(slaDays, settingRow, r.CloudUpdateReadiness);
                bool isOsBreach = checkOsVersion && !r.IsOperationSystemMeetSla;
                bool isOverdue = TalleRex.EnterpriseServer.Base.WindowsAgent.Base.CloudUpdateSlaRules.IsCriticalUpdateLate(r.CriticalUpdatesEarliestDate, effectiveSlaDays, now);
                bool isAttention = isOverdue || r.HasFailedUpdates || r.HasWuHealthError;
                bool fitsIntoNumericBucket = r.CriticalUpdatesEarliestDate != null && !isOverdue;
                // Closed needs a clean device with either an optional update or a critical update
                // that is not yet late. Example: no failures, no health error, a critical update
                // due but within SLA, OS fine → Closed. A device with nothing pending and no
                // optional update stays in Progress.
                bool isClosed = !isAttention && !isOsBreach &&
                    ((r.HasOptionalUpdate == true) || fitsIntoNumericBucket);

                // Bucket precedence is Breach, then Attention, then Closed, then Progress. For
                // example, an OS breach on a device with failed updates still reports Breach.
                var item = new DeviceUpdateDiagnostic
                {
                    DeviceId = r.ID,
                    Guid = r.Guid,
                    Name = r.Name,
                    OrganizationName = r.OrgName,
                    OrgItemId = r.ItemID,
                    PackageId = r.PackageID,
                    ScreenConnectId = r.ScreenConnectId,
                    ScreenConnectIntegration = settingRow?.ScreenConnectIntegration ?? false,
                    LastHeartbeat = r.LastHeartbeat,
                    Online = r.LastHeartbeat >= onlineDate,
                    Bucket = isOsBreach ? DeviceFeatureBucket.Breach : (isAttention ? DeviceFeatureBucket.Attention : (isClosed ? DeviceFeatureBucket.Closed : DeviceFeatureBucket.Progress)),
                    OverdueByDays = isOverdue && r.CriticalUpdatesEarliestDate != null ? (int?)(now - r.CriticalUpdatesEarliestDate.Value).TotalDays : null,
                    SlaForNumberOfDays = slaDays,
                    OsCaption = r.OsCaption,
                    OsBuildNumber = r.OsBuildNumber,
                    OsMeetsSla = r.IsOperationSystemMeetSla,
                    RebootPending = r.RebootPending,
                    CriticalUpdatesEarliestDate = r.CriticalUpdatesEarliestDate,
                    DateOfLastWindowsUpdate = r.DateOfLastWindowsUpdate
                };
                // Reasons are appended in a fixed order: Overdue, Failing, Health.
                if (isOverdue) item.SlaBreachReasons.Add("Overdue");
                if (r.HasFailedUpdates) item.SlaBreachReasons.Add("Failing");
                if (r.HasWuHealthError) item.SlaBreachReasons.Add("Health");
                if (isOsBreach && !string.IsNullOrEmpty(r.OsCaption))
                    item.OsRequiredServicedVersions.AddRange(ServicedUpgradeTargets(osFamilies, r.OsCaption, todayUtc));

                AgentInfo? ai = null;
                // Empty Info is read as "{}", which gives an empty AgentInfo. Malformed JSON is
                // swallowed and leaves ai null, so the item keeps only its database fields.
                try { ai = JsonConvert.DeserializeObject<AgentInfo>(string.IsNullOrEmpty(r.Info) ? "{}" : r.Info); } catch { }
                DeviceInfo_Updates? u = ai?.SystemInfo?.Updates;
                if (u != null)
                {
                    // Each update category is counted separately. Only the plain Updates list
                    // passes true as the last argument.
                    AddCountingUpdates(item, u.CriticalUpdates, "CriticalUpdates", now, false);
                    AddCountingUpdates(item, u.SecurityUpdates, "SecurityUpdates", now, false);
                    AddCountingUpdates(item, u.ServicePacks, "ServicePacks", now, false);
                    AddCountingUpdates(item, u.UpdateRollups, "UpdateRollups", now, false);
                    AddCountingUpdates(item, u.Updates, "Updates", now, true);
                    if (u.FailedUpdates != null)
                    {
                        foreach (var fu in u.FailedUpdates)
                        {
                            item.FailedUpdates.Add(new DeviceFailedUpdateItem { Title = fu.Title });
                        }
                    }
                    // These counts sit apart from the counted updates. OptionalUpdates counts only
                    // the entries in Updates that are flagged IsOptional.
                    item.ExcludedOptional = new DeviceExcludedOptionalCounts
                    {
                        Drivers = u.Drivers?.Count ?? 0,
                        Definitions = u.DefinitionUpdates?.Count ?? 0,
                        Tools = u.Tools?.Count ?? 0,
                        FeaturePacks = u.FeaturePacks?.Count ?? 0,
                        OptionalUpdates = u.Updates?.Count(u => u.IsOptional) ?? 0
                    };
                }
                DeviceInfo_WindowsUpdateHealth? wh = ai?.SystemInfo?.WindowsUpdateHealth;
                if (wh != null)
                {
                    item.WuHealth = new DeviceWuHealthInfo 
                    { 
                        Status = wh.Status, 
                        LastError = wh.LastError, 
                        RebootPendingForUpdates = wh.RebootPendingForUpdates
                    };
                }
                DeviceInfo_WindowsUpdateSettings? ws = ai?.SystemInfo?.WindowsUpdateSettings;
                if (ws != null)
                {
                    item.WuSchedule = new DeviceWuSchedule
                    {
                        AutoUpdateEnabled = ws.AutoUpdateEnabled,
                        AutoUpdateOptions = ws.AutoUpdateOptions?.ToString(),
                        ScheduledInstallDay = ws.ScheduledInstallDay?.ToString(),
                        ScheduledInstallTime = ws.ScheduledInstallTime,
                        SetActiveHours = ws.SetActiveHours,
                        ActiveHoursStart = ws.ActiveHoursStart,
                        ActiveHoursEnd = ws.ActiveHoursEnd
                    };
                }

                // Any device missing from the lookup gets a null location.
                item.LocationName = locationNamesByDeviceId.TryGetValue(r.ID, out var deviceLocationName) ? deviceLocationName : null;
                result.Items.Add(item);
            }

            // Post-filter by locationName (applied after DeviceId resolution)
            if (locationName != null && result.Items != null)
            {
                // The query above already applies the location filter before paging, so Count
                // stays the total across all pages; this only re-checks the current page.
                var filteredItems = result.Items.Where(item => item.LocationName != null && item.LocationName.Contains(locationName)).ToList();
                // Items with no location are dropped here, and Count is not reduced, so it can
                // exceed the number of items returned.
                result.Items = filteredItems;
            }

            return result;
        }
    }
}
