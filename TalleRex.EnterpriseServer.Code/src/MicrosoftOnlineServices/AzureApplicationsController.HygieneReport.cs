/*
 * Builds the data for the application hygiene report. GetHygieneReportData joins tenant links for
 * the given scope items to the application catalog, resolves each item's customer name, and
 * flattens every match into a HygieneReportRow sorted by customer, then application name.
 * GenerateHygieneExcelReportData turns those rows into ten parallel spreadsheet columns, one value
 * per row in each, and prefixes cells with the Red marker where a row is flagged. The two methods
 * share no state; the second only reads the list the first returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        /// <summary>
        /// Collects flattened per-application rows used to drive the hygiene reports.
        /// </summary>
        private List<HygieneReportRow> GetHygieneReportData(List<int> scopeItemIds)
        {
            // An empty scope returns at once, before any database context is created or any query
            // runs.
            if (scopeItemIds.Count == 0)
                return new List<HygieneReportRow>();

            using (EnterpriseServerContext db = _dbContextFactory.Create())
            {
                // Only links whose ResourceType equals 1 are read.
                byte appRegType = 1;

                // Project to an anonymous type so the join is evaluated server-side, then resolve
                // organization names client-side.
                var rows = (from l in db.AzureApplicationTenantLink
                            where l.ResourceType == appRegType
                                  && scopeItemIds.Contains(l.ItemId)
                            join c in db.AzureApplicationCatalog
                                on l.ApplicationId equals c.Id
                            select new
                            {
                                // The link's ItemId is kept so each row can be tied to its
                                // organization. An application linked to several scope items
                                // yields one row per link.
                                l.ItemId,
                                c.DisplayName,
                                c.AppId,
                                c.IsMultiTenant,
                                c.AppCreatedDateUtc,
                                c.OwnerCount,
                                c.OwnersJson,
                                c.HasInsecureRedirectUri,
                                c.ImplicitAccessTokenIssuanceEnabled,
                                c.ImplicitIdTokenIssuanceEnabled,
                                c.IsFallbackPublicClient,
                                c.MaxCredentialLifetimeDays
                            })
                            .ToList();

                // The cache is keyed by ItemId, so GetOrganization runs once per distinct item
                // rather than once per row. For example, 12 rows spread over 3 items make 3 calls.
                Dictionary<int, string> orgNameCache = new Dictionary<int, string>();
                List<HygieneReportRow> result = new List<HygieneReportRow>();

                foreach (var r in rows)
                {
                    if (!orgNameCache.TryGetValue(r.ItemId, out string customerName))
                    {
                        var org = _organizationController.Value.GetOrganization(r.ItemId);
                        // A missing organization gives an empty name. That empty name is cached,
                        // so it is not looked up again, and it sorts ahead of named customers.
                        customerName = org?.Name ?? string.Empty;
                        orgNameCache[r.ItemId] = customerName;
                    }

                    // Deserialization is skipped for a null or empty OwnersJson. Otherwise the
                    // JSON must be a string array; malformed JSON throws a JsonException out of
                    // this method.
                    string[] owners = string.IsNullOrEmpty(r.OwnersJson)
                        ? null
                        : JsonSerializer.Deserialize<string[]>(r.OwnersJson);

                    // ImplicitGrant is true if either implicit token flag is set. Owner names are
                    // joined with ", ", so ["a","b"] becomes "a, b", and a null or empty array
                    // becomes an empty string.
                    result.Add(new HygieneReportRow
                    {
                        CustomerName = customerName,
                        DisplayName = r.DisplayName,
                        AppId = r.AppId,
                        IsMultiTenant = r.IsMultiTenant,
                        AppCreatedDateUtc = r.AppCreatedDateUtc,
                        OwnerCount = r.OwnerCount,
                        OwnersDisplay = owners == null || owners.Length == 0
                            ? string.Empty
                            : string.Join(", ", owners),
                        HasInsecureRedirectUri = r.HasInsecureRedirectUri,
                        ImplicitGrant = r.ImplicitAccessTokenIssuanceEnabled || r.ImplicitIdTokenIssuanceEnabled,
                        IsFallbackPublicClient = r.IsFallbackPublicClient,
                        MaxCredentialLifetimeDays = r.MaxCredentialLifetimeDays
                    });
                }

                // The sort is by customer name, with ties broken by application display name, and
                // it materializes a new list.
                return result.OrderBy(r => r.CustomerName).ThenBy(r => r.DisplayName).ToList();
            }
        }

        /// <summary>
        /// Builds the <see cref="ExcelSheetColumn"/> set for the hygiene report.
        ///
        /// Red styling is applied to the Application name of flagged rows, to orphaned
        /// Owners cells and to long-lived-secret cells.
        /// </summary>
        private static IEnumerable<ExcelSheetColumn> GenerateHygieneExcelReportData(List<HygieneReportRow> rows)
        {
            // Each column gets its own list, and every list receives exactly one value per row, so
            // index i refers to the same row in all ten columns.
            var colCustomer = new ExcelSheetColumn { Name = "Customer", Width = 30, Values = new List<string>() };
            var colApp = new ExcelSheetColumn { Name = "Application", Width = 40, Values = new List<string>() };
            var colAppId = new ExcelSheetColumn { Name = "App ID", Width = 38, Values = new List<string>() };
            var colAudience = new ExcelSheetColumn { Name = "Audience", Width = 16, Values = new List<string>() };
            var colAgeDate = new ExcelSheetColumn { Name = "App Created", Width = 18, Values = new List<string>() };
            var colOwners = new ExcelSheetColumn { Name = "Owners", Width = 40, Values = new List<string>() };
            var colRedirect = new ExcelSheetColumn { Name = "Insecure Redirect", Width = 16, Values = new List<string>() };
            var colImplicit = new ExcelSheetColumn { Name = "Implicit Grant", Width = 14, Values = new List<string>() };
            var colPublic = new ExcelSheetColumn { Name = "Public Client", Width = 14, Values = new List<string>() };
            var colSecret = new ExcelSheetColumn { Name = "Max Secret (days)", Width = 16, Values = new List<string>() };

            foreach (var row in rows)
            {
                // Compose the per-row Red status: orphans, insecure redirects and
                // long-lived credentials all flag the row regardless of which column
                // surfaces the underlying signal.
                bool rowIsRed = row.IsOrphaned || row.HasInsecureRedirectUri || row.IsLongLivedSecret;

                colCustomer.Values.Add(row.CustomerName ?? string.Empty);

                // Flagged rows get ExcelReportGenerator.Red prepended to the display name; other
                // rows get the bare name.
                var appCell = (rowIsRed ? ExcelReportGenerator.Red : string.Empty) + row.DisplayName;
                colApp.Values.Add(appCell);

                colAppId.Values.Add(row.AppId ?? string.Empty);
                colAudience.Values.Add(row.IsMultiTenant ? "Multi-tenant" : "Single-tenant");
                // The UTC creation date is converted to the server's local time and formatted with
                // the current culture's short date pattern "d". A missing date leaves the cell
                // blank.
                colAgeDate.Values.Add(row.AppCreatedDateUtc.HasValue
                    ? row.AppCreatedDateUtc.Value.ToLocalTime().ToString("d")
                    : string.Empty);

                // An orphaned row shows a red "0 (orphaned)" whatever OwnerCount holds. Otherwise
                // the cell shows the count with the names appended when present, so 2 with "a, b"
                // gives "2: a, b" and 3 with no names gives "3". An unknown count leaves the cell
                // blank.
                string ownersCell = row.IsOrphaned
                    ? ExcelReportGenerator.Red + "0 (orphaned)"
                    : (row.OwnerCount.HasValue
                        ? $"{row.OwnerCount.Value}{(string.IsNullOrEmpty(row.OwnersDisplay) ? string.Empty : ": " + row.OwnersDisplay)}"
                        : string.Empty);
                colOwners.Values.Add(ownersCell);

                colRedirect.Values.Add(row.HasInsecureRedirectUri ? "Yes" : "No");
                colImplicit.Values.Add(row.ImplicitGrant ? "Yes" : "No");
                colPublic.Values.Add(row.IsFallbackPublicClient ? "Yes" : "No");

                // Only the day count carries the Red prefix, and only when IsLongLivedSecret is
                // set; for example, a flagged 730 becomes Red followed by "730". With no lifetime
                // value the cell is blank.
                string secretCell = row.MaxCredentialLifetimeDays.HasValue
                    ? $"{(row.IsLongLivedSecret ? ExcelReportGenerator.Red : string.Empty)}{row.MaxCredentialLifetimeDays.Value}"
                    : string.Empty;
                colSecret.Values.Add(secretCell);
            }

            // The order of this list is the order in which the columns are returned for the sheet.
            return new List<ExcelSheetColumn>
            {
                colCustomer, colApp, colAppId, colAudience, colAgeDate,
                colOwners, colRedirect, colImplicit, colPublic, colSecret
            };
        }
    }
}
