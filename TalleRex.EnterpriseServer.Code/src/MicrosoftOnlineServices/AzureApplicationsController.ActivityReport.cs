/*
 * Builds a sign-in activity report for Azure applications linked to the given scope items and
 * renders it as Excel sheet columns. GetActivityReportData reads the tenant links whose sign-in
 * activity is known and joins each to its catalog entry. It adds the organization name, classifies
 * each row as never signed in, stale or dormant high-risk, and sorts the rows.
 * GenerateActivityExcelReportData turns those rows into cell text, using ActivityStatusLabel and
 * FormatSignInStamp. A cell is flagged red by prefixing its text with ExcelReportGenerator.Red.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    using System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Security.Cryptography;
    using global::System.Text.Json;

    using TalleRex.Base.Defer;
    using TalleRex.EnterpriseServer.Code.Data;
    using TalleRex.EnterpriseServer.Code.Data.Entity;
    using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
    using TalleRex.EnterpriseServer.Code.HostedSolution;
    using TalleRex.EnterpriseServer.Code.Reports;
    using TalleRex.Providers.Base.Common;

    using Newtonsoft.Json;

    using NodaTime;

    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        private List<ActivityReportRow> GetActivityReportData(List<int> scopeItemIds)
        {
            // An empty scope returns before a database context is created, so no query runs.
            if (scopeItemIds.Count == 0)
            {
                return [];
            }

            using EnterpriseServerContext ctx = _dbContextFactory.Create();

            // Only links whose sign-in activity is known are read, and the inner join drops any
            // link whose ApplicationId has no catalog row. ToList materializes the result, so the
            // loop below works in memory.
            var rows = ctx.AzureApplicationTenantLink
                .Where(l => l.SignInActivityKnown && scopeItemIds.Contains(l.ItemId))
                .Join(
                    ctx.AzureApplicationCatalog,
                    l => l.ApplicationId,
                    c => c.Id,
                    (l, c) => new
                    {
                        l.ItemId,
                        c.DisplayName,
                        c.AppId,
                        l.ResourceType,
                        l.LastSignInDateUtc,
                        l.LastSignInOverallDateUtc,
                        l.LastSignInDelegatedDateUtc,
                        l.LastSignInAppAuthDateUtc,
                        l.HighRiskPermissionsJson,
                        l.AccountEnabled
                    })
                .ToList();

            // The current instant is read once, so every row's staleness and day count uses the
            // same moment. If the threshold were 90 days, the cutoff is now minus 90 days. The
            // comparison is strictly less-than, so a sign-in exactly at the cutoff is not stale.
            DateTime nowUtc = _clock.GetCurrentInstant().ToDateTimeUtc();
            DateTime staleCutoff = nowUtc.AddDays(-DormantSignInThresholdDays);
            // Caches one name per ItemId, so each organization is fetched at most once. When
            // GetOrganization returns null, the empty string is cached too and is not looked up
            // again.
            var customerNameByItemId = new Dictionary<int, string>();

            List<ActivityReportRow> result = [];
            foreach (var r in rows)
            {
                if (!customerNameByItemId.TryGetValue(r.ItemId, out string? customerName))
                {
                    customerName = _organizationController.Value.GetOrganization(r.ItemId)?.Name ?? string.Empty;
                    customerNameByItemId[r.ItemId] = customerName;
                }

                // An empty result here means the row has no high-risk permissions, which keeps it
                // out of the dormant high-risk flag below.
                string permissions = JoinJsonStringArray(r.HighRiskPermissionsJson);

                bool neverSignedIn = !r.LastSignInDateUtc.HasValue;
                // The two flags cannot both be true: a missing date is never stale, and a stale
                // row always has a date.
                bool isStale = r.LastSignInDateUtc.HasValue && r.LastSignInDateUtc < staleCutoff;

                result.Add(new ActivityReportRow
                {
                    CustomerName = customerName,
                    DisplayName = r.DisplayName,
                    AppId = r.AppId,
                    ResourceType = r.ResourceType,
                    LastSignInDateUtc = r.LastSignInDateUtc,
                    DaysSinceLastSignIn = r.LastSignInDateUtc.HasValue
                        ? (int)(nowUtc - r.LastSignInDateUtc.Value).TotalDays
                        : null,
                    LastSignInOverallDateUtc = r.LastSignInOverallDateUtc,
                    LastSignInDelegatedDateUtc = r.LastSignInDelegatedDateUtc,
                    LastSignInAppAuthDateUtc = r.LastSignInAppAuthDateUtc,
                    HighRiskPermissions = permissions,
                    AccountEnabled = r.AccountEnabled,
                    NeverSignedIn = neverSignedIn,
                    IsStale = isStale,
                    // "Dormant" = holds high-risk authority yet hasn't authenticated recently — these are the
                    // candidates for an unintended retained grant and should be reviewed first.
                    IsDormantHighRisk = !string.IsNullOrEmpty(permissions) && (neverSignedIn || isStale)
                });
            }

            // Dormant high-risk rows come first because descending order puts true before false.
            // Within each group, the oldest sign-in comes first. A missing date sorts as
            // DateTime.MinValue, so never-signed-in rows lead their group. Customer and then
            // display name break ties.
            return result
                .OrderByDescending(r => r.IsDormantHighRisk)
                .ThenBy(r => r.LastSignInDateUtc ?? DateTime.MinValue)
                .ThenBy(r => r.CustomerName)
                .ThenBy(r => r.DisplayName)
                .ToList();
        }

        /// <summary>
        /// Checks run in priority order: dormant high-risk wins over never signed in, which wins
        /// over stale. Only the dormant label carries the red prefix.
        /// </summary>
        private static string ActivityStatusLabel(ActivityReportRow row)
        {
            if (row.IsDormantHighRisk)
            {
                return ExcelReportGenerator.Red + "Dormant (high-risk)";
            }

            if (row.NeverSignedIn)
            {
                return "Never signed in";
            }

            return row.IsStale ? $"Stale ({DormantSignInThresholdDays}+ days)" : "Active";
        }

        /// <summary>
        /// Each of the twelve columns gets exactly one value per row, added in the same order.
        /// Index i in every Values list therefore belongs to row i. The returned list order is the
        /// column order of the sheet.
        /// </summary>
        private static IEnumerable<ExcelSheetColumn> GenerateActivityExcelReportData(List<ActivityReportRow> rows)
        {
            ExcelSheetColumn customerColumn = new ExcelSheetColumn
            {
                Name = "Customer",
                Width = 30,
                Values = new List<string>()
            };
            ExcelSheetColumn appColumn = new ExcelSheetColumn
            {
                Name = "Application",
                Width = 40,
                Values = new List<string>()
            };
            ExcelSheetColumn appIdColumn = new ExcelSheetColumn
            {
                Name = "App ID",
                Width = 38,
                Values = new List<string>()
            };
            ExcelSheetColumn typeColumn = new ExcelSheetColumn
            {
                Name = "Type",
                Width = 16,
                Values = new List<string>()
            };
            ExcelSheetColumn lastSignInColumn = new ExcelSheetColumn
            {
                Name = "Last Sign-in",
                Width = 16,
                Values = new List<string>()
            };
            ExcelSheetColumn daysColumn = new ExcelSheetColumn
            {
                Name = "Days Since",
                Width = 12,
                Values = new List<string>()
            };
            ExcelSheetColumn overallColumn = new ExcelSheetColumn
            {
                Name = "Overall Sign-in",
                Width = 18,
                Values = new List<string>()
            };
            ExcelSheetColumn delegatedColumn = new ExcelSheetColumn
            {
                Name = "Delegated Client",
                Width = 18,
                Values = new List<string>()
            };
            ExcelSheetColumn appAuthColumn = new ExcelSheetColumn
            {
                Name = "App Authentication",
                Width = 18,
                Values = new List<string>()
            };
            ExcelSheetColumn statusColumn = new ExcelSheetColumn
            {
                Name = "Status",
                Width = 22,
                Values = new List<string>()
            };
            ExcelSheetColumn permissionsColumn = new ExcelSheetColumn
            {
                Name = "High-Risk Permissions",
                Width = 50,
                Values = new List<string>()
            };
            ExcelSheetColumn accountEnabledColumn = new ExcelSheetColumn
            {
                Name = "Account Enabled",
                Width = 14,
                Values = new List<string>()
            };

            // A ResourceType of 1 is shown as "App Registration"; every other value is shown as
            // "Enterprise App".
            const byte serviceprincipal_ResourceType_AppRegistration = 1;

            foreach (ActivityReportRow r in rows)
            {
                // For dormant high-risk rows, only the application name cell gets the red prefix;
                // the customer and App ID cells stay plain.
                string rowColor = r.IsDormantHighRisk ? ExcelReportGenerator.Red : string.Empty;

                customerColumn.Values.Add(r.CustomerName ?? string.Empty);
                appColumn.Values.Add(rowColor + r.DisplayName);
                appIdColumn.Values.Add(r.AppId ?? string.Empty);
                typeColumn.Values.Add(r.ResourceType == serviceprincipal_ResourceType_AppRegistration ? "App Registration" : "Enterprise App");
                // "Never" is always flagged red; a known date is red only when stale.
                lastSignInColumn.Values.Add(r.LastSignInDateUtc.HasValue
                    ? $"{(r.IsStale ? ExcelReportGenerator.Red : string.Empty)}{r.LastSignInDateUtc.Value.ToLocalTime():d}"
                    : ExcelReportGenerator.Red + "Never");
                // The day count uses the invariant culture, while the date cells use the current
                // culture's short date pattern.
                daysColumn.Values.Add(r.DaysSinceLastSignIn.HasValue ? r.DaysSinceLastSignIn.Value.ToString(global::System.Globalization.CultureInfo.InvariantCulture) : string.Empty);
                overallColumn.Values.Add(FormatSignInStamp(r.LastSignInOverallDateUtc));
                delegatedColumn.Values.Add(FormatSignInStamp(r.LastSignInDelegatedDateUtc));
                appAuthColumn.Values.Add(FormatSignInStamp(r.LastSignInAppAuthDateUtc));
                // The status text comes from ActivityStatusLabel, so its priority order decides
                // which label a row shows.
                statusColumn.Values.Add(ActivityStatusLabel(r));
                // Any non-empty permissions text is flagged red, whether or not the application is
                // dormant.
                permissionsColumn.Values.Add(
                    string.IsNullOrEmpty(r.HighRiskPermissions)
                        ? string.Empty
                        : ExcelReportGenerator.Red + r.HighRiskPermissions);
                // A null AccountEnabled leaves the cell blank instead of showing "No".
                accountEnabledColumn.Values.Add(
                    r.AccountEnabled.HasValue ? (r.AccountEnabled.Value ? "Yes" : "No") : string.Empty);
            }

            return new List<ExcelSheetColumn>
            {
                customerColumn,
                appColumn,
                appIdColumn,
                typeColumn,
                lastSignInColumn,
                daysColumn,
                overallColumn,
                delegatedColumn,
                appAuthColumn,
                statusColumn,
                permissionsColumn,
                accountEnabledColumn
            };
        }

        private static string FormatSignInStamp(DateTime? stamp)
        {
            // The UTC stamp is converted to local time and formatted as a short date. A null stamp
            // gives an empty cell, so sign-in types with no recorded activity show blank instead
            // of "Never".
            return stamp.HasValue ? stamp.Value.ToLocalTime().ToString("d") : string.Empty;
        }
    }
}
