/*
 * Manages application groups through the EF Core context: a paged, searchable and sortable
 * listing, a detail read that projects each member application together with every group it
 * belongs to, and create, update and delete. Each public method opens its own context from
 * _dbContextFactory and disposes it on return, so no tracked state carries between calls. Create
 * and update both pass membership through SyncGroupMembers, which diffs the requested catalog ids
 * against existing member rows before the caller's single SaveChangesAsync. Timestamps come from
 * _clock, converted to UTC DateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class AzureApplicationsController : IAzureApplicationsController
    {
        // ──────────────────────────────────────────────
        // ApplicationGroup CRUD
        // ──────────────────────────────────────────────

        public async Task<PagedData<AzureApplicationGroupInfo>> GetApplicationGroupsPaged(
            int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
        {
            await using var db = _dbContextFactory.Create();

            var query = db.AzureApplicationGroup
                .AsNoTracking();

            // A null, empty or whitespace search skips filtering, and the text is trimmed before
            // matching.
            if (!string.IsNullOrWhiteSpace(searchInput))
            {
                var input = searchInput.Trim();
                // Any searchColumn other than "Name" or "Description", including null, falls to
                // the last arm and matches either field.
                query = searchColumn switch
                {
                    "Name" => query.Where(g => g.Name.Contains(input)),
                    "Description" => query.Where(g => g.Description != null && g.Description.Contains(input)),
                    _ => query.Where(g => g.Name.Contains(input) ||
                        (g.Description != null && g.Description.Contains(input)))
                };
            }

            // orderBy is read as "Column Direction": "AppCount DESC" sorts by member count
            // descending, "UpdatedDateUtc" alone sorts ascending, and null or empty sorts by Name
            // ascending. Any second token other than ASC, in any case, gives descending.
            var orderParts = (orderBy ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var orderColumn = orderParts.Length > 0 ? orderParts[0] : "Name";
            var orderAsc = orderParts.Length < 2 || orderParts[1].Equals("ASC", StringComparison.OrdinalIgnoreCase);

            // An unrecognized column name sorts by Name.
            query = orderColumn switch
            {
                "AppCount" => orderAsc
                    ? query.OrderBy(g => g.AzureApplicationGroupMember.Count)
                    : query.OrderByDescending(g => g.AzureApplicationGroupMember.Count),
                "UpdatedDateUtc" => orderAsc
                    ? query.OrderBy(g => g.UpdatedDateUtc)
                    : query.OrderByDescending(g => g.UpdatedDateUtc),
                _ => orderAsc
                    ? query.OrderBy(g => g.Name)
                    : query.OrderByDescending(g => g.Name)
            };

            // Total is counted after filtering but before paging, so it covers every match rather
            // than just this page.
            var total = await query.CountAsync();
            // The fallback applies after the count, so it changes only the page size: pageIndex 2
            // with pageSize 0 becomes Skip(50).Take(25).
            if (pageSize <= 0) pageSize = 25;

            var data = await query
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .Select(g => new AzureApplicationGroupInfo
                {
                    Id = g.Id,
                    Name = g.Name,
                    Description = g.Description,
                    UpdatedDateUtc = g.UpdatedDateUtc,
                    AppCount = g.AzureApplicationGroupMember.Count
                })
                .ToListAsync();

            return new PagedData<AzureApplicationGroupInfo> { Data = data.ToArray(), Total = total };
        }

        public async Task<AzureApplicationGroupInfo> GetApplicationGroup(int id)
        {
            await using var db = _dbContextFactory.Create();

            // Returns null when no group has this id. A null RiskLevel is reported as 0, and
            // GroupNames lists every group of each member application, including this one.
            return await db.AzureApplicationGroup
                .AsNoTracking()
                .Where(g => g.Id == id)
                .Select(g => new AzureApplicationGroupInfo
                {
                    Id = g.Id,
                    Name = g.Name,
                    Description = g.Description,
                    UpdatedDateUtc = g.UpdatedDateUtc,
                    AppCount = g.AzureApplicationGroupMember.Count,
                    Members = g.AzureApplicationGroupMember
                        .Select(m => new AzureApplicationCatalogInfo
                        {
                            Id = m.Application.Id,
                            AppId = m.Application.AppId,
                            DisplayName = m.Application.DisplayName,
                            Publisher = m.Application.Publisher,
                            IsMultiTenant = m.Application.IsMultiTenant,
                            RiskLevel = m.Application.RiskLevel ?? 0,
                            GroupNames = m.Application.AzureApplicationGroupMember
                                .Select(x => x.Group.Name).ToList()
                        })
                        .OrderBy(a => a.DisplayName)
                        .ToList()
                })
                .FirstOrDefaultAsync();
        }

        public async Task<int> CreateApplicationGroup(AzureApplicationGroupInfo info, int[] applicationIds = null)
        {
            // Only Name is validated; Description is stored exactly as given, without trimming.
            if (info is null)
                throw new ArgumentNullException(nameof(info));
            if (string.IsNullOrWhiteSpace(info.Name))
                throw new ArgumentException("Name is required.");

            await using var db = _dbContextFactory.Create();

            var name = info.Name.Trim();
            // The name is trimmed before the duplicate check and before storage, so "Sales "
            // collides with an existing "Sales".
            if (await db.AzureApplicationGroup.AnyAsync(g => g.Name == name))
                throw new InvalidOperationException($"An application group named '{name}' already exists.");

            // CreatedDateUtc and UpdatedDateUtc share one instant, so a new group starts with
            // equal timestamps.
            var now = _clock.GetCurrentInstant().ToDateTimeUtc();
            var entity = new AzureApplicationGroupEntity
            {
                Name = name,
                Description = info.Description,
                CreatedDateUtc = now,
                UpdatedDateUtc = now
            };
            // The entity is added before syncing, and its Id is still 0, so SyncGroupMembers loads
            // no existing rows and only adds members through the navigation collection.
            db.AzureApplicationGroup.Add(entity);

            await SyncGroupMembers(db, entity, applicationIds);

            await db.SaveChangesAsync();
            // Id is read only after SaveChangesAsync has written the group and its members.
            return entity.Id;
        }

        public async Task UpdateApplicationGroup(AzureApplicationGroupInfo info, int[] applicationIds = null)
        {
            if (info is null)
                throw new ArgumentNullException(nameof(info));
            if (string.IsNullOrWhiteSpace(info.Name))
                throw new ArgumentException("Name is required.");

            await using var db = _dbContextFactory.Create();

            // Loaded with tracking so the property edits below are saved.
            var entity = await db.AzureApplicationGroup.FirstOrDefaultAsync(g => g.Id == info.Id);
            if (entity is null)
                throw new InvalidOperationException($"Application group {info.Id} not found.");

            var name = info.Name.Trim();
            // The duplicate check excludes this group, so keeping its own name passes.
            if (await db.AzureApplicationGroup.AnyAsync(g => g.Id != info.Id && g.Name == name))
                throw new InvalidOperationException($"An application group named '{name}' already exists.");

            // Track whether anything actually changed so we can bump
            // UpdatedDateUtc and save only when needed.
            var changed = entity.Name != name || entity.Description != info.Description;
            // Compared before assignment: a stored "Finance" resubmitted as "Finance " trims to
            // the same value and counts as unchanged.
            entity.Name = name;
            entity.Description = info.Description;

            // A null applicationIds leaves membership alone, whereas an empty array reaches
            // SyncGroupMembers and removes every member.
            if (applicationIds is not null)
            {
                if (await SyncGroupMembers(db, entity, applicationIds))
                    changed = true;
            }

            // With no change there is no save and UpdatedDateUtc keeps its old value.
            if (changed)
            {
                entity.UpdatedDateUtc = _clock.GetCurrentInstant().ToDateTimeUtc();
                await db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Synchronize the group's member rows with the supplied application Ids.
        /// Only direct AzureApplicationGroupMemberEntity rows belonging to this
        /// group are added/removed — rows of OTHER groups are never touched.
        /// </summary>
        private static async Task<bool> SyncGroupMembers(
            EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db,
            AzureApplicationGroupEntity group,
            int[] applicationIds)
        {
            // Empty/null input is a valid "no explicit members" state.
            var requested = (applicationIds ?? Array.Empty<int>()).Distinct().ToList();
            // Ids are deduplicated and then checked against the catalog, so unknown ids are
            // dropped silently: [3, 3, 99] with only 3 in the catalog gives {3}.
            var desired = requested.Count == 0
                ? new HashSet<int>()
                : (await db.AzureApplicationCatalog
                    .Where(c => requested.Contains(c.Id))
                    .Select(c => c.Id)
                    .ToListAsync()).ToHashSet();

            // An Id of 0, as for a group just added in CreateApplicationGroup and not yet saved,
            // skips the query.
            var currentMembers = group.Id == 0
                ? new List<AzureApplicationGroupMemberEntity>()
                : await db.AzureApplicationGroupMember
                    .Where(m => m.GroupId == group.Id)
                    .ToListAsync();
            var currentIds = currentMembers.Select(m => m.ApplicationId).ToHashSet();

            // With current {1, 2} and desired {2, 5}, the row for 1 is removed and 5 is added,
            // while 2 is left untouched.
            var toRemove = currentMembers.Where(m => !desired.Contains(m.ApplicationId)).ToList();
            var toAdd = desired.Where(id => !currentIds.Contains(id)).ToList();

            // These changes are only staged on the context; they persist when the caller calls
            // SaveChangesAsync.
            db.AzureApplicationGroupMember.RemoveRange(toRemove);
            foreach (var id in toAdd)
                group.AzureApplicationGroupMember.Add(new AzureApplicationGroupMemberEntity { ApplicationId = id });

            // Tells UpdateApplicationGroup whether membership changed, which is what makes it bump
            // the timestamp and save.
            return toRemove.Count > 0 || toAdd.Count > 0;
        }

        public async Task DeleteApplicationGroup(int id)
        {
            await using var db = _dbContextFactory.Create();

            // Members are included so that the emptiness check below runs on the loaded
            // collection.
            var entity = await db.AzureApplicationGroup
                .Include(g => g.AzureApplicationGroupMember)
                .FirstOrDefaultAsync(g => g.Id == id);
            // An unknown id is a silent no-op rather than an error.
            if (entity is null)
                return;

            // Refuse to delete a non-empty group — every member would be
            // silently dropped.
            if (entity.AzureApplicationGroupMember.Count > 0)
                throw new InvalidOperationException(
                    "Cannot delete a group that still contains apps. Remove all apps first.");

            db.AzureApplicationGroup.Remove(entity);
            await db.SaveChangesAsync();
        }
    }
}
