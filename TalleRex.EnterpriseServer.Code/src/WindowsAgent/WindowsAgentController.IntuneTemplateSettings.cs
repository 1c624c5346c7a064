/*
 * Reads the Intune settings catalog table and turns catalog rows into IntuneSetting objects,
 * either for the settings a template already holds values for or as a sorted, paged list of
 * settings a template does not use yet. The two paging methods build the same query chain:
 * platform and UxBehavior predicates, FilterSettings, an optional category, an optional search
 * from ApplyIntuneCatalogSearchFilter, a sort on Name, a count, then Skip/Take. They differ only
 * in where the set of already-used setting ids comes from. The row-to-object mapping exists three
 * times, once in EntityToIntuneSetting and once inline in each paging projection, so a field
 * change must be made in all three.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Any exception, including one from the database or from a null dictionary on
        /// templateIntuneSettings, is passed to _taskManager.WriteError, and the method then
        /// returns an empty array. To the caller, a failure looks the same as a template with no
        /// matching settings.
        /// </summary>
        public async Task<IntuneSetting[]> LoadTemplateIntuneCatalogSettings(DeviceIntuneSettings templateIntuneSettings,IntuneSettingsPlatformType platform)
        {
            var result = Array.Empty<IntuneSetting>();
            try
            {
                await using var dr = _dbContextFactory.Create();

                // Union removes duplicate keys across the three value dictionaries. For example,
                // text keys {a, b} and toggle keys {b} give {a, b}. The set is then used as the id
                // list for the Contains filter.
                var ids = templateIntuneSettings.TextSettings.Keys.ToArray().Union(templateIntuneSettings.ToggleSettings.Keys.ToArray()).Union(templateIntuneSettings.SelectSettings.Keys.ToArray());

                // Platform matching is a case-insensitive substring test on the enum name, so the
                // enum name uppercased only needs to appear somewhere in the stored Platform text.
                // Rows with a null or empty Platform are dropped before that test runs.
                var query = dr.IntuneSettingsCatalog
                    .AsNoTracking()
                    .Include(s => s.IntuneSettingsCatalogDependency)
                    .Where(s=>ids.Contains(s.SettingId)&&!string.IsNullOrEmpty(s.Platform)&& s.Platform.ToUpper().Contains(platform.ToString().ToUpper())); 
                    
                // ToArray runs the query before mapping, so EntityToIntuneSetting runs in memory
                // rather than being translated by the query provider.
                var entities = FilterSettings(query).ToArray();

                result = entities.Select(EntityToIntuneSetting).ToArray();

            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
            }
           
            return result;
        }

        /// <summary>
        /// Reads entity.IntuneSettingsCatalogDependency, which the Include in
        /// LoadTemplateIntuneCatalogSettings loads. Options holding the literal text "null" in any
        /// case becomes a real null, while an empty string is passed through unchanged.
        /// </summary>
        public IntuneSetting EntityToIntuneSetting(IntuneSettingsCatalogEntity entity)
        {
            return new IntuneSetting
            {
                BaseUri = entity.BaseUri,
                Category = entity.Category,
                Description = entity.Description,
                DisplayName = entity.DisplayName,
                Id = entity.Id,
                Name = entity.Name,
                SettingId = entity.SettingId,
                OffsetUri = entity.OffsetUri,
                DefaultValue = entity.DefaultValue,
                Options = !string.IsNullOrEmpty(entity.Options) && entity.Options.Equals("null",StringComparison.InvariantCultureIgnoreCase)?null: entity.Options,
                Platform = entity.Platform,
                UxBehavior = entity.UxBehavior,
                RootDefinitionId = entity.RootDefinitionId,
                Deleted = entity.Deleted,
                MarkedAsDeprecated = entity.MarkedAsDeprecated,
                Dependencies = entity.IntuneSettingsCatalogDependency.Select(i =>
                {
                    return new IntuneSettingDependency
                    {
                        ParentSettingId = i.ParentSettingId,
                        Required = i.Required,
                        DependedOnBy = i.DependedOnBy,
                        DependentOn = i.DependentOn,
                        Id = i.Id,
                        IsOption = i.IsOption
                    };
                }).ToArray(),
            };
        }

        /// <summary>
        /// Lists catalog settings that are not yet linked to templateId through
        /// IntuneDeviceTemplateSetting rows. pageIndex is zero-based.
        /// </summary>
        public async Task<PagedData<IntuneSetting>> GetIntuneSettingsForTemplate(int templateId, string filterColumn,
            string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            await using var dr = _dbContextFactory.Create();

            // This stays an unexecuted query, so the !ids.Contains test further down is composed
            // into the catalog query instead of loading the ids first.
            var ids = dr.IntuneDeviceTemplateSetting.Include(t => t.SettingsCatalog).Where(t=>t.DeviceTemplateId == templateId).Select(s => s.SettingsCatalog.SettingId);

            // Rows with an empty UxBehavior are dropped, as are rows whose UxBehavior equals
            // GroupCategoryName ignoring case.
            var query = dr.IntuneSettingsCatalog.AsNoTracking()
                .Include(s => s.IntuneSettingsCatalogDependency)
                .Where(s=>!string.IsNullOrEmpty(s.UxBehavior)&& s.UxBehavior.ToUpper() != GroupCategoryName.ToUpper() &&s.Platform.ToUpper().Contains(platform.ToString().ToUpper())&& !ids.Contains(s.SettingId));

            query = FilterSettings(query);

            // An empty category or "All" in any case applies no category filter. Any other value
            // must match Category exactly, ignoring case.
            if (!string.IsNullOrEmpty(category) && !category.Equals("All", StringComparison.InvariantCultureIgnoreCase))
            {
                query = query.Where(s =>  s.Category.ToUpper() == category.ToUpper());
            }

            if (!string.IsNullOrEmpty(filterValue))
            {
                query = ApplyIntuneCatalogSearchFilter(query, filterColumn, filterValue);
            }

            // Only the second space-separated token of orderBy is read, and the sort column is
            // always Name. For example, "Name DESC" sorts descending, while "Name", "Name asc" or
            // "" sort ascending. orderBy must not be null, because Split is called on it.
            var orderColumns = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x))
                .ToArray();
            query = orderColumns.Length < 2 || orderColumns[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase)
                ? query.OrderBy(a => a.Name)
                : query.OrderByDescending(a => a.Name);

            // The count is taken before Skip/Take, so Total is the size of the whole filtered set.
            // With pageSize 20 and pageIndex 2, rows 41 to 60 are returned.
            var total = query.Count();
            query = query.Skip(pageSize * pageIndex).Take(pageSize);

            return new PagedData<IntuneSetting>
            {
                Total = total,
                Data = query.Select(d => new IntuneSetting
                {
                    BaseUri = d.BaseUri,
                    Category = d.Category,
                    Description = d.Description,
                    DisplayName = d.DisplayName,
                    Id = d.Id,
                    Name = d.Name,
                    SettingId = d.SettingId,
                    OffsetUri = d.OffsetUri,
                    Options = !string.IsNullOrEmpty(d.Options) && d.Options.Equals("null",StringComparison.InvariantCultureIgnoreCase)?null: d.Options,
                    Platform = d.Platform,
                    UxBehavior = d.UxBehavior,
                    RootDefinitionId = d.RootDefinitionId,
                    Deleted = d.Deleted,
                    MarkedAsDeprecated = d.MarkedAsDeprecated,
                    DefaultValue = d.DefaultValue,
                    Dependencies = d.IntuneSettingsCatalogDependency.Select(i=>new IntuneSettingDependency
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

        /// <summary>
        /// Does the same as GetIntuneSettingsForTemplate, except that the used ids are the keys of
        /// the template's stored IntuneSettings values rather than IntuneDeviceTemplateSetting
        /// rows.
        /// </summary>
        public async Task<PagedData<IntuneSetting>> GetIntuneSettings(int templateId, string filterColumn,
            string filterValue, string orderBy, int pageSize, int pageIndex, IntuneSettingsPlatformType platform, string category)
        {
            // If the IntuneSettings entry deserializes to null, an empty DeviceIntuneSettings is
            // used instead. The following lines replace any null dictionary with an empty one so
            // that the Union below cannot fail on a null.
            var templateIntuneSettings = GetWinAgentSettings(templateId)[WinAgentSettingsKey.IntuneSettings].Get<DeviceIntuneSettings>()??new DeviceIntuneSettings();
            templateIntuneSettings.SelectSettings ??= new Dictionary<string, int>();
            templateIntuneSettings.TextSettings ??= new Dictionary<string, string>();
            templateIntuneSettings.ToggleSettings ??= new Dictionary<string, bool>();


            // This is an in-memory set that the query receives as a list of values. When it is
            // empty, the !ids.Contains test excludes nothing.
            var ids = templateIntuneSettings.TextSettings.Keys.ToArray().Union(templateIntuneSettings.ToggleSettings.Keys.ToArray()).Union(templateIntuneSettings.SelectSettings.Keys.ToArray());

            await using var dr = _dbContextFactory.Create();

            var query = dr.IntuneSettingsCatalog.AsNoTracking()
                .Include(s => s.IntuneSettingsCatalogDependency)
                .Where(s => !string.IsNullOrEmpty(s.UxBehavior) && s.UxBehavior.ToUpper() != GroupCategoryName.ToUpper() && s.Platform.ToUpper().Contains(platform.ToString().ToUpper()) && !ids.Contains(s.SettingId));

            query = FilterSettings(query);

            if (!string.IsNullOrEmpty(category) && !category.Equals("All", StringComparison.InvariantCultureIgnoreCase))
            {
                query = query.Where(s => s.Category.ToUpper() == category.ToUpper());
            }

            if (!string.IsNullOrEmpty(filterValue))
            {
                query = ApplyIntuneCatalogSearchFilter(query, filterColumn, filterValue);
            }

            // As in GetIntuneSettingsForTemplate, the first token is ignored and only a second
            // token other than "ASC" gives a descending sort on Name.
            var orderColumns = orderBy.Split(' ').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            query = orderColumns.Length < 2 || orderColumns[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase)
                ? query.OrderBy(a => a.Name)
                : query.OrderByDescending(a => a.Name);

            // Total is counted on the filtered and sorted query before paging is applied.
            var total = query.Count();
            query = query.Skip(pageSize * pageIndex).Take(pageSize);

            return new PagedData<IntuneSetting>
            {
                Total = total,
                Data = query.Select(d => new IntuneSetting
                {
                    BaseUri = d.BaseUri,
                    Category = d.Category,
                    Description = d.Description,
                    DisplayName = d.DisplayName,
                    Id = d.Id,
                    Name = d.Name,
                    SettingId = d.SettingId,
                    OffsetUri = d.OffsetUri,
                    Options = !string.IsNullOrEmpty(d.Options) && d.Options.Equals("null", StringComparison.InvariantCultureIgnoreCase) ? null : d.Options,
                    Platform = d.Platform,
                    UxBehavior = d.UxBehavior,
                    RootDefinitionId = d.RootDefinitionId,
                    Deleted = d.Deleted,
                    DefaultValue = d.DefaultValue,
                    MarkedAsDeprecated = d.MarkedAsDeprecated,
                    Dependencies = d.IntuneSettingsCatalogDependency.Select(i => new IntuneSettingDependency
                    {
                        DependedOnBy = i.DependedOnBy,
                        DependentOn = i.DependentOn,
                        Id = i.Id,
                        IsOption = i.IsOption,
                        ParentSettingId = i.ParentSettingId,
                        Required = i.Required
                    }).ToArray()
                }).ToArray()
            };
        }

        /// <summary>
        /// Builds a case-insensitive "contains" search as LIKE '%value%'. The % and _ characters in
        /// filterValue are not escaped, so they act as wildcards. filterColumn is matched exactly
        /// and case-sensitively: "Name" also searches DisplayName, and any other value, such as
        /// "name" or null, falls to the default branch, which searches Category, SettingId, Name
        /// and DisplayName.
        /// </summary>
        private IQueryable<IntuneSettingsCatalogEntity> ApplyIntuneCatalogSearchFilter(IQueryable<IntuneSettingsCatalogEntity> query, string filterColumn, string filterValue)
        {
            Expression<Func<IntuneSettingsCatalogEntity, bool>> predicate = filterColumn switch
            {
                "Name" => s => EF.Functions.Like(s.Name.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())) || EF.Functions.Like(s.DisplayName.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())),
                "Platform" => s => EF.Functions.Like(s.Platform.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())),
                "SettingId" => s => EF.Functions.Like(s.SettingId.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())),
                "Category" => s => EF.Functions.Like(s.Category.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())),
                _ => s => EF.Functions.Like(s.Category.ToUpper(), string.Format("%{0}%", filterValue.ToUpper()))
                   || EF.Functions.Like(s.SettingId.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())) || EF.Functions.Like(s.Name.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())) || EF.Functions.Like(s.DisplayName.ToUpper(), string.Format("%{0}%", filterValue.ToUpper())),
            };
            // Where adds this predicate to the predicates already on the query, so the search only
            // narrows the earlier filters.
            return query.Where(predicate);
        }
        
    }
}
