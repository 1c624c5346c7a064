using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class AzureApplicationsController : IAzureApplicationsController
{
    /// <summary>
    /// Returns the publisher report as plain rows for every app linked to a
    /// tenant in scope, unverified multi-tenant apps first; linked-tenant
    /// customers are pre-capped strings rather than a per-row customer list.
    /// </summary>
    internal List<PublisherReportRow> GetPublisherReportData(List<int> scopeItemIds)
    {
        // An empty scope returns no rows before any database query is made.
        if (scopeItemIds.Count == 0)
        {
            return new List<PublisherReportRow>();
        }

        using EnterpriseServerContext db = _dbContextFactory.Create();

        // Candidate apps = those with at least one link to a tenant in scope.
        var apps = db.AzureApplicationCatalog
            .Where(c => c.AzureApplicationTenantLink.Any(l => scopeItemIds.Contains(l.ItemId)))
            .Select(c => new
            {
                c.Id,
                c.AppId,
                c.DisplayName,
                c.Publisher,
                c.PublisherDomain,
                c.IsPublisherVerified,
                c.IsMultiTenant,
            })
            .ToList();
        if (apps.Count == 0)
        {
            return new List<PublisherReportRow>();
        }

        // Distinct tenant item ids per app (for counting / naming customers).
        var appIds = apps.Select(a => a.Id).ToList();
        // Each link row holds one ApplicationId and one ItemId. The Distinct calls dedupe repeated
        // links, so CustomerCount counts each tenant once per app.
        var linkTargets = db.AzureApplicationTenantLink
            .Where(l => appIds.Contains(l.ApplicationId) && scopeItemIds.Contains(l.ItemId))
            .Select(l => new { l.ApplicationId, l.ItemId })
            .ToList()
            .GroupBy(l => l.ApplicationId)
            .ToDictionary(g => g.Key, g => g.Select(l => l.ItemId).Distinct().ToList());

        // Organization display name by item id, resolved once and cached.
        var orgNameById = new Dictionary<int, string>();

        var rows = new List<PublisherReportRow>();
        foreach (var a in apps)
        {
            // An app can appear in apps but not here if its links changed between the two queries.
            // It then gets a count of zero and an empty customer cell.
            var tenantIds = linkTargets.TryGetValue(a.Id, out var ids) ? ids : new List<int>();
            var names = new List<string>();
            foreach (var itemId in tenantIds)
            {
                // The cache is shared across all apps, so an organization linked to many apps is
                // looked up only once. A missing organization is cached as empty and is not
                // retried.
                if (!orgNameById.TryGetValue(itemId, out var name))
                {
                    name = _organizationController.Value.GetOrganization(itemId)?.Name ?? string.Empty;
                    orgNameById[itemId] = name;
                }

                // Unnamed or unresolved organizations still count in CustomerCount but are left
                // out of the name list. The count can therefore exceed the number of names shown.
                if (!string.IsNullOrEmpty(name))
                {
                    names.Add(name);
                }
            }

            // Names are sorted case-insensitively so the capped list in JoinCappedNames always
            // keeps the same first ten names.
            names.Sort(StringComparer.OrdinalIgnoreCase);

            rows.Add(new PublisherReportRow
            {
                AppId = a.AppId,
                DisplayName = a.DisplayName,
                Publisher = a.Publisher,
                PublisherDomain = a.PublisherDomain,
                IsPublisherVerified = a.IsPublisherVerified,
                IsMultiTenant = a.IsMultiTenant,
                CustomerCount = tenantIds.Count,
                CustomersDisplay = JoinCappedNames(names),
            });
        }

        // IsUnverifiedMultiTenant sorts descending because true orders after false, so the flagged
        // apps come first; ties are ordered by DisplayName using the default comparer.
        return rows.OrderByDescending(r => r.IsUnverifiedMultiTenant)
            .ThenBy(r => r.DisplayName)
            .ToList();
    }

    /// <summary>
    /// Joins names comma-space, capping at 10 with a "+N more" suffix
    /// to avoid an unbounded cell for a common third-party app in many tenants.
    /// </summary>
    private static string JoinCappedNames(List<string> names)
    {
        if (names.Count == 0)
        {
            return string.Empty;
        }

        if (names.Count > 10)
        {
            // With 13 names, this gives the first ten joined, then " +3 more".
            return $"{string.Join(", ", names.Take(10))} +{names.Count - 10} more";
        }

        return string.Join(", ", names);
    }

    /// <summary>
    /// Shapes the publisher report into sheet columns, with red highlight on
    /// each unverified multi-tenant app's DisplayName, its Verified Publisher
    /// cell and its Trust cell, so they are conspicuous regardless of row order.
    /// </summary>
    private static IEnumerable<ExcelSheetColumn> GeneratePublisherExcelReportData(
        List<PublisherReportRow> rows)
    {
        var appColumn = new ExcelSheetColumn { Name = "Application", Width = 40, Values = new List<string>() };
        var appIdColumn = new ExcelSheetColumn { Name = "App ID", Width = 38, Values = new List<string>() };
        var publisherColumn = new ExcelSheetColumn { Name = "Publisher", Width = 30, Values = new List<string>() };
        var domainColumn = new ExcelSheetColumn { Name = "Publisher Domain", Width = 30, Values = new List<string>() };
        var verifiedColumn = new ExcelSheetColumn { Name = "Verified Publisher", Width = 16, Values = new List<string>() };
        var audienceColumn = new ExcelSheetColumn { Name = "Audience", Width = 16, Values = new List<string>() };
        var trustColumn = new ExcelSheetColumn { Name = "Trust", Width = 24, Values = new List<string>() };
        var customersColumn = new ExcelSheetColumn { Name = "Customers", Width = 12, Values = new List<string>() };
        var customerNamesColumn = new ExcelSheetColumn { Name = "Customer Names", Width = 50, Values = new List<string>() };

        foreach (var r in rows)
        {
            var unverified = r.IsUnverifiedMultiTenant;
            // The Red prefix is a marker that ExcelReportGenerator reads to highlight the cell.
            // Plain cells get an empty prefix, so their text is unchanged.
            appColumn.Values.Add((unverified ? ExcelReportGenerator.Red : string.Empty) + r.DisplayName);
            appIdColumn.Values.Add(r.AppId ?? string.Empty);
            publisherColumn.Values.Add(r.Publisher ?? string.Empty);
            domainColumn.Values.Add(r.PublisherDomain ?? string.Empty);
            // A verified publisher never takes the red marker, even when the app is multi-tenant.
            verifiedColumn.Values.Add(r.IsPublisherVerified
                ? "Yes"
                : (unverified ? ExcelReportGenerator.Red : string.Empty) + "No");
            audienceColumn.Values.Add(r.IsMultiTenant ? "Multi-tenant" : "Single-tenant");
            trustColumn.Values.Add(r.IsPublisherVerified
                ? "Verified"
                : unverified ? ExcelReportGenerator.Red + "Unverified (multi-tenant)" : "Unverified (single-tenant)");
            // Invariant culture keeps the count free of locale digit grouping.
            customersColumn.Values.Add(r.CustomerCount.ToString(CultureInfo.InvariantCulture));
            customerNamesColumn.Values.Add(r.CustomersDisplay ?? string.Empty);
        }

        // Column order here sets the sheet's column order. Every column gets exactly one value per
        // row, which keeps the rows aligned.
        return new List<ExcelSheetColumn>
        {
            appColumn, appIdColumn, publisherColumn, domainColumn, verifiedColumn, audienceColumn,
            trustColumn, customersColumn, customerNamesColumn,
        };
    }

    public List<ConsentedAppReportItem> GetConsentedAppsReportData(int organizationItemId = 0)
    {
        var reportData = new List<ConsentedAppReportItem>();

        _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(
            _taskManager.TopTask.PackageId,
            (org, packageId, settings, mos) =>
            {
                try
                {
                    // A value of zero or less means all organizations. A positive id skips every
                    // other organization.
                    if (organizationItemId > 0 && org.Id != organizationItemId)
                    {
                        return;
                    }

                    // Pass the tenant GUID when set.
                    string tenantGuid = settings.TenantId?.ToString("D", CultureInfo.InvariantCulture);
                    // tenantGuid is null when no TenantId is set.
                    ConsentedAppReportItem[] orgReport = mos.GetConsentedAppsReport(tenantGuid);
                    foreach (ConsentedAppReportItem item in orgReport)
                    {
                        // TenantName is set on each item so that rows merged from many
                        // organizations can still be told apart.
                        item.TenantName = org.Name;
                    }

                    reportData.AddRange(orgReport);
                    _taskManager.Write($"GetConsentedAppsReport for '{org.Name}' completed");
                }
                catch (BusinessErrorException bex)
                {
                    // Under read-only permissions or denied GDAP, a failure is expected. It is
                    // logged as a warning, and the rest of the organizations are still processed.
                    if (settings.AppPermissionsReadOnly || settings.CustomerDeniesGdap)
                    {
                        _taskManager.WriteWarning(
                            $"GetConsentedAppsReport " +
                            $"for '{org.Name}' " +
                            $"failed: {bex.Message}");
                    }
                    else
                    {
                        // Only BusinessErrorException is caught here, so any other exception
                        // escapes this callback.
                        _taskManager.WriteError(bex, $"GetConsentedAppsReport for '{org.Name}' failed");
                    }
                }
            });

        // Organizations that failed add no rows, so a partial report can be returned without
        // error.
        return reportData;
    }

    /// <summary>
    /// Renders the <b>stored</b> catalog report, read from the catalog + link tables
    /// for every linked tenant, as an .xlsx for the account dashboard's download button.
    /// </summary>
    public byte[] GenerateAllCustomersAppsReportFile()
    {
        List<int> orgItemIds;
        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            // Only organizations with at least one link are in scope. If there are none, the list
            // is empty and each report section returns no rows.
            orgItemIds = db.AzureApplicationTenantLink
                .Select(l => l.ItemId)
                .Distinct()
                .ToList();
        }

        return GenerateStoredAppsReportFile(orgItemIds);
    }

    /// <summary>
    /// Renders the <b>stored</b> catalog report for a single organization as an
    /// .xlsx — the same tabs the "All Customers" download produces, filtered to
    /// that one tenant via its link rows. The scope is the passed <paramref name="orgItemId"/>;
    /// the caller must have already verified it belongs to the user's (admin) scope.
    /// </summary>
    public byte[] GenerateOrganizationAppsReportFile(int orgItemId)
    {
        // Zero and negative ids are rejected here. Otherwise an empty or meaningless scope would
        // produce a blank workbook.
        if (orgItemId <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(orgItemId), "An organization is required.");
        }

        return GenerateStoredAppsReportFile(new List<int> { orgItemId });
    }

    /// <summary>
    /// Shared body for the "All Customers" and per-customer downloads: pulls the
    /// stored catalog data for the given org ids and returns the workbook.
    /// </summary>
    private byte[] GenerateStoredAppsReportFile(List<int> scopeItemIds)
    {
        // The clock is read once, so the whole expiration tab is measured against the same
        // instant.
        IEnumerable<ExcelSheetReportData> data = BuildReportSheets(
            GenerateStoredExpirationExcelReportData(
                GetStoredExpirationReportData(scopeItemIds),
                _clock.GetCurrentInstant().ToDateTimeUtc()),
            GetStoredConsentedAppsReportData(scopeItemIds),
            GetHygieneReportData(scopeItemIds),
            GetConsentAuditReportData(scopeItemIds),
            GetActivityReportData(scopeItemIds),
            GetPublisherReportData(scopeItemIds));
        // The stream is disposed at the end of this method, so its bytes are copied out first with
        // ToArray.
        using var stream = new ExcelReportGenerator(data).Generate();
        return stream.ToArray();
    }
}
