/*
 * Reads and edits scheduling groups stored in the database, with most calls scoped to the owning
 * user's id. Each method opens its own context from the factory and disposes it before returning,
 * so no tracked state carries over between calls. Reads map entity rows to DTOs through EsMapper,
 * while update and delete load tracked entities, change them and save. Two bulk methods scan every
 * group that has member JSON, deserialize it, edit it, write it back and save once. Skill score
 * averages are passed straight through to the index connector.
 */
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulingGroups
{
    public class SchedulingGroupsController : ISchedulingGroupsController
    {
        /// <summary>
        /// Creates a new context for each call; each context is disposed when its method ends.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IAzureIndexConnector _azureIndexConnector;

        public SchedulingGroupsController(IDbContextFactory dbContextFactory, IAzureIndexConnector azureIndexConnector)
        {
            _dbContextFactory = dbContextFactory;
            _azureIndexConnector = azureIndexConnector;
        }

        public List<SchedulingGroupLite> GetSchedulingGroups(int userId)
        {
            using (var dbContext = _dbContextFactory.Create())
            {
                // Rows are materialized before Select so the mapper runs in memory rather than as
                // part of the database query.
                return dbContext.SchedulingGroups.AsNoTracking()
                    .Where(x => x.UserID == userId)
                    .ToList()
                    .Select(EsMapper.ToSchedulingGroupLite)
                    .ToList();
            }
        }


        public List<SchedulingGroupLite> GetSubgroups(int userId)
        {
            using (var dbContext = _dbContextFactory.Create())
            {
                // Same as GetSchedulingGroups but keeps only rows flagged as subgroups.
                return dbContext.SchedulingGroups.AsNoTracking()
                    .Where(x => x.UserID == userId && x.IsSubgroup)
                    .ToList()
                    .Select(EsMapper.ToSchedulingGroupLite)
                    .ToList();
            }
        }

        /// <summary>
        /// Filters by user and, if given, by type in the database; board rules are then applied in
        /// memory to the mapped DTOs.
        /// </summary>
        public async Task<List<SchedulingGroupExt>> GetSchedulingGroupsExtFiltered(int userId, int boardId, SchedulingGroupSettingsType? schedulingGroupSettingsType)
        {

            await using (var dbContext = _dbContextFactory.Create())
            {
                var query = dbContext.SchedulingGroups
                    .Where(x => x.UserID == userId);

                if (schedulingGroupSettingsType.HasValue)
                    query = query.Where(x => x.Type == (int)schedulingGroupSettingsType.Value);

                var entities = await query.ToListAsync();
                var result = entities.Select(EsMapper.ToSchedulingGroupExt).ToList();

                // The restriction list wins over everything else. For example, a group with
                // UseAllBoards true and restricted boards [5] is dropped for board 5 but kept for
                // board 7, and a group with UseAllBoards false and boards [7] is kept only for
                // board 7.
                var filtered = result.Where(g =>
                    !g.RestrictedConnectWiseBoardsIds.Contains(boardId) &&
                    (g.UseAllBoards || g.ConnectWiseBoardsIds.Contains(boardId))
                ).ToList();

                return filtered;
            }
        }

        /// <summary>
        /// Unlike the other reads, this one has no user filter: it loads every group row, maps them
        /// all, then filters by type and member in memory. A blank identifier returns an empty list
        /// without querying.
        /// </summary>
        public async Task<List<SchedulingGroupExt>> GetSchedulingGroupsByMember(string memberIdentifier, SchedulingGroupSettingsType? type)
        {
            if (string.IsNullOrWhiteSpace(memberIdentifier))
                return new List<SchedulingGroupExt>();

            await using var dbContext = _dbContextFactory.Create();

            var entities = await dbContext.SchedulingGroups.ToListAsync();
            var groups = entities.Select(EsMapper.ToSchedulingGroupExt).ToList();

            // Groups whose member list maps to null are excluded. Null entries are skipped because
            // Equals with a null argument returns false. Matching ignores case with invariant
            // culture.
            return groups.Where(g => 
                (!type.HasValue || g.Type == type.Value) && 
                g.SchedulingGroupMembers != null && 
                g.SchedulingGroupMembers.Any(i => memberIdentifier.Equals(i?.ConnectWiseMemberId, StringComparison.InvariantCultureIgnoreCase))
            ).ToList();
        }


        public async Task<SchedulingGroupExt> GetSchedulingGroup(int userId, int schedulingGroupId)
        {
            await using (var dbContext = _dbContextFactory.Create())
            {
                // Both the user and the id must match, so another user's group is reported exactly
                // like a missing one.
                var group = await dbContext.SchedulingGroups.AsNoTracking()
                   .FirstOrDefaultAsync(x => x.UserID == userId && x.SchedulingGroupId == schedulingGroupId);
                if (group == null)
                    throw new KeyNotFoundException("Scheduling Group not found.");
                return EsMapper.ToSchedulingGroupExt(group);
            }
        }

        public async Task<SchedulingGroupLite> AddSchedulingGroup(int userId, SchedulingGroupExt schedulingGroup)
        {
            await using (var dbContext = _dbContextFactory.Create())
            {
                var entity = EsMapper.ToSchedulingGroupsEntity(schedulingGroup);
                // Set after mapping so the owner always comes from the caller's userId, not from
                // the incoming DTO.
                entity.UserID = userId;

                await dbContext.SchedulingGroups.AddAsync(entity);
                await dbContext.SaveChangesAsync();
                // Mapped after saving so any values the save writes back onto the tracked entity
                // appear in the returned DTO.
                return EsMapper.ToSchedulingGroupLite(entity);
            }
        }

        public async Task UpdateSchedulingGroup(int userId, SchedulingGroupExt schedulingGroup)
        {
            await using (var dbContext = _dbContextFactory.Create())
            {
                // Loaded with tracking so the changes EsMapper makes to the entity are detected by
                // SaveChanges.
                var entity = await dbContext.SchedulingGroups.FirstOrDefaultAsync(x => x.SchedulingGroupId == schedulingGroup.SchedulingGroupId && x.UserID == userId);
                if (entity == null)
                    throw new KeyNotFoundException("Scheduling Group not found.");

                EsMapper.UpdateSchedulingGroupsEntity(schedulingGroup, entity);
                await dbContext.SaveChangesAsync();
            }
        }

        public async Task DeleteSchedulingGroup(int userId, int schedulingGroupId)
        {
            await using (var dbContext = _dbContextFactory.Create())
            {
                // Scoped to the user like the update; a mismatch throws instead of deleting.
                var entity = await dbContext.SchedulingGroups.FirstOrDefaultAsync(x => x.SchedulingGroupId == schedulingGroupId && x.UserID == userId);
                if (entity == null)
                    throw new KeyNotFoundException("Scheduling Group not found.");

                dbContext.SchedulingGroups.Remove(entity);
                await dbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Returns the number of groups changed, not the number of member entries removed; a blank
        /// identifier returns 0 without touching the database.
        /// </summary>
        public async Task<int> RemoveMemberFromAllSchedulingGroups(string memberIdentifier)
        {
            if (string.IsNullOrWhiteSpace(memberIdentifier))
                return 0;

            await using var dbContext = _dbContextFactory.Create();
            // Rows with null or empty member data are skipped before loading.
            var entities = await dbContext.SchedulingGroups
                .Where(x => !string.IsNullOrEmpty(x.ConnectWiseMembersData))
                .ToListAsync();

            int updatedCount = 0;
            foreach (var entity in entities)
            {
                // A row whose JSON fails to parse is left unchanged and not counted, and the loop
                // moves on to the next row.
                try
                {
                    var members = JsonConvert.DeserializeObject<List<SchedulingGroupMember>>(entity.ConnectWiseMembersData);
                    if (members == null || members.Count == 0)
                        continue;

                    int originalCount = members.Count;
                    // Removes every matching entry, so duplicates in one group all go, but that
                    // group still adds only one to the count.
                    members.RemoveAll(m => memberIdentifier.Equals(m?.ConnectWiseMemberId, StringComparison.InvariantCultureIgnoreCase));

                    if (members.Count < originalCount)
                    {
                        // An emptied list is stored as null rather than "[]". For example, [A, B]
                        // minus A is saved as [B], and [A] minus A becomes null, so later scans
                        // skip that row.
                        entity.ConnectWiseMembersData = members.Count > 0
                            ? JsonConvert.SerializeObject(members)
                            : null;
                        updatedCount++;
                    }
                }
                catch
                {
                    // Skip entries with invalid/unparseable data
                }
            }

            // One save commits all modified entities together; nothing is written when no group
            // changed.
            if (updatedCount > 0)
                await dbContext.SaveChangesAsync();

            return updatedCount;
        }

        /// <summary>
        /// The factor is stored as given with no range check; the return value counts groups
        /// touched, as in the removal method.
        /// </summary>
        public async Task<int> SetMemberDistributionFactorInAllSchedulingGroups(string memberIdentifier, double distributionFactor)
        {
            if (string.IsNullOrWhiteSpace(memberIdentifier))
                return 0;

            await using var dbContext = _dbContextFactory.Create();
            var entities = await dbContext.SchedulingGroups
                .Where(x => !string.IsNullOrEmpty(x.ConnectWiseMembersData))
                .ToListAsync();

            int updatedCount = 0;
            foreach (var entity in entities)
            {
                try
                {
                    var members = JsonConvert.DeserializeObject<List<SchedulingGroupMember>>(entity.ConnectWiseMembersData);
                    if (members == null || members.Count == 0)
                        continue;

                    // Collects all matches so duplicate entries of the same member in one group
                    // all get the new factor.
                    var memberToUpdate = members.Where(m => memberIdentifier.Equals(m?.ConnectWiseMemberId, StringComparison.InvariantCultureIgnoreCase)).ToList();
                    if (memberToUpdate.Any())
                    {
                        foreach (var member in memberToUpdate)
                            member.DistributionFactor = distributionFactor;

                        // Reserializes the whole list, keeping the unmatched members unchanged.
                        entity.ConnectWiseMembersData = JsonConvert.SerializeObject(members);
                        updatedCount++;
                    }
                }
                catch
                {
                    // Skip entries with invalid/unparseable data
                }
            }

            if (updatedCount > 0)
                await dbContext.SaveChangesAsync();

            return updatedCount;
        }

        /// <summary>
        /// Forwards the identifiers and day window, 30 days by default, unchanged to the index
        /// connector; no database access happens here.
        /// </summary>
        public async Task<Dictionary<string, double>> GetAverageSkillScoresAsync(string[] memberIdentifiers, int days = 30)
        {
            return await _azureIndexConnector.GetAverageSkillScoresAsync(memberIdentifiers, days);
        }
    }
}
