using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions;

/// <summary>
/// Controller interface for managing skillset definitions used to classify technologies, products, or technical topics.
/// </summary>
public interface ISkillsetDefinitionsController
{
    /// <summary>
    /// Adds a new skillset definition.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="skillsetDefinition">The skillset definition to create.</param>
    /// <returns>The created skillset definition lite.</returns>
    Task<SkillsetDefinitionLite> AddSkillsetDefinition(int userId, SkillsetDefinitionExt skillsetDefinition);

    /// <summary>
    /// Deletes a skillset definition.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="skillsetDefinitionId">The skillset definition ID.</param>
    Task DeleteSkillsetDefinition(int userId, int skillsetDefinitionId);

    /// <summary>
    /// Gets a skillset definition.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="skillsetDefinitionId">The skillset definition ID.</param>
    /// <returns>The skillset definition.</returns>
    Task<SkillsetDefinitionExt> GetSkillsetDefinition(int userId, int skillsetDefinitionId);

    /// <summary>
    /// Gets all skillset definitions.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <returns>Collection of lite skillset definitions.</returns>
    List<SkillsetDefinitionLite> GetSkillsetDefinitions(int userId);

    /// <summary>
    /// Updates a skillset definition.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="skillsetDefinition">The skillset definition to update.</param>
    Task UpdateSkillsetDefinition(int userId, SkillsetDefinitionExt skillsetDefinition);

    #region User Skills

    /// <summary>
    /// Gets all skill assignments for the current user.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <returns>List of user skill assignments.</returns>
    Task<List<UserSkills>> GetUserSkillsAsync(int userId);

    /// <summary>
    /// Gets skill assignments for a specific user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier to get skills for.</param>
    /// <returns>User skills.</returns>
    Task<UserSkills> GetUserSkillsAsync(int userId, string userIdentifier);

    /// <summary>
    /// Updates skill assignments for a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier to update skills for.</param>
    /// <param name="skills">The skill assignments to set.</param>
    Task UpdateUserSkillsAsync(int userId, string userIdentifier, UserSkillAssignment[] skills);

    /// <summary>
    /// Removes all skill assignments for a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier to remove skills from.</param>
    Task DeleteUserSkillsAsync(int userId, string userIdentifier);

    /// <summary>
    /// Sets a skill level for a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier.</param>
    /// <param name="skillsetDefinitionId">The skillset definition ID.</param>
    /// <param name="level">The skill level to set.</param>
    Task SetUserSkillLevelAsync(int userId, string userIdentifier,
        int skillsetDefinitionId, SkillLevel level);

    /// <summary>
    /// Gets the number of users assigned to a skillset definition.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="skillsetDefinitionId">The skillset definition ID.</param>
    /// <returns>Count of assigned users.</returns>
    Task<int> GetSkillsetAssignmentCountAsync(int userId, int skillsetDefinitionId);

    #endregion

    #region Certifications

    /// <summary>
    /// Gets all certifications.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <returns>List of certifications.</returns>
    List<Certification> GetCertifications(int userId);

    /// <summary>
    /// Gets a certification by ID.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="certificationId">The certification ID.</param>
    /// <returns>The certification.</returns>
    Task<Certification> GetCertification(int userId, int certificationId);

    /// <summary>
    /// Adds a new certification.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="certification">The certification to add.</param>
    /// <returns>The added certification.</returns>
    Task<Certification> AddCertification(int userId, Certification certification);

    /// <summary>
    /// Updates a certification.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="certification">The certification to update.</param>
    Task UpdateCertification(int userId, Certification certification);

    /// <summary>
    /// Deletes a certification.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="certificationId">The certification ID.</param>
    Task DeleteCertification(int userId, int certificationId);

    /// <summary>
    /// Gets certifications assigned to a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier.</param>
    /// <returns>List of user certification assignments.</returns>
    Task<List<UserCertificationAssignment>> GetUserCertificationsAsync(int userId, string userIdentifier);

    /// <summary>
    /// Assigns a certification to a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier.</param>
    /// <param name="certificationId">The certification ID.</param>
    Task AssignCertificationToUser(int userId, string userIdentifier, int certificationId);

    /// <summary>
    /// Removes a certification from a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier.</param>
    /// <param name="certificationId">The certification ID.</param>
    Task RemoveCertificationFromUser(int userId, string userIdentifier,
        int certificationId);

    /// <summary>
    /// Removes all certifications from a user.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the action.</param>
    /// <param name="userIdentifier">The user identifier.</param>
    Task DeleteAllUserCertificationsAsync(int userId, string userIdentifier);

    #endregion

    /// <summary>
    /// Exports skillset matrix (users and skills).
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <returns>Report bytes.</returns>
    Task<byte[]> ExportSkillsMatrix(int userId);

    #region Skillset Update Requests

    /// <summary>
    /// Submits a skillset update request for profile validation and approval.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="request">The skillset update request containing the proposed skillset changes.</param>
    /// <returns>The created skillset update request ID.</returns>
    Task<int> SubmitSkillsetUpdateRequestAsync(int userId, SkillsetUpdateRequest request);

    /// <summary>
    /// Gets all skillset update requests, optionally filtered by status.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="status">Optional status filter (pending, approved, rejected).</param>
    /// <returns>List of skillset update requests.</returns>
    Task<List<SkillsetUpdateRequest>> GetSkillsetUpdateRequestsAsync(int userId, string status = null);

    /// <summary>
    /// Gets a specific skillset update request by ID.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="requestId">The skillset update request ID.</param>
    /// <returns>The skillset update request.</returns>
    Task<SkillsetUpdateRequest> GetSkillsetUpdateRequestAsync(int userId, int requestId);

    /// <summary>
    /// Approves a skillset update request and applies the proposed changes.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the approval.</param>
    /// <param name="requestId">The skillset update request ID.</param>
    /// <param name="comment">Optional comment from the approver.</param>
    /// <param name="decidedByPeerId">The backend PeerId of the user making the decision (used for role authorization).</param>
    /// <param name="decidedByName">The display name of the user making the decision.</param>
    Task ApproveSkillsetUpdateRequestAsync(int userId, int requestId, string comment, int decidedByPeerId, string decidedByName);

    /// <summary>
    /// Rejects a skillset update request.
    /// </summary>
    /// <param name="userId">UserId of the current user performing the rejection.</param>
    /// <param name="requestId">The skillset update request ID.</param>
    /// <param name="comment">Optional comment from the approver explaining the rejection reason.</param>
    /// <param name="decidedByPeerId">The backend PeerId of the user making the decision (used for role authorization).</param>
    /// <param name="decidedByName">The display name of the user making the decision.</param>
    Task RejectSkillsetUpdateRequestAsync(int userId, int requestId, string comment, int decidedByPeerId, string decidedByName);

    #endregion

    #region Mentor Self-Assessment

    /// <summary>
    /// Returns true when the calling user is listed as a self-assessment
    /// participant. Participants skip mentor review and have their submissions
    /// auto-approved (per-request flag needsMentoring=false).
    /// </summary>
    /// <returns>True if the caller is in the participants set, false otherwise.</returns>
    bool IsCallerIncludedInSelfAssessment();

    /// <summary>
    /// Gets the current user's most recent (Pending or Approved) skillset update request.
    /// Returns null if the user has no qualifying request.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <returns>The most recent pending or approved request, or null.</returns>
    Task<SkillsetSelfAssessment> GetSelfAssessmentAsync(int userId);

    /// <summary>
    /// Submits a self-assessment skillset update request. Auto-flags the request
    /// as needsMentoring=false (per-request) so the approval endpoint bypasses
    /// mentor-role checks for this submission, regardless of the caller's
    /// global participant-list membership. The global flag still governs the
    /// UI purge path.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="request">The skillset update request payload.</param>
    /// <returns>The created skillset update request ID.</returns>
    Task<int> SubmitSelfAssessmentAsync(int userId, SkillsetUpdateRequest request);

    /// <summary>
    /// Uploads a supporting proof document for a self-assessment request.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="requestId">The skillset update request ID.</param>
    /// <param name="fileName">Client file name.</param>
    /// <param name="buffer">File bytes.</param>
    /// <returns>Created document record.</returns>
    Task<TeamChannelDocumentExt> UploadSelfAssessmentProofAsync(int userId, int requestId, string fileName, byte[] buffer);

    /// <summary>
    /// Gets supporting proof documents for a skillset update request.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="requestId">The skillset update request ID.</param>
    /// <returns>Linked proof documents.</returns>
    Task<TeamChannelDocumentExt[]> GetSkillsetUpdateRequestProofDocumentsAsync(int userId, int requestId);

    /// <summary>
    /// Ensures the caller is authorized to review skillset update requests.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <param name="policiesAccess">The access level of the caller.</param>
    void EnsureCanReviewSkillsetUpdateRequests(int userId, RoleAccessType policiesAccess);

    /// <summary>
    /// Gets users eligible to authorize skillset updates because they hold an
    /// Access role at or above the configured skills approval threshold.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <returns>List of authorizers (excluding system peers).</returns>
    List<UserInfo> GetSkillsetUpdateAuthorizers(int userId);

    /// <summary>
    /// Returns the configured self-assessment reassessment window in days, or null if unset.
    /// </summary>
    /// <returns>Number of days or null.</returns>
    int? GetReassessmentWindowDays();

    /// <summary>
    /// Returns every user with at least one skillset whose last assessment is
    /// older than the configured reassessment window, plus their most recent
    /// skillset update date. Does not send any email; callers drive the
    /// email loop separately.
    /// </summary>
    /// <param name="userId">UserId of the current user.</param>
    /// <returns>List of peer self-assessment statuses.</returns>
    Task<List<PeerSelfAssessmentStatus>> GetPeerSelfAssessmentStatusesAsync(int userId);

    /// <summary>
    /// Sends a self-assessment invitation email to a single peer.
    /// </summary>
    /// <param name="peer">The peer to invite.</param>
    /// <returns>True if the email was sent successfully; false otherwise.</returns>
    bool SendSelfAssessmentInvitation(UserInfo peer);

    /// <summary>
    /// Sends the self-assessment overdue report to one admin, headed by the
    /// supplied message and followed by every overdue peer with a working
    /// mailto: link.
    /// </summary>
    /// <param name="emailTo">Recipient email address.</param>
    /// <param name="model">Email model (intro and overdue peers).</param>
    /// <returns>True if the email send succeeded; false otherwise.</returns>
    bool SendSelfAssessmentOverdueReport(string emailTo,
        Base.MailTemplate.Models.SkillsetSelfAssessmentOverdueReportLetter model);

    #endregion
}
