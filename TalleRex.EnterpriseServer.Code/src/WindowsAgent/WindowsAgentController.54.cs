/*
 * Builds the data behind the Windows agent admin pages: a compatibility dashboard, paged update
 * diagnostics, device user lists, a settings status list and filter option lists, plus the lookup
 * of an agent installer file in a folder. Each public method calls
 * WindowsAgentCompatibilityService.EnsureInitialized and opens its own EnterpriseServerContext. It
 * also narrows the device set with DeviceAdminAccessPredicate unless the session's access level
 * has the All flag. Devices are left-joined to their profile links, and LoadProfilesDecrypted
 * fetches the decrypted profiles once into a dictionary keyed by SettingId, so update mode checks
 * run in memory. Paging comes from DevicesFilterPaged through ApplySortAndPage, and the settings
 * status list checks each row with MatchesSettingsStatus before paging.
 */
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity.Predicates;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ConnectWiseProxy;
using ConnectWiseProxy.Api.ResourcePath;
using ConnectWiseProxy.Api.ResourcePath.AppendableSegments;
using ConnectWiseProxy.ApiModel.AgreementApi;
using ConnectWiseProxy.ApiModel.Company.CompanyApi;
using ConnectWiseProxy.ApiModel.Finance;
using ConnectWiseProxy.OData.Queryable;
using ConnectWiseProxy.Paginal;
using Newtonsoft.Json;
using Microsoft.Data.SqlClient;
using Microsoft.Azure.Amqp;
using System.Net.Http;
using System.Threading.Channels;
using System.Runtime.CompilerServices;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    public CompatibilityDashboardResult GetCompatibilityDashboard(WindowsAgentAdminSession session, DateTime onlineDate)
    {
        WindowsAgentCompatibilityService.EnsureInitialized();

        using (var dbContext = new EnterpriseServerContext())
        {
            var result = new CompatibilityDashboardResult();

            var todayUtc = DateTime.UtcNow.Date;

            // Only active devices are counted. The access predicate is added on top unless the
            // session's access level carries the All flag, so a restricted admin gets totals for
            // their own devices only.
            var filtered = dbContext.Device.Where(d => d.Active);

            if (!session.WindowsAgentAccess.AccessLevel.HasFlag(DataAccessLevel.All))
            {
                filtered = filtered.Where(new DeviceAdminAccessPredicate(session.WindowsAgentAccess));
            }

            // Both counts run as separate database queries on the same filtered set.
            result.TotalCount = filtered.Count();
            result.OnlineCount = filtered.Count(d => d.LastOnline >= onlineDate);

            // Groups in the database by OS name, version and bitness, and counts total and online
            // devices per group in one query. ToList brings the grouped rows into memory.
            var osRows = filtered
                .GroupBy(d => new { d.Os, d.OsVersion, d.OsBits })
                .Select(g => new
                {
                    OsFamily = g.Key.Os,
                    OsVersion = g.Key.OsVersion,
                    OsBits = g.Key.OsBits,
                    Count = g.Count(),
                    OnlineCount = g.Count(d => d.LastOnline >= onlineDate)
                })
                .ToList();

            // Regroups the rows by the same key, so each key already has one row and the sums
            // equal its counts. Sorting puts the most online first, then the most in total, with
            // OS family, version and bits as tie breakers. Example: an OS with 40 online of 50
            // comes before one with 30 online of 90.
            result.Os = osRows
                .GroupBy(x => new { x.OsFamily, x.OsVersion, x.OsBits })
                .Select(g =>
                {
                    return new CompatibilityDistribution
                    {
                        OsFamily = g.Key.OsFamily,
                        OsVersion = g.Key.OsVersion,
                        OsBits = g.Key.OsBits,
                        Count = g.Sum(x => x.Count),
                        OnlineCount = g.Sum(x => x.OnlineCount)
                    };
                })
                .Distinct()
                .OrderByDescending(x => x.OnlineCount)
                .ThenByDescending(x => x.Count)
                .ThenBy(x => x.OsFamily)
                .ThenBy(x => x.OsVersion)
                .ThenBy(x => x.OsBits)
                .ToList();

            // One entry per agent version string, null or empty versions included as their own
            // group, counted and sorted like the OS list.
            result.AgentVersions = filtered
                .GroupBy(d => new { d.AgentVersion })
                .Select(g => new CompatibilityDistribution { AgentVersion = g.Key.AgentVersion, Count = g.Count(), OnlineCount = g.Count(d => d.LastOnline >= onlineDate) })
                .OrderByDescending(x => x.OnlineCount)
                .ThenByDescending(x => x.Count)
                .ThenBy(x => x.AgentVersion)
                .ToList();

            // Loads every active device with a non-empty agent version into memory, because
            // Version.TryParse cannot run inside the database query.
            var outdatedAgentDevicesQuery = filtered
                .Where(d => d.Active && !string.IsNullOrEmpty(d.AgentVersion))
                .ToList()
                .Select(d => new
                {
                    d.ID,
                    AgentVersion = d.AgentVersion
                });

            var lastVer = new Version(1, 5, 0, 0);

            var outdatedAgentDevices = outdatedAgentDevicesQuery
                .Where(x => Version.TryParse(x.AgentVersion, out var v) && v < lastVer)
                .ToList();

            var outdatedVersionStats = outdatedAgentDevices
                .GroupBy(x => x.AgentVersion)
                .Select(g => new { AgentVersion = g.Key, Count = g.Count() })
                .OrderByDescending(x => x.Count)
                .ThenBy(x => x.AgentVersion)
                .ToList();

            result.OutdatedVersions = outdatedVersionStats
                .Select(x => new CompatibilityOutdatedDistribution { AgentVersion = x.AgentVersion, Count = x.Count })
                .ToList();

            // Total across all outdated versions, equal to the sum of the per-version counts
            // above.
            result.OutdatedTotalCount = outdatedAgentDevices.Count;

            // A second in-memory load of the same devices, shared by the three age buckets below.
            var notUpdatedAgentDevices2DaysQuery = filtered
                .Where(d => d.Active && !string.IsNullOrEmpty(d.AgentVersion))
                .ToList();

            // Counts outdated agents on devices created more than 2 days before today in UTC. The
            // 7 and 30 day counts use the same test with an earlier cutoff, so each later count is
            // at most the one before it. Example: if today is the 10th, the cutoff is the 8th, so
            // a device created on the 7th counts and one created on the 8th does not.
            result.NotUpdatedAgentCount2Days = notUpdatedAgentDevices2DaysQuery
                .Count(d => Version.TryParse(d.AgentVersion, out var v) && v < lastVer && d.CreatedUtc.Date < todayUtc.AddDays(-2));

            result.NotUpdatedAgentCount7Days = notUpdatedAgentDevices2DaysQuery
                .Count(d => Version.TryParse(d.AgentVersion, out var v) && v < lastVer && d.CreatedUtc.Date < todayUtc.AddDays(-7));

            result.NotUpdatedAgentCount30Days = notUpdatedAgentDevices2DaysQuery
                .Count(d => Version.TryParse(d.AgentVersion, out var v) && v < lastVer && d.CreatedUtc.Date < todayUtc.AddDays(-30));

            // Left join of devices to their profile links. A device with no link yields one row
            // with a null SettingId, and a device with several links yields one row per link, so
            // the settings counts below count rows rather than distinct devices.
            var settingStatsRaw = filtered
                .GroupJoin(
                    dbContext.DeviceToProfileSetting,
                    d => d.ID,
                    pa => pa.DeviceId,
                    (d, pa) => new { d, pa })
                .SelectMany(
                    x => x.pa.DefaultIfEmpty(),
                    (x, pa) => new
                    {
                        x.d.ID,
                        x.d.Active,
                        x.d.LastOnline,
                        SettingId = (int?)(pa == null ? null : pa.ProfileSetting.SettingsId)
                    })
                .ToList();

            // Fetches the decrypted profile of every distinct linked SettingId in one query, keyed
            // by SettingId for lookup per row.
            var profiles = LoadProfilesDecrypted(dbContext, settingStatsRaw.Where(x => x.SettingId.HasValue).Select(x => x.SettingId.Value).Distinct().ToList());

            // Rows whose SettingId is null or not found in the dictionary get a null profile. Only
            // the two update mode values are kept for counting.
            var settingStats = settingStatsRaw
                .Select(x => new
                {
                    x.ID,
                    x.Active,
                    x.LastOnline,
                    Profile = x.SettingId.HasValue && profiles.TryGetValue(x.SettingId.Value, out var p) ? p : null
                })
                .Select(x => new
                {
                    x.Active,
                    x.LastOnline,
                    Profile = x.Profile == null ? null : new { x.Profile.CloudUpdateMode, x.Profile.CloudUpdateFallbackMode }
                })
                .ToList();

            // OnlineCount and NotOnlineCount split the rows at onlineDate, so they add up to
            // Count. NoUpdateCount takes online rows whose profile mode is Off or
            // CloudAndDownload, and NoFallbackCount takes online rows in CloudAndFallback mode
            // whose fallback is CloudAndDownload. The two preview counts look only at the profile
            // modes and also take offline rows. Rows without a profile fall into none of the mode
            // counts.
            result.SettingsStatus = new CompatibilityDistribution()
            {
                Count = settingStats.Count,
                OnlineCount = settingStats.Count(x => x.LastOnline >= onlineDate),
                NotOnlineCount = settingStats.Count(x => x.LastOnline < onlineDate),
                NoUpdateCount = settingStats.Count(x =>
                    x.Active &&
                    x.LastOnline >= onlineDate &&
                    x.Profile != null &&
                    (x.Profile.CloudUpdateMode == (int)CloudUpdateMode.Off || x.Profile.CloudUpdateMode == (int)CloudUpdateMode.CloudAndDownload)),
                NoFallbackCount = settingStats.Count(x =>
                    x.Active &&
                    x.LastOnline >= onlineDate &&
                    x.Profile != null &&
                    x.Profile.CloudUpdateMode == (int)CloudUpdateMode.CloudAndFallback &&
                    x.Profile.CloudUpdateFallbackMode == (int)CloudUpdateMode.CloudAndDownload),
                PreviewCloudUpdate = settingStats.Count(x =>
                    x.Profile != null &&
                    x.Profile.CloudUpdateMode == (int)CloudUpdateMode.CloudAndFallback &&
                    x.Profile.CloudUpdateFallbackMode == (int)CloudUpdateMode.CloudAndFallback),
                PreviewFallback = settingStats.Count(x =>
                    x.Profile != null &&
                    x.Profile.CloudUpdateMode == (int)CloudUpdateMode.CloudAndFallback &&
                    x.Profile.CloudUpdateFallbackMode == (int)CloudUpdateMode.CloudAndFallbackForced)
            };

            return result;
        }
    }

    /// <summary>
    /// Returns one page of devices with their status details, the OS families on that page, and
    /// counts of cloud update modes and fallback modes among online devices on the page. TotalCount
    /// covers every device the session may see, not only the page.
    /// </summary>
    public DeviceUpdateDiagnosticsResult GetDeviceUpdateDiagnostics(WindowsAgentAdminSession session, DevicesFilterPaged filter, DateTime onlineDate)
    {
        WindowsAgentCompatibilityService.EnsureInitialized();

        var result = new DeviceUpdateDiagnosticsResult();

        using (var dbContext = new EnterpriseServerContext())
        {
            var now = DateTime.UtcNow;
            var todayUtc = DateTime.UtcNow.Date;

            var filtered = dbContext.Device.Where(d => d.Active);

            if (!session.WindowsAgentAccess.AccessLevel.HasFlag(DataAccessLevel.All))
            {
                filtered = filtered.Where(new DeviceAdminAccessPredicate(session.WindowsAgentAccess));
            }

            // Descending LastOnline is the starting order; ApplySortAndPage then applies the sort
            // and page taken from the filter.
            var paged = filtered
                .OrderByDescending(d => d.LastOnline)
                .Where(d => d.Active)
                .ApplySortAndPage(filter);

            // DEVICES

            var count = filtered.Count();

            // Counts all visible active devices, independent of the page size or page number.
            result.TotalCount = count;

            // Runs the paged query once; everything below works on this array.
            var pagedData = paged.ToArray();

            // OS family names come from the current page only, so a family that has no device on
            // this page is missing from the list.
            result.OsFamilies = pagedData
                .Select(d => d.Os.GetOsFamily())
                .Distinct()
                .OrderBy(name => name)
                .Select(name => new OsFamilyOption { Name = name })
                .ToList();

            // Because pagedData is an array, this join runs in memory and reads the link rows from
            // the DeviceToProfileSetting set. As in the dashboard, a device without a link gives
            // one row with a null SettingId.
            var settingStatsRaw = pagedData
                .GroupJoin(
                    dbContext.DeviceToProfileSetting,
                    d => d.ID,
                    pa => pa.DeviceId,
                    (d, pa) => new { d, pa })
                .SelectMany(
                    x => x.pa.DefaultIfEmpty(),
                    (x, pa) => new
                    {
                        x.d.ID,
                        x.d.Active,
                        x.d.LastOnline,
                        SettingId = (int?)(pa == null ? null : pa.ProfileSetting.SettingsId)
                    })
                .ToList();

            var profiles = LoadProfilesDecrypted(dbContext, settingStatsRaw.Where(x => x.SettingId.HasValue).Select(x => x.SettingId.Value).Distinct().ToList());

            // Profiles found by SettingId go through UpdateSetting.Normalize, and the two top
            // lists below group on the normalized pair. Rows without a profile keep a null.
            var settingStats = settingStatsRaw
                .Select(x => new
                {
                    x.ID,
                    x.Active,
                    x.LastOnline,
                    Profile = x.SettingId.HasValue && profiles.TryGetValue(x.SettingId.Value, out var p) ? p : null
                })
                .Select(x => new
                {
                    x.Active,
                    x.LastOnline,
                    Profile = x.Profile == null ? null : TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentRestrictionsEnforcement.UpdateSetting.Normalize(x.Profile.CloudUpdateMode, x.Profile.CloudUpdateFallbackMode)
                })
                .ToList();

            // Builds each device's status item and passes label functions that cast stored integer
            // codes to their enums and return title labels.
            result.Devices = pagedData
                .Select(d => d.SelectToDeviceStatusInfo(
                    PowerShellScriptOperation.OperationTypeLabel,
                    Base.WindowsAgent.QueueOptions.GetLabel,
                    (updateType) => ((CloudUpdateMode)updateType).ToTitleLabel(),
                    (agentUpdate) => ((LocalUpdateMode)agentUpdate).ToTitleLabel(),
                    (statusCode) => ((UpdateStateCode)statusCode).ToTitleLabel(),
                    (msiProxyStatus) => ((MsiProxyStatus)msiProxyStatus).ToTitleLabel()))
                .ToList();

            // TOP VERSIONS BY SETTINGS

            result.TopVersionsFallback = settingStats
                .Where(x => x.LastOnline >= onlineDate && x.Active)
                .Where(x => x.Profile != null && (x.Profile.CloudUpdateMode == (int)CloudUpdateMode.CloudAndFallback))
                .Select(x => x.Profile)
                .GroupBy(x => new { x.CloudUpdateFallbackMode })
                .Select(g => new TalleRex.EnterpriseServer.Base.WindowsAgent.SettingLastOnlineDateTO()
                {
                    Count = g.Count(),
                    Mode = g.Key.CloudUpdateFallbackMode.ToTitleLabel(),
                })
                .OrderByDescending(x => x.Count)
                .ThenBy(x => x.Mode)
                .ToList();

            // Counts online devices per normalized cloud update mode, most common first, with ties
            // broken by label. The fallback list above is built the same way, but only from rows
            // whose mode is CloudAndFallback, grouped by fallback mode. Example: three such rows
            // with fallback CloudAndDownload and one with CloudAndFallbackForced give two entries,
            // the one counting 3 first.
            result.TopVersionsUpdate = settingStats
                .Where(x => x.LastOnline >= onlineDate && x.Active)
                .Where(x => x.Profile != null)
                .Select(x => x.Profile)
                .GroupBy(x => new { x.CloudUpdateMode })
                .Select(g => new TalleRex.EnterpriseServer.Base.WindowsAgent.SettingLastOnlineDateTO()
                {
                    Count = g.Count(),
                    Mode = g.Key.CloudUpdateMode.ToTitleLabel(),
                })
                .OrderByDescending(x => x.Count)
                .ThenBy(x => x.Mode)
                .ToList();
        }
        return result;
    }

    /// <summary>
    /// Maps a stored local user to the transfer object. The stored LastLogonUtc becomes
    /// LastNonSystemUserLogonUtc, and the type goes through ToDeviceUserType.
    /// </summary>
    private DeviceLoadedUserInfo ToLoadedUserInfo(DeviceLocalUserEntity u)
    {
        return new DeviceLoadedUserInfo
        {
            DeviceId = u.DeviceId,
            Name = u.Name,
            Type = ToDeviceUserType(u.Type),
            DetectedUtc = u.DetectedUtc,
            LastNonSystemUserLogonUtc = u.LastLogonUtc
        };
    }
    /// <summary>
    /// Returns one page of visible active devices, each with the local users recorded for it.
    /// </summary>
    public DeviceUsersListResult GetDeviceUsersList(WindowsAgentAdminSession session, DevicesFilterPaged filter)
    {
        WindowsAgentCompatibilityService.EnsureInitialized();

        using (var dbContext = new EnterpriseServerContext())
        {
            var filtered = dbContext.Device.Where(d => d.Active);

            if (!session.WindowsAgentAccess.AccessLevel.HasFlag(DataAccessLevel.All))
            {
                filtered = filtered.Where(new DeviceAdminAccessPredicate(session.WindowsAgentAccess));
            }

            var paged = filtered
                .OrderByDescending(d => d.LastOnline)
                .Where(d => d.Active)
                .ApplySortAndPage(filter);

            var pagedData = paged.ToArray();

            var deviceIds = pagedData.Select(d => d.ID).Distinct().ToList();

            // An empty page returns at once with an empty list, so no user query runs.
            if (!deviceIds.Any())
            {
                return new DeviceUsersListResult { Items = new List<DeviceLoadedUsersInfo>() };
            }

            // Contains on the id list turns into a single IN query covering the page's devices.
            var users = dbContext.DeviceLocalUser
                .Where(u => deviceIds.Contains(u.DeviceId))
                .ToArray();

            // Groups users by device so each page entry finds its users with one dictionary
            // lookup.
            var userByDeviceId = users
                .GroupBy(u => u.DeviceId)
                .ToDictionary(g => g.Key, g => g.Select(ToLoadedUserInfo).ToArray());

            // Keeps the page order. A device with no recorded users gets an empty array rather
            // than null.
            var items = pagedData.Select(d =>
            {
                userByDeviceId.TryGetValue(d.ID, out var usersArr);

                return new DeviceLoadedUsersInfo()
                {
                    DeviceId = d.ID,
                    DeviceName = d.Name,
                    Users = usersArr ?? Array.Empty<Base.WindowsAgent.DeviceLoadedUserInfo>()
                };
            }).ToList();

            return new DeviceUsersListResult
            {
                Items = items
            };
        }
    }

    /// <summary>
    /// Loads the decrypted profile rows whose SettingId is in the list, keyed by SettingId. An
    /// empty list gives an empty dictionary, and ids without a row are simply absent, so callers
    /// use TryGetValue. Two rows with the same SettingId make ToDictionary throw ArgumentException.
    /// </summary>
    private static Dictionary<int, WinAgentSettingsValuesExpandedDecryptedEntity> LoadProfilesDecrypted(EnterpriseServerContext dbContext, List<int> settingIds)
    {
        return dbContext.WinAgentSettingsValuesExpandedDecrypted
            .Where(s => settingIds.Contains(s.SettingId))
            .ToDictionary(s => s.SettingId);
    }

    /// <summary>
    /// Returns a page of device setting rows, each with a status string, a profile label and an
    /// update flag, after in-memory filtering with MatchesSettingsStatus. FilteredTotalCount counts
    /// matching rows, and TotalCount counts all visible active devices.
    /// </summary>
    public DeviceSettingsStatusListResult GetDeviceSettingsStatusList(WindowsAgentAdminSession session, DevicesFilterPaged filter, DateTime onlineDate)
    {
        WindowsAgentCompatibilityService.EnsureInitialized();

        using (var dbContext = new EnterpriseServerContext())
        {
            var now = DateTime.UtcNow;

            var filtered = dbContext.Device.Where(d => d.Active);

            if (!session.WindowsAgentAccess.AccessLevel.HasFlag(DataAccessLevel.All))
            {
                filtered = filtered.Where(new DeviceAdminAccessPredicate(session.WindowsAgentAccess));
            }

            // Left join to the profile links, loaded in full. A device without a link gets
            // SettingId 0, which then stands for no profile in the status code and the labels.
            var settingStatsRaw = filtered
                .GroupJoin(
                    dbContext.DeviceToProfileSetting,
                    d => d.ID,
                    pa => pa.DeviceId,
                    (d, pa) => new { d, pa })
                .SelectMany(
                    x => x.pa.DefaultIfEmpty(),
                    (x, pa) => new DeviceSettingsStatusRow()
                    {
                        DeviceId = x.d.ID,
                        DeviceName = x.d.Name,
                        Active = x.d.Active,
                        LastOnline = x.d.LastOnline,
                        SettingId = pa == null ? 0 : pa.ProfileSetting.SettingsId,
                        AgentVersion = x.d.AgentVersion,
                    })
                .ToArray();

            // The filter and paging below run on this in-memory sequence.
            IEnumerable<DeviceSettingsStatusRow> query = settingStatsRaw;

            // The id 0 can be in this list; it finds a profile only if one is stored under
            // SettingId 0.
            var settingIds = settingStatsRaw.Select(x => x.SettingId).Distinct().ToList();
            var profiles = LoadProfilesDecrypted(dbContext, settingIds);

            int totalCount = 0;
            int filteredCountByRestriction = 0;

            if (filter != null)
            {
                // Filtering runs in memory because the decrypted profile values are only available
                // through the dictionary. Rows whose SettingId is not found in that dictionary,
                // such as devices without a profile (SettingId 0), are matched with a null profile.
                query = query.Where(d => MatchesSettingsStatus(filter, d, profiles.TryGetValue(d.SettingId, out var p) ? p : null, onlineDate, now));
            }

            // With a null filter, a default DevicesFilterPaged drives sorting and paging.
            var pagedSafe = query.OrderByDescending(d => d.LastOnline).ApplySortAndPage(filter ?? new DevicesFilterPaged());

            // totalCount queries devices, while the filtered count enumerates the joined rows
            // again and runs MatchesSettingsStatus on each one. A device with two profile links
            // therefore counts once in the first and twice in the second.
            totalCount = filtered.Count();
            filteredCountByRestriction = filter == null ? totalCount : query.Count();

            // Materializes the page once, so the codes and items below use the same rows.
            var data = pagedSafe.ToArray();

            // Builds a code of four letter-digit pairs per row. P1 means a SettingId other than 0,
            // and A1 means active. M0 means the mode is Off or CloudAndDownload, and F0 means the
            // fallback is CloudAndDownload. When no profile is found, the Safe helpers supply Off
            // and CloudAndDownload. Example: a row with SettingId 0 and no profile stored under 0
            // gives "P0A1M0F0", while an active row in CloudAndFallback with fallback
            // CloudAndFallbackForced gives "P1A1M1F1".
            var lines = data
                .Select(d => new
                {
                    Id = d.DeviceId,
                    d.Active,
                    d.SettingId,

                    CloudUpdateMode = SafeCloudUpdateMode(d.SettingId, profiles),
                    CloudUpdateFallbackMode = SafeCloudUpdateFallbackMode(d.SettingId, profiles)
                })
                .Select(x => new
                {
                    x.Id,
                    x.Active,
                    x.CloudUpdateMode,
                    x.CloudUpdateFallbackMode,
                    Line = (x.SettingId == 0 ? "P0" : "P1") + (x.Active ? "A1" : "A0") +
                        ((x.CloudUpdateMode == CloudUpdateMode.Off || x.CloudUpdateMode == CloudUpdateMode.CloudAndDownload) ? "M0" : "M1") +
                        ((x.CloudUpdateFallbackMode == CloudUpdateMode.CloudAndDownload) ? "F0" : "F1")
                })
                .ToArray();

            // Fetched once for the whole page rather than once per row.
            var latestRel = FetchLatestAgentRelease();

            var items = data.Select(x =>
            {
                // A missing profile leaves agentSettings null, which the labels below show as
                // "NONE" and the default mode texts.
                profiles.TryGetValue(x.SettingId, out var agentSettings);

                var profileName = agentSettings?.Name ?? "NONE";

                // Finds the code built for this device; when one device has several link rows,
                // FirstOrDefault takes the first row with that id. Letters become the symbols
                // noted beside them, the digits 1 and 0 become the characters '\x0' and '\x1', and
                // the characters are joined with spaces into the name.
                var statusCls = lines
                    .Where(l => l.Id == x.DeviceId)
                    .Select(l => l.Line != ""
                        ? l.Line.Select(ch => ch switch
                        {
                            'P' => '%', // profile
                            'A' => '@', // device active
                            'M' => '$', // cloud update mode
                            'F' => '£', // cloud update fallback mode
                            _ => ch
                        })
                        : new[] { '#' })
                    .FirstOrDefault()
                    ?.Select(ch => ch switch
                    {
                        '1' => '\x0',
                        '0' => '\x1',
                        _ => ch
                    })
                    .ToArray();

                // Compares the release tag and the device's agent version by exact string
                // equality, so any difference in format, prefix or case gives false. A null
                // release gives false for every row.
                var updated = latestRel != null && latestRel.TagName == x.AgentVersion;

                // Example label for a device without a profile: "NONE (Profile #0, No update mode,
                // Nothing fallback by default)".
                return new DeviceSettingsStatusItemDTO()
                {
                    Id = x.DeviceId,
                    Name = $"{x.DeviceName} RESULTSTATUS=[ {string.Join(" ", statusCls)} ]",
                    LastOnline = x.LastOnline,
                    Updated = updated,
                    SettingName = $"{profileName} (Profile #{x.SettingId}, {((CloudUpdateMode?)agentSettings?.CloudUpdateMode)?.ToTitleLabel() ?? "No update mode"}, {((CloudUpdateMode?)agentSettings?.CloudUpdateFallbackMode)?.ToTitleLabel() ?? "Nothing fallback by default"})"
                };
            }).ToList();

            return new DeviceSettingsStatusListResult
            {
                Items = items,
                FilteredTotalCount = filteredCountByRestriction,
                TotalCount = totalCount
            };
        }
    }

    /// <summary>
    /// Lists all profiles sorted by name. Profiles keeps each distinct name once, while
    /// ProfilesWithIds keeps every profile with its id, so two profiles sharing a name appear once
    /// in the first list and twice in the second.
    /// </summary>
    private static WindowsAgentSettingsFilterOptionsResult LoadSettingsFilterOptions(EnterpriseServerContext dbContext)
    {
        var profilesWithIds = dbContext.WinAgentSettingsValues
            .OrderBy(x => x.Name)
            .Select(x => new WindowsAgentSettingsFilterOptionsResult.ProfileFilterOption
            {
                Id = x.ID,
                Name = x.Name,
            })
            .ToList();

        return new WindowsAgentSettingsFilterOptionsResult
        {
            Profiles = profilesWithIds.Select(x => x.Name).Distinct().OrderBy(x => x).ToList(),
            ProfilesWithIds = profilesWithIds,
        };
    }

    /// <summary>
    /// Sets ProfileFirstLoginAsProfileNameHint on the given filter object itself and returns that
    /// object. When null is passed, it returns a new filter with the flag set.
    /// </summary>
    private static TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged NormalizeSettingsFilterPaged(TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged filter)
    {
        if (filter == null)
        {
            return new TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilterPaged
            {
                ProfileFirstLoginAsProfileNameHint = true
            };
        }

        filter.ProfileFirstLoginAsProfileNameHint = true;

        return filter;
    }

    /// <summary>
    /// Builds the device filter options for the session: a count of offline devices whose profile
    /// link uses FirstLogin assignment, the OS families, the profile options and the agent version
    /// choices.
    /// </summary>
    private static WindowsAgentDeviceFilterOptionsResult LoadDevicesFilterOptions(
        EnterpriseServerContext dbContext,
        WindowsAgentAdminSession session,
        DateTime onlineDate
        )
    {
        // Typed as IQueryable so that the narrowed query can be assigned back to the same
        // variable.
        IQueryable<DeviceFullEntity> devices = dbContext.Device;

        if (!session.WindowsAgentAccess.AccessLevel.HasFlag(DataAccessLevel.All))
        {
            devices = devices.Where(new DeviceAdminAccessPredicate(session.WindowsAgentAccess));
        }

        var result = new WindowsAgentDeviceFilterOptionsResult
        {
            ProfileFirstLoginNotOnlineCountHint = devices
                .Count(d =>
                    d.LastOnline < onlineDate &&
                    d.ProfileSetting.AssignmentType == ProfileSettingAssignmentType.FirstLogin
                    ),

            OsVersions = devices.Select(d => d.Os.GetOsFamily()).Distinct().OrderBy(x => x).ToList(),

            Settings = LoadSettingsFilterOptions(dbContext),

            AgentVersions = devices
                .Where(d => !string.IsNullOrEmpty(d.AgentVersion))
                .Select(d => new VersionDTO()
                {
                    SettingId = d.ProfileSetting.SettingsId,
                    CreatedUtc = d.CreatedUtc,
                    AgentVersion = d.AgentVersion,
                })
                .ToArray()
                .Where(x => Version.TryParse(x.AgentVersion, out _))
                .Select(x => new
                {
                    x.CreatedUtc,
                    AgentVersion = Version.TryParse(x.AgentVersion, out var v) ? v : null,
                    x.SettingId
                })
                .Where(d => d.AgentVersion != null)
                .OrderByDescending(x => x.AgentVersion)
                .ThenByDescending(x => x.CreatedUtc)
                .Select(x => new VersionDTO()
                {
                    GroupId = $"Profile#{x.SettingId}",
                    AgentVersion = $"Agent-v{x.AgentVersion!.ToString(3)}"
                })
                .ToArray()
                .GroupBy(x => x.AgentVersion)
                .OrderByDescending(x => Version.TryParse(x.Key.Split("-v").ElementAt(1), out var v) ? v : new Version())
                .ThenByDescending(x => x.First().GroupId)
                .Select(x => new VersionDTO()
                {
                    AgentVersion = x.Key,
                    GroupId = x.First().GroupId
                })
                .ToList()
        };

        return result;
    }

    /// <summary>
    /// Builds the profile filter options and attaches device statistics to each profile, with an
    /// "(all)" entry placed first.
    /// </summary>
    private static WindowsAgentSettingsFilterOptionsResult LoadDevicesFilterOptionsPerSettings(
        EnterpriseServerContext dbContext,
        WindowsAgentAdminSession session,
        DateTime onlineDate
        )
    {
        var settings = LoadSettingsFilterOptions(dbContext);

        // Without any profiles the result is empty and no device statistics are computed.
        if (settings == null || settings.ProfilesWithIds.Count == 0)
        {
            return new WindowsAgentSettingsFilterOptionsResult { };
        }

        IQueryable<DeviceFullEntity> devices = dbContext.Device;

        if (!session.WindowsAgentAccess.AccessLevel.HasFlag(DataAccessLevel.All))
        {
            devices = devices.Where(new DeviceAdminAccessPredicate(session.WindowsAgentAccess));
        }

        // The inserted option has a null Id, which the loop below maps to the all-devices case.
        settings.ProfilesWithIds.Insert(0, new WindowsAgentSettingsFilterOptionsResult.ProfileFilterOption { Name = "(all)" });

        // Each profile runs its own count, OS and version queries, so the number of database round
        // trips grows with the number of profiles.
        foreach (var p in settings.ProfilesWithIds)
        {
            // A null Id is mapped to int.MaxValue before the switch, so the "(all)" entry reaches
            // the all-devices case.
            switch (p.Id ?? int.MaxValue)
            {
                case int pid when pid == int.MaxValue:
                    {
                        // In the all-devices case, GroupId is the major version number instead of
                        // a profile label, so "Agent-v1.4.2" gets GroupId "1".
                        p.Stat = new WindowsAgentSettingsFilterOptionsResult.SettingStat
                        {
                            ProfileFirstLoginNotOnlineCountHint = devices.Count(d => d.LastOnline < onlineDate && d.ProfileSetting.AssignmentType == ProfileSettingAssignmentType.FirstLogin),

                            OsVersions = devices.Select(d => d.Os.GetOsFamily()).Distinct().OrderBy(x => x).ToList(),

                            AgentVersions = devices
                                .Where(d => !string.IsNullOrEmpty(d.AgentVersion))
                                .Select(d => new VersionDTO()
                                {
                                    CreatedUtc = d.CreatedUtc,
                                    AgentVersion = d.AgentVersion
                                })
                                .ToArray()
                                .Where(x => Version.TryParse(x.AgentVersion, out _))
                                .Select(x => new
                                {
                                    x.CreatedUtc,
                                    AgentVersion = Version.TryParse(x.AgentVersion, out var v) ? v : null,
                                })
                                .Where(d => d.AgentVersion != null)
                                .OrderByDescending(x => x.AgentVersion)
                                .ThenByDescending(x => x.CreatedUtc)
                                .Select(x => new VersionDTO()
                                {
                                    GroupId = x.AgentVersion!.Major.ToString(),
                                    AgentVersion = $"Agent-v{x.AgentVersion!.ToString(3)}"
                                })
                                .ToArray()
                                .GroupBy(x => x.AgentVersion)
                                .OrderByDescending(x => Version.TryParse(x.Key.Split("-v").ElementAt(1), out var v) ? v : new Version())
                                .ThenByDescending(x => x.First().GroupId)
                                .Select(x => new VersionDTO()
                                {
                                    AgentVersion = x.Key,
                                    GroupId = x.First().GroupId
                                })
                                .ToList()
                        };
                        break;
                    }
                case int pid:
                    {
                        // Statistics for a single profile, with pid as its id. The version list
                        // uses the same labelling and grouping as LoadDevicesFilterOptions.
                        p.Stat = new WindowsAgentSettingsFilterOptionsResult.SettingStat
                        {
                            ProfileFirstLoginNotOnlineCountHint = devices.Count(d => (d.ProfileSetting.SettingsId == null || pid == 0 || d.ProfileSetting.SettingsId == pid) && d.LastOnline < onlineDate && d.ProfileSetting.AssignmentType == ProfileSettingAssignmentType.FirstLogin),

                            OsVersions = devices.Where(d => (d.ProfileSetting.SettingsId == null || d.ProfileSetting.SettingsId == pid) && d.ProfileSetting.SettingsId == pid).Select(d => d.Os.GetOsFamily()).Distinct().OrderBy(x => x).ToList(),

                            AgentVersions = devices
                                .Where(d => !string.IsNullOrEmpty(d.AgentVersion))
                                .Select(d => new VersionDTO()
                                {
                                    SettingId = d.ProfileSetting.SettingsId,
                                    CreatedUtc = d.CreatedUtc,
                                    AgentVersion = d.AgentVersion
                                })
                                .ToArray()
                                .Where(x => Version.TryParse(x.AgentVersion, out _))
                                .Select(x => new
                                {
                                    x.CreatedUtc,
                                    AgentVersion = Version.TryParse(x.AgentVersion, out var v) ? v : null,
                                    x.SettingId,
                                })
                                .Where(d => d.AgentVersion != null)
                                .OrderByDescending(x => x.AgentVersion)
                                .ThenByDescending(x => x.CreatedUtc)
                                .Select(x => new VersionDTO()
                                {
                                    GroupId = $"Profile#{x.SettingId}",
                                    AgentVersion = $"Agent-v{x.AgentVersion!.ToString(3)}"
                                })
                                .ToArray()
                                .GroupBy(x => x.AgentVersion)
                                .OrderByDescending(x => Version.TryParse(x.Key.Split("-v").ElementAt(1), out var v) ? v : new Version())
                                .ThenByDescending(x => x.First().GroupId)
                                .Select(x => new VersionDTO()
                                {
                                    AgentVersion = x.Key,
                                    GroupId = x.First().GroupId
                                })
                                .ToList()
                        };
                        break;
                    }
            }

        }

        return settings;
    }

    /// <summary>
    /// Returns the device filter options. The loader materializes every list before the context is
    /// disposed.
    /// </summary>
    public WindowsAgentDeviceFilterOptionsResult GetAdminFilterOptions(WindowsAgentAdminSession session, DateTime onlineDate)
    {
        WindowsAgentCompatibilityService.EnsureInitialized();

        using (var dbContext = new EnterpriseServerContext())
        {
            return LoadDevicesFilterOptions(dbContext, session, onlineDate);
        }
    }

    /// <summary>
    /// Returns the profile options with per-profile device statistics, built the same way before
    /// the context is disposed.
    /// </summary>
    public WindowsAgentSettingsFilterOptionsResult GetAdminSettingsManagerFilterOptions(WindowsAgentAdminSession session, DateTime onlineDate)
    {
        WindowsAgentCompatibilityService.EnsureInitialized();

        using (var dbContext = new EnterpriseServerContext())
        {
            return LoadDevicesFilterOptionsPerSettings(dbContext, session, onlineDate);
        }
    }

    /// <summary>
    /// Returns the profile's cloud update mode cast to the enum, or Off when the id is null or has
    /// no loaded profile. The stored integer is cast without a range check.
    /// </summary>
    private static CloudUpdateMode SafeCloudUpdateMode(int? settingId, Dictionary<int, WinAgentSettingsValuesExpandedDecryptedEntity> profiles)
    {
        if (!settingId.HasValue)
        {
            return CloudUpdateMode.Off;
        }

        if (!profiles.TryGetValue(settingId.Value, out var profile))
        {
            return CloudUpdateMode.Off;
        }

        return (CloudUpdateMode)profile.CloudUpdateMode;
    }

    /// <summary>
    /// Same lookup for the fallback mode, defaulting to CloudAndDownload when no profile is found.
    /// Together with SafeCloudUpdateMode, a row without a profile reads as M0 and F0 in the status
    /// code.
    /// </summary>
    private static CloudUpdateMode SafeCloudUpdateFallbackMode(int? settingId, Dictionary<int, WinAgentSettingsValuesExpandedDecryptedEntity> profiles)
    {
        if (!settingId.HasValue)
        {
            return CloudUpdateMode.CloudAndDownload;
        }

        if (!profiles.TryGetValue(settingId.Value, out var profile))
        {
            return CloudUpdateMode.CloudAndDownload;
        }

        return (CloudUpdateMode)profile.CloudUpdateFallbackMode;
    }

    /// <summary>
    /// Applies the settings status filter rules in memory.
    /// </summary>
    private static bool MatchesSettingsStatus(
        DevicesFilterPaged filter,
        DeviceSettingsStatusRow d,
        WinAgentSettingsValuesExpandedDecryptedEntity? profile,
        DateTime onlineDate,
        DateTime now)
    {
        // Maps the filter's mode choices to CloudUpdateMode, treating null and unknown values as
        // Any, then checks the device state. A row with no profile passes both mode checks.
        // Example: the filter Off fails a profile in CloudAndFallback but passes a row with no
        // profile.
        bool FilterDeviceStateAndUpdateSetting()
        {

            var adminCu = filter.CloudUpdateMode switch { null => CloudUpdateMode.Any, CloudUpdateModeFilter.Any => CloudUpdateMode.Any, CloudUpdateModeFilter.Off => CloudUpdateMode.Off, CloudUpdateModeFilter.CloudAndDownload => CloudUpdateMode.CloudAndDownload, CloudUpdateModeFilter.CloudAndFallback => CloudUpdateMode.CloudAndFallback, _ => CloudUpdateMode.Any };
            var adminFb = filter.CloudUpdateFallbackMode switch { null => CloudUpdateMode.Any, CloudUpdateFallbackModeFilter.Any => CloudUpdateMode.Any, CloudUpdateFallbackModeFilter.CloudAndDownload => CloudUpdateMode.CloudAndDownload, CloudUpdateFallbackModeFilter.CloudAndFallback => CloudUpdateMode.CloudAndFallback, CloudUpdateFallbackModeFilter.CloudAndFallbackForced => CloudUpdateMode.CloudAndFallbackForced, _ => CloudUpdateMode.Any };

            // Compared in lower case, so "Online" and "ONLINE" both select the online case. Null
            // and any other value fall to default, which has no online condition.
            switch (filter.DeviceStateFilterOption?.ToLowerInvariant())
            {
                default: // All
                    {
                        return (adminCu == CloudUpdateMode.Any || profile == null || profile.CloudUpdateMode == (int)adminCu) &&
                           (adminFb == CloudUpdateMode.Any || profile == null || profile.CloudUpdateFallbackMode == (int)adminFb);
                    }
                case "notonline":
                    {
                        return d.LastOnline < onlineDate &&
                                (adminCu == CloudUpdateMode.Any || profile == null || profile.CloudUpdateMode == (int)adminCu) &&
                                (adminFb == CloudUpdateMode.Any || profile == null || profile.CloudUpdateFallbackMode == (int)adminFb);
                    }
                case "online":
                    {
                        return d.LastOnline >= onlineDate &&
                                (adminCu == CloudUpdateMode.Any || profile == null || profile.CloudUpdateMode == (int)adminCu) &&
                                (adminFb == CloudUpdateMode.Any || profile == null || profile.CloudUpdateFallbackMode == (int)adminFb);
                    }
            }
        }

        // A null search term is treated as empty, and an empty term matches every row. The term
        // is lower-cased, as are the device names it is compared with.
        var loginStr = string.IsNullOrEmpty(filter.SearchTerm) ? "" : filter.SearchTerm.ToLower();
        // Set by exactly one branch of the DevicesSize switch below.
        bool loginOk;

        // A row without a profile never matches here. The lower-cased search term is matched
        // against the lower-cased name, the literal word "profile" and the ID. A term like "pro"
        // therefore matches every profile.
        bool matchProfileNameConstraint()
        {
            if (profile == null)
            {
                return false;
            }

            return new[]
                {
                    profile.Name?.ToLower() ?? "",
                    "profile",
                    Convert.ToString(profile.ID)
                }
                .Select(x => x.Contains(loginStr))
                .Any(x => x);
        }

        // DevicesSize selects the fields the term is searched in. The values are compared
        // case-sensitively, and anything other than "Device" or "Profile", null included, searches
        // all fields. Example: the term "12" matches device id 512 or agent version "1.12.0".
        switch (filter.DevicesSize)
        {
            case "Device":
                {
                    // In device mode, a profile name match counts only when the profile has
                    // OnlineHosted and FirstLogin both equal to 1. The agent version is compared
                    // without lower-casing.
                    loginOk = string.IsNullOrEmpty(loginStr) || 
                        (d.DeviceName ?? "").ToLower().Contains(loginStr) ||
                        (d.AgentVersion ?? "").Contains(loginStr) ||
                        Convert.ToString(d.DeviceId).Contains(loginStr) ||
                        (profile?.OnlineHosted == 1 && profile.FirstLogin == 1 && matchProfileNameConstraint());

                    break;
                }
            case "Profile":
                {
                    // In profile mode, only rows with a profile can match a non-empty term.
                    loginOk = string.IsNullOrEmpty(loginStr) || matchProfileNameConstraint();
                    break;
                }
            default:
                {
                    loginOk = string.IsNullOrEmpty(loginStr) || 
                        (d.DeviceName ?? "").ToLower().Contains(loginStr) || 
                        matchProfileNameConstraint() ||
                        (d.AgentVersion ?? "").Contains(loginStr) ||
                        Convert.ToString(d.DeviceId).Contains(loginStr);
                    break;
                }
        }

        // The search is checked first, and the state and mode checks run only for rows that pass
        // it.
        if (!loginOk)
        {
            return false;
        }

        return FilterDeviceStateAndUpdateSetting();
    }

    /// <summary>
    /// Returns the agent installer file in folderPath, or null when the folder does not exist or
    /// holds no candidate.
    /// </summary>
    private static AdminFileItem? ResolveAgentExeFile(string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            return null;
        }

        // Names are checked in this order and the first one that exists wins, so the exe comes
        // before the standalone exe, and both come before the msi.
        string[] candidateNames =
        [
            "TalleRex.WindowsAgent.exe",
            "TalleRex.WindowsAgent.Standalone.exe",
            "TalleRex.WindowsAgent.msi"
        ];

        foreach (var candidateName in candidateNames)
        {
            var candidate = Path.Combine(folderPath, candidateName);

            if (!File.Exists(candidate))
            {
                continue;
            }

            var fi = new FileInfo(candidate);

            // RelativePath is the bare file name, relative to folderPath.
            return new AdminFileItem
            {
                FileName = fi.Name,
                RelativePath = candidateName,
            };
        }

        // Without a known name, takes the largest .exe directly in the folder, with subfolders
        // excluded. Among files of equal size, the order returned by GetFiles decides.
        var firstExe = new DirectoryInfo(folderPath)
            .GetFiles("*.exe", SearchOption.TopDirectoryOnly)
            .OrderByDescending(x => x.Length)
            .FirstOrDefault();

        if (firstExe == null)
        {
            return null;
        }

        return new AdminFileItem
        {
            FileName = firstExe.Name,
            RelativePath = firstExe.Name,
        };
    }
}
