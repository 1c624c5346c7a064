/*
 * Builds a paged, searchable and sortable view of one organization's application tenant links,
 * plus small calls that set a link's status or justification, read its organization ID, and list
 * application groups. GetOrganizationApplicationsPaged filters, orders, counts and pages the link
 * query in the database. It then works in memory: it parses principal IDs out of each
 * granted-permissions JSON, resolves them to account names through GetAccountNamesByObjectId,
 * flattens the permissions JSON into readable text, and fetches the usernames of deciding users.
 * The JSON helpers share GetStringProperty, which accepts either Pascal- or camel-cased property
 * names. Each public method opens and disposes its own database context.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        /// <summary>
        /// Returns one page plus the count of all matching links. A searchColumn of "AppId"
        /// searches only the app ID; any other value searches display name, app ID and publisher,
        /// with null publishers skipped.
        /// </summary>
        public async Task<PagedData<AzureApplicationTenantLinkInfo>> GetOrganizationApplicationsPaged(int orgItemId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
        {
            await using var db = _dbContextFactory.Create();

            var query = db.AzureApplicationTenantLink
                .AsNoTracking()
                .Where(l => l.ItemId == orgItemId);

            if (!string.IsNullOrWhiteSpace(searchInput))
            {
                var search = searchInput.Trim();
                query = searchColumn switch
                {
                    "AppId" => query.Where(l => l.Application.AppId.Contains(search)),
                    _ => query.Where(l =>
                        l.Application.DisplayName.Contains(search) ||
                        l.Application.AppId.Contains(search) ||
                        (l.Application.Publisher != null && l.Application.Publisher.Contains(search))),
                };
            }

            // orderBy is read as "Column [ASC|DESC]". For example, "RiskLevel desc" sorts
            // descending by risk level and "Status" alone sorts ascending. A null value or an
            // unknown column falls back to display name, and any second word other than ASC means
            // descending.
            var parts = (orderBy ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var column = parts.Length > 0 ? parts[0] : "DisplayName";
            var ascending = parts.Length < 2 || parts[1].Equals("ASC", StringComparison.OrdinalIgnoreCase);
            query = column switch
            {
                "RiskLevel" => ascending ? query.OrderBy(l => l.Application.RiskLevel) : query.OrderByDescending(l => l.Application.RiskLevel),
                "AdminConsented" => ascending ? query.OrderBy(l => l.AdminConsented) : query.OrderByDescending(l => l.AdminConsented),
                "Status" => ascending ? query.OrderBy(l => l.Status) : query.OrderByDescending(l => l.Status),
                "CredentialExpirationUtc" => ascending ? query.OrderBy(l => l.EarliestCredentialExpirationUtc) : query.OrderByDescending(l => l.EarliestCredentialExpirationUtc),
                _ => ascending ? query.OrderBy(l => l.Application.DisplayName) : query.OrderByDescending(l => l.Application.DisplayName),
            };

            // Counting happens after filtering but before Skip/Take, so Total covers every match
            // rather than just this page.
            var total = await query.CountAsync();

            // A pageSize of zero or less becomes 25. pageIndex is zero-based, so pageIndex 2 with
            // a page of 25 skips 50 rows.
            var page = pageSize > 0 ? pageSize : 25;
            // The projection maps a null RiskLevel to 0 and gathers group names through the
            // application's group memberships.
            var entities = await query
                .Skip(pageIndex * page)
                .Take(page)
                .Select(l => new AzureApplicationTenantLinkInfo
                {
                    Id = l.Id,
                    ApplicationId = l.ApplicationId,
                    AppId = l.Application.AppId,
                    DisplayName = l.Application.DisplayName,
                    HomePageUrl = l.Application.HomePageUrl,
                    ConfiguredPermissions = l.ConfiguredPermissions,
                    GrantedPermissions = l.GrantedPermissions,
                    AdminConsented = l.AdminConsented,
                    CredentialExpirationUtc = l.EarliestCredentialExpirationUtc,
                    RiskLevel = l.Application.RiskLevel ?? (byte)0,
                    GroupNames = l.Application.AzureApplicationGroupMember.Select(m => m.Group.Name).ToList(),
                    Status = l.Status,
                    Justification = l.Justification,
                    DecidedByUserId = l.LastConsentDecidedByUserId,
                    DecidedDateUtc = l.LastConsentDecidedDateUtc,
                    LastConsentDecision = l.LastConsentDecision,
                })
                .ToListAsync();

            // This must run before the formatting loop below, which replaces GrantedPermissions
            // with scope text that no longer holds principal IDs. Index i of this list lines up
            // with entities[i].
            var consentedUserIdLists = entities
                .Select(i => ParseConsentedUserIds(i.GrantedPermissions))
                .ToList();

            // The IDs of the whole page are resolved in one call. The result is keyed by
            // organization, so only this orgItemId's map is taken. If nothing matched,
            // tenantAzureAccounts stays null and every consented user renders as unknown.
            var accountNamesByObjectId = GetAccountNamesByObjectId(db, new[] { orgItemId }, consentedUserIdLists.SelectMany(ids => ids));
            accountNamesByObjectId.TryGetValue(orgItemId, out var tenantAzureAccounts);

            // Resolve consented user IDs into display names
            for (var i = 0; i < entities.Count; i++)
            {
                entities[i].ConsentedUsers = FormatConsentedUsers(consentedUserIdLists[i], tenantAzureAccounts);
            }

            // Format JSON
            foreach (var entity in entities)
            {
                entity.ConfiguredPermissions = FormatApplicationPermissions(entity.ConfiguredPermissions);
                entity.GrantedPermissions = FormatDelegatedScopes(entity.GrantedPermissions);
            }

            // Resolve decided-by user names
            var userNameCache = new Dictionary<int, string?>();
            // Usernames are cached per user ID, so a user who decided many links is fetched once.
            // A missing user or a failed lookup caches null and leaves DecidedByName null.
            foreach (var entity in entities.Where(i => i.DecidedByUserId.HasValue))
            {
                var userId = entity.DecidedByUserId!.Value;
                if (!userNameCache.TryGetValue(userId, out var name))
                {
                    try
                    {
                        var user = _userController.Value.GetUser(userId);
                        name = user?.Username;
                    }
                    catch
                    {
                        // Swallowing the exception keeps one failed user lookup from failing the
                        // whole page.
                        name = null;
                    }
                    userNameCache[userId] = name;
                }
                entity.DecidedByName = name;
            }

            return new PagedData<AzureApplicationTenantLinkInfo>
            {
                Data = entities.ToArray(),
                Total = total,
            };
        }

        /// <summary>
        /// Formats the stored application permissions JSON into a readable list.
        /// Returns an empty string when the JSON is missing or invalid.
        /// </summary>
        private static string FormatApplicationPermissions(string? json)
        {
            // Null or empty input returns an empty string without parsing. Only JsonException is
            // turned into an empty string; any other exception reaches the caller.
            if (string.IsNullOrEmpty(json)) return string.Empty;
            try
            {
                return JoinJsonStringArray(json);
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Formats delegated scopes from a JSON array whose entries are objects with a
        /// <c>scope</c> property or plain strings.
        /// Returns a comma-separated, sorted, deduplicated list of scopes.
        /// </summary>
        private static string FormatDelegatedScopes(string? json)
        {
            if (string.IsNullOrEmpty(json)) return string.Empty;
            try
            {
                using var doc = JsonDocument.Parse(json);
                // A root that is not an array yields an empty string rather than an error.
                if (doc.RootElement.ValueKind != JsonValueKind.Array) return string.Empty;
                // The case-insensitive sorted set both removes duplicates and orders the output.
                // For example, entries {"scope":"User.Read openid"} and "openid" yield "openid,
                // User.Read".
                var scopes = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var element in doc.RootElement.EnumerateArray())
                {
                    var scope = element.ValueKind switch
                    {
                        JsonValueKind.Object => GetScopeProperty(element),
                        JsonValueKind.String => element.GetString(),
                        _ => null,
                    };
                    if (string.IsNullOrWhiteSpace(scope)) continue;
                    // One entry may hold several space-separated scopes, and each is added on its
                    // own.
                    foreach (var part in scope.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                        scopes.Add(part);
                }
                return string.Join(", ", scopes);
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }

        private static string? GetScopeProperty(JsonElement element)
        {
            return GetStringProperty(element, "Scope");
        }

        private static string? GetStringProperty(JsonElement element, string pascalCaseName)
        {
            // For "Scope" this also tries "scope". The Pascal-cased name wins when both exist as
            // strings, and values that are not strings are ignored. pascalCaseName must be
            // non-empty, or indexing [0] throws.
            var camelCaseName = char.ToLowerInvariant(pascalCaseName[0]) + pascalCaseName.Substring(1);
            foreach (var name in new[] { pascalCaseName, camelCaseName })
            {
                if (element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String)
                    return value.GetString();
            }
            return null;
        }

        /// <summary>
        /// Extracts the principal IDs of the <c>ConsentType == Principal</c> entries in the
        /// granted permissions JSON array. Returns trimmed, lower-cased, distinct IDs in order of appearance.
        /// </summary>
        internal static List<string> ParseConsentedUserIds(string? grantedPermissionsJson)
        {
            var ids = new List<string>();
            if (string.IsNullOrEmpty(grantedPermissionsJson)) return ids;
            try
            {
                using var doc = JsonDocument.Parse(grantedPermissionsJson);
                if (doc.RootElement.ValueKind != JsonValueKind.Array) return ids;
                foreach (var element in doc.RootElement.EnumerateArray())
                {
                    if (element.ValueKind != JsonValueKind.Object) continue;
                    // Only entries whose consent type equals "Principal", ignoring case,
                    // contribute IDs. Other entries and those with no consent type are skipped.
                    if (!string.Equals(GetStringProperty(element, "ConsentType"), "Principal", StringComparison.OrdinalIgnoreCase))
                        continue;
                    // Lower-casing here matches the lower-casing in GetAccountNamesByObjectId, so
                    // both sides use the same form of an ID. The Contains check drops duplicates
                    // while keeping the order of first appearance.
                    var userId = GetStringProperty(element, "PrincipalId")?.Trim().ToLowerInvariant();
                    if (!string.IsNullOrEmpty(userId) && !ids.Contains(userId))
                        ids.Add(userId);
                }
                return ids;
            }
            catch (JsonException)
            {
                // Malformed JSON returns a fresh empty list, discarding any IDs collected before
                // the error.
                return new List<string>();
            }
        }

        /// <summary>
        /// Formats consented user IDs to a comma-separated, sorted list of readable names.
        /// Unresolvable IDs render as "Unknown user (prefix)".
        /// </summary>
        internal static string FormatConsentedUsers(IEnumerable<string>? userIds, IReadOnlyDictionary<string, string>? nameByUserId)
        {
            var names = (userIds ?? Enumerable.Empty<string>())
                .Select(id =>
                {
                    // A missing map, an unknown ID or a blank name all become a placeholder
                    // holding the first 8 characters of the ID, for example "Unknown user
                    // (1a2b3c4d)". Sorting runs after this substitution, so placeholders sort
                    // among real names under "U".
                    if (nameByUserId is null || !nameByUserId.TryGetValue(id, out var name) || string.IsNullOrWhiteSpace(name))
                        return $"Unknown user ({(id.Length > 8 ? id[..8] : id)})";
                    return name;
                })
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase);
            return string.Join(", ", names);
        }

        /// <summary>
        /// Shapes a directory user into a single readable identifier:
        /// "Display Name (upn)" when they differ, otherwise whichever is present.
        /// Returns null when the user has neither.
        /// </summary>
        internal static string? FormatConsentedUser(string? displayName, string? userPrincipalName)
        {
            var name = displayName?.Trim();
            var upn = userPrincipalName?.Trim();
            // Examples: ("Ann", "ann") gives "Ann"; ("Ann", "u1") gives "Ann (u1)"; (null, "u1")
            // gives "u1"; (" ", null) gives null.
            if (string.IsNullOrEmpty(upn)
                || string.Equals(name, upn, StringComparison.OrdinalIgnoreCase))
            {
                return string.IsNullOrEmpty(name) ? null : name;
            }
            return string.IsNullOrEmpty(name) ? upn : $"{name} ({upn})";
        }

        /// <summary>
        /// Builds, per organization, a map from each given object ID to the readable name of the
        /// matching account in that organization. IDs are lower-cased and hashed, then looked up in batches.
        /// </summary>
        private static Dictionary<int, Dictionary<string, string>> GetAccountNamesByObjectId(
            EnterpriseServerContext db,
            IEnumerable<int> orgItemIds,
            IEnumerable<string> objectIds)
        {
            var result = new Dictionary<int, Dictionary<string, string>>();
            var orgIds = orgItemIds.Distinct().ToList();
            // Blank IDs are dropped. The rest are lower-cased and deduplicated before being UTF-16
            // encoded and SHA-512 hashed, so each distinct ID is hashed and looked up once and the
            // lookup matches on hash bytes.
            var hashedIdBytes = objectIds
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .Select(id => id.ToLowerInvariant())
                .Distinct()
                .Select(id => SHA512.HashData(Encoding.Unicode.GetBytes(id)))
                .ToArray();
            // With no organizations or no usable IDs, an empty dictionary is returned and callers
            // find no entry for their organization.
            if (orgIds.Count == 0 || hashedIdBytes.Length == 0)
                return result;
            var orgIdSet = orgIds.ToHashSet();
            // Hashes are sent in chunks of ObjectIdLookupBatchSize. Rows belonging to
            // organizations outside orgItemIds are dropped here in memory.
            var rows = hashedIdBytes
                .Chunk(ObjectIdLookupBatchSize)
                .SelectMany(batch => GetAccountsByAzureIds(db, batch))
                .Where(a => orgIdSet.Contains(a.ItemId))
                .ToList();
            foreach (var row in rows.Where(a => !string.IsNullOrEmpty(a.AzureObjectId)))
            {
                if (!result.TryGetValue(row.ItemId, out var byId))
                {
                    // Inner maps compare object IDs ignoring case. TryAdd keeps the first row seen
                    // for an ID, and a null name from FormatConsentedUser is later rendered as
                    // unknown by FormatConsentedUsers.
                    byId = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    result[row.ItemId] = byId;
                }
                byId.TryAdd(row.AzureObjectId, FormatConsentedUser(row.DisplayName, row.UserPrincipalName));
            }
            return result;
        }

        public async Task SetApplicationLinkStatus(int linkId, int status)
        {
            await using var db = _dbContextFactory.Create();
            // The entity is loaded with tracking so that SaveChangesAsync writes the changed
            // status.
            var entity = await db.AzureApplicationTenantLink.FirstOrDefaultAsync(l => l.Id == linkId);
            if (entity is null)
                throw new InvalidOperationException($"Application tenant link {linkId} not found.");
            // The int is cast to byte, which in the default unchecked context wraps values outside
            // 0–255, for example 256 becomes 0.
            entity.Status = (byte)status;
            await db.SaveChangesAsync();
        }

        public async Task<int> GetApplicationLinkOrgItemId(int linkId)
        {
            await using var db = _dbContextFactory.Create();
            // When no link has this ID, FirstOrDefaultAsync on an int projection returns 0.
            return await db.AzureApplicationTenantLink
                .AsNoTracking()
                .Where(l => l.Id == linkId)
                .Select(l => l.ItemId)
                .FirstOrDefaultAsync();
        }

        public async Task SetApplicationLinkJustification(int linkId, string? justification)
        {
            await using var db = _dbContextFactory.Create();
            var entity = await db.AzureApplicationTenantLink.FirstOrDefaultAsync(l => l.Id == linkId);
            if (entity is null)
                throw new InvalidOperationException($"Application tenant link {linkId} not found.");
            // Null or whitespace-only input clears the justification to null; anything else is
            // stored trimmed.
            entity.Justification = string.IsNullOrWhiteSpace(justification) ? null : justification.Trim();
            await db.SaveChangesAsync();
        }

        public async Task<AzureApplicationGroupInfo[]> GetAllApplicationGroups()
        {
            await using var db = _dbContextFactory.Create();
            // All groups are returned ordered by name, without paging or filtering.
            return await db.AzureApplicationGroup
                .AsNoTracking()
                .OrderBy(g => g.Name)
                .Select(g => new AzureApplicationGroupInfo
                {
                    Id = g.Id,
                    Name = g.Name,
                })
                .ToArrayAsync();
        }
    }
}
