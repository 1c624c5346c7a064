/*
 * Reads each peer's latest skillset update request date, and changes one user's skill level by
 * rebuilding that user's whole assignment list. SetUserSkillLevelAsync checks the identifier, the
 * level and catalog membership, then reads the stored rows in a short-lived context. It applies
 * the one change in memory and passes the full list to UpdateUserSkillsAsync. GetLastDateUtcAsync
 * is read-only and independent of the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    public partial class SkillsetDefinitionsController
    {
        public async Task<Dictionary<int, DateTime>> GetLastDateUtcAsync(List<int> peerIds)
        {
            using var db = this._dbContextFactory.Create();

            // Peers with no requests get no key, so an empty peer list yields an empty dictionary.
            return await db.SkillsetUpdateRequests.AsNoTracking()
                .Where(request => peerIds.Contains(request.PeerId))
                .GroupBy(request => request.PeerId)
                .Select(group => new
                {
                    PeerId = group.Key,
                    LastDateUtc = group.Max(request => request.CreatedDateUtc)
                })
                .ToDictionaryAsync(row => row.PeerId, row => row.LastDateUtc);
        }

        public async Task SetUserSkillLevelAsync(int userId, string userIdentifier, int skillsetDefinitionId, SkillLevel level)
        {
            EnsureUserIdentifier(userIdentifier);

            // A level cast from an integer that is not a declared SkillLevel value is rejected
            // here, before any database work.
            if (!Enum.IsDefined(typeof(SkillLevel), level))
            {
                throw new ArgumentException($"Unknown skill level {(int)level}. Use None, Beginner, Intermediate, Advanced or Expert.");
            }

            List<UserSkillAssignment> assignments;
            using (var db = this._dbContextFactory.Create())
            {
                // Catalog membership is checked before the user's rows are read.
                await EnsureSkillsetsBelongToCatalog(db, userId, new[] { skillsetDefinitionId });

                var existingRows = await db.UserSkillAssignments
                    .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                    .OrderBy(x => x.UserSkillAssignmentId)
                    .Select(x => new { x.SkillsetDefinitionId, x.Level })
                    .ToListAsync();
                // Duplicate rows for one skillset collapse to the lowest-id row: ids 5 (Beginner)
                // and 9 (Expert) for skillset 3 become one Beginner assignment.
                assignments = existingRows
                    .GroupBy(x => x.SkillsetDefinitionId)
                    .Select(group => new UserSkillAssignment
                    {
                        UserIdentifier = userIdentifier,
                        SkillsetDefinitionId = group.Key,
                        Level = (SkillLevel)group.First().Level
                    })
                    .ToList();
            }
            var assignment = assignments.FirstOrDefault(existing => existing.SkillsetDefinitionId == skillsetDefinitionId);

            if (assignment == null)
            {
                // Clearing a skill the user never had returns early and writes nothing.
                if (level == SkillLevel.None)
                {
                    return;
                }

                assignments.Add(new UserSkillAssignment
                {
                    UserIdentifier = userIdentifier,
                    SkillsetDefinitionId = skillsetDefinitionId,
                    Level = level
                });
            }
            else if (level == SkillLevel.None && assignments.Count > 1)
            {
                assignment.Level = SkillLevel.None;
            }
            else
            {
                assignment.Level = level;
            }

            // The complete list goes through after the context above is disposed, so unchanged
            // skills are resent along with the edited one.
            await UpdateUserSkillsAsync(userId, userIdentifier, assignments.ToArray());
        }

    }
}
