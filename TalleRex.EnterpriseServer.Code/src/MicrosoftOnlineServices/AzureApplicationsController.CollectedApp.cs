/*
 * Edits two operator-set attributes of Azure application catalog entries, group membership and
 * risk level, and declares the row types the controller carries between steps.
 * SetApplicationGroups loads the wanted groups and the current membership, computes a diff, and
 * writes only the difference. SetApplicationRiskLevel maps an integer to a nullable byte. Each
 * method opens its own context from _dbContextFactory, gets timestamps from _clock, and saves once
 * at the end, so a call's changes go in one SaveChangesAsync. Most of the row classes only hold
 * values; HygieneReportRow and PublisherReportRow also compute flags from their own fields.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Controller for the Azure application catalog: catalog rows, group
    /// membership and the per-(application, tenant) link data.
    /// </summary>
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        /// <summary>
        /// Replaces the full group set for one catalog application. Diff
        /// against the current membership, insert/delete only the delta,
        /// then bump UpdatedDateUtc on every *affected* group (added or
        /// removed) so the change is picked up by replication.
        /// </summary>
        public async Task SetApplicationGroups(int applicationId, int[] groupIds)
        {
            // The context lives for this one call and is disposed asynchronously on exit, so rows
            // loaded here are tracked only until this method returns.
            await using EnterpriseServerContext db = _dbContextFactory.Create();

            // The check runs before any membership work, so an unknown application id throws
            // instead of quietly removing every membership row for that id.
            bool appExists = await db.AzureApplicationCatalog
                .AnyAsync(c => c.Id == applicationId);
            if (!appExists)
                throw new InvalidOperationException(
                    $"Application catalog entry {applicationId} not found.");

            // Drop unknown group ids rather than writing dangling membership
            // rows -- keeps the table FK-safe against any caller error.
            HashSet<int> desired = (groupIds ?? Array.Empty<int>()).Distinct().ToHashSet();
            // The lookup is skipped when nothing is wanted, and an empty set then removes all
            // current memberships; for example, a null groupIds gives an empty set and deletes
            // every row for the application.
            if (desired.Count > 0)
            {
                // The wanted set becomes only the ids that exist as groups; for example, [3, 3, 7,
                // 99] with no group 99 ends as {3, 7}.
                List<int> existingGroups = await db.AzureApplicationGroup
                    .Where(g => desired.Contains(g.Id))
                    .Select(g => g.Id)
                    .ToListAsync();
                desired = existingGroups.ToHashSet();
            }

            // The current rows are loaded as tracked entities so RemoveRange below can delete them
            // directly.
            List<AzureApplicationGroupMemberEntity> current = await db.AzureApplicationGroupMember
                .Where(m => m.ApplicationId == applicationId)
                .ToListAsync();
            HashSet<int> currentIds = current.Select(m => m.GroupId).ToHashSet();

            // With current {3, 5} and desired {3, 7}, group 5 is deleted, group 7 is added, and
            // group 3 is left alone.
            List<AzureApplicationGroupMemberEntity> toDelete = current
                .Where(m => !desired.Contains(m.GroupId))
                .ToList();
            List<int> toAddIds = desired.Where(id => !currentIds.Contains(id)).ToList();

            // When nothing changed, the method returns without saving, so no group timestamp is
            // bumped.
            if (toDelete.Count == 0 && toAddIds.Count == 0)
                return;

            db.AzureApplicationGroupMember.RemoveRange(toDelete);
            foreach (int groupId in toAddIds)
            {
                db.AzureApplicationGroupMember.Add(new AzureApplicationGroupMemberEntity
                {
                    GroupId = groupId,
                    ApplicationId = applicationId,
                });
            }

            // One UTC timestamp from the NodaTime clock is shared by every affected group.
            DateTime now = _clock.GetCurrentInstant().ToDateTimeUtc();
            // In the example above, affected is {5, 7}; group 3 kept its membership and so keeps
            // its timestamp.
            List<int> affected = toDelete.Select(m => m.GroupId)
                .Concat(toAddIds)
                .Distinct()
                .ToList();
            // ForEachAsync loads each affected group as a tracked entity, so these timestamp edits
            // are saved together with the membership changes.
            await db.AzureApplicationGroup
                .Where(g => affected.Contains(g.Id))
                .ForEachAsync(g => { g.UpdatedDateUtc = now; });

            // Deletes, inserts and timestamps are all saved in this one call.
            await db.SaveChangesAsync();
        }

        /// <summary>
        /// Records the operator's risk classification for one catalog
        /// application. 0 clears back to unclassified.
        /// </summary>
        public async Task SetApplicationRiskLevel(int applicationId, int riskLevel)
        {
            await using EnterpriseServerContext db = _dbContextFactory.Create();

            // The entity is loaded tracked so the assignments below are saved by SaveChangesAsync.
            AzureApplicationCatalogEntity? entity = await db.AzureApplicationCatalog
                .FirstOrDefaultAsync(c => c.Id == applicationId);
            if (entity == null)
                throw new InvalidOperationException(
                    $"Application catalog entry {applicationId} not found.");

            // Zero or any negative value is stored as null; for example, 2 stores 2, while 0 and
            // -1 both store null.
            entity.RiskLevel = riskLevel > 0 ? (byte)riskLevel : (byte?)null;
            // The timestamp is bumped even when the stored level does not change.
            entity.UpdatedDateUtc = _clock.GetCurrentInstant().ToDateTimeUtc();

            await db.SaveChangesAsync();
        }

        // A per-tenant application with the catalog columns attached; all
        // fields but AppId stay settable so they can be filled in step by step.
        private sealed class CollectedApp
        {
            /// <summary>
            /// AppId is init-only, so it can only be set when the object is created.
            /// </summary>
            public string AppId { get; init; }
            public string DisplayName { get; set; }
            public string SignInAudience { get; set; }
            public bool IsMultiTenant { get; set; }
            public bool SeenInHygiene { get; set; }
            public string ConfiguredPermissions { get; set; }
            public string GrantedPermissions { get; set; }
            public bool AdminConsented { get; set; }
            public DateTime? EarliestCredentialExpirationUtc { get; set; }
            public DateTime? AppCreatedDateUtc { get; set; }
            public int? OwnerCount { get; set; }
            public string OwnersJson { get; set; }
            public string RedirectUrisJson { get; set; }
            public bool HasInsecureRedirectUri { get; set; }
            public bool ImplicitAccessTokenIssuanceEnabled { get; set; }
            public bool ImplicitIdTokenIssuanceEnabled { get; set; }
            public bool IsFallbackPublicClient { get; set; }
            public int? MaxCredentialLifetimeDays { get; set; }
            public byte? ConsentRiskLevel { get; set; }
            public string HighRiskPermissionsJson { get; set; }
            public bool IsThirdParty { get; set; }
            public string AppOwnerOrganizationId { get; set; }
            public bool? AccountEnabled { get; set; }
            public bool HasAllPrincipalsGrant { get; set; }
            public bool SignInActivityKnown { get; set; }
            public DateTime? LastSignInDateUtc { get; set; }
            public DateTime? LastSignInOverallDateUtc { get; set; }
            public DateTime? LastSignInDelegatedDateUtc { get; set; }
            public DateTime? LastSignInAppAuthDateUtc { get; set; }
            public string Publisher { get; set; }
            public string PublisherDomain { get; set; }
            public bool IsPublisherVerified { get; set; }
            public string HomePageUrl { get; set; }
            public string RequestedPermissionsJson { get; set; }
            public bool RequiresAdminConsent { get; set; }
        }

        /// <summary>
        /// A flat row for the hygiene report; the two flags at the end are computed from its own
        /// fields and are not stored.
        /// </summary>
        private sealed class HygieneReportRow
        {
            public string CustomerName { get; set; }
            public string DisplayName { get; set; }
            public string AppId { get; set; }
            public bool IsMultiTenant { get; set; }
            public DateTime? AppCreatedDateUtc { get; set; }
            public int? OwnerCount { get; set; }
            public string OwnersDisplay { get; set; }
            public bool HasInsecureRedirectUri { get; set; }
            public bool ImplicitGrant { get; set; }
            public bool IsFallbackPublicClient { get; set; }
            public int? MaxCredentialLifetimeDays { get; set; }

            /// <summary>
            /// Only an OwnerCount of exactly 0 counts as orphaned; a null (unknown) count gives
            /// false.
            /// </summary>
            public bool IsOrphaned => OwnerCount == 0;

            /// <summary>
            /// This is a lifted comparison, so a null lifetime gives false; because the test is
            /// strictly greater, a lifetime equal to LongLivedSecretThresholdDays is not
            /// long-lived.
            /// </summary>
            public bool IsLongLivedSecret => MaxCredentialLifetimeDays > LongLivedSecretThresholdDays;
        }

        /// <summary>
        /// Unlike HygieneReportRow, IsDormant here is a plain settable value, so it holds whatever
        /// the code that fills the row assigns.
        /// </summary>
        internal sealed class ConsentAuditReportRow
        {
            public string CustomerName { get; set; }
            public string DisplayName { get; set; }
            public byte? ConsentRiskLevel { get; set; }
            public string HighRiskPermissions { get; set; }
            public string DelegatedScope { get; set; }
            public string ConsentedUsers { get; set; }
            public string ApplicationPermissions { get; set; }
            public bool IsThirdParty { get; set; }
            public string AppOwnerOrganizationId { get; set; }
            public bool? AccountEnabled { get; set; }
            public bool HasAllPrincipalsGrant { get; set; }
            public DateTime? LastSignInDateUtc { get; set; }
            public bool SignInActivityKnown { get; set; }
            public bool IsDormant { get; set; }
            public string Publisher { get; set; }
            public string PublisherDomain { get; set; }
            public bool IsPublisherVerified { get; set; }
            public bool IsMultiTenant { get; set; }
        }

        /// <summary>
        /// This row keeps four separate last-sign-in timestamps next to the derived day count and
        /// the NeverSignedIn, IsStale and IsDormantHighRisk flags, all of them settable.
        /// </summary>
        private sealed class ActivityReportRow
        {
            public string CustomerName { get; set; }
            public string DisplayName { get; set; }
            public string AppId { get; set; }
            /// <summary>
            /// ResourceType is a byte here but a string in StoredExpirationRow.
            /// </summary>
            public byte ResourceType { get; set; }
            public DateTime? LastSignInDateUtc { get; set; }
            public DateTime? LastSignInOverallDateUtc { get; set; }
            public DateTime? LastSignInDelegatedDateUtc { get; set; }
            public DateTime? LastSignInAppAuthDateUtc { get; set; }
            /// <summary>
            /// The value is nullable, so a row can have no day count at all.
            /// </summary>
            public int? DaysSinceLastSignIn { get; set; }
            public string HighRiskPermissions { get; set; }
            public bool? AccountEnabled { get; set; }
            public bool NeverSignedIn { get; set; }
            public bool IsStale { get; set; }
            public bool IsDormantHighRisk { get; set; }
        }

        /// <summary>
        /// One row per application with its publisher details, the number of customers, and a
        /// display string of those customers.
        /// </summary>
        internal sealed class PublisherReportRow
        {
            public string AppId { get; set; }
            public string DisplayName { get; set; }
            public string Publisher { get; set; }
            public string PublisherDomain { get; set; }
            public bool IsPublisherVerified { get; set; }
            public bool IsMultiTenant { get; set; }
            public int CustomerCount { get; set; }
            public string CustomersDisplay { get; set; }

            /// <summary>
            /// True only for a multi-tenant application whose publisher is not verified.
            /// </summary>
            public bool IsUnverifiedMultiTenant => IsMultiTenant && !IsPublisherVerified;
        }

        /// <summary>
        /// ExpirationUtc is a non-nullable DateTime, so every row of this type has a concrete
        /// expiry, unlike the nullable dates in the other rows.
        /// </summary>
        internal sealed class StoredExpirationRow
        {
            public string CustomerName { get; set; }
            public string DisplayName { get; set; }
            public string ResourceType { get; set; }
            public DateTime ExpirationUtc { get; set; }
        }
    }
}
