using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

// Members the parts .AdvancedCriteriaFilters-.69 call.
public partial class WindowsAgentController
{
    /// <summary>The three views AddBackupFailure fills at once (.FieldsAndHelperTypes): every failure, by package and by user.</summary>
    private struct BackupFailureCollections
    {
        public List<BackupReportFailureItem> allFailures;
        public Dictionary<int, List<BackupReportFailureItem>> failuresByPackageId;
        public Dictionary<int, List<BackupReportFailureItem>> failuresByUserId;
    }

    /// <summary>The facet names a caller asked for (.FieldsAndHelperTypes's IsFacetRequested); none means every facet.</summary>
    private struct FacetSelection
    {
        public string[] facets;
    }

    /// <summary>
    /// Maps an imported template's OMA-URI settings onto the platform's settings catalog (LoadIntuneCatalogSettingsFromFile):
    /// a catalog setting is taken when a template OMA-URI ends with its id or its offset URI, with the template's value
    /// (a dropdown index turned into the option's id). OMA-URIs that match no catalog setting are named in ImportErrors.
    /// </summary>
    private async Task<ImportedIntuneSettings> LoadIntuneSettingsFromOmaUri(
        IntuneImportedDeviceTemplate importedTemplate, IntuneSettingsPlatformType platform)
    {
        var omaUris = GetSettingIds(null, importedTemplate);
        await using var dbContext = _dbContextFactory.Create();
        var platformName = platform.ToString().ToUpper();
        var catalogSettings = FilterSettings(
                dbContext.IntuneSettingsCatalog.AsNoTracking()
                    .Include(s => s.IntuneSettingsCatalogDependency)
                    .Where(s => !string.IsNullOrEmpty(s.Platform) && s.Platform.ToUpper().Contains(platformName)))
            .ToArray();

        static bool Matches(string omaUri, IntuneSettingsCatalogEntity s) =>
            (!string.IsNullOrEmpty(s.SettingId) && omaUri.EndsWith(s.SettingId, StringComparison.InvariantCultureIgnoreCase)) ||
            (!string.IsNullOrEmpty(s.OffsetUri) && omaUri.EndsWith(s.OffsetUri, StringComparison.InvariantCultureIgnoreCase));

        var items = new List<ImportedItem>();
        foreach (var item in catalogSettings.Where(s => omaUris.Any(u => Matches(u, s))))
        {
            var value = GetSettingValue(null, importedTemplate, item.SettingId,
                string.IsNullOrEmpty(item.OffsetUri) ? item.SettingId : item.OffsetUri);
            items.Add(new ImportedItem
            {
                Setting = new()
                {
                    BaseUri = item.BaseUri,
                    Category = item.Category,
                    Description = item.Description,
                    DisplayName = item.DisplayName,
                    Id = item.Id,
                    Name = item.Name,
                    DefaultValue = item.DefaultValue,
                    SettingId = item.SettingId,
                    OffsetUri = item.OffsetUri,
                    Options = !string.IsNullOrEmpty(item.Options) && item.Options.Equals("null", StringComparison.InvariantCultureIgnoreCase)
                        ? null
                        : item.Options,
                    Platform = item.Platform,
                    UxBehavior = item.UxBehavior,
                    RootDefinitionId = item.RootDefinitionId,
                    Deleted = item.Deleted,
                    MarkedAsDeprecated = item.MarkedAsDeprecated,
                    Dependencies = item.IntuneSettingsCatalogDependency.Select(i => new IntuneSettingDependency
                    {
                        ParentSettingId = i.ParentSettingId,
                        Required = i.Required,
                        DependedOnBy = i.DependedOnBy,
                        DependentOn = i.DependentOn,
                        Id = i.Id,
                        IsOption = i.IsOption
                    }).ToArray()
                },
                Value = AdjustDropdownValue(item, value)
            });
        }

        return new ImportedIntuneSettings
        {
            Items = items.ToArray(),
            ImportErrors = omaUris.Where(u => !catalogSettings.Any(s => Matches(u, s)))
                .Select(u => $"No {platform} catalog setting matches {u}").ToArray()
        };
    }

    // The interface's form of GetIntuneComplianceProfiles (TalleRex.EnterpriseServer's esWindowsAgentController calls it): .IntuneComplianceProfilesPaged's copy over the
    // IntuneComplianceProfile table does the work (.DexDashboardDevices's copy of another generation is out of the build).
    public Task<PagedData<IntuneComplianceDevicesProfile>> GetIntuneComplianceProfiles(string filterValue, string orderBy,
        int pageSize, int pageIndex, IntuneCompliancePlatformType[] platforms)
        => GetIntuneComplianceProfiles(platforms, orderBy, pageSize, pageIndex, filterValue);

    // The interface's form of GetIntuneComplianceAgentlessProfiles: .IntuneCompliance's copy over the
    // IntuneComplianceAgentlessProfile table does the work (.DexDashboardDevices's copy of another generation is out of the build).
    public Task<PagedData<IntuneComplianceAgentlessProfile>> GetIntuneComplianceAgentlessProfiles(string filterValue,
        string orderBy, int pageSize, int pageIndex, IntuneCompliancePlatformType[] platforms, int orgItemId)
        => GetIntuneComplianceAgentlessProfiles(orgItemId, platforms, filterValue, orderBy, pageSize, pageIndex);

    /// <summary>
    /// The DEX band filter of the dashboard (.DexDashboardAggregates): a band keeps the devices of that band or worse (.DeviceSummariesAndSettingsStatus's
    /// ExpandBandToBytes), else the listed bands; noScore adds (or, alone, keeps) the devices without a score.
    /// </summary>
    private static IQueryable<DeviceFullEntity> ApplyBandFilter(IQueryable<DeviceFullEntity> query, DexBand? band,
        DexBand[] bands, bool noScore)
    {
        var bytes = band.HasValue ? ExpandBandToBytes(band.Value)
            : bands is { Length: > 0 } ? bands.Select(b => (byte)b).ToArray() : null;
        if (bytes == null)
            return noScore ? query.Where(d => d.DexBand == null) : query;
        return noScore
            ? query.Where(d => d.DexBand == null || bytes.Contains(d.DexBand.Value))
            : query.Where(d => d.DexBand != null && bytes.Contains(d.DexBand.Value));
    }

    /// <summary>
    /// One dashboard row from the device's DeviceFull columns (read while the crypto key is open, .DexDashboardDevices), with its
    /// organization and location names; the settings cache gives the organization's ScreenConnect integration once.
    /// </summary>
    private DexDashboardPagedRow DecryptAndFillDexDashboardRow(EnterpriseServerContext dbContext, DeviceFullEntity d,
        DateTime deviceOnlineDate, ConcurrentDictionary<string, OrganizationDeviceSettings> settingsCache,
        string organizationName, string locationName)
    {
        var integration = GetOrganizationDeviceSettionsCached(settingsCache, d.ItemID ?? 0, d.SettingId, d.DeviceType)
            ?.ScreenConnectIntegrationEnabled ?? false;
        return new DexDashboardPagedRow
        {
            DeviceId = d.ID,
            Guid = d.Guid,
            Name = d.Name,
            LastHeartbeat = d.LastHeartbeat,
            OrgItemId = d.ItemID ?? 0,
            OrganizationName = organizationName,
            LocationName = locationName,
            CurrentUser = d.CurrentUser,
            OsCaption = d.OsCaption,
            DexScoreOverall = d.DexScoreOverall,
            DexBand = d.DexBand,
            TopIssueFactor = d.TopIssueFactor,
            TopIssueText = d.TopIssueText,
            DexRollupIssue = d.DexRollupIssue,
            // The session id is shown only where the organization's policy turns the integration on.
            ScreenConnectId = integration ? d.ScreenConnectId : null,
            SettingId = d.SettingId,
            DeviceType = d.DeviceType
        };
    }

    // The dashboard row as the API returns it; online means a heartbeat within GetDeviceOnlineDate's window.
    private static DeviceDexDiagnostic MapDexDashboardRow(DexDashboardPagedRow r) => new()
    {
        DeviceId = r.DeviceId,
        Guid = r.Guid,
        Name = r.Name,
        Online = r.LastHeartbeat >= GetDeviceOnlineDate(),
        OrganizationName = r.OrganizationName,
        OrgItemId = r.OrgItemId,
        LocationName = r.LocationName,
        CurrentUser = r.CurrentUser,
        OsCaption = r.OsCaption,
        DexScoreOverall = r.DexScoreOverall,
        DexBand = (DexBand?)r.DexBand,
        TopIssueFactor = r.TopIssueFactor,
        TopIssueText = r.TopIssueText,
        RollupIssue = (DexRollupIssue?)r.DexRollupIssue,
        ScreenConnectId = r.ScreenConnectId,
        ScreenConnectIntegration = r.ScreenConnectId != null
    };

    /// <summary>
    /// Checks that the caller may see the device and every requested notification group (.IntuneAgentlessProfilesAndNotificationGroups/.DeviceNotificationGroups) and returns the
    /// groups. An unknown id fails with .FieldsAndHelperTypes's "not found" text; a global group (owner 1) may be linked by anyone, the
    /// others only by a user who can reach the group's owner.
    /// </summary>
    private async Task<List<NotificationGroupsEntity>> CheckDeviceNotificationGroupsAccess(EnterpriseServerContext dbContext,
        int deviceId, int[] notificationGroupIds)
    {
        _securityContext.CheckDeviceAccess(deviceId);
        var ids = (notificationGroupIds ?? Array.Empty<int>()).Distinct().ToArray();
        var groups = await dbContext.NotificationGroups.Where(g => ids.Contains(g.Id)).ToListAsync();
        var missing = ids.Except(groups.Select(g => g.Id)).ToArray();
        if (missing.Length > 0)
            throw new ArgumentException(FormatMissingNotificationGroups(missing));
        foreach (var group in groups.Where(g => g.UserId != 1))
            _securityContext.CheckAccessToUserId(group.UserId);
        return groups;
    }

    // Graph refuses to delete a device object that Entra Connect syncs from on-premises AD (.NotificationGroupLinksAndTenantCleanup then tells the operator
    // to remove the computer object there); its error text names the on-premises mastered / directory sync object.
    private static bool IsDirectorySyncedDeviceError(Exception ex)
    {
        for (var e = ex; e != null; e = e.InnerException)
        {
            if (e.Message?.IndexOf("on-premises mastered", StringComparison.OrdinalIgnoreCase) >= 0 ||
                e.Message?.IndexOf("Directory Sync", StringComparison.OrdinalIgnoreCase) >= 0)
                return true;
        }
        return false;
    }
}
