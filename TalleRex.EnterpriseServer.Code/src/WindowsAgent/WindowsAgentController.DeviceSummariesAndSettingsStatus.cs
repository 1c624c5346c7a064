using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    // DEX band -> byte values from the band up to 3.
    internal static byte[] ExpandBandToBytes(DexBand band)
    {
        var start = (byte)band;
        // A band value b yields the bytes b through 3, so a band of 1 gives [1, 2, 3] and a band
        // of 3 gives [3]. The count 4 - start must not be negative, so the band's value has to
        // stay at 3 or below.
        return Enumerable.Range(start, 4 - start).Select(b => (byte)b).ToArray();
    }

    // Returns the critical-update SLA days for a settings row, using the cloud-update mode that is effective for the
    // device's readiness. Without settings the plain SLA days apply.
    static int? GetCriticalUpdateSlaDays(int slaDays, TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WinAgentSettingsValuesExpandedDecryptedEntity? settings, int cloudUpdateReadiness)
    {
        // With no settings row, the SLA days pass through unchanged and no mode resolution or
        // deferral rules apply.
        if (settings is null) return slaDays;

        var effectiveMode = CloudUpdateModeResolver.GetEffectiveMode(
            (CloudUpdateModeEnum)settings.CloudUpdateMode,
            (CloudUpdateReadiness)cloudUpdateReadiness,
            (CloudUpdateFallbackModeEnum)settings.CloudUpdateFallbackMode);

        return CloudUpdateSlaRules.GetCriticalUpdateSlaDays(
            slaDays,
            effectiveMode,
            settings.QualityUpdatesDeferralPeriodInDays,
            settings.DeadlineForQualityUpdatesInDays,
            settings.DeadlineGracePeriodInDays,
            settings.QualityUpdatesPaused);
    }

    // Lean projection of the scoped devices joined to their settings mapping, carrying only the columns the settings
    // status filter needs.
    static IQueryable<DeviceSettingsStatusRow> SelectSettingsStatusRows(
        EnterpriseServerContext dbContext,
        IQueryable<DeviceFullEntity> devices)
        => devices.Join(dbContext.DeviceSettingsMapping, d => d.ID, dsm => dsm.ID,
            (d, dsm) => new DeviceSettingsStatusRow
            {
                ID = d.ID,
                SettingId = dsm.SettingId,
                LastHeartbeat = d.LastHeartbeat,
                LowestDiskFreeSpace = d.LowestDiskFreeSpace,
                IsOperationSystemMeetSla = d.IsOperationSystemMeetSla,
                CriticalUpdatesEarliestDate = d.CriticalUpdatesEarliestDate,
                HasFailedUpdates = d.HasFailedUpdates,
                HasWuHealthError = d.HasWuHealthError,
                HasOptionalUpdate = d.HasOptionalUpdate,
                RebootPending = d.RebootPending,
                CloudUpdateReadiness = d.CloudUpdateReadiness
            });

    static Dictionary<int, WinAgentSettingsValuesExpandedDecryptedEntity?> LoadSettingsStatusProfiles(
        EnterpriseServerContext dbContext,
        IEnumerable<int> settingIds)
    {
        // Duplicate ids are dropped first so the Contains list sent to the database stays short.
        // The resulting profile ids are unique, so ToDictionary will not throw on repeats.
        var ids = settingIds.Distinct().ToList();

        return dbContext.OpenCryptoKey(() =>
            dbContext.WinAgentSettingsValuesExpandedDecrypted
                .Where(x => ids.Contains(x.SettingId))
                .AsEnumerable()
                .ToDictionary(x => x.SettingId, x => (WinAgentSettingsValuesExpandedDecryptedEntity?)x));
    }

    internal static bool MatchesSettingsStatus(
        DeviceFilterStatus status,
        DeviceSettingsStatusRow d,
        WinAgentSettingsValuesExpandedDecryptedEntity s,
        DateTime onlineDate,
        DateTime now)
    {
        // A null orphan period counts as zero days, so the orphan cutoff becomes now. Every
        // earlier heartbeat then counts as Offline, and no device can match Online.
        var orphanedDate = now.AddDays(-s.NumberOfDaysBeforeOrphaned ?? 0);
        var criticalUpdateSlaDays = GetCriticalUpdateSlaDays(
            s.SLAForNumberOfDays ?? 0,
            s,
            d.CloudUpdateReadiness);
        // A null CheckOSVersion counts as off, so a device whose OS misses the SLA is only flagged
        // when the setting is explicitly true.
        var osBelowSla = (s.CheckOSVersion ?? false) && !d.IsOperationSystemMeetSla;

        var criticalLate = CloudUpdateSlaRules.IsCriticalUpdateLate(d.CriticalUpdatesEarliestDate, criticalUpdateSlaDays, now);
        // Being late on a critical update, a failed update or a WU health error each count as
        // pending on their own. This flag keeps the update-error and optional-update buckets
        // apart.
        var updatesPending = criticalLate || d.HasFailedUpdates || d.HasWuHealthError;

        return status switch
        {
            DeviceFilterStatus.OnlineDevices =>
                d.LastHeartbeat >= onlineDate && d.LastHeartbeat >= orphanedDate,

            DeviceFilterStatus.OfflineDevices =>
                d.LastHeartbeat < orphanedDate,

            DeviceFilterStatus.ConnectedStatus =>
                d.LowestDiskFreeSpace is { } lowestFreeSpace
                    && s.LowSpaceAlert is { } lowSpaceLimit
                    && lowestFreeSpace < lowSpaceLimit,

            // Excludes the below-supported-OS bucket so the two do not overlap for the same device.
            DeviceFilterStatus.ForOsVersionWithUpdateError =>
                !osBelowSla && updatesPending,

            DeviceFilterStatus.UnhealthyOsBelowSupported =>
                osBelowSla,

            // A critical update that is known but not yet late surfaces here, in the optional-update bucket.
            DeviceFilterStatus.ForOsVersionWithUpdateRequiredOrAvailable =>
                !updatesPending && !osBelowSla &&
                (d.HasOptionalUpdate == true || (d.CriticalUpdatesEarliestDate is not null && !criticalLate)),

            _ => false,
        };
    }

    public bool CheckDevicesAccess(int orgItemId)
    {
        // The task is disposed on every exit path, including the early false return and the catch.
        using var task = _taskManager.StartTask("DEVICES_GRID", "CHECK_DEVICES_ACCESS", orgItemId);

        try
        {
            // An id of zero or below returns false without any access check.
            if (orgItemId > 0)
            {
                _taskManager.Write($"Checking devices access for Organization: {orgItemId}");
                // A denied CheckAccess surfaces as an exception. It is logged below and reported
                // as false rather than thrown to the caller.
                _securityContext.CheckAccess(orgItemId);
                _taskManager.Write("Ok...");
                return true;
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return false;
    }

    // Fills each DeviceInfo's intended and effective cloud-update mode from its setting's win-agent settings values.
    // The mode columns are encrypted, so they are read inside OpenCryptoKey. Devices without a setting row keep null.
    static void FillCloudUpdateModes(
        EnterpriseServerContext dbContext,
        DeviceInfo[] devices,
        IReadOnlyDictionary<int, int> settingIdByDevice)
    {
        if (devices.Length == 0)
            return;

        // Several devices can share one setting, so each settings row is decrypted once and looked
        // up per device.
        var settingIds = settingIdByDevice.Values.Distinct().ToList();
        var modesBySetting = dbContext.OpenCryptoKey(() => dbContext.WinAgentSettingsValuesExpandedDecrypted
            .Where(x => settingIds.Contains(x.SettingId))
            .AsEnumerable()
            .ToDictionary(x => x.SettingId, x => (x.CloudUpdateMode, x.CloudUpdateFallbackMode)));

        foreach (var device in devices)
        {
            // A device with no mapping, or whose setting row is absent, keeps null modes instead
            // of getting a default.
            if (settingIdByDevice.TryGetValue(device.ID, out var settingId) &&
                modesBySetting.TryGetValue(settingId, out var modes))
            {
                // 'Intended' is the operator's stored mode; 'Effective' also resolves the readiness-driven fallback.
                device.IntendedCloudUpdateMode = (CloudUpdateModeEnum)modes.CloudUpdateMode;
                device.EffectiveCloudUpdateMode = CloudUpdateModeResolver.GetEffectiveMode(
                    (CloudUpdateModeEnum)modes.CloudUpdateMode,
                    device.CloudUpdateReadiness,
                    (CloudUpdateFallbackModeEnum)modes.CloudUpdateFallbackMode);
            }
        }
    }

    public DeviceSummariesPaged GetDeviceSummariesByFilter(DevicesFilterPaged filter)
    {
        // Force the Info blob on so the summary map is complete, and cap the page size before querying.
        filter.WithInfo = true;
        // The clamp has to run before the query so the limit actually bounds the rows read.
        ClampAiDevicePageSize(filter);

        var devicesPaged = GetDevicesPagedByFilter(filter);
        var onlineDate = GetDeviceOnlineDate();
        // A null Items list maps to an empty page, while the total Count is still passed through.
        var items = (devicesPaged.Items ?? Array.Empty<DeviceInfo>())
            .Select(d => MapToDeviceSummary(d, onlineDate))
            .ToArray();

        return new DeviceSummariesPaged { Items = items, Count = devicesPaged.Count };
    }

    // Reads the DeviceInfoBase columns, plus the agent's Info JSON blob for os/hardware/storage/patch detail.
    // Pure: no DB, no side effects.
    static DeviceSummary MapToDeviceSummary(DeviceInfo d, DateTime onlineDate)
    {
        var summary = new DeviceSummary
        {
            Id = d.ID,
            Guid = d.Guid,
            Name = d.Name,
            FriendlyName = d.FriendlyName,
            OrgItemId = d.ItemID,
            OrganizationName = d.OrganizationName,
            OrganizationLocationName = d.OrganizationLocationName,
            AssignedUser = d.GetCurrentUserDisplayText(),
            DeviceType = d.DeviceType.ToString(),
            LastHeartbeat = d.LastHeartbeat,
            Online = d.LastHeartbeat >= onlineDate,
            IsMdmEnrolled = d.IsJoinedToIntune,
            IntuneCompliantStatus = d.IntuneCompliantStatus.ToString(),
            MeetsSla = d.IsOperationSystemMeetSla,
        };

        AgentInfo agent = null;

        if (!string.IsNullOrEmpty(d.Info))
        {
            try
            {
                // Only JsonException is caught. A malformed blob yields a summary with the
                // column-based fields only.
                agent = JsonConvert.DeserializeObject<AgentInfo>(d.Info);
            }
            catch (JsonException)
            {
                agent = null;
            }
        }

        if (agent is null)
        {
            return summary;
        }

        var system = agent.SystemInfo?.System;
        var os     = agent.SystemInfo?.OS;
        var tpm    = agent.SystemInfo?.Tpm;

        summary.OsCaption             = os?.Caption;
        summary.OsBuild               = os?.BuildNumber;
        summary.FeatureVersion        = os?.DisplayVersion;
        summary.Windows11Compatibility = system?.Windows11Compatibility;
        summary.AzureAdJoined         = system?.AzureAdJoined ?? false;
        summary.TotalPhysicalMemoryGb = system?.TotalPhysicalMemoryGB;

        if (tpm is not null)
        {
            summary.TpmPresent = tpm.TpmPresent;
            // Prefer the full version over the short form.
            summary.TpmVersion = !string.IsNullOrEmpty(tpm.ManufacturerVersionFull20) ? tpm.ManufacturerVersionFull20 : tpm.ManufacturerVersion;
        }

        var lowestFree = agent.GetLowestDiskFreeSpace();
        // int.MaxValue is the sentinel for "no disk reported", and it becomes null instead of a
        // huge free-space figure.
        summary.LowestFreeDiskGb = (lowestFree == int.MaxValue) ? null : lowestFree;
        summary.PendingReboot    = agent.HasPendingReboot();

        // WU error outranks a merely-missing update; a device with neither is healthy.
        if (agent.HasWuHealthError())
            summary.UpdateStatus = "WuError";
        else if (agent.HasOptionalUpdate() == true || agent.HasFailedUpdates())
            summary.UpdateStatus = "Missing";
        else
            summary.UpdateStatus = "Ok";

        summary.AgentVersion = agent.GetAgentVersion();
        return summary;
    }

    // Bulk by-ids read. A device outside the caller's tenant is skipped (the caller simply receives fewer items).
    // Ids are deduplicated in first-seen order and capped; the unscoped GetDevice is deliberate - org scoping
    // happens explicitly below via CheckDeviceOrganizationAccess.
    public DeviceSummary[] GetDeviceSummariesByIds(int[] deviceIds)
    {
        if (deviceIds is null || deviceIds.Length == 0)
            return Array.Empty<DeviceSummary>();

        var onlineDate = GetDeviceOnlineDate();
        var results = new List<DeviceSummary>(deviceIds.Length);

        // Distinct keeps first-seen order, so [5, 3, 5] is read as 5 then 3. The cap applies after
        // deduplication.
        foreach (var deviceId in deviceIds.Distinct().Take(MaxBulkDeviceIds))
        {
            try
            {
                var device = GetDevice(deviceId, withInfo: true);

                if (device is null)
                    continue;

                // This throws when the device's organization is outside the caller's scope. The
                // catch below then omits that device.
                _securityContext.CheckDeviceOrganizationAccess(device.ItemID);
                results.Add(MapToDeviceSummary(device, onlineDate));
            }
            catch
            {
                // Tenant-isolation denial (or transient lookup error) for this one id: omit it, keep the rest.
            }
        }

        return results.ToArray();
    }

    // Filtered, paged device listing projected to the requested fields. The Info blob is fetched only when the
    // request asks for an info.* field or a summary field derived from it (or for all fields).
    public DeviceProjectionsPaged GetDeviceProjectionsByFilter(DevicesFilterPaged filter, string[]? fields)
    {
        // Requesting no fields means requesting all fields, and that includes Info-derived ones,
        // so the blob must be loaded.
        var withInfo = fields is null || fields.Length == 0
            || fields.Any(f => !string.IsNullOrEmpty(f) && (f.StartsWith("info.", StringComparison.OrdinalIgnoreCase) || InfoDerivedSummaryFields.Contains(f)));

        filter.WithInfo = withInfo;

        ClampAiDevicePageSize(filter);

        var devicesPaged = GetDevicesPagedByFilter(filter);
        var onlineDate = GetDeviceOnlineDate();

        var projected = (devicesPaged.Items ?? Array.Empty<DeviceInfo>())
            .Select(d => ProjectDevice(d, fields, onlineDate))
            .ToArray();

        return new DeviceProjectionsPaged { Items = projected, Count = devicesPaged.Count };
    }

    // Summary projection for one device: every DeviceSummary key when no fields are requested; otherwise the
    // requested keys, each case-insensitively resolved. Blank and repeated fields are skipped; unknown fields map to null.
    static Dictionary<string, object?> ProjectDevice(DeviceInfo d, string[]? fields, DateTime onlineDate)
    {
        // Summary keys are the property names JObject.FromObject produces for DeviceSummary. The
        // requested fields are matched against those names.
        var summaryObj = JObject.FromObject(MapToDeviceSummary(d, onlineDate));

        if (fields is null || fields.Length == 0)
            return summaryObj.Properties().ToDictionary(p => p.Name, p => TokenToValue(p.Value), StringComparer.OrdinalIgnoreCase);

        var projected = new Dictionary<string, object?>(fields.Length, StringComparer.OrdinalIgnoreCase);
        JObject infoObj = null;
        var infoParsed = false;

        foreach (var field in fields)
        {
            // The dictionary ignores case, so "Name" and "name" resolve once, and the first
            // spelling becomes the returned key.
            if (string.IsNullOrWhiteSpace(field) || projected.ContainsKey(field))
                continue;

            if (field.StartsWith("info.", StringComparison.OrdinalIgnoreCase))
            {
                // The blob is parsed at most once per device, however many info.* fields are asked
                // for. A failed parse is remembered as null too.
                if (!infoParsed)
                {
                    infoObj = TryParseInfoBlob(d.Info);
                    infoParsed = true;
                }

                // The prefix is removed and the rest is used as a JSON path, so
                // "info.SystemInfo.OS.Caption" looks up "SystemInfo.OS.Caption". A missing path
                // gives null.
                var token = infoObj?.SelectToken(field.Substring("info.".Length));
                projected[field] = TokenToValue(token);
            }
            else
            {
                var prop = summaryObj.Properties().FirstOrDefault(p => string.Equals(p.Name, field, StringComparison.OrdinalIgnoreCase));
                projected[field] = prop is null ? null : TokenToValue(prop.Value);
            }
        }

        return projected;
    }

    // Catalog labels serviced for an OS caption on the given day. The most specific catalog OsName contained in the
    // caption picks this OS's rows; the serviced ones are ordered by major version. Empty for an unmatched OS.
    static string[] ServicedUpgradeTargets(List<OsFamilyOption> catalog, string osCaption, DateTime todayUtc)
    {
        // The caption is lowercased once so that every catalog name is compared case-insensitively
        // against it.
        var lowerCaption = osCaption.ToLowerInvariant();
        var edition = OsServicingPolicy.ClassifyEdition(osCaption);

        var osName = catalog.Select(f => f.OsName)
            .Where(name => !string.IsNullOrEmpty(name) && lowerCaption.Contains(name.ToLowerInvariant()))
            .OrderByDescending(name => name.Length)
            .FirstOrDefault();

        if (osName is null)
            return Array.Empty<string>();

        // Rows are then selected by exact, case-sensitive equality with the chosen name. Only rows
        // spelled the same way as that name are included.
        return catalog
            .Where(f => f.OsName == osName && OsServicingPolicy.IsFamilyServicedOn(f.Servicing, edition, todayUtc))
            .OrderBy(f => f.Major)
            .Select(f => f.Label)
            .ToArray();
    }

    // Value of a JSON token for a projection; absent tokens and JSON null become .NET null.
    static object? TokenToValue(JToken token)
        => token is null || token.Type == JTokenType.Null ? null : token.ToObject<object>();

    // The agent's Info blob, or null when missing/corrupt. Mirrors MapToDeviceSummary's defensive parse: this value
    // travels from the device, so it must never throw into a list request.
    static JObject TryParseInfoBlob(string info)
    {
        // A null or empty blob is treated like a corrupt one and gives null without attempting a
        // parse.
        if (string.IsNullOrEmpty(info))
            return null;

        try
        {
            return JObject.Parse(info);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
