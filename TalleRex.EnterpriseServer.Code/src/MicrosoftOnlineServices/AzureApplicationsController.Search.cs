/*
 * Runs one paged, filtered and sorted search over the Azure application catalog and returns a page
 * of summary rows plus the full match count. A single no-tracking query is narrowed in a fixed
 * order: group and id exclusions, then an optional named filter, then a text search, then sorting.
 * It is counted before paging, then projected into info objects inside the database query. The
 * risk, orphan, secret-lifetime and implicit-grant flags on each row use the same tests as the
 * matching filters, so a filtered page shows consistent flags.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class AzureApplicationsController
{
    /// <summary>
    /// Every argument is optional except the page numbers; null or blank strings and null or empty
    /// arrays leave that stage of the query unchanged.
    /// </summary>
    public async Task<PagedData<AzureApplicationCatalogInfo>> SearchAzureApplicationCatalogByOrderAsync(
        int pageIndex,
        int pageSize,
        string? orderBy,
        string? searchInput,
        string? searchColumn,
        string? filter,
        int[]? excludeApplicationIds,
        int? excludeGroupId)
    {
        // The context lives only for this call and is disposed when the method returns, so both
        // database round trips below must finish before then.
        await using var db = _dbContextFactory.Create();

        // Rows are only read and projected, so change tracking is turned off.
        var query = db.AzureApplicationCatalog.AsNoTracking();

        // Drops every catalog entry that has a membership row in the given group, so it is not
        // offered again for that group.
        if (excludeGroupId is { } gid)
            query = query.Where(c => !c.AzureApplicationGroupMember.Any(m => m.GroupId == gid));

        // An empty array is treated the same as null, and no exclusion is applied.
        if (excludeApplicationIds is { Length: > 0 })
        {
            // Duplicate ids are removed before the list goes into the SQL query; for example [5,
            // 5, 7] becomes [5, 7].
            var excludeIds = excludeApplicationIds.Distinct().ToList();
            query = query.Where(c => !excludeIds.Contains(c.Id));
        }

        // The filter name is trimmed and matched without regard to case, so " riskhigh " selects
        // RiskHigh. An unknown name, or All, leaves the query unfiltered instead of failing.
        if (!string.IsNullOrWhiteSpace(filter) &&
            Enum.TryParse<AzureAppCatalogFilter>(filter.Trim(), ignoreCase: true, out var parsedFilter) &&
            parsedFilter != AzureAppCatalogFilter.All)
        {
            // Both cutoffs come from the injected clock once, so every filter in this call uses
            // the same instant. If now is day 100, dormant means a last sign-in before day 10 and
            // newly added means created on or after day 93.
            var now = _clock.GetCurrentInstant().ToDateTimeUtc();
            var dormantCutoff = now.AddDays(-90);
            var newlyCutoff = now.AddDays(-7);

            // Tenant-link filters match an app when at least one of its links qualifies.
            // Approval-request filters join on AppId rather than the catalog Id. Risk filters
            // compare stored integers, with null treated as unknown like 0. Dormancy filters
            // require known sign-in activity; a null last sign-in counts only for NeverSignedIn
            // and DormantWithPrivileges.
            query = parsedFilter switch
            {
                AzureAppCatalogFilter.Connected => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.Status == (int)AzureAppTenantLinkStatus.Active)),

                AzureAppCatalogFilter.Disconnected => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.Status == (int)AzureAppTenantLinkStatus.Disconnected)),

                AzureAppCatalogFilter.AdminConsentPending => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.Status == (int)AzureAppTenantLinkStatus.PendingCustomerRequest)),

                AzureAppCatalogFilter.NewlyAdded => query.Where(c =>
                    c.CreatedDateUtc >= newlyCutoff),

                AzureAppCatalogFilter.PendingApproval => query.Where(c =>
                    db.AzureAppConsentApprovalRequest.Any(r =>
                        r.AppId == c.AppId &&
                        r.Status == (int)AzureAppConsentApprovalRequestStatus.New)),

                AzureAppCatalogFilter.Approved => query.Where(c =>
                    db.AzureAppConsentApprovalRequest.Any(r =>
                        r.AppId == c.AppId &&
                        r.Status == (int)AzureAppConsentApprovalRequestStatus.Approved)),

                AzureAppCatalogFilter.Denied => query.Where(c =>
                    db.AzureAppConsentApprovalRequest.Any(r =>
                        r.AppId == c.AppId &&
                        r.Status == (int)AzureAppConsentApprovalRequestStatus.Rejected)),

                AzureAppCatalogFilter.Uncategorized => query.Where(c =>
                    db.AzureAppConsentApprovalRequest.Any(r =>
                        r.AppId == c.AppId &&
                        r.Status == (int)AzureAppConsentApprovalRequestStatus.NoApprovalRequired)),

                AzureAppCatalogFilter.RiskUnknown => query.Where(c =>
                    c.RiskLevel == null || c.RiskLevel == 0),

                AzureAppCatalogFilter.RiskLow => query.Where(c =>
                    c.RiskLevel == 1),

                AzureAppCatalogFilter.RiskMedium => query.Where(c =>
                    c.RiskLevel == 2),

                AzureAppCatalogFilter.RiskHigh => query.Where(c =>
                    c.RiskLevel == 3),

                AzureAppCatalogFilter.RiskCritical => query.Where(c =>
                    c.RiskLevel == 4),

                AzureAppCatalogFilter.Orphaned => query.Where(c =>
                    c.OwnerCount == 0),

                AzureAppCatalogFilter.InsecureRedirect => query.Where(c =>
                    c.HasInsecureRedirectUri),

                AzureAppCatalogFilter.LongLivedSecret => query.Where(c =>
                    c.MaxCredentialLifetimeDays > LongLivedSecretThresholdDays),

                AzureAppCatalogFilter.ImplicitGrant => query.Where(c =>
                    c.ImplicitAccessTokenIssuanceEnabled || c.ImplicitIdTokenIssuanceEnabled),

                AzureAppCatalogFilter.FallbackPublicClient => query.Where(c =>
                    c.IsFallbackPublicClient),

                AzureAppCatalogFilter.OverRiskConsented => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l => l.ConsentRiskLevel == 3)),

                AzureAppCatalogFilter.HighRiskConsented => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l => l.ConsentRiskLevel == 2)),

                AzureAppCatalogFilter.AnyPermissionConsented => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l => l.ConsentRiskLevel == 1)),

                AzureAppCatalogFilter.HasTenantWideGrant => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l => l.HasAllPrincipalsGrant)),

                AzureAppCatalogFilter.ThirdPartyAdminConsented => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.IsThirdParty && l.AdminConsented)),

                AzureAppCatalogFilter.DormantWithPrivileges => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.HighRiskPermissionsJson != null && l.SignInActivityKnown &&
                        (l.LastSignInDateUtc == null || l.LastSignInDateUtc < dormantCutoff))),

                AzureAppCatalogFilter.DormantAny => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.SignInActivityKnown && l.LastSignInDateUtc != null && l.LastSignInDateUtc < dormantCutoff)),

                AzureAppCatalogFilter.NeverSignedIn => query.Where(c =>
                    c.AzureApplicationTenantLink.Any(l =>
                        l.SignInActivityKnown && l.LastSignInDateUtc == null)),

                AzureAppCatalogFilter.VerifiedPublisher => query.Where(c => c.IsPublisherVerified),

                AzureAppCatalogFilter.MultiTenantNonVerified => query.Where(c =>
                    c.IsMultiTenant && !c.IsPublisherVerified),

                _ => query,
            };
        }

        // Text search is applied after the filter and is skipped when the input is null or only
        // whitespace; the term is trimmed first.
        if (!string.IsNullOrWhiteSpace(searchInput))
        {
            var s = searchInput.Trim();
            // The column name must match exactly. Any other value, including null, searches
            // display name, publisher and AppId together. A null publisher never matches.
            query = searchColumn switch
            {
                "DisplayName" => query.Where(c => c.DisplayName.Contains(s)),
                "Publisher" => query.Where(c => c.Publisher != null && c.Publisher.Contains(s)),
                "AppId" => query.Where(c => c.AppId.Contains(s)),
                _ => query.Where(c =>
                    c.DisplayName.Contains(s) ||
                    (c.Publisher != null && c.Publisher.Contains(s)) ||
                    c.AppId.Contains(s)),
            };
        }

        // orderBy has the form "Column Direction". For example, "RiskLevel desc" sorts by risk
        // level descending, and an empty or null value gives DisplayName ascending.
        var parts = (orderBy ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var column = parts.Length > 0 ? parts[0] : nameof(AzureApplicationCatalogEntity.DisplayName);
        // Only an explicit ASC, or no second word, sorts ascending; "Publisher foo" sorts
        // descending.
        var requestedAscending = parts.Length < 2 || parts[1].Equals("ASC", StringComparison.OrdinalIgnoreCase);

        // Unrecognized or wrongly cased column names fall back to DisplayName.
        query = column switch
        {
            nameof(AzureApplicationCatalogEntity.Publisher) =>
                requestedAscending ? query.OrderBy(c => c.Publisher) : query.OrderByDescending(c => c.Publisher),
            nameof(AzureApplicationCatalogEntity.RiskLevel) =>
                requestedAscending ? query.OrderBy(c => c.RiskLevel) : query.OrderByDescending(c => c.RiskLevel),
            nameof(AzureApplicationCatalogEntity.AppId) =>
                requestedAscending ? query.OrderBy(c => c.AppId) : query.OrderByDescending(c => c.AppId),
            _ =>
                requestedAscending ? query.OrderBy(c => c.DisplayName) : query.OrderByDescending(c => c.DisplayName),
        };

        // The total is counted after filtering and searching but before paging, so it reports all
        // matches, not just this page.
        var total = await query.CountAsync();

        // A zero or negative page size falls back to 25 rows.
        if (pageSize <= 0)
            pageSize = 25;

        // pageIndex is zero-based: pageIndex 2 with pageSize 25 skips 50 rows and takes the next
        // 25. CustomerCount counts tenant links, and a null risk level is reported as Unknown.
        var data = await query
            .Skip(pageIndex * pageSize)
            .Take(pageSize)
            .Select(c => new AzureApplicationCatalogInfo
            {
                Id = c.Id,
                AppId = c.AppId,
                DisplayName = c.DisplayName,
                Publisher = c.Publisher,
                HomePageUrl = c.HomePageUrl,
                IsMultiTenant = c.IsMultiTenant,
                CustomerCount = c.AzureApplicationTenantLink.Count,
                RiskLevel = c.RiskLevel ?? (int)AzureAppRiskLevel.Unknown,
                GroupNames = c.AzureApplicationGroupMember.Select(m => m.Group.Name).ToList(),

                OwnerCount = c.OwnerCount,
                IsOrphaned = c.OwnerCount == 0,
                HasInsecureRedirectUri = c.HasInsecureRedirectUri,
                IsLongLivedSecret = c.MaxCredentialLifetimeDays > LongLivedSecretThresholdDays,
                ImplicitGrant = c.ImplicitAccessTokenIssuanceEnabled || c.ImplicitIdTokenIssuanceEnabled,
                IsFallbackPublicClient = c.IsFallbackPublicClient,
                IsPublisherVerified = c.IsPublisherVerified,
            })
            .ToListAsync();

        // Rows are returned as an array together with the unpaged total, so the caller can compute
        // the page count.
        return new PagedData<AzureApplicationCatalogInfo>
        {
            Data = data.ToArray(),
            Total = total,
        };
    }
}
