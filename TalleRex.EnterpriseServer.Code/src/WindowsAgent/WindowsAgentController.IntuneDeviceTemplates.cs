/*
 * Keeps Intune settings data in the database, using one EnterpriseServerContext per public call.
 * It adds new settings catalog definitions with their dependency rows and compares stored
 * dependencies with incoming definitions. It also saves device templates with their settings, and
 * lists, reads and creates agentless device profiles. Template creation and update both end in
 * SetIntuneDeviceTemplateSettings, which adds or updates the template's settings and removes
 * stored ones missing from the incoming list. Profile methods call _securityContext.CheckAccess on
 * the organization item id, and some methods log and swallow exceptions through _taskManager while
 * others let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Inserts only definitions whose Id matches no SettingId among all catalog rows; existing
        /// rows are never changed here. Each new entity is saved on its own so that its
        /// database-generated Id exists before its dependency rows are written.
        /// </summary>
        private async Task ProcessNewRecords(IntuneConfigurationSettingDefinition[] settingsDefinitions, EnterpriseServerContext db)
        {
            List<IntuneSettingsCatalogEntity> existingRecords = db.IntuneSettingsCatalog.ToList();
            // existingRecords is loaded once, so if settingsDefinitions holds the same Id twice,
            // both copies pass this filter.
            List<IntuneConfigurationSettingDefinition> toInsert = settingsDefinitions.Where(sd => existingRecords.Any(er => er.SettingId == sd.Id) == false).ToList();

            foreach (IntuneConfigurationSettingDefinition setting in toInsert)
            {
                IntuneSettingsCatalogEntity newEntity = new IntuneSettingsCatalogEntity
                {
                    Platform = setting.Applicability.Platform,
                    Category = setting.CategoryName,
                    Name = setting.Name,
                    DisplayName = setting.DisplayName,
                    Description = setting.Description,
                    SettingId = setting.Id,
                    BaseUri = setting.BaseUri,
                    OffsetUri = setting.OffsetUri,
                    UxBehavior = setting.UxBehavior,
                    RootDefinitionId = setting.RootDefinitionId,
                    SettingType = setting.SettingType,
                    Options = JsonConvert.SerializeObject(setting.Options),
                    Deleted = IsSettingDefinitionDeleted(setting),
                    MarkedAsDeprecated = IsSettingDefinitionDeprecated(setting),
                    DefaultValue = setting.DefaultValue,
                    Technologies = setting.Applicability.Technologies,
                    Visibility = setting.Visibility
                };

                db.IntuneSettingsCatalog.Add(newEntity);
                // Saving here fills newEntity.Id, which SetDependency needs as the
                // IntuneSettingCatalogId of every dependency row.
                await db.SaveChangesAsync();

                // Setting-level dependencies are stored with isOption false, and dependencies
                // declared on options below with isOption true.
                bool updated = SetDependency(setting.DependedOnBy, setting.DependentOn, db, false, newEntity.Id);

                if (setting.Options != null)
                {
                    foreach (SettingOption option in setting.Options)
                    {
                        // SetDependency is on the left of || so it runs for every option; written
                        // as updated || SetDependency(...), short-circuiting would skip all
                        // options after the first one that returned true.
                        updated = SetDependency(option.DependedOnBy, option.DependentOn, db, true, newEntity.Id) || updated;
                    }
                }

                // A second save runs only when dependency rows may have been queued for this
                // setting.
                if (updated)
                {
                    await db.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// Returns true only when each DependedOnBy SettingId and DependentOn OptionItemId of the
        /// setting and its options has a stored row with IsOption false and the same value.
        /// Required, ParentSettingId and stored rows with no incoming counterpart are not checked.
        /// existingRecord.IntuneSettingsCatalogDependency must be non-null, or ToArray throws.
        /// </summary>
        private bool CompareDependency(IntuneSettingsCatalogEntity existingRecord, IntuneConfigurationSettingDefinition setting)
        {
            var existingRegs = existingRecord.IntuneSettingsCatalogDependency.ToArray();
            // A null setting, null options or null arrays count as empty, so a null setting yields
            // true.
            foreach (var item in setting?.DependedOnBy ?? Array.Empty<DependedOnBy>())
            {
                if (!existingRegs.Any(d => !d.IsOption && !string.IsNullOrEmpty(d.DependedOnBy) && d.DependedOnBy.Equals(item.SettingId)))
                {
                    return false;
                }
            }
            foreach (var item in setting?.DependentOn ?? Array.Empty<DependentOn>())
            {
                if (!existingRegs.Any(d => !d.IsOption && !string.IsNullOrEmpty(d.DependentOn) && d.DependentOn.Equals(item.OptionItemId)))
                {
                    return false;
                }
            }
            foreach (var option in setting?.Options ?? Array.Empty<SettingOption>())
            {
                foreach (var item in option?.DependedOnBy ?? Array.Empty<DependedOnBy>())
                {
                    if (!existingRegs.Any(d => !d.IsOption && !string.IsNullOrEmpty(d.DependedOnBy) && d.DependedOnBy.Equals(item.SettingId)))
                    {
                        return false;
                    }
                }
                foreach (var item in option?.DependentOn ?? Array.Empty<DependentOn>())
                {
                    if (!existingRegs.Any(d => !d.IsOption && !string.IsNullOrEmpty(d.DependentOn) && d.DependentOn.Equals(item.OptionItemId)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Queues dependency rows for one catalog entry without saving; the caller calls
        /// SaveChangesAsync. The existence checks query the database, so rows queued earlier in the
        /// same unit of work and not yet saved are not seen.
        /// </summary>
        private bool SetDependency(DependedOnBy[] dependedOnBy, DependentOn[] dependentOn, EnterpriseServerContext db, bool isOption, int settingCatalogId)
        {
            bool updated = false;

            if (dependedOnBy != null && dependedOnBy.Length > 0)
            {
                foreach (var dependency in dependedOnBy)
                {
                    // A DependedOnBy row counts as present only if catalog id, SettingId, Required
                    // and isOption all match; a change in Required alone adds a second row.
                    if (!db.IntuneSettingsCatalogDependency.Any(d => d.IntuneSettingCatalogId == settingCatalogId && d.DependedOnBy == dependency.SettingId &&
                        d.Required == dependency.Required && d.IsOption == isOption))
                    {
                        db.IntuneSettingsCatalogDependency.Add(new IntuneSettingsCatalogDependencyEntity
                        {
                            IntuneSettingCatalogId = settingCatalogId,
                            DependedOnBy = dependency.SettingId,
                            Required = dependency.Required,
                            IsOption = isOption
                        });
                    }
                }

                // updated becomes true whenever the array is non-empty, even if every row already
                // existed, so the caller may save with no pending changes.
                updated = true;
            }

            if (dependentOn != null && dependentOn.Length > 0)
            {
                foreach (var dependency in dependentOn)
                {
                    // A DependentOn row counts as present only if OptionItemId, ParentSettingId
                    // and isOption all match for this catalog id.
                    if (!db.IntuneSettingsCatalogDependency.Any(d => d.IntuneSettingCatalogId == settingCatalogId && d.DependentOn == dependency.OptionItemId &&
                        d.ParentSettingId == dependency.ParentSettingId && d.IsOption == isOption))
                    {
                        db.IntuneSettingsCatalogDependency.Add(new IntuneSettingsCatalogDependencyEntity
                        {
                            IntuneSettingCatalogId = settingCatalogId,
                            DependentOn = dependency.OptionItemId,
                            ParentSettingId = dependency.ParentSettingId,
                            IsOption = isOption
                        });
                    }
                }

                updated = true;
            }

            return updated;
        }

        /// <summary>
        /// Exceptions are logged and not rethrown, so callers cannot tell failure from success. The
        /// settings sync runs even when no template has this Id, and UserScopeId is left as stored.
        /// </summary>
        public async Task UpdateIntuneDeviceTemplate(IntuneDeviceTemplate template)
        {
            _taskManager.Write("UpdateIntuneDeviceTemplate started.");

            try
            {
                await using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    // A missing entity skips only the header update below.
                    IntuneDeviceTemplateEntity? entity = db.IntuneDeviceTemplate.FirstOrDefault(t => t.Id == template.Id);

                    if (entity != null)
                    {
                        entity.Name = template.Name;
                        entity.PlatformType = (int)template.Platform;
                        entity.BaselinePolicy = template.BaselinePolicy;

                        // Update marks every property of the entity as modified, not just the
                        // three assigned above.
                        db.IntuneDeviceTemplate.Update(entity);
                        await db.SaveChangesAsync();
                    }

                    /* add, update or delete settings */

                    await SetIntuneDeviceTemplateSettings(template, db);
                }
            }
            catch(Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("UpdateIntuneDeviceTemplate completed.");
        }

        /// <summary>
        /// Adds or updates settings keyed on the template Id and SettingCatalogId, then deletes
        /// stored settings whose SettingCatalogId is not in template.Settings. template.Settings
        /// must be non-null, and template.Id must already refer to a saved template. All changes
        /// are committed by the single save at the end.
        /// </summary>
        private async Task SetIntuneDeviceTemplateSettings(IntuneDeviceTemplate template, EnterpriseServerContext db)
        {
            foreach (IntuneDeviceTemplateSetting setting in template.Settings)
            {
                // This lookup queries the database, so a SettingCatalogId listed twice in
                // template.Settings is not found for either copy and both are added.
                IntuneDeviceTemplateSettingEntity? existingSetting = db.IntuneDeviceTemplateSetting.FirstOrDefault(s => s.DeviceTemplateId == template.Id && s.SettingsCatalogId == setting.SettingCatalogId);
                
                if(existingSetting != null)
                {
                    existingSetting.SettingValue = setting.Value;
                }
                else
                {
                    db.IntuneDeviceTemplateSetting.Add(new IntuneDeviceTemplateSettingEntity
                    {
                        DeviceTemplateId = template.Id,
                        SettingValue = setting.Value,
                        SettingsCatalogId = setting.SettingCatalogId
                    });
                }
            }
            //delete removed records
            List<IntuneDeviceTemplateSettingEntity> toDelete = db.IntuneDeviceTemplateSetting
                .Where(s => s.DeviceTemplateId == template.Id)
                .ToList().Where(es => !template.Settings.Any(s => s.SettingCatalogId == es.SettingsCatalogId))
                .ToList();

            // The stored rows are loaded into memory before being filtered, because
            // template.Settings is a local collection. Rows queued above are not yet saved and so
            // are never candidates. For example, with stored ids 1, 2 and 3 and incoming ids 2 and
            // 4, row 2 is updated, 4 is added, and 1 and 3 are deleted.
            db.IntuneDeviceTemplateSetting.RemoveRange(toDelete);
            // One save commits the updates, inserts and deletes together.
            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Unlike the update path, this method has no try/catch, so database errors reach the
        /// caller.
        /// </summary>
        public async Task<int> CreateIntuneDeviceTemplate(IntuneDeviceTemplate template)
        {
            await using EnterpriseServerContext db = _dbContextFactory.Create();

            IntuneDeviceTemplateEntity templateEntity = new IntuneDeviceTemplateEntity
            {
                Name = template.Name,
                PlatformType = (int)template.Platform,
                BaselinePolicy = template.BaselinePolicy,
                UserScopeId = template.UserScopeId
            };

            db.IntuneDeviceTemplate.Add(templateEntity);
            // The template row must be saved first so its generated Id can become DeviceTemplateId
            // for the settings.
            await db.SaveChangesAsync();

            // The caller's template object is changed here and keeps the new Id afterwards.
            template.Id = templateEntity.Id;
            await SetIntuneDeviceTemplateSettings(template, db);

            return templateEntity.Id;
        }

        public async Task<PagedData<IntuneAgentlessDeviceProfile>> GetIntuneDeviceAgentlessProfiles(string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType[] platforms, int orgItemId)
        {
            // query procedures and compare to platforms, and filter
            _securityContext.CheckAccess(orgItemId);
            // The access check comes first, so nothing is queried for an organization item the
            // caller cannot reach.
            await using EnterpriseServerContext db = _dbContextFactory.Create();

            //get records
            var filteredEntities = db.IntuneAgentlessDeviceProfile.Where(t => t.OrgItemId == orgItemId && platforms.Any(p => p == (IntuneSettingsPlatformType)t.PlatformType));
            // An empty or null filterValue leaves the name filter off; otherwise rows whose Name
            // contains the text are kept.
            if (!string.IsNullOrEmpty(filterValue))
            {
                filteredEntities = filteredEntities.Where(t => t.Name.Contains(filterValue));
            }
            //get total records
            var totalCount = await filteredEntities.CountAsync();
            // orderBy is read only at its ends, ignoring case. For example, "Name DESC" sorts by
            // name descending, "name asc" by name ascending, and "Id desc" or any other text by
            // Id. Name sorts add Id as a tie-breaker so pages stay stable.
            bool descending = !string.IsNullOrEmpty(orderBy) && orderBy.TrimEnd().EndsWith("DESC", StringComparison.OrdinalIgnoreCase);
            bool byName = !string.IsNullOrEmpty(orderBy) && orderBy.TrimStart().StartsWith("Name", StringComparison.OrdinalIgnoreCase);
            var orderedEntities = byName
                ? (descending ? filteredEntities.OrderByDescending(t => t.Name).ThenBy(t => t.Id) : filteredEntities.OrderBy(t => t.Name).ThenBy(t => t.Id))
                : (descending ? filteredEntities.OrderByDescending(t => t.Id) : filteredEntities.OrderBy(t => t.Id));
            //filter data
            var result = await orderedEntities
                .Skip(pageIndex * pageSize).Take(pageSize)
                .ToListAsync();

            // List entries carry only header fields; settings are not loaded here.
            IntuneAgentlessDeviceProfile[] profiles = result.Select(t => new IntuneAgentlessDeviceProfile
            {
                Id = t.Id,
                Name = t.Name,
                Platform = (IntuneSettingsPlatformType)t.PlatformType,
                OwnershipType = (IntuneDeviceOwnershipType)t.OwnershipType,
            }).ToArray();

            return new PagedData<IntuneAgentlessDeviceProfile>(profiles, totalCount);
        }

        /// <summary>
        /// Returns null when no profile has this Id or when anything inside the try throws,
        /// including CheckAccess. The "completed" message is written only on those null paths,
        /// because a successful read returns early.
        /// </summary>
        public async Task<IntuneAgentlessDeviceProfile?> GetIntuneAgentlessDeviceProfile(int profileId)
        {
            _taskManager.Write("GetIntuneAgentlessDeviceProfile started.");

            try
            {
                await using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    // The Include chain loads settings, their catalog rows and the catalog
                    // dependency rows that the mapping below reads; without it those navigations
                    // would not be populated.
                    IntuneAgentlessDeviceProfileEntity? entity =
                        db.IntuneAgentlessDeviceProfile.Include(t => t.IntuneAgentlessDeviceProfileSetting)
                        .ThenInclude(s => s.SettingsCatalog)
                        .ThenInclude(s => s.IntuneSettingsCatalogDependency)
                        .FirstOrDefault(t => t.Id == profileId);

                    if (entity != null)
                    {
                        // Access is checked only after loading, because the organization item id
                        // comes from the stored profile.
                        _securityContext.CheckAccess(entity.OrgItemId);

                        return new IntuneAgentlessDeviceProfile
                        {
                            Id = entity.Id,
                            Name = entity.Name,
                            Platform = (IntuneSettingsPlatformType)entity.PlatformType,
                            OwnershipType = (IntuneDeviceOwnershipType)entity.OwnershipType,
                            OrgItemId = entity.OrgItemId,
                            Settings = entity.IntuneAgentlessDeviceProfileSetting.Select(s => new IntuneDeviceTemplateSetting
                            {
                                Id = s.Id,
                                Options = s.SettingsCatalog.Options,
                                SettingId = s.SettingsCatalog.SettingId,
                                Value = s.SettingValue,
                                SettingCatalogId = s.SettingsCatalogId,
                                TemplateId = s.DeviceProfileId,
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
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("GetIntuneAgentlessDeviceProfile completed.");
            return null;
        }

        /// <summary>
        /// Stores only the profile header; no settings are written. The database-generated Id is
        /// returned after the save.
        /// </summary>
        public async Task<int> CreateIntuneAgentlessDeviceProfile(IntuneAgentlessDeviceProfile profile)
        {
            _securityContext.CheckAccess(profile.OrgItemId);
            await using EnterpriseServerContext db = _dbContextFactory.Create();

            IntuneAgentlessDeviceProfileEntity templateEntity = new IntuneAgentlessDeviceProfileEntity
            {
                Name = profile.Name,
                PlatformType = (int)profile.Platform,
                OwnershipType = (int)profile.OwnershipType,
                OrgItemId = profile.OrgItemId
            };

            db.IntuneAgentlessDeviceProfile.Add(templateEntity);
            await db.SaveChangesAsync();

            return templateEntity.Id;
        }
    }
}
