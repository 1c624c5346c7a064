/*
 * Serves the team skills matrix over HTTP: a catalog of skillsets, certifications that grant
 * skillsets, each member's skill levels and certifications, a spreadsheet-style export, change
 * requests with their review, and member self-assessment. Every action is a POST that passes its
 * arguments unchanged to the injected ISkillsetDefinitionsController and returns that result, so
 * the business rules live behind that interface. This class adds routing, authentication and a
 * permission attribute on each action. Several review actions also call
 * EnsureCanReviewSkillsetUpdateRequests before their main call, and a proof upload is followed by
 * queued background indexing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.SkillsetDefinitions;

namespace TalleRex.EnterpriseServer.Controllers {

    /// <summary>
    /// Every action requires an authenticated caller before any PeerRolesSecurity attribute comes
    /// into play. With the route template, action URLs take the form
    /// esSkillsetDefinitions/ActionName, because ASP.NET Core drops the Controller suffix from the
    /// class name for the [controller] token.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSkillsetDefinitionsController : ControllerBase {

        /// <summary>
        /// Receives every call from this class, and the skills-matrix logic and data access sit
        /// behind it. Actions here never change its results.
        /// </summary>
        private readonly ISkillsetDefinitionsController _skillsetDefinitionsController;

        /// <summary>
        /// Used only by UploadSelfAssessmentProof to queue indexing of the uploaded document.
        /// </summary>
        private readonly IBackgroundController _backgroundController;
        private readonly SecurityContext _securityContext;

        /// <summary>
        /// All three dependencies come from dependency injection and are stored as given. The
        /// constructor does no work, so a new instance per request costs only these assignments.
        /// </summary>
        public esSkillsetDefinitionsController(ISkillsetDefinitionsController skillsetDefinitionsController, IBackgroundController backgroundController, SecurityContext securityContext) {
            _securityContext = securityContext;
            _skillsetDefinitionsController = skillsetDefinitionsController;
            _backgroundController = backgroundController;
        }

        #region Team skillset catalog — the skillsets and certifications all team members are rated against

        /// <summary>
        /// Admin level on TeamSkillset is required for catalog changes, while the read actions
        /// below ask only for View. The userId parameter is marked with the UserId attribute so the
        /// permission check can tell which value identifies the user.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Adds a skillset to the catalog employees are rated against (userId = the catalog owner): name, description, and what Beginner, Intermediate, Advanced and Expert mean for it. Returns the new skillset with its id. Check GetSkillsetDefinitions first so the same skill is not added twice.")]
        public async Task<SkillsetDefinitionLite> AddSkillsetDefinition([PeerRolesSecurity.ParameterAttributes.UserId] int userId, [FromBody] SkillsetDefinitionExt skillsetDefinition) {
            return await _skillsetDefinitionsController.AddSkillsetDefinition(userId, skillsetDefinition);
        }

        /// <summary>
        /// Returns nothing, so a refusal from the callee can reach the client only as an exception,
        /// never as a result value.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposedAttribute("Skills matrix — Deletes a skillset from the catalog (userId, skillsetDefinitionId). Refused while any employee still has the skill: GetSkillsetAssignmentCount tells how many; set their level to None first. Certifications that grant it keep the rest of their skills.")]
        public async Task DeleteSkillsetDefinition([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int skillsetDefinitionId) {
            await _skillsetDefinitionsController.DeleteSkillsetDefinition(userId, skillsetDefinitionId);
        }

        /// <summary>
        /// Returns the full Ext form of one definition, while GetSkillsetDefinitions below returns
        /// only the Lite form for the whole catalog.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public async Task<SkillsetDefinitionExt> GetSkillsetDefinition([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int skillsetDefinitionId) {
            return await _skillsetDefinitionsController.GetSkillsetDefinition(userId, skillsetDefinitionId);
        }

        /// <summary>
        /// This list read is synchronous, unlike most actions here, and returns whatever list the
        /// callee builds.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public List<SkillsetDefinitionLite> GetSkillsetDefinitions([PeerRolesSecurity.ParameterAttributes.UserId] int userId) {
            return _skillsetDefinitionsController.GetSkillsetDefinitions(userId);
        }

        /// <summary>
        /// The whole body object goes to the callee as it arrived. This action neither merges it
        /// with stored values nor checks it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Changes a catalog skillset (userId; skillsetDefinitionId in the body): its name, description and the meaning of each level. Send every field: a field left out is cleared. Read it with GetSkillsetDefinition first.")]
        public async Task UpdateSkillsetDefinition([PeerRolesSecurity.ParameterAttributes.UserId] int userId, [FromBody] SkillsetDefinitionExt skillsetDefinition) {
            await _skillsetDefinitionsController.UpdateSkillsetDefinition(userId, skillsetDefinition);
        }

        /// <summary>
        /// Calls the overload of GetUserSkillsAsync that has no member identifier and returns a
        /// list. GetUserSkillsByMemberIdentifier below calls the overload that takes one and
        /// returns a single UserSkills.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public async Task<List<UserSkills>> GetUserSkills([PeerRolesSecurity.ParameterAttributes.UserId] int userId) {
            return await _skillsetDefinitionsController.GetUserSkillsAsync(userId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public async Task<UserSkills> GetUserSkillsByMemberIdentifier([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier) {
            return await _skillsetDefinitionsController.GetUserSkillsAsync(userId, userIdentifier);
        }

        /// <summary>
        /// This action carries no AiExposed attribute, unlike its neighbours. The whole array of
        /// assignments for one member goes to the callee in one call, while SetUserSkillLevel
        /// changes a single skillset.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        public async Task UpdateUserSkills([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier, [FromBody] UserSkillAssignment[] skills) {
            await _skillsetDefinitionsController.UpdateUserSkillsAsync(userId, userIdentifier, skills);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Removes every skill level of one employee (userId, userIdentifier = the member identifier from GetUserSkills), taking them out of the skills matrix. Their certifications are not removed: use RemoveCertificationFromUser for those. To change one skill use SetUserSkillLevel.")]
        public async Task DeleteUserSkills([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier) {
            await _skillsetDefinitionsController.DeleteUserSkillsAsync(userId, userIdentifier);
        }

        /// <summary>
        /// The level is bound as the SkillLevel enum, so only values that bind to that enum reach
        /// the callee.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Sets one employee's level in one skillset (userId; userIdentifier = the member identifier from GetUserSkills; skillsetDefinitionId from GetSkillsetDefinitions; level None, Beginner, Intermediate, Advanced or Expert) and leaves their other skills as they are. Level None removes the skill. Changing the level of a skill that came from a certification keeps the new level as a manual override.")]
        public async Task SetUserSkillLevel([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier, int skillsetDefinitionId, SkillLevel level) {
            await _skillsetDefinitionsController.SetUserSkillLevelAsync(userId, userIdentifier, skillsetDefinitionId, level);
        }

        /// <summary>
        /// Passes back the count the callee computes, for example before DeleteSkillsetDefinition
        /// is attempted.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public async Task<int> GetSkillsetAssignmentCount([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int skillsetDefinitionId) {
            return await _skillsetDefinitionsController.GetSkillsetAssignmentCountAsync(userId, skillsetDefinitionId);
        }

        #endregion

        #region Team certifications — a certification a team member holds, granting skillsets at defined levels

        /// <summary>
        /// Two Access attributes are declared here, TeamSkillset View and TeamSkillsetReview View.
        /// The explicit EnsureCanReviewSkillsetUpdateRequests call with the View level runs before
        /// the list is fetched, so whatever it enforces takes effect before any data is read.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillsetReview, RoleAccessType.View)]
        [AiExposed]
        public List<Certification> GetCertifications([PeerRolesSecurity.ParameterAttributes.UserId] int userId) {
            _skillsetDefinitionsController.EnsureCanReviewSkillsetUpdateRequests(userId, RoleAccessType.View);
            return _skillsetDefinitionsController.GetCertifications(userId);
        }

        /// <summary>
        /// Unlike GetCertifications, this single-item read has only the TeamSkillset View attribute
        /// and no explicit review check.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public async Task<Certification> GetCertification([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int certificationId) {
            return await _skillsetDefinitionsController.GetCertification(userId, certificationId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Adds a certification to the catalog (userId): name, code, description, and the skillsets it grants with the level each one gives (skillset ids from GetSkillsetDefinitions). Employees who are later assigned it get those skills. Returns the new certification with its id.")]
        public async Task<Certification> AddCertification([PeerRolesSecurity.ParameterAttributes.UserId] int userId, [FromBody] Certification certification) {
            return await _skillsetDefinitionsController.AddCertification(userId, certification);
        }

        /// <summary>
        /// The body is passed whole to the callee, including its list of granted skillsets. This
        /// layer neither merges nor diffs it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposedAttribute("Skills matrix — Changes a catalog certification (userId; certificationId in the body): name, code, description and the skillsets it grants. The list of granted skillsets is replaced, and the skills of employees who hold the certification follow it. Read it with GetCertification first and send the complete list.")]
        public async Task UpdateCertification([PeerRolesSecurity.ParameterAttributes.UserId] int userId, [FromBody] Certification certification) {
            await _skillsetDefinitionsController.UpdateCertification(userId, certification);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Deletes a certification from the catalog (userId, certificationId) and takes it away from every employee who holds it, with the skills it gave them (manual overrides stay).")]
        public async Task DeleteCertification([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int certificationId) {
            await _skillsetDefinitionsController.DeleteCertification(userId, certificationId);
        }

        /// <summary>
        /// Certifications are looked up by the string member identifier, not by the integer userId
        /// that the permission attribute sees.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [AiExposed]
        public async Task<List<UserCertificationAssignment>> GetUserCertifications([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier) {
            return await _skillsetDefinitionsController.GetUserCertificationsAsync(userId, userIdentifier);
        }

        /// <summary>
        /// The member is named by userIdentifier, and the certification by its catalog id from
        /// GetCertifications or AddCertification.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Records that an employee holds a certification (userId, userIdentifier = the member identifier, certificationId) and gives them the skills it grants at its levels. Assigning one the employee already holds changes nothing.")]
        public async Task AssignCertificationToUser([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier, int certificationId) {
            await _skillsetDefinitionsController.AssignCertificationToUser(userId, userIdentifier, certificationId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [AiExposed("Skills matrix — Takes a certification away from an employee (userId, userIdentifier, certificationId) together with the skills it gave them. Skills the employee has from elsewhere stay.")]
        public async Task RemoveCertificationFromUser([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string userIdentifier, int certificationId) {
            await _skillsetDefinitionsController.RemoveCertificationFromUser(userId, userIdentifier, certificationId);
        }

        #endregion

        /// <summary>
        /// Returns raw bytes from the callee. With the default System.Text.Json output formatter, a
        /// byte[] result is written to the response as a base64 string.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        public async Task<byte[]> ExportSkillsMatrix([PeerRolesSecurity.ParameterAttributes.UserId] int userId) {
            return await _skillsetDefinitionsController.ExportSkillsMatrix(userId);
        }

        #region Team skillset change requests — team members' proposed skillset/certification updates and their reviews

        /// <summary>
        /// Requires Admin on TeamSkillset, while SubmitSelfAssessment below is secured by the user
        /// id instead. Returns the int the callee produces for the submitted request.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        public async Task<int> SubmitSkillsetUpdateRequest([PeerRolesSecurity.ParameterAttributes.UserId] int userId, [FromBody] SkillsetUpdateRequest request) {
            return await _skillsetDefinitionsController.SubmitSkillsetUpdateRequestAsync(userId, request);
        }

        /// <summary>
        /// A null status is passed through as is, so any filtering by status, or its absence, is
        /// decided by the callee.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillsetReview, RoleAccessType.View)]
        [AiExposed]
        public async Task<List<SkillsetUpdateRequest>> GetSkillsetUpdateRequests([PeerRolesSecurity.ParameterAttributes.UserId] int userId, string? status = null) {
            _skillsetDefinitionsController.EnsureCanReviewSkillsetUpdateRequests(userId, RoleAccessType.View);
            return await _skillsetDefinitionsController.GetSkillsetUpdateRequestsAsync(userId, status);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillsetReview, RoleAccessType.View)]
        [AiExposed]
        public async Task<SkillsetUpdateRequest> GetSkillsetUpdateRequest([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int requestId) {
            _skillsetDefinitionsController.EnsureCanReviewSkillsetUpdateRequests(userId, RoleAccessType.View);
            return await _skillsetDefinitionsController.GetSkillsetUpdateRequestAsync(userId, requestId);
        }

        /// <summary>
        /// The explicit check asks for the Admin level, stricter than the View level on the
        /// TeamSkillsetReview attribute. It runs before the approval call, so nothing is approved
        /// unless it passes. The comment, decidedByPeerId and decidedByName values come from the
        /// request and are passed on unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillsetReview, RoleAccessType.View)]
        public async Task ApproveSkillsetUpdateRequest([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int requestId, string comment, int decidedByPeerId, string decidedByName) {
            _skillsetDefinitionsController.EnsureCanReviewSkillsetUpdateRequests(userId, RoleAccessType.Admin);
            await _skillsetDefinitionsController.ApproveSkillsetUpdateRequestAsync(userId, requestId, comment, decidedByPeerId, decidedByName);
        }

        /// <summary>
        /// Runs in the same order as approval: the Admin-level review check first, then the
        /// rejection, with the decision details forwarded as received.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.Admin)]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillsetReview, RoleAccessType.View)]
        public async Task RejectSkillsetUpdateRequest([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int requestId, string comment, int decidedByPeerId, string decidedByName) {
            _skillsetDefinitionsController.EnsureCanReviewSkillsetUpdateRequests(userId, RoleAccessType.Admin);
            await _skillsetDefinitionsController.RejectSkillsetUpdateRequestAsync(userId, requestId, comment, decidedByPeerId, decidedByName);
        }

        /// <summary>
        /// Returns the proof documents attached to one request, using the same View-level check
        /// that runs before the read in the other review actions.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillset, RoleAccessType.View)]
        [PeerRolesSecurity.Access(PeerPerm.TeamSkillsetReview, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetSkillsetUpdateRequestProofDocuments([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int requestId) {
            _skillsetDefinitionsController.EnsureCanReviewSkillsetUpdateRequests(userId, RoleAccessType.View);
            return await _skillsetDefinitionsController.GetSkillsetUpdateRequestProofDocumentsAsync(userId, requestId);
        }

        #endregion

        #region Peer-based skillset self-assessment — team members rate their own skills

        /// <summary>
        /// Needs View on both PeerBasedSkillsetSelfAssessment and Peers, because the statuses cover
        /// other team members rather than the caller alone.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(PeerPerm.PeerBasedSkillsetSelfAssessment, RoleAccessType.View)]
        [PeerRolesSecurity.Access(PeerPerm.Peers, RoleAccessType.View)]
        [AiExposed]
        public async Task<List<PeerSelfAssessmentStatus>> GetPeerSelfAssessmentStatuses([PeerRolesSecurity.ParameterAttributes.UserId] int userId) {
            return await _skillsetDefinitionsController.GetPeerSelfAssessmentStatusesAsync(userId);
        }

        /// <summary>
        /// Takes no userId parameter, so nothing in the request chooses which user is asked about.
        /// The answer depends only on what the callee takes from the current caller.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccess("Answers only whether the logged-in user themself is included in skillset self-assessment")]
        public bool IsIncludedInSelfAssessment() {
            return _skillsetDefinitionsController.IsCallerIncludedInSelfAssessment();
        }

        /// <summary>
        /// Self-service actions use UnrestrictedAccessSecuredByUserId instead of a PeerPerm role.
        /// Access here rests on the marked userId parameter rather than on team permissions.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccessSecuredByUserId()]
        public async Task<SkillsetSelfAssessment> GetSelfAssessment([PeerRolesSecurity.ParameterAttributes.UserId] int userId) {
            return await _skillsetDefinitionsController.GetSelfAssessmentAsync(userId);
        }

        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccessSecuredByUserId()]
        public async Task<int> SubmitSelfAssessment([PeerRolesSecurity.ParameterAttributes.UserId] int userId, [FromBody] SkillsetUpdateRequest request) {
            return await _skillsetDefinitionsController.SubmitSelfAssessmentAsync(userId, request);
        }

        /// <summary>
        /// The upload is awaited first, so the document exists before indexing is queued, and the
        /// indexing lambda captures that uploaded document.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.UnrestrictedAccessSecuredByUserId()]
        public async Task<TeamChannelDocumentExt> UploadSelfAssessmentProof([PeerRolesSecurity.ParameterAttributes.UserId] int userId, int requestId, string fileName, byte[] buffer) {
            var uploadedDocument = await _skillsetDefinitionsController.UploadSelfAssessmentProofAsync(userId, requestId, fileName, buffer);

            // CancellationToken.None keeps the indexing call independent of this request's
            // cancellation. The value StartAsync returns is not awaited here.
            _backgroundController.StartAsync<IDocumentIndexingController>(controller => controller.IndexDocumentAsync(userId, uploadedDocument, false, CancellationToken.None));

            // The uploaded document is returned whatever happens with the queued indexing.
            return uploadedDocument;
        }

        #endregion
    }
}
