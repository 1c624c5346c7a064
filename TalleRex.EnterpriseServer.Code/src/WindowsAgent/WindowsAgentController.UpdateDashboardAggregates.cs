/*
 * Counts how up to date the visible devices are with Windows updates, for a dashboard. The method
 * checks the quality thresholds, loads the OS servicing catalog, and builds and access-checks a
 * device filter. It then reads one projected row per joined device and location.
 * WindowsUpdateDashboardRules gives each row a feature status, a quality status and an overall
 * status. These are added to counters, together with cloud update readiness, readiness reasons and
 * transition state. Filter options are added from the same context before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    public UpdateDashboardAggregates GetUpdateDashboardAggregates(UpdateDashboardFilter filter)
    {
        // The thresholds are checked first, before the catalog is loaded and before any database
        // context is opened.
        WindowsUpdateDashboardRules.ValidateQualityThresholds(
            filter.QualityCurrentMaxDays,
            filter.QualityExposedMaxDays);

        var catalog = _windowsAgentService.Value.LoadOsServicingCatalog();
        // Two clocks are used: the service's UTC date feeds the catalog-based feature status, and
        // the current UTC time feeds the days-since-last-update count.
        var today = _windowsAgentService.Value.GetTodayUtc();
        var now = DateTime.UtcNow;

        var devicesFilter = BuildDevicesFilter(filter, catalog);
        // The access check runs on the built filter before the database context is created.
        CheckDevicesFilterAccess(devicesFilter);

        // The context is disposed at the end of the method, so it stays open for FillFilterOptions
        // at the end.
        using var dbContext = _dbContextFactory.Create();

        var query = GetDevicesFilteredQuery(dbContext, devicesFilter);

        var devicesResult = new UpdateDashboardAggregates();

        // Project only the columns we need, joined with the device's location.
        var deviceRows = query
            .Join(
                dbContext.DeviceSettingsMapping,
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
                    x.d.DateOfLastWindowsUpdate,
                    CloudUpdateReadiness = x.d.CloudUpdateReadiness,
                    CloudUpdateReadinessReasons = x.d.CloudUpdateReadinessReasons,
                    CloudUpdateTransitionStatus = x.d.CloudUpdateTransitionStatus,
                    LocationName = loc != null ? loc.LocationName : null
                })
            .ToList();

        // The inner join with DeviceSettingsMapping removes devices that have no mapping row. The
        // location step uses DefaultIfEmpty as a left join, so a device without a location still
        // counts, with LocationName null.
        devicesResult.TotalDevices = deviceRows.Count;

        // Cache feature statuses per (OsCaption, OsBuildNumber) pair so the catalog lookup
        // is not recomputed for every device.
        var featureStatusCache = new Dictionary<(string? OsCaption, string? OsBuildNumber), WindowsUpdateDashboardStatus>();

        foreach (var row in deviceRows)
        {
            // Null caption or build values are valid tuple keys. For example, 500 devices on the
            // same caption and build make only one GetFeatureStatus call.
            if (!featureStatusCache.TryGetValue((row.OsCaption, row.OsBuildNumber), out var featureStatus))
            {
                featureStatus = WindowsUpdateDashboardRules.GetFeatureStatus(
                    row.OsCaption, row.OsBuildNumber, catalog, today);
                featureStatusCache[(row.OsCaption, row.OsBuildNumber)] = featureStatus;
            }

            var daysSinceLastUpdate = WindowsUpdateDashboardRules.GetDaysSinceLastUpdate(
                row.DateOfLastWindowsUpdate, now);

            // Quality status depends only on days since the last update and the two filter
            // thresholds, so it is computed for every row and not cached.
            var qualityStatus = WindowsUpdateDashboardRules.GetQualityStatus(
                daysSinceLastUpdate, filter.QualityCurrentMaxDays, filter.QualityExposedMaxDays);

            var overallStatus = WindowsUpdateDashboardRules.GetOverallStatus(featureStatus, qualityStatus);

            // Each of these three switches adds to exactly one bucket, and any other value goes to
            // Unknown. So for feature, quality and overall, Critical + Exposed + Current + Unknown
            // always equals TotalDevices.
            switch (featureStatus)
            {
                case WindowsUpdateDashboardStatus.Critical: devicesResult.FeatureCritical++; break;
                case WindowsUpdateDashboardStatus.Exposed: devicesResult.FeatureExposed++; break;
                case WindowsUpdateDashboardStatus.Current: devicesResult.FeatureCurrent++; break;
                default: devicesResult.FeatureUnknown++; break;
            }

            switch (qualityStatus)
            {
                case WindowsUpdateDashboardStatus.Critical: devicesResult.QualityCritical++; break;
                case WindowsUpdateDashboardStatus.Exposed: devicesResult.QualityExposed++; break;
                case WindowsUpdateDashboardStatus.Current: devicesResult.QualityCurrent++; break;
                default: devicesResult.QualityUnknown++; break;
            }

            switch (overallStatus)
            {
                case WindowsUpdateDashboardStatus.Critical: devicesResult.OverallCritical++; break;
                case WindowsUpdateDashboardStatus.Exposed: devicesResult.OverallExposed++; break;
                case WindowsUpdateDashboardStatus.Current: devicesResult.OverallCurrent++; break;
                default: devicesResult.OverallUnknown++; break;
            }

            // The stored integer is cast straight to the enum. Any value not named below,
            // including undefined integers, is counted as not evaluated.
            var readiness = (CloudUpdateReadiness)row.CloudUpdateReadiness;

            switch (readiness)
            {
                case CloudUpdateReadiness.ReadyForWufbAndAutopatch:
                    devicesResult.CloudUpdateReadyForWufbAndAutopatch++;
                    break;
                case CloudUpdateReadiness.ReadyForWufb:
                    devicesResult.CloudUpdateReadyForWufb++;
                    break;
                case CloudUpdateReadiness.NotReady:
                    devicesResult.CloudUpdateNotReady++;
                    break;
                default:
                    devicesResult.CloudUpdateNotEvaluated++;
                    break;
            }

            // Per-flag breakdown only applies to devices whose readiness has been evaluated.
            if (row.CloudUpdateReadiness != (int)CloudUpdateReadiness.NotEvaluated)
            {
                // Reasons are bit flags, so one device can count under several reasons. For
                // example, NotEntraJoined combined with GpoManaged adds to both counters, and the
                // reason totals need not match the number of evaluated devices.
                var reasons = (CloudUpdateReadinessReasons)row.CloudUpdateReadinessReasons;

                if (reasons.HasFlag(CloudUpdateReadinessReasons.NotEntraJoined))
                    devicesResult.CloudUpdateNotEntraJoined++;

                if (reasons.HasFlag(CloudUpdateReadinessReasons.NotIntuneEnrolled))
                    devicesResult.CloudUpdateNotIntuneEnrolled++;

                if (reasons.HasFlag(CloudUpdateReadinessReasons.UnsupportedOsBuild))
                    devicesResult.CloudUpdateUnsupportedOsBuild++;

                if (reasons.HasFlag(CloudUpdateReadinessReasons.GpoManaged))
                    devicesResult.CloudUpdateGpoManaged++;

                if (reasons.HasFlag(CloudUpdateReadinessReasons.NoQualifyingLicense))
                    devicesResult.CloudUpdateNoQualifyingLicense++;

                if (reasons.HasFlag(CloudUpdateReadinessReasons.NoResolvableUser))
                    devicesResult.CloudUpdateNoResolvableUser++;
            }

            // The nullable cast lets a null transition status, or any value not listed, match no
            // case. Such a device is counted in no transition counter, so these counters can add
            // up to less than TotalDevices.
            switch ((CloudUpdateTransitionStatus?)row.CloudUpdateTransitionStatus)
            {
                case CloudUpdateTransitionStatus.Pending:
                    devicesResult.CloudUpdateTransitionPending++;
                    break;
                case CloudUpdateTransitionStatus.Completed:
                    devicesResult.CloudUpdateTransitionCompleted++;
                    break;
                case CloudUpdateTransitionStatus.Error:
                    devicesResult.CloudUpdateTransitionError++;
                    break;
            }
        }

        // This runs while the context is still open and reuses the request filter and the loaded
        // catalog.
        FillFilterOptions(devicesResult, dbContext, filter, catalog);

        return devicesResult;
    }
}
