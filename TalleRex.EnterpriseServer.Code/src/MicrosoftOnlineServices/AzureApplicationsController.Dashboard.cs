/*
 * Builds a dashboard summary of Azure application posture across the application catalog, the
 * per-customer (application, tenant) links and the consent approval requests. Catalog and link
 * rows are projected into memory once, and the headline counters are computed from those lists.
 * Further database queries then produce per-customer rollups and capped, sorted finding lists for
 * hygiene, consent risk, dormancy and unverified publishers. A local name cache is shared by the
 * rollup and finding steps, so each customer name is resolved at most once per build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using NodaTime;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        /// <summary>
        /// Returns a fresh dashboard on every call, issuing several separate queries against one
        /// context, so the counters and the lists can reflect slightly different moments if data
        /// changes between queries.
        /// </summary>
        public async Task<AzureAppDashboardInfo> GetDashboardAsync()
        {
            // The context is disposed when the method returns, so every query below must be
            // awaited before then; returned objects hold only copied values.
            await using Data.Entity.EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // The injected clock supplies "now" as a UTC DateTime, which keeps the cutoffs
            // comparable with the UTC date columns.
            var now = _clock.GetCurrentInstant().ToDateTimeUtc();
            // An app counts as newly discovered only when its catalog CreatedDateUtc is strictly
            // after this point; with now at day 100, day 93 itself is excluded.
            var newlyCutoff = now.AddDays(-7);
            // Shared 90-day boundary for the stale, dormant-high-risk counters and the dormancy
            // list; a last sign-in exactly at the cutoff is not older than it.
            var dormantCutoff = now.AddDays(-90);

            // Only the columns the counters need are selected, and the whole catalog is loaded, so
            // each Count below runs in memory over this list.
            var catalog = await dbContext.AzureApplicationCatalog
                .Select(
                    c => new
                        {
                            c.RiskLevel,
                            c.OwnerCount,
                            c.HasInsecureRedirectUri,
                            c.ImplicitAccessTokenIssuanceEnabled,
                            c.ImplicitIdTokenIssuanceEnabled,
                            c.IsFallbackPublicClient,
                            c.MaxCredentialLifetimeDays,
                            c.IsMultiTenant,
                            c.IsPublisherVerified,
                            c.CreatedDateUtc
                        }
                )
                .ToListAsync();

            // HasHighRisk is computed in the query as "permissions JSON present", so the JSON text
            // itself is not loaded for every link.
            var links = await dbContext.AzureApplicationTenantLink
                .Select(
                    l => new
                        {
                            l.ItemId,
                            l.Status,
                            l.ConsentRiskLevel,
                            l.HasAllPrincipalsGrant,
                            l.IsThirdParty,
                            l.AdminConsented,
                            l.SignInActivityKnown,
                            l.LastSignInDateUtc,
                            HasHighRisk = l.HighRiskPermissionsJson != null
                        }
                )
                .ToListAsync();

            // Counting is grouped in the database, so only one row per status value comes back.
            var consentByStatus = await dbContext.AzureAppConsentApprovalRequest
                .GroupBy(r => r.Status)
                .Select(g => new { g.Key, Count = g.Count() })
                .ToListAsync();
            // Keys are the raw byte status values stored in the table, which is why the enum is
            // cast to byte on lookup.
            Dictionary<byte, int> consentCounts = consentByStatus.ToDictionary(x => x.Key, x => x.Count);

            // A status with no requests has no group, so the lookup falls back to zero instead of
            // throwing.
            int GetConsentCount(AzureAppConsentApprovalStatus status) =>
                consentCounts.TryGetValue((byte) status, out int count) ? count : 0;

            // A null catalog RiskLevel counts as None. LongLivedSecretApps needs a lifetime
            // strictly above the threshold. StaleApps and DormantHighRiskApps require a known,
            // non-null last sign-in, so never-signed-in links fall only under NeverSignedInApps,
            // and DormantHighRiskApps is always a subset of StaleApps.
            var dashboard = new AzureAppDashboardInfo
                {
                    // Distinct application count — read from the application catalog so the figure reflects the
                    // distinct applications discovered, not the number of (application, tenant) link rows.
                    TotalApps = catalog.Count,
                    TotalCustomers = links.Select(l => l.ItemId).Distinct().Count(),
                    NewlyDiscoveredApps = catalog.Count(c => c.CreatedDateUtc > newlyCutoff),
                    PendingConsents = GetConsentCount(AzureAppConsentApprovalStatus.Pending),
                    ApprovedConsents = GetConsentCount(AzureAppConsentApprovalStatus.Approved),
                    DeclinedConsents = GetConsentCount(AzureAppConsentApprovalStatus.Declined),
                    ExpiredConsents = GetConsentCount(AzureAppConsentApprovalStatus.Expired),
                    // Per-tenant posture counters below aggregate the (application, tenant) link rows.
                    ApprovedApps = links.Count(l => l.Status == (byte) AzureApplicationStatus.Approved),
                    ReviewApps = links.Count(l => l.Status == (byte) AzureApplicationStatus.ForReview),
                    BlockedApps = links.Count(l => l.Status == (byte) AzureApplicationStatus.Blocked),
                    RiskNone = catalog.Count(c => c.RiskLevel == null || c.RiskLevel == (byte) AzureApplicationRiskLevel.None),
                    RiskLow = catalog.Count(c => c.RiskLevel == (byte) AzureApplicationRiskLevel.Low),
                    RiskMedium = catalog.Count(c => c.RiskLevel == (byte) AzureApplicationRiskLevel.Medium),
                    RiskHigh = catalog.Count(c => c.RiskLevel == (byte) AzureApplicationRiskLevel.High),
                    RiskCritical = catalog.Count(c => c.RiskLevel == (byte) AzureApplicationRiskLevel.Critical),
                    OrphanedApps = catalog.Count(c => c.OwnerCount == 0),
                    InsecureRedirectApps = catalog.Count(c => c.HasInsecureRedirectUri),
                    ImplicitGrantApps = catalog.Count(c => c.ImplicitAccessTokenIssuanceEnabled || c.ImplicitIdTokenIssuanceEnabled),
                    PublicClientFallbackApps = catalog.Count(c => c.IsFallbackPublicClient),
                    LongLivedSecretApps = catalog.Count(c => c.MaxCredentialLifetimeDays > LongLivedSecretThresholdDays),
                    ConsentRiskHigh = links.Count(l => l.ConsentRiskLevel == (byte) AzureApplicationRiskLevel.High),
                    ConsentRiskMedium = links.Count(l => l.ConsentRiskLevel == (byte) AzureApplicationRiskLevel.Medium),
                    ConsentRiskLow = links.Count(l => l.ConsentRiskLevel == (byte) AzureApplicationRiskLevel.Low),
                    OrgWideConsentApps = links.Count(l => l.HasAllPrincipalsGrant),
                    ThirdPartyConsentedApps = links.Count(l => l.IsThirdParty && l.AdminConsented),
                    DormantHighRiskApps = links.Count(l => l.HasHighRisk && l.SignInActivityKnown && l.LastSignInDateUtc.HasValue && l.LastSignInDateUtc < dormantCutoff),
                    StaleApps = links.Count(l => l.SignInActivityKnown && l.LastSignInDateUtc.HasValue && l.LastSignInDateUtc < dormantCutoff),
                    NeverSignedInApps = links.Count(l => l.SignInActivityKnown && !l.LastSignInDateUtc.HasValue),
                    VerifiedPublisherApps = catalog.Count(c => c.IsPublisherVerified),
                    UnverifiedPublisherApps = catalog.Count(c => c.IsMultiTenant && !c.IsPublisherVerified)
                };

            // Grouped in the database rather than from the links list, returning one row per
            // customer with its link total and blocked count.
            var byCustomer = await dbContext.AzureApplicationTenantLink
                .GroupBy(l => l.ItemId)
                .Select(
                    g => new
                        {
                            ItemId = g.Key,
                            AppCount = g.Count(),
                            BlockedCount = g.Count(l => l.Status == (byte) AzureApplicationStatus.Blocked)
                        }
                )
                .ToListAsync();

            // Only pending requests are counted per customer, to feed the rollup's pending column.
            var pendingByCustomer = await dbContext.AzureAppConsentApprovalRequest
                .Where(r => r.Status == (byte) AzureAppConsentApprovalStatus.Pending)
                .GroupBy(r => r.ItemId)
                .Select(g => new { ItemId = g.Key, Count = g.Count() })
                .ToListAsync();
            // Keyed by customer ItemId; customers absent here get a pending count of zero in the
            // rollups.
            Dictionary<int, int> pendingLookup = pendingByCustomer.ToDictionary(x => x.ItemId, x => x.Count);

            // In-memory cache for customer name resolution within a single dashboard build.
            var nameCache = new Dictionary<int, string>();

            // Memoizes ResolveCustomerName per ItemId; the rollups and both customer-scoped
            // finding lists call it, so repeated customers cost one resolution.
            string GetCustomerName(int customerItemId)
            {
                if (nameCache.TryGetValue(customerItemId, out string cached))
                    return cached;

                string name = ResolveCustomerName(customerItemId);
                nameCache[customerItemId] = name;
                return name;
            }

            // One rollup per customer that has at least one link row; a customer with pending
            // requests but no links gets no rollup.
            var rollups = new List<AzureAppCustomerRollupInfo>();
            foreach (var entry in byCustomer)
            {
                rollups.Add(
                    new AzureAppCustomerRollupInfo
                        {
                            ItemId = entry.ItemId,
                            CustomerName = GetCustomerName(entry.ItemId),
                            AppCount = entry.AppCount,
                            BlockedCount = entry.BlockedCount,
                            PendingConsentCount = pendingLookup.TryGetValue(entry.ItemId, out int p) ? p : 0
                        }
                );
            }

            // Most pending consents first, ties broken by larger app count; e.g. (pending 2, apps
            // 5) ranks above (pending 2, apps 3), which ranks above (pending 0, apps 40). Only the
            // first 50 are kept, and names are still resolved for all customers before the cut.
            dashboard.CustomerRollups = rollups
                .OrderByDescending(r => r.PendingConsentCount)
                .ThenByDescending(r => r.AppCount)
                .Take(50)
                .ToList();

            // Rows qualify on orphaned, insecure redirect or long-lived secret only; implicit
            // grant and public-client fallback are carried as flags but never select a row on
            // their own.
            var hygieneRows = await dbContext.AzureApplicationCatalog
                .Where(c => c.OwnerCount == 0 || c.HasInsecureRedirectUri || c.MaxCredentialLifetimeDays > LongLivedSecretThresholdDays)
                .Select(
                    c => new AzureAppHygieneFindingInfo
                        {
                            ApplicationId = c.Id,
                            AppId = c.AppId,
                            DisplayName = c.DisplayName,
                            SignInAudience = c.SignInAudience,
                            IsMultiTenant = c.IsMultiTenant,
                            OwnerCount = c.OwnerCount,
                            IsOrphaned = c.OwnerCount == 0,
                            HasInsecureRedirectUri = c.HasInsecureRedirectUri,
                            ImplicitGrant = c.ImplicitAccessTokenIssuanceEnabled || c.ImplicitIdTokenIssuanceEnabled,
                            IsFallbackPublicClient = c.IsFallbackPublicClient,
                            MaxCredentialLifetimeDays = c.MaxCredentialLifetimeDays,
                            IsLongLivedSecret = c.MaxCredentialLifetimeDays > LongLivedSecretThresholdDays,
                            AppCreatedDateUtc = c.AppCreatedDateUtc
                        }
                )
                .ToListAsync();

            // Ranks by how many of the three filter issues apply (0 to 3), so an orphaned app with
            // a long-lived secret (score 2) precedes one with only an insecure redirect (score 1);
            // equal scores sort by name, and the top 100 are kept.
            dashboard.HygieneFindings = hygieneRows
                .OrderByDescending(
                    f => (f.IsOrphaned ? 1 : 0) + (f.HasInsecureRedirectUri ? 1 : 0) + (f.IsLongLivedSecret ? 1 : 0)
                )
                .ThenBy(f => f.DisplayName)
                .Take(100)
                .ToList();

            // Selects links that are high consent risk or carry an all-principals grant; the inner
            // join drops any link whose ApplicationId has no catalog row.
            var consentRiskRows = await dbContext.AzureApplicationTenantLink
                .Where(l => l.ConsentRiskLevel == (byte) AzureApplicationRiskLevel.High || l.HasAllPrincipalsGrant)
                .Join(
                    dbContext.AzureApplicationCatalog,
                    l => l.ApplicationId,
                    c => c.Id,
                    (l, c) => new
                        {
                            l.Id,
                            l.ItemId,
                            c.AppId,
                            c.DisplayName,
                            l.ConsentRiskLevel,
                            l.HighRiskPermissionsJson,
                            l.HasAllPrincipalsGrant,
                            l.IsThirdParty,
                            l.AdminConsented
                        }
                )
                .ToListAsync();

            // Customer names are added after the query has run, since the name lookup is a local
            // in-memory function.
            List<AzureAppConsentRiskFindingInfo> consentRiskFindings = consentRiskRows
                .Select(
                    r => new AzureAppConsentRiskFindingInfo
                        {
                            Id = r.Id,
                            ItemId = r.ItemId,
                            CustomerName = GetCustomerName(r.ItemId),
                            AppId = r.AppId,
                            DisplayName = r.DisplayName,
                            ConsentRiskLevel = r.ConsentRiskLevel,
                            HighRiskPermissionsJson = r.HighRiskPermissionsJson,
                            HasAllPrincipalsGrant = r.HasAllPrincipalsGrant,
                            IsThirdParty = r.IsThirdParty,
                            AdminConsented = r.AdminConsented
                        }
                )
                .ToList();

            // A null consent risk sorts as None; within the same risk level, all-principals grants
            // come first, then customer and app name, capped at 100.
            dashboard.ConsentRiskFindings = consentRiskFindings
                .OrderByDescending(f => f.ConsentRiskLevel ?? (byte) AzureApplicationRiskLevel.None)
                .ThenByDescending(f => f.HasAllPrincipalsGrant)
                .ThenBy(f => f.CustomerName)
                .ThenBy(f => f.DisplayName)
                .Take(100)
                .ToList();

            // Unlike the DormantHighRiskApps counter, this list also takes high-risk links with
            // known activity but no sign-in at all.
            var dormancyRows = await dbContext.AzureApplicationTenantLink
                .Where(
                    l => l.HighRiskPermissionsJson != null && l.SignInActivityKnown && (l.LastSignInDateUtc == null || l.LastSignInDateUtc < dormantCutoff)
                )
                .Join(
                    dbContext.AzureApplicationCatalog,
                    l => l.ApplicationId,
                    c => c.Id,
                    (l, c) => new
                        {
                            l.Id,
                            l.ItemId,
                            c.AppId,
                            c.DisplayName,
                            l.LastSignInDateUtc,
                            l.SignInActivityKnown,
                            l.HighRiskPermissionsJson,
                            l.ConsentRiskLevel
                        }
                )
                .ToListAsync();

            // Maps joined rows into findings, resolving each customer name through the shared
            // cache.
            List<AzureAppDormancyFindingInfo> dormancyFindings = dormancyRows
                .Select(
                    r => new AzureAppDormancyFindingInfo
                        {
                            Id = r.Id,
                            ItemId = r.ItemId,
                            CustomerName = GetCustomerName(r.ItemId),
                            AppId = r.AppId,
                            DisplayName = r.DisplayName,
                            LastSignInDateUtc = r.LastSignInDateUtc,
                            SignInActivityKnown = r.SignInActivityKnown,
                            HighRiskPermissionsJson = r.HighRiskPermissionsJson,
                            ConsentRiskLevel = r.ConsentRiskLevel
                        }
                )
                .ToList();

            // A missing last sign-in sorts as DateTime.MinValue, so never-signed-in links come
            // first, then the oldest sign-ins, capped at 100.
            dashboard.DormancyFindings = dormancyFindings
                .OrderBy(f => f.LastSignInDateUtc ?? DateTime.MinValue)
                .ThenBy(f => f.CustomerName)
                .ThenBy(f => f.DisplayName)
                .Take(100)
                .ToList();

            // Same criteria as the UnverifiedPublisherApps counter, but sorting and the 100-row
            // cap run in the database before projection, so the list can be shorter than the
            // counter.
            dashboard.PublisherFindings = await dbContext.AzureApplicationCatalog
                .Where(c => c.IsMultiTenant && !c.IsPublisherVerified)
                .OrderBy(c => c.DisplayName)
                .Take(100)
                .Select(
                    c => new AzureAppPublisherFindingInfo
                        {
                            ApplicationId = c.Id,
                            AppId = c.AppId,
                            DisplayName = c.DisplayName,
                            Publisher = c.Publisher,
                            PublisherDomain = c.PublisherDomain,
                            SignInAudience = c.SignInAudience,
                            IsMultiTenant = c.IsMultiTenant
                        }
                )
                .ToListAsync();

            // Every list and counter is filled by this point; an empty catalog and link set yields
            // zero counters and empty lists.
            return dashboard;
        }
    }
}
