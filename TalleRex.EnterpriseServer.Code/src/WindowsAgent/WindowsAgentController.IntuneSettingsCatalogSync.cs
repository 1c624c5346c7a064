/*
 * Keeps a local catalog of Intune configuration settings in step with the definitions fetched
 * through the online services controller, and serves reads and deletes over that catalog and over
 * device templates. SyncIntuneSettingsCatalog fetches definitions, drops duplicate ids and then
 * runs three passes over one database context in a fixed order: new records, records missing from
 * the source, then changed records. GetOutdatedSettings returns catalog rows flagged as deleted,
 * and GetOrganizationOutdatedSettings narrows such a list to what an organization's agent
 * templates use. Every public method logs a start message and writes exceptions to the task
 * manager instead of rethrowing them.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Catalog rows are global here; orgItemId is only passed on to choose whose credentials
        /// fetch the definitions.
        /// </summary>
        public async Task SyncIntuneSettingsCatalog(int orgItemId)
        {
            _taskManager.Write("SyncIntuneSettingsCatalog started.");
            try
            {
                var settingsDefinitionsArr = await _microsoftOnlineServicesController.Value.GetDeviceConfigurationSettingsDefinitions(orgItemId);
                // DistinctBy keeps the first definition for each Id, so the later FirstOrDefault
                // and Any lookups always see a single definition per setting.
                var intuneConfigurationSettingDefinitions = settingsDefinitionsArr
                .DistinctBy(s => s.Id).ToArray();

                // One context serves all three passes, and each pass below runs only after the
                // previous one has finished.
                await using var db = _dbContextFactory.Create();

                await ProcessNewRecords(intuneConfigurationSettingDefinitions, db);
                    await RemoveMissingRecords(intuneConfigurationSettingDefinitions, db);

                    // The update pass runs last. For a setting still in the source, it recomputes
                    // Deleted from the definition. Rows absent from the source keep the Deleted
                    // flag set by the removal pass, because the update pass finds no definition
                    // for them and skips them.
                    await ProcessUpdatedRecords(intuneConfigurationSettingDefinitions, db);
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed, so the completed message still follows and
                // the caller sees no error. Changes that earlier passes already saved stay in the
                // database.
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("SyncIntuneSettingsCatalog completed.");
        }

        /// <summary>
        /// Flags catalog rows whose SettingId has no matching definition Id. It never deletes rows.
        /// The whole table is loaded before filtering, so the match runs in memory over rows times
        /// definitions. Example: rows A, B and C with definitions A and C mark only B as deleted. A
        /// row that is already flagged is flagged and updated again.
        /// </summary>
        private async Task RemoveMissingRecords(IntuneConfigurationSettingDefinition[] settingsDefinitions, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db)
        {
            var deletedList = db.IntuneSettingsCatalog.ToList().Where(er =>
                !settingsDefinitions.Any(sd => sd.Id == er.SettingId)).ToList();

            if (deletedList.Count > 0)
            {
                foreach (var delSetting in deletedList)
                {
                    delSetting.Deleted = true;
                    // Update marks every column of the entity as modified, not only Deleted.
                    db.Update(delSetting);
                }

                // Nothing is saved when no row is missing.
                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Loads every catalog row with its dependencies. For each row that still has a definition,
        /// it compares the listed fields. If any field differs, it copies them over and rewrites
        /// the dependencies. Rows without a definition are left as they are.
        /// </summary>
        private async Task ProcessUpdatedRecords(IntuneConfigurationSettingDefinition[] settingsDefinitions, TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db)
        {
            foreach (var existingRecord in await db.IntuneSettingsCatalog.Include(s => s.IntuneSettingsCatalogDependency).ToListAsync())
            {
                var settingDef = settingsDefinitions.FirstOrDefault(s => s.Id.Equals(existingRecord.SettingId));
                if (settingDef != null)
                {
                    var settingDeleted = IsSettingDefinitionDeleted(settingDef);
                    var setttingIsDeprecated = IsSettingDefinitionDeprecated(settingDef);

                    // Options are stored as Json.NET text, so the same serialization is used for
                    // the comparison and for the stored value.
                    var serializedOptions = JsonConvert.SerializeObject(settingDef.Options);
                    // A definition with null Applicability always counts as changed, so its row is
                    // rewritten and its dependencies are set again on every sync. Fields outside
                    // this list, such as Name, Description, UxBehavior and Platform, are neither
                    // compared nor copied.
                    if (settingDef.BaseUri != existingRecord.BaseUri ||
                        settingDef.OffsetUri != existingRecord.OffsetUri ||
                        settingDef.RootDefinitionId != existingRecord.RootDefinitionId ||
                        settingDef.DisplayName != existingRecord.DisplayName ||
                        settingDef.CategoryName != existingRecord.Category ||
                        settingDef.SettingType != existingRecord.SettingType ||
                        settingDef.DefaultValue != existingRecord.DefaultValue ||
                        serializedOptions != existingRecord.Options ||
                        settingDeleted != existingRecord.Deleted ||
                        !CompareDependency(existingRecord, settingDef) ||
                        setttingIsDeprecated != existingRecord.MarkedAsDeprecated ||
                        settingDef.Visibility != existingRecord.Visibility ||
                        settingDef.Applicability == null ||
                        settingDef.Applicability.Technologies != existingRecord.Technologies
                        )
                    {
                        existingRecord.BaseUri = settingDef.BaseUri;
                        existingRecord.OffsetUri = settingDef.OffsetUri;
                        existingRecord.DisplayName = settingDef.DisplayName;
                        existingRecord.RootDefinitionId = settingDef.RootDefinitionId;
                        existingRecord.SettingType = settingDef.SettingType;
                        existingRecord.Category = settingDef.CategoryName;
                        existingRecord.DefaultValue = settingDef.DefaultValue;
                        existingRecord.Deleted = settingDeleted;
                        existingRecord.MarkedAsDeprecated = setttingIsDeprecated;
                        existingRecord.Options = serializedOptions;
                        existingRecord.Visibility = settingDef.Visibility;
                        // A null Applicability is stored as an empty string, which is also why the
                        // comparison above cannot rely on Technologies alone.
                        existingRecord.Technologies = settingDef.Applicability?.Technologies ?? string.Empty;

                        db.Update(existingRecord);
                        // Dependencies of the setting itself are written with isOption false.
                        // Those of each option are written with isOption true, and all of them are
                        // keyed by the catalog row's Id. When Options is null, only the
                        // setting-level call runs.
                        SetDependency(settingDef.DependedOnBy, settingDef.DependentOn, db, isOption: false, existingRecord.Id);
                        if (settingDef.Options != null)
                        {
                            foreach (var option in settingDef.Options)
                            {
                                SetDependency(option.DependedOnBy, option.DependentOn, db, isOption: true, existingRecord.Id);
                            }
                        }
                    }
                }
            }

            // One save commits every updated row together with whatever SetDependency staged on
            // the context. It runs even when nothing changed.
            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Two filters apply to the outdated settings. First, it drops those that already have a
        /// ConnectWise record for this organization, matched on the catalog Id. Then, for each
        /// agent settings template, it keeps those whose SettingId is a key in the template's text,
        /// toggle or select settings. A setting used by two templates yields two entries, one per
        /// template.
        /// </summary>
        public async Task<OrganizationIntuneSetting[]> GetOrganizationOutdatedSettings(Organization organization, IntuneSetting[] outdatedSettings)
        {
            _taskManager.Write("NotifyOnOutdatedSettings started.");
            var lstToReturn = new List<OrganizationIntuneSetting>();
            try
            {
                var winAgentTemplates = GetWinAgentSettingsDataList(organization.Id);
                await using var db = _dbContextFactory.Create();
                    // This is still an unexecuted query. The Any on the next line runs it once for
                    // each outdated setting, so three outdated settings mean three database
                    // queries.
                    var organizationOutdatedSettingsWithTickets = db.ConnectWiseIntuneSetting.Where(s => s.ItemId == organization.Id);
                    var missedOutdatedObjects = outdatedSettings.Where(s => !organizationOutdatedSettingsWithTickets.Any(o => o.IntuneSettingCatalogId == s.Id)).ToArray();

                    foreach (var item in winAgentTemplates)
                    {
                        var template = GetWinAgentSettings(item.Id);
                        if (template != null)
                        {
                            var intuneSettings = template[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>();
                            if (intuneSettings != null)
                            {
                                // DistinctBy on SettingId collapses catalog rows that share a
                                // SettingId but have different Ids, keeping the first one within
                                // this template.
                                var outdatedObjects = missedOutdatedObjects.Where(s => intuneSettings.TextSettings.Keys.Contains(s.SettingId) || intuneSettings.ToggleSettings.Keys.Contains(s.SettingId) ||
                                intuneSettings.SelectSettings.Keys.Contains(s.SettingId)).DistinctBy(s => s.SettingId).ToArray();

                                if (outdatedObjects.Any())
                                {
                                    // Each entry is tagged with the template's Id and Name, so the
                                    // caller can tell which template uses the setting.
                                    lstToReturn.AddRange(outdatedObjects.Select(s => new OrganizationIntuneSetting
                                    {
                                        Id = s.Id,
                                        SettingId = s.SettingId,
                                        Name = s.Name,
                                        Deleted = s.Deleted,
                                        MarkedAsDeprecated = s.MarkedAsDeprecated,
                                        Category = s.Category,
                                        Platform = s.Platform,
                                        DisplayName = s.DisplayName,
                                        TemplateId = template.Id,
                                        TemplateName = template.Name
                                    }));
                                }
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                // On failure the entries collected so far are still returned.
                _taskManager.WriteError(ex);
            };
            _taskManager.Write("NotifyOnOutdatedSettings completed.");
            return lstToReturn.ToArray();
        }

        /// <summary>
        /// Here, outdated means the Deleted flag that sync sets. The projection runs in the
        /// database query. On success the method returns inside the try, so the completed message
        /// is written only after a failure, which returns an empty array.
        /// </summary>
        public async Task<IntuneSetting[]> GetOutdatedSettings()
        {
            _taskManager.Write("GetOutdatedSettings started.");
            try
            {
                await using var db = _dbContextFactory.Create();
                
                    return db.IntuneSettingsCatalog.Where(s => s.Deleted).Select(s =>
                        new IntuneSetting
                        {
                            BaseUri = s.BaseUri,
                            Category = s.Category,
                            Deleted = s.Deleted,
                            Description = s.Description,
                            DisplayName = s.DisplayName,
                            Id = s.Id,
                            SettingId = s.SettingId,
                            Name = s.Name,
                            DefaultValue = s.DefaultValue,
                            RootDefinitionId = s.RootDefinitionId,
                            Options = s.Options,
                            UxBehavior = s.UxBehavior,
                            MarkedAsDeprecated = s.MarkedAsDeprecated,
                            OffsetUri = s.OffsetUri,
                            Platform = s.Platform
                        }).ToArray();

            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            };
            _taskManager.Write("GetOutdatedSettings completed.");
            return Array.Empty<IntuneSetting>();
        }

        public async Task<string[]> GetIntuneSettingsCategories()
        {
            var result = new List<string>();
            _taskManager.Write("GetIntuneSettingsCategories started.");
            try
            {
                await using var db = _dbContextFactory.Create();
                
                    // Distinct runs in the query, so each category name comes back once. An error
                    // leaves the result empty.
                    result.AddRange(db.IntuneSettingsCatalog.Select(s => s.Category).Distinct());
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            };
            _taskManager.Write("GetIntuneSettingsCategories completed.");
            return result.ToArray();
        }
        /// <summary>
        /// Eager loads the template's settings, each setting's catalog row and that row's
        /// dependencies, so the mapping below needs no further queries. It returns null when the
        /// template is missing or when loading fails.
        /// </summary>
        public async Task<IntuneDeviceTemplate> GetIntuneDeviceTemplate(int templateId)
        {
            _taskManager.Write("GetIntuneDeviceTemplate started.");
            try
            {
                await using var db = _dbContextFactory.Create();

                    var template = db.IntuneDeviceTemplate.Include(t => t.IntuneDeviceTemplateSetting).ThenInclude(s => s.SettingsCatalog).ThenInclude(s => s.IntuneSettingsCatalogDependency)
                        .FirstOrDefault(t => t.Id == templateId);
                    if (template != null)
                    {
                        return new IntuneDeviceTemplate
                        {
                            Id = template.Id,
                            Name = template.Name,
                            Platform = (IntuneSettingsPlatformType)template.PlatformType,
                            BaselinePolicy = template.BaselinePolicy,
                            Settings = template.IntuneDeviceTemplateSetting.Select(s => new IntuneDeviceTemplateSetting()
                            {
                                Id = s.Id,
                                Options = s.SettingsCatalog.Options,
                                SettingId = s.SettingsCatalog.SettingId,
                                Value = s.SettingValue,
                                SettingCatalogId = s.SettingsCatalogId,
                                TemplateId = s.DeviceTemplateId,
                                UxBehavior = s.SettingsCatalog.UxBehavior,
                                Category = s.SettingsCatalog.Category,
                                DisplayName = s.SettingsCatalog.DisplayName,
                                Dependencies = s.SettingsCatalog.IntuneSettingsCatalogDependency.Select(i => new IntuneSettingDependency
                                {
                                    ParentSettingId = i.ParentSettingId,
                                    Required = i.Required,
                                    DependedOnBy = i.DependedOnBy,
                                    DependentOn = i.DependentOn,
                                    Id = i.Id,
                                    IsOption = i.IsOption
                                }).ToArray()
                            }).ToArray()
                        };
                    }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            };
            _taskManager.Write("GetIntuneDeviceTemplate completed.");
            return null;
        }

        /// <summary>
        /// A missing template is a silent no-op, and failures are only logged. So the caller cannot
        /// tell whether anything was removed.
        /// </summary>
        public async Task DeleteIntuneDeviceTemplate(int templateId)
        {
            _taskManager.Write("DeleteIntuneDeviceTemplate started.");
            try
            {
                await using var db = _dbContextFactory.Create();

                    var template = db.IntuneDeviceTemplate.FirstOrDefault(t => t.Id == templateId);
                    if (template != null)
                    {
                        db.IntuneDeviceTemplate.Remove(template);
                        await db.SaveChangesAsync();
                    }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            };
            _taskManager.Write("DeleteIntuneDeviceTemplate completed.");
        }
    }
}
