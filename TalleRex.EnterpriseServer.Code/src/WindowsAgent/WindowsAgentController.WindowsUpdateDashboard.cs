/*
 * Produces the Windows update dashboard for the agent controller: a paged device list annotated
 * with OS display version, feature and quality status, filter option lists, and the stored
 * quality-day thresholds. GetDashboardDevicesPaged validates the request thresholds, loads the
 * servicing catalog and the current dates once, fetches rows through GetDeviceUpdateDiagnostics,
 * and passes each row through FillDashboardStatus. When a status filter is requested, paging moves
 * into memory, because the overall status exists only after rows are annotated. The thresholds are
 * read from and saved to the "WindowsUpdateDashboardSettings" bag, with defaults of 7 and 15 days.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController
    {
        /// <summary>
        /// Dashboard updates requisition: derives the per-device OS / build and
        /// friendly display version, computes the feature / quality update status
        /// and applies the requested status filter over FULL (unpaginated) results.
        /// </summary>
        public DeviceUpdateDiagnosticsResult GetDashboardDevicesPaged(UpdateDashboardFilter filter)
        {
            // Runs before any data access, so the thresholds later passed to GetQualityStatus for
            // every row have passed the same check that SaveUpdateDashboardQualityThresholds
            // applies.
            WindowsUpdateDashboardRules.ValidateQualityThresholds(filter.QualityCurrentMaxDays, filter.QualityExposedMaxDays);

            // Load servicing catalog, compute today ONCE per request.
            var catalog     = _windowsAgentService.Value.LoadOsServicingCatalog();
            // Captured once so that every row in this request is judged against the same dates.
            // todayUtc drives feature status, and nowUtc drives days since the last update.
            var todayUtc    = _windowsAgentService.Value.GetTodayUtc();
            var nowUtc      = DateTime.UtcNow;

            // A zero or negative PageSize falls back to 25. For example, PageSize 0 gives pages of
            // 25.
            var pageSize = filter.PageSize > 0 ? filter.PageSize : 25;

            // An OrgItemId or UserId of zero or less becomes null. The name search sets
            // FilterColumn to "name" only when the text isn't blank.
            var baseFilter = new DevicesFilterPaged
            {
                OrgItemId  = filter.OrgItemId > 0 ? filter.OrgItemId : null,
                UserId     = filter.UserId    > 0 ? filter.UserId    : null,
                SettingId  = filter.SettingId,
                Deleted    = false,
                OrderBy    = filter.OrderBy,
                FilterColumn = !string.IsNullOrWhiteSpace(filter.NameSearch) ? "name" : null,
                FilterValue  = filter.NameSearch,
                Criteria     = BuildCriteria(filter, catalog),
            };

            DeviceUpdateDiagnosticsResult result;

            if (filter.StatusFilter is null)
            {
                // Normal paginated path.
                baseFilter.PageIndex = filter.PageIndex;
                baseFilter.PageSize  = pageSize;
                // The database pages these rows. Status is then computed per row afterwards, since
                // it isn't a stored column.
                result = GetDeviceUpdateDiagnostics(baseFilter);

                foreach (var d in result.Items)
                    FillDashboardStatus(d, filter, catalog, todayUtc, nowUtc);

                return result;
            }
            else
            {
                // Need full candidate set for status filtering.
                baseFilter.PageIndex = 0;
                // int.MaxValue pulls every matching device in one call, so memory grows with the
                // number of devices matching the base filter.
                baseFilter.PageSize  = int.MaxValue;
                result = GetDeviceUpdateDiagnostics(baseFilter);

                foreach (var d in result.Items)
                    FillDashboardStatus(d, filter, catalog, todayUtc, nowUtc);

                // Both statuses were assigned by FillDashboardStatus in the loop above, so this
                // filter must stay after that loop.
                var statusFiltered = result.Items
                    .Where(d => WindowsUpdateDashboardRules.GetOverallStatus(
                        d.DashboardFeatureStatus!.Value, d.DashboardQualityStatus!.Value) == filter.StatusFilter.Value)
                    .ToList();

                // Count is the total after status filtering, not the database count, so the pager
                // reflects only matching devices.
                var count = statusFiltered.Count;
                // PageIndex 2 with pageSize 25 gives skip 50, returning items 51 to 75. A skip
                // past the end yields an empty page.
                var skip  = filter.PageIndex * pageSize;

                return new DeviceUpdateDiagnosticsResult
                {
                    Count = count,
                    Items = statusFiltered.Skip(skip).Take(pageSize).ToList()
                };
            }
        }

        /// <summary>
        /// Mutates d in place, setting OsDisplayVersion, DashboardFeatureStatus and
        /// DashboardQualityStatus from the catalog and the request's thresholds.
        /// </summary>
        private static void FillDashboardStatus(
            DeviceUpdateDiagnostic d,
            UpdateDashboardFilter filter,
            List<OsCatalogEntry> catalog,
            DateTime todayUtc,
            DateTime nowUtc)
        {
            // Derive display version from OsBuildNumber + OsCaption (null when no catalog entry or family matches).
            var entry  = OsServicingPolicy.FindOperatingSystem(catalog, d.OsCaption);
            // The family lookup is skipped when the caption has no catalog entry, so
            // OsDisplayVersion stays null in that case.
            var family = entry == null ? null : OsServicingPolicy.FindFamily(d.OsBuildNumber, entry.Families);
            d.OsDisplayVersion = family?.DisplayVersion;

            // Feature and quality statuses are computed for every device so the grid
            // can render them per column.
            d.DashboardFeatureStatus = WindowsUpdateDashboardRules.GetFeatureStatus(
                d.OsCaption,
                d.OsBuildNumber,
                catalog,
                todayUtc);

            // Measured against nowUtc, the full timestamp, rather than todayUtc.
            var days = WindowsUpdateDashboardRules.GetDaysSinceLastUpdate(d.DateOfLastWindowsUpdate, nowUtc);

            // Uses the thresholds carried in the request, not the values stored by
            // SaveUpdateDashboardQualityThresholds.
            d.DashboardQualityStatus = WindowsUpdateDashboardRules.GetQualityStatus(
                days,
                filter.QualityCurrentMaxDays,
                filter.QualityExposedMaxDays);
        }

        /// <summary>
        /// Builds the OS edition/version/location option lists from a distinct projection of the
        /// filtered devices, keeping the dashboard filter bar populated when results are empty (first load).
        /// </summary>
        private void FillFilterOptions(
            UpdateDashboardAggregates agg,
            EnterpriseServerContext dbContext,
            UpdateDashboardFilter filter,
            List<OsCatalogEntry> catalog)
        {
            // Project only what the option lists need, join to the organization locations to carry
            // location names, then evaluate the catalog logic client-side (it can't be translated to SQL).
            var query = GetDevicesFilteredQuery(dbContext, new DevicesFilter
            {
                OrgItemId = filter.OrgItemId > 0 ? filter.OrgItemId : null,
                UserId    = filter.UserId    > 0 ? filter.UserId    : null,
                SettingId = filter.SettingId,
                Deleted   = false,
            });

            // The Join to DeviceSettingsMapping is an inner join, so devices without a mapping row
            // are dropped. SelectMany with DefaultIfEmpty acts as a left join, so devices without
            // a location keep a null LocationName. Distinct shrinks the rows before the
            // client-side catalog work.
            var rows = query
                .Join(dbContext.DeviceSettingsMapping,
                      d => d.ID,
                      dsm => dsm.ID,
                      (d, dsm) => new { d, dsm })
                .SelectMany(
                    x => dbContext.OrganizationLocations
                        .Where(l => l.Id == x.d.OrganizationLocationId)
                        .DefaultIfEmpty(),
                    (x, loc) => new
                    {
                        x.d.OsCaption,
                        x.d.OsBuildNumber,
                        LocationName = loc == null ? null : loc.LocationName
                    })
                .Distinct()
                .ToList();

            // Case-insensitive sets collapse values that differ only in letter case.
            var edStr  = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var verStr = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var r in rows)
            {
                // Rows whose caption matches no catalog entry add no edition or version, but they
                // still feed LocationOptions below.
                var entry = OsServicingPolicy.FindOperatingSystem(catalog, r.OsCaption!);
                if (entry is null) continue;

                // Editions are added only when GetEdition returns a value.
                var edition = OsServicingPolicy.GetEdition(r.OsCaption, entry.Name);
                if (edition != null) edStr.Add(edition);

                var family = OsServicingPolicy.FindFamily(r.OsBuildNumber, entry.Families);
                // A version label is added only when the build number maps to a family.
                if (family != null) verStr.Add(WindowsUpdateDashboardRules.GetFeatureVersionLabel(entry.Name, family));
            }

            // Sorted case-insensitively, to match the set comparer.
            agg.OsEditionOptions = edStr.OrderBy(v => v, StringComparer.OrdinalIgnoreCase).ToArray();
            agg.OsDisplayVersionOptions = verStr.OrderBy(v => v, StringComparer.OrdinalIgnoreCase).ToArray();
            // Built from all rows, including those skipped above. Null and empty names are
            // excluded, and duplicates differing only in case are merged.
            agg.LocationOptions = rows
                .Where(v => !string.IsNullOrEmpty(v.LocationName))
                .Select(v => v.LocationName!)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(v => v, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Applies the same criteria as baseFilter in GetDashboardDevicesPaged, but without OrderBy
        /// or paging.
        /// </summary>
        private static DevicesFilter BuildDevicesFilter(UpdateDashboardFilter filter, List<OsCatalogEntry> catalog)
        {
            return new DevicesFilter
            {
                OrgItemId    = filter.OrgItemId > 0 ? filter.OrgItemId : null,
                UserId       = filter.UserId    > 0 ? filter.UserId    : null,
                SettingId    = filter.SettingId,
                Deleted      = false,
                FilterColumn = !string.IsNullOrWhiteSpace(filter.NameSearch) ? "name" : null,
                FilterValue  = filter.NameSearch,
                Criteria     = BuildCriteria(filter, catalog),
            };
        }

        /// <summary>
        /// Reads the stored quality-update thresholds from the WindowsUpdateDashboardSettings settings bag.
        /// </summary>
        public UpdateDashboardQualityThresholds GetUpdateDashboardQualityThresholds()
        {
            // A missing key falls back to 7 days for current and 15 for exposed.
            var bag = _systemController.Value
                .GetSystemSettingsInternal("WindowsUpdateDashboardSettings", false);

            return new UpdateDashboardQualityThresholds
            {
                CurrentMaxDays = bag.GetInt("QualityCurrentMaxDays", 7),
                ExposedMaxDays = bag.GetInt("QualityExposedMaxDays", 15)
            };
        }

        /// <summary>
        /// Validates and persists the quality-update thresholds to the WindowsUpdateDashboardSettings settings bag.
        /// </summary>
        public int SaveUpdateDashboardQualityThresholds(UpdateDashboardQualityThresholds thresholds)
        {
            // A null argument throws before validation or any write.
            ArgumentNullException.ThrowIfNull(thresholds);

            WindowsUpdateDashboardRules.ValidateQualityThresholds(
                thresholds.CurrentMaxDays, thresholds.ExposedMaxDays);

            // Values are written with the invariant culture, so the stored text doesn't depend on
            // the server's current culture.
            var bag = new TalleRex.EnterpriseServer.Base.System.SystemSettings();
            bag["QualityCurrentMaxDays"] =
                thresholds.CurrentMaxDays.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            bag["QualityExposedMaxDays"] =
                thresholds.ExposedMaxDays.ToString(global::System.Globalization.CultureInfo.InvariantCulture);

            // Returns whatever SetSystemSettings returns for the bag.
            return _systemController.Value.SetSystemSettings("WindowsUpdateDashboardSettings", bag);
        }
    }
}
