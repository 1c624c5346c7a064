/*
 * Manages certifications and their link to users, keeping the per-user skill rows derived from a
 * certification in step with it. Each public method creates its own database context, looks up or
 * filters rows by the given userId, stages adds and removes, and commits them all with one
 * SaveChangesAsync at the end, so a thrown exception leaves nothing saved. Skill rows created from
 * a certification carry its CertificationId, and that value is what the update, removal and
 * bulk-delete methods use to find them again. AssignSkillFromCertification only stages rows and
 * relies on its caller to save.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    public partial class SkillsetDefinitionsController : ISkillsetDefinitionsController
    {
        // Certifications
        public async Task UpdateCertification(int userId, Certification certification)
        {
            using var dbContext = _dbContextFactory.Create();
            
            // Ensure SkillsetAssignments is initialized (backward compatibility)
            certification.SkillsetAssignments ??= Array.Empty<CertificationSkillsetAssignment>();
            
            // Runs before the certification lookup, so a failure here surfaces even when the
            // certification does not exist.
            await EnsureSkillsetsBelongToCatalog(
                dbContext,
                userId,
                certification.SkillsetAssignments.Select(x => x.SkillsetDefinitionId));
            
            // The lookup matches both id and owner, so another userId's certification with the
            // same id is reported as not found.
            var entity = await dbContext.SkillCertifications
                .Include(x => x.CertificationSkillsetAssignments)
                .FirstOrDefaultAsync(x => x.CertificationId == certification.CertificationId && x.UserID == userId);

            if (entity == null)
            {
                throw new KeyNotFoundException("Certification not found.");
            }

            // Update certification properties
            entity.Name = certification.Name;
            entity.Code = certification.Code;
            entity.Description = certification.Description;
            entity.MinimumQuantity = certification.MinimumQuantity;
            // Only the modified date is refreshed; the created date is left as stored.
            entity.LastModifiedDate = DateTime.UtcNow;

            // Delete all existing skillset assignments
            var existingAssignments = entity.CertificationSkillsetAssignments.ToList();
            // Assignments are replaced rather than matched: every old row is removed and the
            // incoming list is added fresh, so assignment ids change on each update even when
            // content is unchanged.
            dbContext.CertificationSkillsetAssignments.RemoveRange(existingAssignments);

            // Create new skillset assignments
            foreach (var assignment in certification.SkillsetAssignments)
            {
                // GrantedSkillLevel is stored as the enum's integer value, and the two dates come
                // from separate UtcNow calls, so they can differ slightly.
                var newAssignment = new Data.Entity.Entities.CertificationSkillsetAssignmentsEntity
                {
                    CertificationId = entity.CertificationId,
                    SkillsetDefinitionId = assignment.SkillsetDefinitionId,
                    GrantedSkillLevel = (int)assignment.GrantedSkillLevel,
                    CreatedDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow
                };
                await dbContext.CertificationSkillsetAssignments.AddAsync(newAssignment);
            }

            // Update all existing assignments for this certification to sync with new skillset assignments
            await UpdateUserSkillAssignmentsForMultipleSkillsets(dbContext, certification.CertificationId, certification.SkillsetAssignments.ToList());

            // The removals, new assignments and whatever the sync call staged are committed
            // together here.
            await dbContext.SaveChangesAsync();
        }

        public async Task DeleteCertification(int userId, int certificationId)
        {
            using var dbContext = _dbContextFactory.Create();
            // Unlike UpdateCertification, no assignments are loaded with the certification.
            var entity = await dbContext.SkillCertifications
                .FirstOrDefaultAsync(x => x.CertificationId == certificationId && x.UserID == userId);

            if (entity == null)
            {
                throw new KeyNotFoundException("Certification not found.");
            }

            // Remove any user assignments
            var userCertificationAssignments = await dbContext.UserSkillCertificationAssignments
                .Where(x => x.CertificationId == certificationId)
                .ToListAsync();

            // Both queries filter on certificationId alone, so rows for every user holding the
            // certification are removed. Skill rows are looked up only when at least one user
            // assignment exists; with none, only the certification itself is removed.
            if (userCertificationAssignments.Any())
            {
                // Remove all UserSkillAssignmentsEntity associated with these certification assignments
                var userSkillAssignments = await dbContext.UserSkillAssignments
                    .Where(x => x.CertificationId == certificationId)
                    .ToListAsync();

                if (userSkillAssignments.Any())
                {
                    dbContext.UserSkillAssignments.RemoveRange(userSkillAssignments);
                }

                // Remove all UserSkillCertificationAssignmentsEntity
                dbContext.UserSkillCertificationAssignments.RemoveRange(userCertificationAssignments);
            }

            dbContext.SkillCertifications.Remove(entity);

            await dbContext.SaveChangesAsync();
        }

        public async Task<List<UserCertificationAssignment>> GetUserCertificationsAsync(int userId, string userIdentifier)
        {
            using var dbContext = _dbContextFactory.Create();
            // AsNoTracking fits a read-only result, and the Select builds DTOs by reading the
            // navigation properties directly. Both userId and userIdentifier must match; no match
            // gives an empty list.
            return await dbContext.UserSkillCertificationAssignments
                .AsNoTracking()
                .Include(x => x.Certification)
                .ThenInclude(x => x.CertificationSkillsetAssignments)
                .ThenInclude(x => x.SkillsetDefinition)
                .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                .Select(uca => new UserCertificationAssignment
                {
                    UserIdentifier = uca.UserIdentifier,
                    CertificationId = uca.CertificationId,
                    CertificationName = uca.Certification.Name,
                    CertificationCode = uca.Certification.Code,
                    AssignedDate = uca.AssignedDate,
                    SkillsetAssignments = uca.Certification.CertificationSkillsetAssignments.Select(sa => new CertificationSkillsetAssignment
                    {
                        CertificationSkillsetAssignmentId = sa.CertificationSkillsetAssignmentId,
                        CertificationId = sa.CertificationId,
                        SkillsetDefinitionId = sa.SkillsetDefinitionId,
                        SkillsetName = sa.SkillsetDefinition.Name,
                        GrantedSkillLevel = (SkillLevel)sa.GrantedSkillLevel
                    }).ToArray()
                })
                .ToListAsync();
        }

        // CertificationSkillAssignments
        public async Task AssignCertificationToUser(int userId, string userIdentifier, int certificationId)
        {
            using var dbContext = _dbContextFactory.Create();
            
            // The certification must belong to the same userId that the new assignment is recorded
            // under.
            var certification = await dbContext.SkillCertifications
                .FirstOrDefaultAsync(x => x.CertificationId == certificationId && x.UserID == userId);

            if (certification == null)
            {
                throw new KeyNotFoundException("Certification not found.");
            }

            EnsureUserIdentifier(userIdentifier);

            var exists = await dbContext.UserSkillCertificationAssignments
                .AnyAsync(x => x.UserID == userId && x.UserIdentifier == userIdentifier && x.CertificationId == certificationId);

            // Assigning twice is a no-op: the existing row is kept, nothing is saved, and no
            // duplicate skill rows are added.
            if (exists)
            {
                return;
            }

            var certificationUserAssignment = new Data.Entity.Entities.UserSkillCertificationAssignmentsEntity
            {
                UserID = userId,
                UserIdentifier = userIdentifier,
                CertificationId = certificationId,
                AssignedDate = DateTime.UtcNow,
                CreatedDate = DateTime.UtcNow,
                LastModifiedDate = DateTime.UtcNow
            };

            // Nothing is written until the save below, so the user assignment and its skill rows
            // are committed together or not at all.
            await dbContext.UserSkillCertificationAssignments.AddAsync(certificationUserAssignment);

            // Create skill assignments based on the certification's skillset definitions
            await AssignSkillFromCertification(dbContext, userId, userIdentifier, certification);

            await dbContext.SaveChangesAsync();
        }

        public async Task RemoveCertificationFromUser(int userId, string userIdentifier, int certificationId)
        {
            using var dbContext = _dbContextFactory.Create();
            
            // Include loads the certification, but only the assignment entity itself is removed
            // below.
            var assignmentEntity = await dbContext.UserSkillCertificationAssignments
                .Include(x => x.Certification)
                .FirstOrDefaultAsync(x => x.UserID == userId && x.UserIdentifier == userIdentifier && x.CertificationId == certificationId);

            if (assignmentEntity == null)
            {
                throw new KeyNotFoundException("User certification assignment not found.");
            }

            // Remove the certification assignment
            dbContext.UserSkillCertificationAssignments.Remove(assignmentEntity);

            // Remove skill assignments that came from this certification
            var skillAssignments = await dbContext.UserSkillAssignments
                .Where(x => x.UserID == userId &&
                           x.UserIdentifier == userIdentifier &&
                           x.CertificationId == certificationId)
                .ToListAsync();

            if (skillAssignments.Any())
            {
                dbContext.UserSkillAssignments.RemoveRange(skillAssignments);
            }

            await dbContext.SaveChangesAsync();
        }

        public async Task DeleteAllUserCertificationsAsync(int userId, string userIdentifier)
        {
            using var dbContext = _dbContextFactory.Create();
            
            // Get all certification assignments for this user
            var userCertificationAssignments = await dbContext.UserSkillCertificationAssignments
                .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                .ToListAsync();

            // Returning early skips both queries and the save when the user holds no
            // certifications.
            if (!userCertificationAssignments.Any())
            {
                return; // No certifications to delete
            }

            // Remove all certification assignments
            dbContext.UserSkillCertificationAssignments.RemoveRange(userCertificationAssignments);

            // Remove skill assignments that came from those certifications
            var certificationIds = userCertificationAssignments.Select(c => c.CertificationId).ToList();
            // The null check excludes skill rows that came from no certification, and Contains
            // checks each row against the collected ids. Example: assignments for certifications 3
            // and 7 remove this user's skill rows tagged 3 or 7, while rows with no
            // CertificationId stay.
            var skillAssignments = await dbContext.UserSkillAssignments
                .Where(x => x.UserID == userId &&
                           x.UserIdentifier == userIdentifier &&
                           x.CertificationId != null &&
                           certificationIds.Contains(x.CertificationId.Value))
                .ToListAsync();

            if (skillAssignments.Any())
            {
                dbContext.UserSkillAssignments.RemoveRange(skillAssignments);
            }

            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Reads the certification's skillset assignments from the database and stages one user
        /// skill row per assignment, with none if the certification has none. The caller's
        /// SaveChangesAsync commits them.
        /// </summary>
        private async Task AssignSkillFromCertification(Data.Entity.EnterpriseServerContext dbContext, int userId, string userIdentifier, Data.Entity.Entities.SkillCertificationsEntity certification)
        {
            // Get all certification skillset assignments for this certification
            var certificationAssignments = await dbContext.CertificationSkillsetAssignments
                .Where(x => x.CertificationId == certification.CertificationId)
                .ToListAsync();

            // Create individual skill assignments for each skillset in the certification
            foreach (var assignment in certificationAssignments)
            {
                // Level copies the certification's granted level, and CertificationId records the
                // origin that RemoveCertificationFromUser and DeleteAllUserCertificationsAsync
                // later filter on. Existing skill rows for the same skillset are not checked
                // first.
                var skillAssignment = new Data.Entity.Entities.UserSkillAssignmentsEntity
                {
                    UserID = userId,
                    UserIdentifier = userIdentifier,
                    SkillsetDefinitionId = assignment.SkillsetDefinitionId,
                    Level = assignment.GrantedSkillLevel,
                    Source = 1,
                    CertificationId = certification.CertificationId,
                    IsCertificateOverrided = false,
                    CreatedDate = DateTime.UtcNow,
                    LastModifiedDate = DateTime.UtcNow
                };

                // Rows are only added to the context here and are not saved until the caller's
                // SaveChangesAsync.
                await dbContext.UserSkillAssignments.AddAsync(skillAssignment);
            }
        }
    }
}
