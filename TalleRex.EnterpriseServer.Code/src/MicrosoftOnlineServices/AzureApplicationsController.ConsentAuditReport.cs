/*
 * Builds a consent audit report for a set of organization item IDs and turns its rows into
 * spreadsheet columns. GetConsentAuditReportData queries tenant links joined to the application
 * catalog. It resolves consented user IDs for all rows in one batch call and looks up each
 * customer name once. It then derives delegated scope and dormancy per row and sorts the result.
 * GenerateConsentAuditExcelReportData takes those rows and fills fifteen columns in one loop.
 * JoinJsonStringArray and ConsentRiskLabel format individual values along the way.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Graph;
using Microsoft.Graph.Models.ODataErrors;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class AzureApplicationsController : IAzureApplicationsController
{
    /// <summary>
    /// Returns consent audit rows for the given organization item IDs.
    /// Includes all consented applications regardless of risk level, with customer names
    /// and resolved consented-user emails.
    /// </summary>
    internal List<ConsentAuditReportRow> GetConsentAuditReportData(List<int> scopeItemIds)
    {
        // An empty scope returns at once, with no database context, query or organization lookup.
        if (scopeItemIds.Count == 0)
            return new List<ConsentAuditReportRow>();

        using EnterpriseServerContext db = _dbContextFactory.Create();
        // Keeps only links with some consent signal: a risk level, admin consent, or a non-null
        // granted or configured permission field. The inner join also drops links whose
        // ApplicationId has no catalog row. ToList materializes the rows so every later step runs
        // in memory.
        var rows = db.AzureApplicationTenantLink
            .Where(l => scopeItemIds.Contains(l.ItemId) &&
                        (l.ConsentRiskLevel != null || l.AdminConsented ||
                         l.GrantedPermissions != null || l.ConfiguredPermissions != null))
            .Join(
                db.AzureApplicationCatalog,
                l => l.ApplicationId,
                c => c.Id,
                (l, c) => new
                {
                    l.ItemId,
                    c.DisplayName,
                    l.ConsentRiskLevel,
                    l.HighRiskPermissionsJson,
                    l.ConfiguredPermissions,
                    l.GrantedPermissions,
                    l.HasAllPrincipalsGrant,
                    l.IsThirdParty,
                    l.AppOwnerOrganizationId,
                    l.AccountEnabled,
                    l.LastSignInDateUtc,
                    l.SignInActivityKnown,
                    c.Publisher,
                    c.PublisherDomain,
                    c.IsPublisherVerified,
                    c.IsMultiTenant
                })
            .ToList();

        // Collect all AAD user IDs from GrantedPermissions across all rows
        Dictionary<int, Dictionary<string, string>> userIdsByItem =
            GetAccountNamesByObjectId(db,
                scopeItemIds,
                rows.SelectMany(l => ParseConsentedUserIds(l.GrantedPermissions)));

        // The cutoff is taken from the injected clock in UTC, so it can be compared directly with
        // LastSignInDateUtc. A sign-in earlier than this counts as stale.
        var clock = _clock.GetCurrentInstant();
        var ninetyDaysAgo = clock.ToDateTimeUtc().AddDays(-90);

        // Resolve customer names once per distinct scope item
        var orgNames = new Dictionary<int, string>();
        var result = new List<ConsentAuditReportRow>();
        foreach (var link in rows)
        {
            // Caches names by ItemId, so GetOrganization runs at most once per distinct item
            // however many applications share it. A missing organization yields an empty name, and
            // that empty name is cached too.
            if (!orgNames.TryGetValue(link.ItemId, out var customerName))
            {
                customerName = _organizationController.Value.GetOrganization(link.ItemId)?.Name ?? string.Empty;
                orgNames[link.ItemId] = customerName;
            }

            // When an item has no entry, userEmails stays null and is passed on as is.
            userIdsByItem.TryGetValue(link.ItemId, out var userEmails);
            var consentedUsers = FormatConsentedUsers(ParseConsentedUserIds(link.GrantedPermissions), userEmails);

            // Principal-level grants count as present when the field is neither null, empty nor
            // exactly the empty JSON array "[]".
            var hasPrincipalGrants = !string.IsNullOrEmpty(link.GrantedPermissions) && link.GrantedPermissions != "[]";

            var highRiskPerms = JoinJsonStringArray(link.HighRiskPermissionsJson);
            // Dormancy requires at least one high-risk permission and known sign-in activity.
            // Under those conditions, it holds when the app never signed in or last signed in
            // before the cutoff. Example: high-risk permissions with a last sign-in 100 days ago
            // gives dormant, while 30 days ago does not. Unknown activity is never dormant.
            var isDormant = !string.IsNullOrEmpty(highRiskPerms) &&
                            link.SignInActivityKnown &&
                            (!link.LastSignInDateUtc.HasValue ||
                             link.LastSignInDateUtc.Value < ninetyDaysAgo);

            // DelegatedScope prefers the org-wide grant over principal grants and falls back to a
            // dash when neither exists.
            result.Add(new ConsentAuditReportRow
            {
                CustomerName = customerName,
                DisplayName = link.DisplayName,
                ConsentRiskLevel = link.ConsentRiskLevel,
                HighRiskPermissions = highRiskPerms,
                ApplicationPermissions = JoinJsonStringArray(link.ConfiguredPermissions),
                DelegatedScope = link.HasAllPrincipalsGrant
                    ? "AllPrincipals (org-wide)"
                    : hasPrincipalGrants ? "Principal" : "—",
                ConsentedUsers = consentedUsers,
                HasAllPrincipalsGrant = link.HasAllPrincipalsGrant,
                IsThirdParty = link.IsThirdParty,
                AppOwnerOrganizationId = link.AppOwnerOrganizationId,
                AccountEnabled = link.AccountEnabled,
                LastSignInDateUtc = link.LastSignInDateUtc,
                SignInActivityKnown = link.SignInActivityKnown,
                IsDormant = isDormant,
                Publisher = link.Publisher,
                PublisherDomain = link.PublisherDomain,
                IsPublisherVerified = link.IsPublisherVerified,
                IsMultiTenant = link.IsMultiTenant
            });
        }

        // Orders by highest risk first, with a null level treated as 0 so unrated rows follow Low
        // (1). Within one level, rows with an AllPrincipals grant come first. Remaining ties are
        // broken by customer name and then application name, both ascending.
        return result
            .OrderByDescending(r => r.ConsentRiskLevel ?? 0)
            .ThenByDescending(r => r.HasAllPrincipalsGrant)
            .ThenBy(r => r.CustomerName)
            .ThenBy(r => r.DisplayName)
            .ToList();
    }

    /// <summary>Parses a JSON array of strings and returns a ", "-joined string.</summary>
    private static string JoinJsonStringArray(string json)
    {
        // Null or empty input gives an empty string, and a JSON null deserializes to null and also
        // ends empty. Malformed JSON makes JsonSerializer throw a JsonException. Example:
        // ["a","b"] becomes "a, b".
        if (string.IsNullOrEmpty(json)) return string.Empty;
        var items = global::System.Text.Json.JsonSerializer.Deserialize<string[]>(json) ?? Array.Empty<string>();
        return string.Join(", ", items);
    }

    /// <summary>
    /// Maps 3, 2 and 1 to labels; any other value, including null, gives an empty cell.
    /// </summary>
    private static string ConsentRiskLabel(byte? level) => level switch
    {
        3 => "High",
        2 => "Medium",
        1 => "Low",
        _ => string.Empty
    };

    /// <summary>Returns ExcelSheetColumn definitions from pre-fetched consent audit rows.</summary>
    private static IEnumerable<ExcelSheetColumn> GenerateConsentAuditExcelReportData(
        List<ConsentAuditReportRow> rows)
    {
        // Each column owns its own Values list. All the lists are filled in the same loop, so the
        // nth entry of every column belongs to the nth row.
        var customerCol = new ExcelSheetColumn { Name = "Customer", Width = 30, Values = [] };

        var appCol = new ExcelSheetColumn { Name = "Application", Width = 40, Values = [] };

        var riskCol = new ExcelSheetColumn { Name = "Risk Level", Width = 12, Values = [] };

        var highRiskCol = new ExcelSheetColumn { Name = "High-Risk Permissions", Width = 50, Values = [] };

        var scopeCol = new ExcelSheetColumn { Name = "Delegated Scope", Width = 22, Values = [] };

        var usersCol = new ExcelSheetColumn { Name = "Consented Users", Width = 50, Values = [] };

        var appPermCol = new ExcelSheetColumn { Name = "Application Permissions", Width = 50, Values = [] };

        var thirdPartyCol    = new ExcelSheetColumn { Name = "Third-Party",    Width = 12,  Values = [] };
        var appOwnerCol      = new ExcelSheetColumn { Name = "App Owner Org",  Width = 38,  Values = [] };
        var accountEnabledCol = new ExcelSheetColumn { Name = "Account Enabled", Width = 14, Values = [] };
        var lastSignInCol    = new ExcelSheetColumn { Name = "Last Sign-in",   Width = 16,  Values = [] };
        var dormantCol       = new ExcelSheetColumn { Name = "Dormant",        Width = 10,  Values = [] };
        var publisherCol     = new ExcelSheetColumn { Name = "Publisher",           Width = 30, Values = [] };
        var publisherDomainCol = new ExcelSheetColumn { Name = "Publisher Domain", Width = 30, Values = [] };
        var verifiedCol        = new ExcelSheetColumn { Name = "Verified Publisher", Width = 16, Values = [] };

        foreach (var row in rows)
        {
            // A row is flagged when its risk level is High (3), it holds an org-wide grant, or it
            // is dormant. Only flagged rows get the Red prefix on the application name.
            bool isDangerous = row.ConsentRiskLevel == 3
                               || row.HasAllPrincipalsGrant
                               || row.IsDormant;
            customerCol.Values.Add(row.CustomerName ?? string.Empty);
            appCol.Values.Add((isDangerous ? ExcelReportGenerator.Red : string.Empty) + row.DisplayName);
            riskCol.Values.Add(ConsentRiskLabel(row.ConsentRiskLevel));
            // The Red prefix is added only when there is permission text, so empty cells stay
            // plain.
            highRiskCol.Values.Add(string.IsNullOrEmpty(row.HighRiskPermissions)
                ? string.Empty : ExcelReportGenerator.Red + row.HighRiskPermissions);
            scopeCol.Values.Add(row.DelegatedScope ?? string.Empty);
            usersCol.Values.Add(row.ConsentedUsers ?? string.Empty);
            appPermCol.Values.Add(row.ApplicationPermissions ?? string.Empty);
            thirdPartyCol.Values.Add(row.IsThirdParty ? "Yes" : "No");
            appOwnerCol.Values.Add(row.AppOwnerOrganizationId ?? string.Empty);
            // A null AccountEnabled leaves the cell blank rather than showing "No".
            accountEnabledCol.Values.Add(row.AccountEnabled.HasValue
                ? (row.AccountEnabled.Value ? "Yes" : "No")
                : string.Empty);
            // Shows three states: "Unknown" when activity is not known, "Never" when it is known
            // but there is no date, and otherwise the local short date in the current culture's
            // "d" format.
            lastSignInCol.Values.Add(row.SignInActivityKnown
                ? (row.LastSignInDateUtc.HasValue
                    ? row.LastSignInDateUtc.Value.ToLocalTime().ToString("d")
                    : "Never")
                : "Unknown");
            // Only a dormant "Yes" carries the Red prefix.
            dormantCol.Values.Add(row.IsDormant ? (ExcelReportGenerator.Red + "Yes") : "No");
            publisherCol.Values.Add(row.Publisher ?? string.Empty);
            publisherDomainCol.Values.Add(row.PublisherDomain ?? string.Empty);
            // An unverified publisher is highlighted only for multi-tenant apps; single-tenant
            // unverified apps show plain "No".
            verifiedCol.Values.Add(
                row.IsPublisherVerified ? "Yes" :
                (row.IsMultiTenant ? ExcelReportGenerator.Red + "No" : "No"));
        }

        // Col order: 0-Customer 1-Application 2-RiskLevel 3-HighRiskPerms 4-DelegatedScope 5-Users 6-AppPerms
        //            7-ThirdParty 8-AppOwnerOrg 9-AccountEnabled 10-LastSignIn 11-Dormant 12-Publisher 13-Domain 14-Verified
        return [
            customerCol, appCol, riskCol,
            highRiskCol, scopeCol, usersCol, appPermCol,
            thirdPartyCol, appOwnerCol, accountEnabledCol, lastSignInCol, dormantCol,
            publisherCol, publisherDomainCol, verifiedCol];
    }
}
