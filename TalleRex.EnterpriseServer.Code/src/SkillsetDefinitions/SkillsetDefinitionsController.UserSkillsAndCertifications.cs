/*
 * Manages a member's skill levels and a user's certifications stored through Entity Framework
 * Core. Each public method creates its own context from _dbContextFactory and disposes it in a
 * finally block or a using declaration, so no context is shared between calls. Writes that
 * reference skillset ids first pass them through EnsureSkillsetsBelongToCatalog, which checks them
 * against the skillset definitions owned by the same userId. The bulk skill update and the
 * single-skill setter share one rule: changing the level of a certificate-sourced row turns it
 * into a manual row flagged as overridden.
 */
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using CertificationSkillsetAssignment = TalleRex.EnterpriseServer.Base.SkillsetDefinitions.CertificationSkillsetAssignment;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    public partial class SkillsetDefinitionsController : ISkillsetDefinitionsController
    {
        /// <summary>
        /// Applies a submitted snapshot of a member's skills. Rows for submitted skillsets are
        /// updated or created, and omitted manual rows are deleted. The member is never left with
        /// zero rows if they had rows or submitted any skills. All changes go to the database
        /// together in the final SaveChangesAsync.
        /// </summary>
        public async Task UpdateUserSkillsAsync(int userId, string userIdentifier, UserSkillAssignment[] skills)
        {
            EnsureUserIdentifier(userIdentifier);
            // A null list is handled as an empty snapshot, so the removal step below still runs
            // against the member's existing rows.
            if (skills == null)
            {
                skills = Array.Empty<UserSkillAssignment>();
            }

            var dbContext = _dbContextFactory.Create();
            try
            {
                // Only skillsets from the caller's own catalog may receive assignments. Reject
                // unknown ids before touching the profile so an invalid id never becomes a
                // dangling, invisible grant.
                await EnsureSkillsetsBelongToCatalog(dbContext, userId, skills.Select(x => x.SkillsetDefinitionId));

                // Loads the member's current rows once. The loop and the removal step both work on
                // this list, and its tracked entities are modified in place.
                var existingSkills = await dbContext.UserSkillAssignments
                    .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                    .ToListAsync();

                // Used by the removal step to tell which existing rows the snapshot left out.
                var allIncomingSkillsetIds = skills.Select(s => s.SkillsetDefinitionId).ToHashSet();
                // When this is false, the two keep-one-row blocks below make sure the member still
                // ends up with a row.
                var hasAnyAssignedSkills = skills.Any(s => s.Level > SkillLevel.NoExperience);

                foreach (var skill in skills)
                {
                    // Linear search over the loaded rows. If the snapshot names an existing
                    // skillset twice, each entry updates the same row in turn, so the last entry's
                    // level wins.
                    var existingSkill = existingSkills.FirstOrDefault(e => e.SkillsetDefinitionId == skill.SkillsetDefinitionId);

                    if (existingSkill != null)
                    {
                        var levelChanged = existingSkill.Level != (int)skill.Level;

                        // A manual level change on a certificate-sourced row demotes it to manual:
                        // Source is the fact of how the grant was made, and a manual grant must never
                        // be silently revoked by the next certificate recomputation.
                        if (existingSkill.Source == (int)SkillAssignmentSource.Certificate && levelChanged)
                        {
                            existingSkill.Source = (int)SkillAssignmentSource.Manual;
                            existingSkill.CertificationId = null;
                            existingSkill.IsCertificateOverrided = true;
                        }

                        // Level and LastModifiedDate are written even when the level is unchanged,
                        // so every resubmitted row gets a new modification time.
                        existingSkill.Level = (int)skill.Level;
                        existingSkill.LastModifiedDate = DateTime.UtcNow;
                    }
                    else if (skill.Level != SkillLevel.NoExperience)
                    {
                        // New rows are created only for levels other than NoExperience. Submitting
                        // NoExperience for a skillset the member has no row for adds nothing here.
                        await dbContext.UserSkillAssignments.AddAsync(new UserSkillAssignmentsEntity
                        {
                            UserID = userId,
                            UserIdentifier = userIdentifier,
                            SkillsetDefinitionId = skill.SkillsetDefinitionId,
                            Level = (int)skill.Level,
                            Source = (int)SkillAssignmentSource.Manual,
                            CertificationId = null,
                            IsCertificateOverrided = false,
                            CreatedDate = DateTime.UtcNow,
                            LastModifiedDate = DateTime.UtcNow
                        });
                    }
                }

                // Placeholder case: nothing above NoExperience was submitted and the member had no
                // rows. One row at level 0 is stored for the first submitted skillset. Example:
                // the snapshot [{5, NoExperience}, {9, NoExperience}] on an empty profile stores
                // only skillset 5.
                if (!hasAnyAssignedSkills && !existingSkills.Any() && skills.Length > 0)
                {
                    var keepSkill = skills.First();
                    await dbContext.UserSkillAssignments.AddAsync(new UserSkillAssignmentsEntity
                    {
                        UserID = userId,
                        UserIdentifier = userIdentifier,
                        SkillsetDefinitionId = keepSkill.SkillsetDefinitionId,
                        Level = 0,
                        Source = (int)SkillAssignmentSource.Manual,
                        CertificationId = null,
                        IsCertificateOverrided = false,
                        CreatedDate = DateTime.UtcNow,
                        LastModifiedDate = DateTime.UtcNow
                    });
                }

                // Only manual rows without the override flag are deleted when omitted.
                // Certificate-sourced rows, and rows demoted by a manual change, survive a
                // snapshot that leaves them out.
                var skillsetsToRemove = existingSkills
                    .Where(e => !allIncomingSkillsetIds.Contains(e.SkillsetDefinitionId) && e.Source == (int)SkillAssignmentSource.Manual && !e.IsCertificateOverrided)
                    .ToList();

                // If removal would empty the profile and nothing was assigned, the first row
                // returned by the query is kept and reset to NoExperience. Example: rows A at
                // level 3 and B at level 2, with snapshot [{C, NoExperience}]. Both would be
                // removed, so A is kept at NoExperience, only B is deleted, and C adds nothing.
                if (!hasAnyAssignedSkills && skillsetsToRemove.Count == existingSkills.Count && existingSkills.Any())
                {
                    var keepSkill = existingSkills.First();
                    if (keepSkill.Level != (int)SkillLevel.NoExperience)
                    {
                        keepSkill.Level = (int)SkillLevel.NoExperience;
                        keepSkill.LastModifiedDate = DateTime.UtcNow;
                    }

                    // Because the counts match, every loaded row is in the removal list, keepSkill
                    // included, so keepSkill is filtered out by its primary key.
                    skillsetsToRemove = skillsetsToRemove.Where(s => s.UserSkillAssignmentId != keepSkill.UserSkillAssignmentId).ToList();
                }

                if (skillsetsToRemove.Any())
                {
                    dbContext.UserSkillAssignments.RemoveRange(skillsetsToRemove);
                }

                // An exception thrown before this line, including a failed catalog check, leaves
                // nothing saved.
                await dbContext.SaveChangesAsync();
            }
            finally
            {
                dbContext?.Dispose();
            }
        }

        /// <summary>
        /// Grades one skillset directly, demoting a certificate-sourced row to manual (and
        /// clearing its certificate link) instead of taking a submitted snapshot of the profile.
        /// </summary>
        public async Task SetUserSkillLevelAsync(int userId, string userIdentifier, int skillsetDefinitionId, SkillLevel level)
        {
            EnsureUserIdentifier(userIdentifier);

            var dbContext = _dbContextFactory.Create();
            try
            {
                await EnsureSkillsetsBelongToCatalog(dbContext, userId, new[] { skillsetDefinitionId });

                var existing = await dbContext.UserSkillAssignments
                    .FirstOrDefaultAsync(x => x.UserID == userId
                        && x.UserIdentifier == userIdentifier
                        && x.SkillsetDefinitionId == skillsetDefinitionId);

                // Unlike the bulk update, an unchanged level returns without saving or touching
                // LastModifiedDate. The override flag set on demotion keeps the row from being
                // deleted by a later UpdateUserSkillsAsync snapshot that omits it.
                if (existing != null)
                {
                    if (existing.Level != (int)level)
                    {
                        // A manual level change on a certificate-sourced row demotes it to
                        // manual (see UpdateUserSkillsAsync).
                        if (existing.Source == (int)SkillAssignmentSource.Certificate)
                        {
                            existing.Source = (int)SkillAssignmentSource.Manual;
                            existing.CertificationId = null;
                            existing.IsCertificateOverrided = true;
                        }

                        existing.Level = (int)level;
                        existing.LastModifiedDate = DateTime.UtcNow;
                        await dbContext.SaveChangesAsync();
                    }
                    return;
                }

                // A missing row is created as manual at whatever level was given, NoExperience
                // included. The bulk update, by contrast, skips new NoExperience entries.
                await dbContext.UserSkillAssignments.AddAsync(new UserSkillAssignmentsEntity
                {
                    UserID = userId,
                    UserIdentifier = userIdentifier,
                    SkillsetDefinitionId = skillsetDefinitionId,
                    Level = (int)level,
                    Source = (int)SkillAssignmentSource.Manual,
                    CertificationId = null,
                    IsCertificateOverrided = false,
                    CreatedDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow
                });
                await dbContext.SaveChangesAsync();
            }
            finally
            {
                dbContext?.Dispose();
            }
        }

        /// <summary>
        /// Deletes every skill row of the member regardless of source, including
        /// certificate-sourced and overridden rows. Unlike the update methods, it does not validate
        /// the identifier, and it saves only when there is something to delete.
        /// </summary>
        public async Task DeleteUserSkillsAsync(int userId, string userIdentifier)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                var skills = await dbContext.UserSkillAssignments
                    .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                    .ToListAsync();

                if (skills.Any())
                {
                    dbContext.UserSkillAssignments.RemoveRange(skills);
                    await dbContext.SaveChangesAsync();
                }
            }
            finally
            {
                dbContext?.Dispose();
            }
        }

        /// <summary>
        /// Counts rows for the skillset under this userId across all member identifiers. Returns 0
        /// when none exist.
        /// </summary>
        public async Task<int> GetSkillsetAssignmentCountAsync(int userId, int skillsetDefinitionId)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                return await dbContext.UserSkillAssignments
                    .CountAsync(x => x.UserID == userId && x.SkillsetDefinitionId == skillsetDefinitionId);
            }
            finally
            {
                dbContext?.Dispose();
            }
        }

        /// <summary>
        /// Synchronous read of all certifications owned by userId, each projected with its skillset
        /// assignments and skillset names. Returns an empty list when there are none. The using
        /// declaration disposes the context after ToList has run the query.
        /// </summary>
        public List<Certification> GetCertifications(int userId)
        {
            using var dbContext = _dbContextFactory.Create();

            return dbContext.SkillCertifications
                .Include(x => x.CertificationSkillsetAssignments)
                    .ThenInclude(x => x.SkillsetDefinition)
                .Where(x => x.UserID == userId)
                .AsNoTracking()
                .Select(c => new Certification
                {
                    CertificationId = c.CertificationId,
                    Name = c.Name,
                    Code = c.Code,
                    Description = c.Description,
                    MinimumQuantity = c.MinimumQuantity,
                    SkillsetAssignments = c.CertificationSkillsetAssignments.Select(sa => new CertificationSkillsetAssignment
                    {
                        CertificationSkillsetAssignmentId = sa.CertificationSkillsetAssignmentId,
                        CertificationId = sa.CertificationId,
                        SkillsetDefinitionId = sa.SkillsetDefinitionId,
                        SkillsetName = sa.SkillsetDefinition.Name,
                        GrantedSkillLevel = (SkillLevel)sa.GrantedSkillLevel
                    }).ToArray()
                })
                .ToList();
        }

        /// <summary>
        /// Filtering on both userId and certificationId means a certification owned by another
        /// userId raises KeyNotFoundException, the same as a missing id. The mapping below matches
        /// GetCertifications field for field, so a new field must be added in both places.
        /// </summary>
        public async Task<Certification> GetCertification(int userId, int certificationId)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                var entity = await dbContext.SkillCertifications
                    .Include(x => x.CertificationSkillsetAssignments)
                        .ThenInclude(x => x.SkillsetDefinition)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(x => x.UserID == userId && x.CertificationId == certificationId);

                if (entity == null)
                {
                    throw new KeyNotFoundException("Certification not found.");
                }

                return new Certification
                {
                    CertificationId = entity.CertificationId,
                    Name = entity.Name,
                    Code = entity.Code,
                    Description = entity.Description,
                    MinimumQuantity = entity.MinimumQuantity,
                    SkillsetAssignments = entity.CertificationSkillsetAssignments.Select(sa => new CertificationSkillsetAssignment
                    {
                        CertificationSkillsetAssignmentId = sa.CertificationSkillsetAssignmentId,
                        CertificationId = sa.CertificationId,
                        SkillsetDefinitionId = sa.SkillsetDefinitionId,
                        SkillsetName = sa.SkillsetDefinition.Name,
                        GrantedSkillLevel = (SkillLevel)sa.GrantedSkillLevel
                    }).ToArray()
                };
            }
            finally
            {
                dbContext?.Dispose();
            }
        }

        public async Task<Certification> AddCertification(int userId, Certification certification)
        {
            var dbContext = _dbContextFactory.Create();
            try
            {
                // A null assignment list is replaced on the caller's object, and the certification
                // is then stored with no skillset assignments.
                certification.SkillsetAssignments ??= Array.Empty<CertificationSkillsetAssignment>();
                await EnsureSkillsetsBelongToCatalog(dbContext, userId, certification.SkillsetAssignments.Select(x => x.SkillsetDefinitionId));

                var entity = new SkillCertificationsEntity
                {
                    UserID = userId,
                    Name = certification.Name,
                    Code = certification.Code,
                    Description = certification.Description,
                    MinimumQuantity = certification.MinimumQuantity,
                    CreatedDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow
                };

                await dbContext.SkillCertifications.AddAsync(entity);
                // This first save writes the certification row, so the key generated by the
                // database is set on entity before the assignment rows reference it.
                await dbContext.SaveChangesAsync();

                // Assignments are added as given. The catalog check removed duplicate ids only for
                // validation, so a repeated skillset id yields one row per entry.
                foreach (var sa in certification.SkillsetAssignments)
                {
                    var saEntity = new CertificationSkillsetAssignmentsEntity
                    {
                        CertificationId = entity.CertificationId,
                        SkillsetDefinitionId = sa.SkillsetDefinitionId,
                        GrantedSkillLevel = (int)sa.GrantedSkillLevel,
                        CreatedDate = DateTime.UtcNow,
                        LastModifiedDate = DateTime.UtcNow
                    };

                    await dbContext.CertificationSkillsetAssignments.AddAsync(saEntity);
                }

                await dbContext.SaveChangesAsync();

                // Re-reads the stored certification through GetCertification, which opens its own
                // context. The result therefore carries skillset names and the generated
                // assignment ids.
                return await GetCertification(userId, entity.CertificationId);
            }
            finally
            {
                dbContext?.Dispose();
            }
        }
        /// <summary>
        /// Throws ArgumentException listing every submitted id that is not a skillset definition
        /// owned by userId. An empty set returns without querying. Example: ids [4, 7, 7] become
        /// [4, 7]; if only 4 is in the catalog, the query returns [4] and the message names 7.
        /// </summary>
        private static async Task EnsureSkillsetsBelongToCatalog(EnterpriseServerContext dbContext, int userId, IEnumerable<int> skillsetDefinitionIds)
        {
            var ids = skillsetDefinitionIds.Distinct().ToList();
            if (ids.Count == 0)
            {
                return;
            }

            var validIds = await dbContext.SkillsetDefinitions
                .Where(x => x.UserID == userId && ids.Contains(x.SkillsetDefinitionId))
                .Select(x => x.SkillsetDefinitionId)
                .ToListAsync();

            var unknown = ids.Except(validIds).ToList();
            if (unknown.Count > 0)
            {
                throw new ArgumentException($"Skillset definition(s) {string.Join(", ", unknown)} do not exist in this catalog. Use GetSkillsetDefinitions for the valid ids.");
            }
        }

        /// <summary>
        /// Rejects null, empty or whitespace-only identifiers before any context is created.
        /// </summary>
        private static void EnsureUserIdentifier(string userIdentifier)
        {
            if (string.IsNullOrWhiteSpace(userIdentifier))
            {
                throw new ArgumentException("The employee's member identifier is required.");
            }
        }
    }
}
