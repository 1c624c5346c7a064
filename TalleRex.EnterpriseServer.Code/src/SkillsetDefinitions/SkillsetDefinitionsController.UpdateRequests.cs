/*
 * Handles skillset update requests from submission through decision, and regenerates
 * certificate-sourced skill rows when a certification's skillsets change. A submission stores the
 * requested skills and certification ids as JSON text on a Pending row, then mails the
 * authorizers. Approval turns that JSON back into a model through MapToModel, writes the skill
 * levels into the user's skill assignments, adds any missing certifications, and only then commits
 * the Approved status. Rejection only records the decision. Every public method opens its own
 * context from _dbContextFactory, and MapToModel fills in peer and decider names for each read and
 * each notification.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Users;
using System.Text.Json;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using Microsoft.EntityFrameworkCore;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    public partial class SkillsetDefinitionsController : ISkillsetDefinitionsController
    {
        /// <summary>
        /// Rebuilds certificate-sourced skill rows after a certification's skillsets change; rows
        /// added, removed or edited here are only tracked, so the caller's SaveChangesAsync on the
        /// same context commits them. For example, two users holding the certification and three
        /// skillset assignments give six new rows in place of the old ones.
        /// </summary>
        private async Task UpdateUserSkillAssignmentsForMultipleSkillsets(
            EnterpriseServerContext dbContext,
            int certificationId,
            List<CertificationSkillsetAssignment> skillsetAssignments)
        {
            // Get all users that previously had this certification assigned
            var existingAssignments = await dbContext.UserSkillAssignments
                .Where(x => x.CertificationId == certificationId && x.Source == 1) // Source = 1 → Certificate
                .ToListAsync();

            // Remove old assignments to avoid duplicates
            if (existingAssignments.Any())
            {
                // Only rows with Source 1 for this certification are removed, so rows a user
                // overrode to Source 0 stay untouched.
                dbContext.UserSkillAssignments.RemoveRange(existingAssignments);
            }

            // Group by user to avoid duplicate processing
            var users = existingAssignments.Select(x => new { x.UserID, x.UserIdentifier })
                                           .Distinct()
                                           .ToList();

            foreach (var user in users)
            {
                foreach (var assignment in skillsetAssignments)
                {
                    var newUserSkill = new UserSkillAssignmentsEntity
                    {
                        UserID = user.UserID,
                        UserIdentifier = user.UserIdentifier,
                        SkillsetDefinitionId = assignment.SkillsetDefinitionId,
                        Level = (int)assignment.GrantedSkillLevel,
                        Source = 1,       // Certificate
                        CertificationId = certificationId,
                        IsCertificateOverrided = false,
                        CreatedDate = DateTime.UtcNow,
                        LastModifiedDate = DateTime.UtcNow
                    };

                    await dbContext.UserSkillAssignments.AddAsync(newUserSkill);
                }
            }
        }

        /// <summary>
        /// SkillLevel.NotDefined and any undeclared value both fall to the default arm and yield an
        /// empty string.
        /// </summary>
        private string GetSkillLevelText(SkillLevel level)
        {
            return level switch
            {
                SkillLevel.Beginner => "Beginner",
                SkillLevel.Intermediate => "Intermediate",
                SkillLevel.Advanced => "Advanced",
                SkillLevel.Expert => "Expert",
                _ => string.Empty
            };
        }
        /// <summary>
        /// Null and empty input both return an empty string rather than null.
        /// </summary>
        private static string RemoveInvalidXmlChars(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // Each char is tested alone, so surrogate halves fail XmlConvert.IsXmlChar and
            // characters outside the Basic Multilingual Plane are removed along with control
            // characters.
            return new string(text.Where(XmlConvert.IsXmlChar).ToArray());
        }

        public async Task<int> SubmitSkillsetUpdateRequestAsync(int userId, SkillsetUpdateRequest request)
        {
            using var dbContext = _dbContextFactory.Create();

            var entity = new SkillsetUpdateRequestEntity
            {
                UserId = userId,
                PeerId = request.PeerId,
                Status = "Pending",
                SkillsJson = global::System.Text.Json.JsonSerializer.Serialize(request.Skills),
                CertificationsJson = global::System.Text.Json.JsonSerializer.Serialize(request.CertificationIds),
                CreatedDateUtc = DateTime.UtcNow,
                UpdatedDateUtc = DateTime.UtcNow
            };

            // The row is saved before notifying so that entity.Id is set; the review link in the
            // mail and the returned id both depend on it.
            await dbContext.SkillsetUpdateRequests.AddAsync(entity);
            await dbContext.SaveChangesAsync();
            // Mail failures are caught inside this call, so a mail outage does not fail a
            // submission that is already saved.
            SendSubmissionNotifications(userId, MapToModel(entity));
            return entity.Id;
        }

        public async Task<List<SkillsetUpdateRequest>> GetSkillsetUpdateRequestsAsync(int userId, string? status = null)
        {
            using var dbContext = _dbContextFactory.Create();

            // The query is read-only and scoped to one user id; requests with a different UserId
            // are never returned.
            var query = dbContext.SkillsetUpdateRequests.AsNoTracking()
                .Where(x => x.UserId == userId);

            // A null or empty status returns requests in every status; any other value must match
            // the stored status text exactly, such as "Pending".
            if (!string.IsNullOrEmpty(status))
            {
                query = query.Where(x => x.Status == status);
            }

            // Newest requests come first.
            var entities = await query.OrderByDescending(x => x.CreatedDateUtc).ToListAsync();
            return entities.Select(MapToModel).ToList();
        }

        public async Task<SkillsetUpdateRequest> GetSkillsetUpdateRequestAsync(int userId, int requestId)
        {
            using var dbContext = _dbContextFactory.Create();

            // Matching on both ids means a request id belonging to another user is reported as not
            // found, just like a missing one.
            var entity = await dbContext.SkillsetUpdateRequests.AsNoTracking()
                .FirstOrDefaultAsync(x => x.UserId == userId && x.Id == requestId);

            if (entity == null)
            {
                throw new KeyNotFoundException($"Skillset Update Request {requestId} not found.");
            }

            return MapToModel(entity);
        }

        public async Task ApproveSkillsetUpdateRequestAsync(int userId, int requestId, string? comment, int decidedByPeerId, string? decidedByName)
        {
            (decidedByPeerId, decidedByName) = ResolveDecidedBy(decidedByPeerId, decidedByName);

            using var dbContext = _dbContextFactory.Create();

            // This query is tracked, with no AsNoTracking, so the status fields set further down
            // are written by the SaveChangesAsync on this same context.
            var entity = await dbContext.SkillsetUpdateRequests
                .FirstOrDefaultAsync(x => x.UserId == userId && x.Id == requestId);

            if (entity == null)
            {
                throw new KeyNotFoundException($"Skillset Update Request {requestId} not found.");
            }

            if (entity.Status != "Pending")
            {
                throw new InvalidOperationException("Only Pending requests can be approved.");
            }

            // The approvers edit the request's skills/certifications below; when the
            // requesting peer has since been deleted there is no CW identity left to
            // apply them to, so the request can only be rejected.
            if (!UserExists(entity.PeerId))
            {
                throw new InvalidOperationException(
                    "The peer who made this request was deleted; the request can only be rejected.");
            }

            // Apply Skills Update
            var request = MapToModel(entity);
            // A request with no skills and no certification ids skips the member lookup completely
            // and is approved directly.
            if (request.Skills.Any() || request.CertificationIds.Any())
            {
                // Skills and certifications are keyed by the ConnectWise member identifier found
                // through the peer's email, so a peer with no matching member cannot have changes
                // applied. The request is still Pending here and no decision mail has gone out, so
                // it can be approved again once the member exists.
                var cMem = _connectWiseController.GetSystemMemberByEmail(request.PeerEmail);
                if (cMem == null || string.IsNullOrEmpty(cMem.Identifier))
                {
                    throw new InvalidOperationException($"Cannot apply skills: no ConnectWise system member found for peer email '{request.PeerEmail}'.");
                }

                var userIdentifier = cMem.Identifier;

                if (request.Skills.Any())
                {
                    // A separate context is used for skill writes; its SaveChangesAsync is
                    // independent of the request status save below, so the two are not one
                    // transaction.
                    using var skillsDb = _dbContextFactory.Create();
                    
                    // Get existing assigned skills for this peer so we don't overwrite certificate skills
                    var existingSkills = await skillsDb.UserSkillAssignments
                        .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                        .ToListAsync();

                    foreach (var requestedSkill in request.Skills)
                    {
                        // Enum.TryParse is case-sensitive by default; a name that does not match,
                        // such as "expert", is skipped without error, while a numeric string
                        // parses as that value.
                        if (Enum.TryParse<SkillLevel>(requestedSkill.SkillLevel, out var skillLevel))
                        {
                            if (skillLevel == SkillLevel.NotDefined) continue; // Don't copy "Not Defined" over

                            // When several rows share the same definition id, only the first one
                            // found is updated.
                            var existingSkillAssignment = existingSkills.FirstOrDefault(e => e.SkillsetDefinitionId == requestedSkill.SkillsetDefinitionId);

                            // Example: a certificate row at Intermediate with a requested Advanced
                            // becomes a Source 0 row at Advanced with no CertificationId and
                            // IsCertificateOverrided set. A requested Intermediate leaves it
                            // unchanged and still tied to the certificate.
                            if (existingSkillAssignment != null)
                            {
                                // Only update if level changed
                                if (existingSkillAssignment.Level != (int)skillLevel)
                                {
                                    // "overide cert skill and make it self assigned"
                                    if (existingSkillAssignment.Source == 1) // 1 = Certificate
                                    {
                                        // Once the source is changed,
                                        // UpdateUserSkillAssignmentsForMultipleSkillsets no longer
                                        // selects this row, so later changes to the
                                        // certification's skillsets leave the user's chosen level
                                        // in place.
                                        existingSkillAssignment.Source = 0; // 0 = Skillset/Manual
                                        existingSkillAssignment.CertificationId = null;
                                        existingSkillAssignment.IsCertificateOverrided = true;
                                    }
                                    
                                    existingSkillAssignment.Level = (int)skillLevel;
                                    existingSkillAssignment.LastModifiedDate = DateTime.UtcNow;
                                }
                            }
                            else
                            {
                                var newSkill = new UserSkillAssignmentsEntity
                                {
                                    UserID = userId,
                                    UserIdentifier = userIdentifier,
                                    SkillsetDefinitionId = requestedSkill.SkillsetDefinitionId,
                                    Level = (int)skillLevel,
                                    Source = 0, // 0 = Manual
                                    CertificationId = null,
                                    IsCertificateOverrided = false,
                                    CreatedDate = DateTime.UtcNow,
                                    LastModifiedDate = DateTime.UtcNow
                                };

                                await skillsDb.UserSkillAssignments.AddAsync(newSkill);
                            }
                        }
                    }

                    // The skill changes are committed at this point. If a later step throws, they
                    // stay saved while the request is still Pending.
                    await skillsDb.SaveChangesAsync();
                }

                if (request.CertificationIds.Any())
                {
                    // The existing ids go into a set, so checking each requested id is a plain
                    // lookup.
                    var existingCerts = await GetUserCertificationsAsync(userId, userIdentifier);
                    var existingCertIds = existingCerts.Select(c => c.CertificationId).ToHashSet();

                    foreach (var certId in request.CertificationIds)
                    {
                        // Only certifications not yet assigned are added; none are removed
                        if (!existingCertIds.Contains(certId))
                        {
                            // Each call assigns one certification; the shown code does not update
                            // existingCertIds after it.
                            await AssignCertificationToUser(userId, userIdentifier, certId);
                        }
                    }
                }
            }

            // The status fields change only after every skill and certification write above has
            // succeeded.
            entity.Status = "Approved";
            entity.DecisionComment = comment;
            entity.DecidedByPeerId = decidedByPeerId;
            entity.DecisionDateUtc = DateTime.UtcNow;
            entity.UpdatedDateUtc = DateTime.UtcNow;

            await dbContext.SaveChangesAsync();
            // The status is committed and the decision mailed only after the changes are applied,
            // so a failure above leaves the request Pending to be approved again.
            SendDecisionNotifications(userId, MapToModel(entity), isApproved: true, decidedByPeerId, decidedByName);
        }

        /// <summary>
        /// Unlike approval, there is no check that the peer still exists, so requests from deleted
        /// peers can still be rejected.
        /// </summary>
        public async Task RejectSkillsetUpdateRequestAsync(int userId, int requestId, string? comment, int decidedByPeerId, string? decidedByName)
        {
            (decidedByPeerId, decidedByName) = ResolveDecidedBy(decidedByPeerId, decidedByName);

            using var dbContext = _dbContextFactory.Create();

            var entity = await dbContext.SkillsetUpdateRequests
                .FirstOrDefaultAsync(x => x.UserId == userId && x.Id == requestId);

            if (entity == null)
            {
                throw new KeyNotFoundException($"Skillset Update Request {requestId} not found.");
            }

            // A request that is already Approved or Rejected cannot be decided again; only Pending
            // ones move on.
            if (entity.Status != "Pending")
            {
                throw new InvalidOperationException("Only Pending requests can be rejected.");
            }

            entity.Status = "Rejected";
            entity.DecisionComment = comment;
            entity.DecidedByPeerId = decidedByPeerId;
            entity.DecisionDateUtc = DateTime.UtcNow;
            entity.UpdatedDateUtc = DateTime.UtcNow;

            await dbContext.SaveChangesAsync();
            // The mail is built from the saved entity, so it carries the new status, comment and
            // decision date.
            SendDecisionNotifications(userId, MapToModel(entity), isApproved: false, decidedByPeerId, decidedByName);
        }

        // =========================== Deleted-person fallbacks ==========================

        private string? DeletedPersonName(int userId)
        {
            // Each call opens its own short-lived context, so MapToModel may open one or two extra
            // contexts per request it maps.
            using var db = _dbContextFactory.Create();

            // Live member: there is no deleted-person name to resolve.
            if (db.Users.Any(u => u.UserID == userId))
            {
                return null;
            }

            // The lookup is passed in as a delegate to db.OpenCryptoKey and runs for one user id,
            // and the result is then indexed by that same id.
            return db.OpenCryptoKey(() => DeletedAuthorNames.Get(db, [userId])[userId]);
        }

        private bool UserExists(int userId)
        {
            // Returns true only for an id present in the Users set; approval depends on this check
            // before it does any member lookup.
            using var dbContext = _dbContextFactory.Create();
            return dbContext.Users.Any(u => u.UserID == userId);
        }

        /// <summary>
        /// Builds the API model from a stored row. Names come from live users when possible and
        /// otherwise from the deleted-person lookup, and the skills and certification ids are
        /// parsed back from JSON.
        /// </summary>
        private SkillsetUpdateRequest MapToModel(SkillsetUpdateRequestEntity entity)
        {
            // A decider is looked up only when DecidedByPeerId has a value, so a Pending request
            // skips the second GetUser call.
            var peerUser    = _userController.GetUser(entity.PeerId);
            var decidedUser = entity.DecidedByPeerId.HasValue ? _userController.GetUser(entity.DecidedByPeerId.Value) : null;

            var model = new SkillsetUpdateRequest
            {
                Id = entity.Id,
                UserId = entity.UserId,
                PeerId = entity.PeerId,
                PeerName = peerUser == null
                    ? DeletedPersonName(entity.PeerId) ?? string.Empty
                    : $"{peerUser.FirstName} {peerUser.LastName}".Trim(),
                PeerEmail = peerUser?.Email ?? string.Empty,
                Status = entity.Status,
                DecisionComment = entity.DecisionComment,
                DecidedByPeerId = entity.DecidedByPeerId,
                DecidedByName = decidedUser != null
                    ? $"{decidedUser.FirstName} {decidedUser.LastName}".Trim()
                    : entity.DecidedByPeerId.HasValue ? DeletedPersonName(entity.DecidedByPeerId.Value) : null,
                DecisionDateUtc = entity.DecisionDateUtc,
                CreatedDateUtc = entity.CreatedDateUtc,
                UpdatedDateUtc = entity.UpdatedDateUtc
            };

            // Null or empty JSON leaves Skills at whatever value the model starts with.
            if (!string.IsNullOrEmpty(entity.SkillsJson))
            {
                try
                {
                    // JsonSerializer returns null for the literal text "null"; the ?? then turns
                    // it into an empty list.
                    model.Skills = global::System.Text.Json.JsonSerializer.Deserialize<List<SkillsetUpdateRequestSkill>>(entity.SkillsJson) ?? new List<SkillsetUpdateRequestSkill>();
                }
                catch
                {
                    model.Skills = new List<SkillsetUpdateRequestSkill>();
                }
            }

            if (!string.IsNullOrEmpty(entity.CertificationsJson))
            {
                try
                {
                    // Certification ids follow the same rule: null or empty JSON keeps the model's
                    // default, and unreadable JSON becomes an empty list.
                    model.CertificationIds = global::System.Text.Json.JsonSerializer.Deserialize<List<int>>(entity.CertificationsJson) ?? new List<int>();
                }
                catch
                {
                    model.CertificationIds = new List<int>();
                }
            }
            
            return model;
        }

        // Secondary mail: failure is swallowed so an email outage can't fail the submission.
        private void SendSubmissionNotifications(int userId, SkillsetUpdateRequest request)
        {
            try
            {
                // No authorizers means no template lookup and no mail at all.
                var authorizers = GetSkillsetUpdateAuthorizers(userId);
                if (authorizers.Count == 0)
                {
                    return;
                }

                var template = _userController.GetMailTemplate(1,
                    "SkillsetUpdateRequestNotificationForAuthorizersLetter");

                // A missing template and a disabled one both end the method without sending
                // anything.
                if (template == null || !template.Enable)
                {
                    return;
                }

                // The link and the timestamp are built once and shared by every authorizer's mail.
                var reviewLink = BuildReviewLink(userId, request.Id);
                // The invariant culture fixes the format no matter the server locale: month and
                // day without leading zeros, then a 12-hour time with seconds and AM or PM.
                var requestDateTime = request.CreatedDateUtc.ToString("M/d/yyyy h:mm:ss tt", global::System.Globalization.CultureInfo.InvariantCulture);

                // The try block covers the whole loop, so one failed send ends it and the
                // authorizers after it get no mail.
                foreach (var authorizer in authorizers)
                {
                    var model = new TalleRex.EnterpriseServer.Base.MailTemplate.Models.SkillsetUpdateRequestNotificationForAuthorizersLetter
                    {
                        AuthorizerFirstName = authorizer.FirstName,
                        PeerUserFullName = request.PeerName,
                        PeerUserEmail = request.PeerEmail,
                        RequestDateTime = requestDateTime,
                        ApprovalLink = reviewLink
                    };

                    // Only the first-name greeting and the recipient address differ from one
                    // authorizer to the next.
                    SendTemplate(template, model, authorizer.Email);
                }
            }
            catch (Exception ex)
            {
                // The error is logged through _taskManager and not rethrown, so
                // SubmitSkillsetUpdateRequestAsync still returns the new id.
                _taskManager.WriteError(ex, "Failed to send Skillset Update Request submission notifications.");
            }
        }
    }
}
