using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

// Members the parts .35-.69 call and no part declares (helper s16wab), written from their callers and the parts beside them.
public partial class WindowsAgentController
{
    /// <summary>The three views AddBackupFailure fills at once (.51): every failure, by package and by user.</summary>
    private struct BackupFailureCollections
    {
        public List<BackupReportFailureItem> allFailures;
        public Dictionary<int, List<BackupReportFailureItem>> failuresByPackageId;
        public Dictionary<int, List<BackupReportFailureItem>> failuresByUserId;
    }

    /// <summary>The facet names a caller asked for (.51's IsFacetRequested); none means every facet.</summary>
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
}
