/*
 * Reads Intune settings-catalog entries from the database and turns them into IntuneSetting and
 * ImportedItem results for the Windows agent. Catalog entries can be selected in three ways: as
 * the children of one root definition, from stored device templates picked by id, or from baseline
 * templates for a platform. Template-based loads flatten each template's settings and pair every
 * matching catalog entry with the value stored in the template. Static helpers read setting ids
 * and values from an imported device profile or an OMA-URI template. Database failures are logged
 * through _taskManager and produce empty results instead of exceptions.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    /// <summary>
    /// Returns the descendants of a root definition, meaning rows whose RootDefinitionId is
    /// settingId, with the root row itself left out. A stored Options text of "null", in any letter
    /// case, becomes a real null. If the query fails, the error is logged and an empty array is
    /// returned.
    /// </summary>
    public async Task<IntuneSetting[]> GetChildIntuneCatalogSettings(string settingId)
    {
        try
        {
            // The context is disposed when the method returns, so the query is materialised with
            // ToArray before that happens.
            await using var dbContext = _dbContextFactory.Create();
            var setings = dbContext.IntuneSettingsCatalog.AsNoTracking()
                .Where(s => s.RootDefinitionId == settingId && s.SettingId != settingId);
            setings = FilterSettings(setings);
            return setings
                .Select(s => new IntuneSetting
                {
                    BaseUri = s.BaseUri,
                    Category = s.Category,
                    Description = s.Description,
                    DisplayName = s.DisplayName,
                    Id = s.Id,
                    Name = s.Name,
                    SettingId = s.SettingId,
                    OffsetUri = s.OffsetUri,
                    Options = !string.IsNullOrEmpty(s.Options) && s.Options.Equals(
                        "null", StringComparison.InvariantCultureIgnoreCase
                    )
                        ? null
                        : s.Options,
                    Platform = s.Platform,
                    UxBehavior = s.UxBehavior,
                    RootDefinitionId = s.RootDefinitionId,
                    Deleted = s.Deleted,
                    MarkedAsDeprecated = s.MarkedAsDeprecated,
                    DefaultValue = s.DefaultValue
                }).ToArray();
        }
        catch (Exception ex)
        {
            // The exception is not rethrown, so callers cannot tell a failed query from a root
            // that has no children.
            _taskManager.WriteError(ex);
        }

        return Array.Empty<IntuneSetting>();
    }

    /// <summary>
    /// Only a template that has at least one setting and no import errors goes on to
    /// LoadIntuneSettingsFromOmaUri. For example, a template with two settings and one import error
    /// returns no items and carries that one error.
    /// </summary>
    public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromFile(
        byte[] fileContent, IntuneSettingsPlatformType platform
    )
    {
        var importedTemplate = await IntuneImportedDeviceTemplateHelper.LoadTemplateFromFile(
            fileContent,
            platform,
            _dbContextFactory
        );
        // A null template gives the single "corrupt" message. A template with no settings and no
        // errors gives empty Items and empty ImportErrors.
        return (importedTemplate?.Settings.Any() ?? false) && importedTemplate.ImportErrors.Length == 0
            ? await LoadIntuneSettingsFromOmaUri(importedTemplate, platform)
            : new()
            {
                Items = Array.Empty<ImportedItem>(),
                ImportErrors = importedTemplate?.ImportErrors ?? ["The import file is corrupt"]
            };
    }

    /// <summary>
    /// Loads the stored templates whose ids appear in templateIds and converts their settings into
    /// imported items. Ids that match no template are ignored, and an empty id array yields no
    /// items.
    /// </summary>
    public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromTemplates(
        int[] templateIds, IntuneSettingsPlatformType platform
    )
    {
        var importedSettings = new ImportedIntuneSettings { Items = Array.Empty<ImportedItem>() };
        try
        {
            await using var dbContext = _dbContextFactory.Create();
            // Both Include steps are required because LoadIntuneSettings follows
            // IntuneDeviceTemplateSetting and then SettingsCatalog on every template. Without
            // eager loading those navigations would not be populated.
            var templates = dbContext.IntuneDeviceTemplate.Where(t => templateIds.Contains(t.Id))
                .Include(t => t.IntuneDeviceTemplateSetting)
                .ThenInclude(s => s.SettingsCatalog)
                .ToArray();
            importedSettings.Items = LoadIntuneSettings(templates, dbContext, platform);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return importedSettings;
    }

    public async Task<ImportedIntuneSettings> LoadIntuneCatalogSettingsFromBaselineTemplates(
        IntuneSettingsPlatformType platform
    )
    {
        var importedSettings = new ImportedIntuneSettings { Items = Array.Empty<ImportedItem>() };
        try
        {
            await using var dbContext = _dbContextFactory.Create();
            // The platform enum is compared to the stored integer PlatformType, so the enum's
            // numeric values must match the stored ones.
            var templates = dbContext.IntuneDeviceTemplate
                .Where(t => t.BaselinePolicy && t.PlatformType == (int)platform)
                .Include(t => t.IntuneDeviceTemplateSetting)
                .ThenInclude(s => s.SettingsCatalog)
                .ToArray();
            importedSettings.Items = LoadIntuneSettings(templates, dbContext, platform);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        return importedSettings;
    }

    /// <summary>
    /// Combines the settings of all the templates and looks up their catalog rows together with
    /// dependencies. Only rows whose Platform text contains the platform name, ignoring case, are
    /// kept. Each kept row becomes an item carrying the value stored in the template.
    /// </summary>
    private ImportedItem[] LoadIntuneSettings(
        IntuneDeviceTemplateEntity[] templates,
        EnterpriseServerContext dbContext,
        IntuneSettingsPlatformType platform
    )
    {
        var settings = templates.SelectMany(t => t.IntuneDeviceTemplateSetting).ToArray();
        // ids is a deferred sequence that is evaluated inside the database query below.
        var ids = settings.Select(t => t.SettingsCatalog.SettingId);
        var catalogSettings = FilterSettings(
            dbContext.IntuneSettingsCatalog.AsNoTracking()
                .Include(s => s.IntuneSettingsCatalogDependency)
                .Where(
                    s => ids.Contains(s.SettingId) && !string.IsNullOrEmpty(s.Platform) &&
                         s.Platform.ToUpper().Contains(platform.ToString().ToUpper())
                )
        ).ToArray();
        var importedItems = new List<ImportedItem>();
        foreach (var item in catalogSettings)
        {
            // When several templates hold the same SettingId, the first one in template order
            // supplies the value.
            var setting = settings.FirstOrDefault(s => s.SettingsCatalog.SettingId == item.SettingId);
            if (setting == null)
            {
                continue;
            }

            importedItems.Add(
                new ImportedItem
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
                        Options = !string.IsNullOrEmpty(item.Options) && item.Options.Equals(
                            "null", StringComparison.InvariantCultureIgnoreCase
                        )
                            ? null
                            : item.Options,
                        Platform = item.Platform,
                        UxBehavior = item.UxBehavior,
                        RootDefinitionId = item.RootDefinitionId,
                        Deleted = item.Deleted,
                        MarkedAsDeprecated = item.MarkedAsDeprecated,
                        Dependencies = item.IntuneSettingsCatalogDependency.Select(
                            i => new IntuneSettingDependency
                            {
                                ParentSettingId = i.ParentSettingId,
                                Required = i.Required,
                                DependedOnBy = i.DependedOnBy,
                                DependentOn = i.DependentOn,
                                Id = i.Id,
                                IsOption = i.IsOption
                            }
                        ).ToArray()
                    },
                    Value = setting.SettingValue
                }
            );
        }

        return importedItems.ToArray();
    }

    /// <summary>
    /// With a profile, collects each top-level definition id plus the ids of its children.
    /// Choice-value children take precedence, and group-collection children are read only when
    /// there are no choice children. The template's OMA-URIs are used only when importedProfile is
    /// null.
    /// </summary>
    private static string[] GetSettingIds(
        IntuneDevicesProfile importedProfile, IntuneImportedDeviceTemplate importedTemplate
    )
    {
        if (importedProfile != null)
        {
            var settingIds = new List<string>();
            foreach (var setting in importedProfile.Settings)
            {
                settingIds.Add(setting.SettingInstance.SettingDefinitionId);
                var choiceSetting = setting.SettingInstance.ChoiceSettingValue;
                if (choiceSetting != null && choiceSetting.Children != null)
                {
                    settingIds.AddRange(
                        setting.SettingInstance.ChoiceSettingValue.Children.Select(c => c.SettingDefinitionId)
                    );
                }
                else if (setting.SettingInstance.GroupSettingCollectionValue != null)
                {
                    settingIds.AddRange(
                        setting.SettingInstance.GroupSettingCollectionValue
                            .SelectMany(c => c.Children).Select(c => c.SettingDefinitionId)
                    );
                }
            }

            return settingIds.ToArray();
        }

        return importedTemplate.Settings.Select(s => s.OmaUri).ToArray();
    }

    /// <summary>
    /// Turns a numeric dropdown index into the ItemId of the matching option. This applies only
    /// when UxBehavior is exactly "dropdown" or "default", compared case-sensitively, and Options
    /// holds JSON. For example, "1" with three options returns options[1].ItemId, while "5" or "-1"
    /// is returned unchanged.
    /// </summary>
    private static string AdjustDropdownValue(IntuneSettingsCatalogEntity setting, string value)
    {
        if (!string.IsNullOrEmpty(setting.UxBehavior) && !string.IsNullOrEmpty(setting.Options) &&
            int.TryParse(value, out var index))
        {
            if (setting.UxBehavior.Equals("dropdown") || setting.UxBehavior.Equals("default"))
            {
                var options = JsonConvert.DeserializeObject<IntuneOption[]>(setting.Options);
                // An empty array, a JSON null or an out-of-range index all fall back to the
                // original text.
                return options == null || !options.Any() || index < 0 || index >= options.Length
                    ? value
                    : options[index].ItemId;
            }
        }

        return value;
    }

    /// <summary>
    /// The template is searched first, and a match there is returned even when a profile is also
    /// supplied. A template entry matches when its OMA-URI ends with settingId or settingUri,
    /// ignoring case.
    /// </summary>
    private static string GetSettingValue(
        IntuneDevicesProfile? importedProfile, IntuneImportedDeviceTemplate importedTemplate, string settingId, string settingUri
    )
    {
        if (importedTemplate != null)
        {
            var importedSetting = importedTemplate.Settings.FirstOrDefault(s => s.OmaUri.EndsWith(
                    settingId, StringComparison.InvariantCultureIgnoreCase
                ) || s.OmaUri.EndsWith(
                    settingUri, StringComparison.InvariantCultureIgnoreCase
                )
            );
            if (importedSetting != null)
            {
                // Array values are joined with CRLF, so ["a","b"] becomes "a\r\nb". A null value
                // becomes an empty string.
                return importedSetting.Value is string[] str ? string.Join("\r\n", str) : importedSetting.Value?.ToString() ?? string.Empty;
            }
        }

        if (importedProfile != null)
        {
            // Profile matching uses EndsWith without an explicit comparison, so unlike the
            // template search above it is case-sensitive.
            var profileSetting = importedProfile.Settings.FirstOrDefault(s => s.SettingInstance.SettingDefinitionId.EndsWith(settingId))
                ?.SettingInstance;
            if (profileSetting == null)
            {
                // If no top-level instance matches, the children of choice values are searched
                // next, and the children of group collections after that.
                profileSetting = importedProfile.Settings
                    .Where(s => s.SettingInstance != null && s.SettingInstance.ChoiceSettingValue != null &&
                                s.SettingInstance.ChoiceSettingValue.Children != null)
                    .SelectMany(s => s.SettingInstance.ChoiceSettingValue.Children)
                    .FirstOrDefault(s => s.SettingDefinitionId.EndsWith(settingId));
            }

            profileSetting ??= importedProfile.Settings
                .Where(s => s.SettingInstance != null && s.SettingInstance.GroupSettingCollectionValue != null)
                .SelectMany(s => s.SettingInstance.GroupSettingCollectionValue)
                .SelectMany(s => s.Children).FirstOrDefault(s => s.SettingDefinitionId.EndsWith(settingId));

            if (profileSetting != null)
            {
                return GetSettingValue(profileSetting);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Reads a single text value with a fixed precedence: simple value, then choice value, then
    /// collection values joined with CRLF. Empty is returned when none of these is present.
    /// </summary>
    private static string GetSettingValue(IntuneSettingInstance profileSetting)
    {
        if (profileSetting == null)
        {
            return string.Empty;
        }

        if (profileSetting.SimpleSettingValue != null)
        {
            return profileSetting.SimpleSettingValue.Value;
        }

        if (profileSetting.ChoiceSettingValue != null)
        {
            return profileSetting.ChoiceSettingValue.Value;
        }

        return profileSetting.SimpleSettingCollectionValue != null
            ? string.Join("\r\n", profileSetting.SimpleSettingCollectionValue.Select(s => s.Value))
            : string.Empty;
    }

    /// <summary>
    /// Returns an empty array for every input. The method awaits nothing and does not touch the
    /// database.
    /// </summary>
    public async Task<IntuneSetting[]> LoadDependentIntuneCatalogSettings(string[] setingsIds)
    {
        return Array.Empty<IntuneSetting>();
    }
}
