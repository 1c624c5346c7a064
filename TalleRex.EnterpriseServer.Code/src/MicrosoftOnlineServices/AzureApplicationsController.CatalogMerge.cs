/*
 * Merges three snapshots of an organization's application registrations into one CollectedApp
 * aggregate per application id, then saves each aggregate as a shared catalog row and a
 * per-organization link row. The three snapshots are registration hygiene, consent audit and
 * sign-in activity. MergeHygiene and MergeAudit create aggregates through GetOrAddCollectedApp in
 * a dictionary they share. MergeSignIn only annotates aggregates already in that dictionary, so it
 * covers just the apps the other two merges have added. UpsertOrgCatalog writes catalog rows first
 * and saves them so new rows get Ids, then writes the link rows that point at those Ids. The Apply
 * helpers copy a value only when it differs, and they bump the row's timestamp only when at least
 * one value changed.
 */
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        /// <summary>
        /// ISO27001 A.9.2.1 - folds the hygiene snapshot (true registration facts: audience, redirect
        /// URIs, OAuth flows, owners, publisher identity, credential lifetimes) into the per-tenant catalog view.
        /// </summary>
        private static void MergeHygiene(Dictionary<string, CollectedApp> byAppId, AppRegistrationHygieneItem[] hygiene)
        {
            // When two items share an AppId, the later one overwrites most fields of the earlier.
            // IsMultiTenant and IsPublisherVerified are OR-ed instead, and the credential figures
            // keep the earlier value when the later item has none.
            foreach (var h in hygiene)
            {
                // An item without an AppId has no key to merge under, so it is skipped.
                if (string.IsNullOrEmpty(h.AppId))
                    continue;

                // Returns the same aggregate instance that MergeAudit would use for this AppId, so
                // both snapshots accumulate on one object.
                var agg = GetOrAddCollectedApp(byAppId, h.AppId);
                // UpsertOrgCatalog checks this flag before writing hygiene columns to the catalog
                // row, and it sets the link's resource type to 1 instead of 0.
                agg.SeenInHygiene = true;
                // Display name and publisher are assigned unconditionally here, but MergeAudit
                // fills them only while they are empty. The hygiene values therefore take
                // precedence whichever merge runs first.
                agg.DisplayName = h.DisplayName;
                agg.SignInAudience = h.SignInAudience;
                // The OR keeps the flag true once either a multi-tenant audience here or
                // IsThirdParty in MergeAudit has set it.
                agg.IsMultiTenant = agg.IsMultiTenant || IsMultiTenantAudience(h.SignInAudience);
                agg.AppCreatedDateUtc = h.CreatedDateTime;
                agg.OwnerCount = h.OwnerCount;
                agg.OwnersJson = SerializeOrNull(h.Owners);
                agg.RedirectUrisJson = SerializeOrNull(h.RedirectUris);
                agg.HasInsecureRedirectUri = h.HasInsecureRedirectUri;
                agg.ImplicitAccessTokenIssuanceEnabled = h.ImplicitAccessTokenIssuanceEnabled;
                agg.ImplicitIdTokenIssuanceEnabled = h.ImplicitIdTokenIssuanceEnabled;
                agg.IsFallbackPublicClient = h.IsFallbackPublicClient;
                agg.Publisher = h.PublisherDisplayName;
                agg.PublisherDomain = h.PublisherDomain;
                agg.IsPublisherVerified = agg.IsPublisherVerified || h.IsPublisherVerified;
                // A blank home page from hygiene does not overwrite one that MergeAudit already
                // supplied.
                if (!string.IsNullOrWhiteSpace(h.HomePageUrl))
                    agg.HomePageUrl = h.HomePageUrl;

                // Full requested permission set declared by the registration (all resources, Graph included).
                agg.RequestedPermissionsJson = SerializeOrNull(h.RequestedPermissions);
                // Requests more than it has been granted: an admin's consent is still outstanding.
                agg.RequiresAdminConsent = h.HasUngrantedAdminConsentPermission;

                // Credentials without a lifetime are dropped before Max. For example, lifetimes
                // 365, null and 730 give 730. A null Credentials array, or no lifetimes at all,
                // leaves the field as it was.
                var maxLifetime = h.Credentials?.Where(c => c.LifetimeDays.HasValue).Select(c => c.LifetimeDays.Value).ToList();
                if (maxLifetime is { Count: > 0 })
                    agg.MaxCredentialLifetimeDays = maxLifetime.Max();

                // Min picks the end time of the credential that expires first. When no credential
                // has an end time, the field keeps its previous value.
                var earliestExpiry = h.Credentials?.Where(c => c.EndDateTime.HasValue).Select(c => c.EndDateTime!.Value).ToList();
                if (earliestExpiry is { Count: > 0 })
                    agg.EarliestCredentialExpirationUtc = earliestExpiry.Min();
            }
        }

        /// <summary>
        /// ISO27001 A.9.2.1 - folds the consent/permission audit into the per-tenant catalog view.
        /// This per-app shape is the single source for both the dashboard (IsThirdPartyConsent /
        /// ApplicationPermissions) and the row-level permission map.
        /// </summary>
        private static void MergeAudit(Dictionary<string, CollectedApp> byAppId, AppConsentAuditItem[] audit)
        {
            // As in MergeHygiene, a later item with the same AppId overwrites the permission and
            // consent fields set by an earlier one.
            foreach (var a in audit)
            {
                if (string.IsNullOrEmpty(a.AppId))
                    continue;

                var agg = GetOrAddCollectedApp(byAppId, a.AppId);
                // Fills the name only when the hygiene snapshot has not already supplied one.
                if (string.IsNullOrEmpty(agg.DisplayName))
                    agg.DisplayName = a.DisplayName;

                // A third-party app is treated as multi-tenant, even when no hygiene data exists
                // for it.
                agg.IsMultiTenant = agg.IsMultiTenant || a.IsThirdParty;
                // SerializeOrNull turns a null or empty array into null, so the columns cannot
                // tell "none" from "not reported".
                agg.ConfiguredPermissions = SerializeOrNull(a.ApplicationPermissions);
                agg.GrantedPermissions = SerializeOrNull(a.DelegatedGrants);

                // Admin-consented: tenant-wide delegated grant (consentType AllPrincipals) or app roles.
                var tenantWideGrant = a.DelegatedGrants?.Any(g => string.Equals(g.ConsentType, "AllPrincipals", StringComparison.OrdinalIgnoreCase)) == true;
                // For example, delegated grants that all have consent type Principal, together
                // with no application permissions, give false. A single AllPrincipals grant or one
                // application permission gives true. A null grant list makes the ?.Any() == true
                // test false instead of throwing.
                agg.AdminConsented = tenantWideGrant || (a.ApplicationPermissions?.Length ?? 0) > 0;

                // Text risk levels become 3, 2 or 1 for High, Medium or Low. Any other value,
                // including null, is stored as null.
                agg.ConsentRiskLevel = ParseConsentRisk(a.RiskLevel);
                agg.HighRiskPermissionsJson = SerializeOrNull(a.HighRiskPermissions);
                // Unlike IsMultiTenant, this flag is overwritten directly, so the last audit item
                // for the app decides it.
                agg.IsThirdParty = a.IsThirdParty;
                agg.AppOwnerOrganizationId = a.AppOwnerOrganizationId;
                agg.AccountEnabled = a.AccountEnabled;
                agg.HasAllPrincipalsGrant = tenantWideGrant;
                if (string.IsNullOrEmpty(agg.Publisher))
                    agg.Publisher = a.PublisherDisplayName;
                agg.IsPublisherVerified = agg.IsPublisherVerified || a.IsPublisherVerified;
                if (string.IsNullOrWhiteSpace(agg.HomePageUrl))
                    agg.HomePageUrl = a.HomePageUrl;
            }
        }

        /// <summary>
        /// ISO27001 A.9.2.1 - folds the per-service sign-in recency into the per-tenant catalog view.
        /// Always runs so "not usable" reads as a known fact (with/without any sign-in).
        /// </summary>
        private static void MergeSignIn(Dictionary<string, CollectedApp> byAppId, AppSignInActivityItem[] signIn)
        {
            // When a reporting service (Microsoft Graph only) is reachable, it is authoritative: an app it
            // omits has simply never signed in there, so it must read as a known fact rather than fall back
            // to the interactive estimate. Unknown stays meaningful only when the service is unreachable.
            var sourceReachable = signIn.Length > 0;

            // The lookup ignores case in app ids. When two entries share an id, the later entry
            // replaces the earlier.
            var byAppSignIn = new Dictionary<string, AppSignInActivityItem>(StringComparer.OrdinalIgnoreCase);
            foreach (var s in signIn)
            {
                if (!string.IsNullOrEmpty(s.AppId))
                    byAppSignIn[s.AppId] = s;
            }

            // Only aggregates already created by the hygiene or audit merges are visited. A
            // sign-in entry for any other app is ignored.
            foreach (var agg in byAppId.Values)
            {
                // The flag is set before the lookup, so an app missing from a non-empty sign-in
                // list still reads as known but with no sign-in dates.
                agg.SignInActivityKnown = sourceReachable;
                if (!byAppSignIn.TryGetValue(agg.AppId, out var si))
                    continue;

                // MaxSignIn picks the most recent of the three per-client timestamps. The three
                // assignments that follow keep each timestamp separately.
                agg.LastSignInDateUtc = MaxSignIn(si);
                agg.LastSignInOverallDateUtc = si.LastSignInActivity?.LastSignInDateTime;
                agg.LastSignInDelegatedDateUtc = si.DelegatedClientSignInActivity?.LastSignInDateTime;
                agg.LastSignInAppAuthDateUtc = si.ApplicationAuthenticationClientSignInActivity?.LastSignInDateTime;
            }
        }

        /// <summary>
        /// Returns the latest of the overall, delegated and app-authentication sign-in times,
        /// skipping nulls. If the times are null, T1 and T2, with T2 later, the result is T2. When
        /// all three are null, the result is null.
        /// </summary>
        private static DateTime? MaxSignIn(AppSignInActivityItem item)
        {
            DateTime? max = null;
            foreach (var candidate in new[]
            {
                item.LastSignInActivity?.LastSignInDateTime,
                item.DelegatedClientSignInActivity?.LastSignInDateTime,
                item.ApplicationAuthenticationClientSignInActivity?.LastSignInDateTime
            })
            {
                if (!candidate.HasValue)
                    continue;
                // The first non-null candidate seeds max. Each later candidate replaces it only
                // when strictly later.
                if (!max.HasValue || candidate.Value > max.Value)
                    max = candidate.Value;
            }
            return max;
        }

        /// <summary>
        /// ISO27001 A.9.1.1 - upserts the tenant-agnostic application catalog and the per-tenant link
        /// for each application seen in the org's hygiene / consent snapshots.
        /// </summary>
        private void UpsertOrgCatalog(int orgItemId, List<CollectedApp> apps)
        {
            // An empty list returns before a database context is created.
            if (apps.Count == 0)
                return;

            // A single instant is read once and used for every created, updated and seen timestamp
            // in this run.
            var now = _clock.GetCurrentInstant().ToDateTimeUtc();
            using var db = _dbContextFactory.Create();

            var appIds = apps.Select(a => a.AppId).ToList();
            // Existing catalog rows for all collected apps are loaded in one query. They are keyed
            // without regard to case, so the lookup matches the other app-id dictionaries in this
            // file.
            var catalogById = db.AzureApplicationCatalog
                .Where(c => appIds.Contains(c.AppId))
                .ToList()
                .ToDictionary(c => c.AppId, StringComparer.OrdinalIgnoreCase);

            foreach (var app in apps)
            {
                // An existing catalog row is shared across organizations, so it is updated in
                // place rather than replaced.
                if (catalogById.TryGetValue(app.AppId, out var entity))
                {
                    ApplyCatalogChanges(entity, app, now);
                    continue;
                }

                // When no display name was collected, the new row falls back to the AppId.
                // CreatedDateUtc here records when the row was created, while AppCreatedDateUtc
                // records when the registration was created.
                entity = new AzureApplicationCatalogEntity
                {
                    AppId = app.AppId,
                    DisplayName = app.DisplayName ?? app.AppId,
                    SignInAudience = app.SignInAudience,
                    IsMultiTenant = app.IsMultiTenant,
                    CreatedDateUtc = now,
                    UpdatedDateUtc = now,
                    Publisher = app.Publisher,
                    PublisherDomain = app.PublisherDomain,
                    IsPublisherVerified = app.IsPublisherVerified,
                    HomePageUrl = app.HomePageUrl
                };
                // An app known only from the consent audit gets no hygiene columns, because the
                // hygiene snapshot is their sole source.
                if (app.SeenInHygiene)
                    ApplyHygieneFields(entity, app);
                db.AzureApplicationCatalog.Add(entity);
                // Adding the new row to the dictionary lets the link loop below look up every app,
                // new or existing, by AppId.
                catalogById[app.AppId] = entity;
            }

            db.SaveChanges();

            // Re-resolve link targets after the catalog rows have been persisted (new ones now have Ids).
            var catalogIds = catalogById.Values.Select(c => c.Id).ToList();
            // The query is limited to this organization's links for the catalog rows in hand. The
            // links are keyed by catalog Id for matching below.
            var existingLinks = db.AzureApplicationTenantLink
                .Where(l => l.ItemId == orgItemId && catalogIds.Contains(l.ApplicationId))
                .ToList()
                .ToDictionary(l => l.ApplicationId);

            foreach (var app in apps)
            {
                // This lookup cannot miss, because the first loop either found or added a catalog
                // row for every app.
                var entity = catalogById[app.AppId];
                // 1 marks an app seen in the hygiene snapshot, and 0 marks an app known only from
                // the audit.
                byte resourceType = app.SeenInHygiene ? (byte)1 : (byte)0;

                if (existingLinks.TryGetValue(entity.Id, out var link))
                {
                    ApplyLinkChanges(link, app, resourceType, now);
                    continue;
                }

                // Status is derived from RequiresAdminConsent only when the link is inserted.
                // ApplyLinkChanges does not update it later.
                db.AzureApplicationTenantLink.Add(new AzureApplicationTenantLinkEntity
                {
                    ApplicationId = entity.Id,
                    ItemId = orgItemId,
                    ResourceType = resourceType,
                    ConfiguredPermissions = app.ConfiguredPermissions,
                    GrantedPermissions = app.GrantedPermissions,
                    AdminConsented = app.AdminConsented,
                    EarliestCredentialExpirationUtc = app.EarliestCredentialExpirationUtc,
                    ConsentRiskLevel = app.ConsentRiskLevel,
                    HighRiskPermissionsJson = app.HighRiskPermissionsJson,
                    IsThirdParty = app.IsThirdParty,
                    AppOwnerOrganizationId = app.AppOwnerOrganizationId,
                    AccountEnabled = app.AccountEnabled,
                    HasAllPrincipalsGrant = app.HasAllPrincipalsGrant,
                    LastSignInDateUtc = app.LastSignInDateUtc,
                    SignInActivityKnown = app.SignInActivityKnown,
                    LastSignInOverallDateUtc = app.LastSignInOverallDateUtc,
                    LastSignInDelegatedDateUtc = app.LastSignInDelegatedDateUtc,
                    LastSignInAppAuthDateUtc = app.LastSignInAppAuthDateUtc,
                    RequestedPermissionsJson = app.RequestedPermissionsJson,
                    RequiresAdminConsent = app.RequiresAdminConsent,
                    Status = app.RequiresAdminConsent ? (byte)1 : (byte)0,
                    FirstSeenUtc = now,
                    LastSeenUtc = now
                });
            }

            // A second save persists the link inserts and updates together.
            db.SaveChanges();
        }

        /// <summary>
        /// Updates the tenant-agnostic catalog row: identity, display/publisher (stable, either source)
        /// and hygiene fields (only from the posture snapshot, which is the sole populator of these columns).
        /// </summary>
        private static void ApplyCatalogChanges(AzureApplicationCatalogEntity entity, CollectedApp app, DateTime now)
        {
            // Each string field falls back to the stored value when the collected value is null.
            // For example, a null collected publisher leaves a stored publisher unchanged and
            // marks nothing as changed.
            var displayName = app.DisplayName ?? entity.DisplayName;
            var audience = app.SignInAudience ?? entity.SignInAudience;
            var publisher = app.Publisher ?? entity.Publisher;
            var publisherDomain = app.PublisherDomain ?? entity.PublisherDomain;
            var homePageUrl = app.HomePageUrl ?? entity.HomePageUrl;

            var changed = false;
            if (entity.DisplayName != displayName) { entity.DisplayName = displayName; changed = true; }
            if (entity.SignInAudience != audience) { entity.SignInAudience = audience; changed = true; }
            // The boolean flags have no fallback and are copied directly, so a stored true can
            // become false.
            if (entity.IsMultiTenant != app.IsMultiTenant) { entity.IsMultiTenant = app.IsMultiTenant; changed = true; }
            if (entity.Publisher != publisher) { entity.Publisher = publisher; changed = true; }
            if (entity.PublisherDomain != publisherDomain) { entity.PublisherDomain = publisherDomain; changed = true; }
            if (entity.IsPublisherVerified != app.IsPublisherVerified) { entity.IsPublisherVerified = app.IsPublisherVerified; changed = true; }
            if (entity.HomePageUrl != homePageUrl) { entity.HomePageUrl = homePageUrl; changed = true; }

            // Hygiene columns are compared and overwritten, nulls included, only when the hygiene
            // snapshot reported this app. Apps known only from the audit keep their stored values.
            if (app.SeenInHygiene)
            {
                if (entity.AppCreatedDateUtc != app.AppCreatedDateUtc) { entity.AppCreatedDateUtc = app.AppCreatedDateUtc; changed = true; }
                if (entity.OwnerCount != app.OwnerCount) { entity.OwnerCount = app.OwnerCount; changed = true; }
                if (entity.OwnersJson != app.OwnersJson) { entity.OwnersJson = app.OwnersJson; changed = true; }
                if (entity.RedirectUrisJson != app.RedirectUrisJson) { entity.RedirectUrisJson = app.RedirectUrisJson; changed = true; }
                if (entity.HasInsecureRedirectUri != app.HasInsecureRedirectUri) { entity.HasInsecureRedirectUri = app.HasInsecureRedirectUri; changed = true; }
                if (entity.ImplicitAccessTokenIssuanceEnabled != app.ImplicitAccessTokenIssuanceEnabled) { entity.ImplicitAccessTokenIssuanceEnabled = app.ImplicitAccessTokenIssuanceEnabled; changed = true; }
                if (entity.ImplicitIdTokenIssuanceEnabled != app.ImplicitIdTokenIssuanceEnabled) { entity.ImplicitIdTokenIssuanceEnabled = app.ImplicitIdTokenIssuanceEnabled; changed = true; }
                if (entity.IsFallbackPublicClient != app.IsFallbackPublicClient) { entity.IsFallbackPublicClient = app.IsFallbackPublicClient; changed = true; }
                if (entity.MaxCredentialLifetimeDays != app.MaxCredentialLifetimeDays) { entity.MaxCredentialLifetimeDays = app.MaxCredentialLifetimeDays; changed = true; }
            }

            // UpdatedDateUtc moves only when at least one column actually changed.
            if (changed)
                entity.UpdatedDateUtc = now;
        }

        /// <summary>
        /// Copies the hygiene columns onto a new catalog row without change tracking, matching the
        /// hygiene block of ApplyCatalogChanges.
        /// </summary>
        private static void ApplyHygieneFields(AzureApplicationCatalogEntity entity, CollectedApp app)
        {
            entity.AppCreatedDateUtc = app.AppCreatedDateUtc;
            entity.OwnerCount = app.OwnerCount;
            entity.OwnersJson = app.OwnersJson;
            entity.RedirectUrisJson = app.RedirectUrisJson;
            entity.HasInsecureRedirectUri = app.HasInsecureRedirectUri;
            entity.ImplicitAccessTokenIssuanceEnabled = app.ImplicitAccessTokenIssuanceEnabled;
            entity.ImplicitIdTokenIssuanceEnabled = app.ImplicitIdTokenIssuanceEnabled;
            entity.IsFallbackPublicClient = app.IsFallbackPublicClient;
            entity.MaxCredentialLifetimeDays = app.MaxCredentialLifetimeDays;
        }

        /// <summary>
        /// Updates the per-tenant link's volatile consent state: what was actually consented/granted
        /// (audit) or observed in use (sign-ins).
        /// </summary>
        private static void ApplyLinkChanges(AzureApplicationTenantLinkEntity link, CollectedApp app, byte resourceType, DateTime now)
        {
            // Every link field is overwritten, nulls included, so the link reflects the latest
            // snapshot rather than merging with older values.
            var changed = false;

            if (link.ResourceType != resourceType) { link.ResourceType = resourceType; changed = true; }
            if (link.ConfiguredPermissions != app.ConfiguredPermissions) { link.ConfiguredPermissions = app.ConfiguredPermissions; changed = true; }
            if (link.GrantedPermissions != app.GrantedPermissions) { link.GrantedPermissions = app.GrantedPermissions; changed = true; }
            if (link.AdminConsented != app.AdminConsented) { link.AdminConsented = app.AdminConsented; changed = true; }
            if (link.EarliestCredentialExpirationUtc != app.EarliestCredentialExpirationUtc) { link.EarliestCredentialExpirationUtc = app.EarliestCredentialExpirationUtc; changed = true; }
            // Both sides are compared as int?, so null equals null and non-null values compare
            // numerically.
            if ((int?)link.ConsentRiskLevel != (int?)app.ConsentRiskLevel) { link.ConsentRiskLevel = app.ConsentRiskLevel; changed = true; }
            // The JSON columns are compared as strings. The same array reordered serializes
            // differently and counts as a change.
            if (link.HighRiskPermissionsJson != app.HighRiskPermissionsJson) { link.HighRiskPermissionsJson = app.HighRiskPermissionsJson; changed = true; }
            if (link.IsThirdParty != app.IsThirdParty) { link.IsThirdParty = app.IsThirdParty; changed = true; }
            if (link.AppOwnerOrganizationId != app.AppOwnerOrganizationId) { link.AppOwnerOrganizationId = app.AppOwnerOrganizationId; changed = true; }
            if (link.AccountEnabled != app.AccountEnabled) { link.AccountEnabled = app.AccountEnabled; changed = true; }
            if (link.HasAllPrincipalsGrant != app.HasAllPrincipalsGrant) { link.HasAllPrincipalsGrant = app.HasAllPrincipalsGrant; changed = true; }
            if (link.LastSignInDateUtc != app.LastSignInDateUtc) { link.LastSignInDateUtc = app.LastSignInDateUtc; changed = true; }
            if (link.SignInActivityKnown != app.SignInActivityKnown) { link.SignInActivityKnown = app.SignInActivityKnown; changed = true; }
            if (link.LastSignInOverallDateUtc != app.LastSignInOverallDateUtc) { link.LastSignInOverallDateUtc = app.LastSignInOverallDateUtc; changed = true; }
            if (link.LastSignInDelegatedDateUtc != app.LastSignInDelegatedDateUtc) { link.LastSignInDelegatedDateUtc = app.LastSignInDelegatedDateUtc; changed = true; }
            if (link.LastSignInAppAuthDateUtc != app.LastSignInAppAuthDateUtc) { link.LastSignInAppAuthDateUtc = app.LastSignInAppAuthDateUtc; changed = true; }
            if (link.RequestedPermissionsJson != app.RequestedPermissionsJson) { link.RequestedPermissionsJson = app.RequestedPermissionsJson; changed = true; }
            if (link.RequiresAdminConsent != app.RequiresAdminConsent) { link.RequiresAdminConsent = app.RequiresAdminConsent; changed = true; }

            // LastSeenUtc moves only when a value changed, so a link that is seen again but
            // unchanged keeps its earlier time.
            if (changed)
                link.LastSeenUtc = now;
        }

        /// <summary>
        /// Creates an aggregate holding only the AppId on first sight and stores it in the
        /// dictionary. Later callers then get the same instance. Key matching follows whatever
        /// comparer the caller built the dictionary with.
        /// </summary>
        private static CollectedApp GetOrAddCollectedApp(Dictionary<string, CollectedApp> byAppId, string appId)
        {
            if (!byAppId.TryGetValue(appId, out var agg))
            {
                agg = new CollectedApp { AppId = appId };
                byAppId[appId] = agg;
            }
            return agg;
        }

        /// <summary>
        /// Only the two audiences that admit other organizations count, matched without regard to
        /// case. A null or any other audience gives false.
        /// </summary>
        private static bool IsMultiTenantAudience(string? signInAudience) =>
            string.Equals(signInAudience, "AzureADMultipleOrgs", StringComparison.OrdinalIgnoreCase)
            || string.Equals(signInAudience, "AzureADandPersonalMicrosoftAccount", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Matching is case-insensitive, so "high" and "HIGH" both map to 3.
        /// </summary>
        private static byte? ParseConsentRisk(string? riskLevel)
        {
            if (string.Equals(riskLevel, "High", StringComparison.OrdinalIgnoreCase)) return (byte)3;
            if (string.Equals(riskLevel, "Medium", StringComparison.OrdinalIgnoreCase)) return (byte)2;
            if (string.Equals(riskLevel, "Low", StringComparison.OrdinalIgnoreCase)) return (byte)1;
            return null;
        }

        /// <summary>
        /// A null or empty array yields null rather than "[]". Any other array is serialized to its
        /// JSON text.
        /// </summary>
        private static string? SerializeOrNull<T>(T[]? items) =>
            items is null || items.Length == 0 ? null : JsonSerializer.Serialize(items);
    }
}
