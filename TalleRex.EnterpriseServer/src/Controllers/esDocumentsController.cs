/*
 * Exposes the Documentation feature as HTTP POST endpoints that each forward their arguments to an
 * injected documents controller and return its result unchanged. Every action requires an
 * authenticated caller and is also gated by the permission attributes placed on it. The only extra
 * work done here follows upload, delete and rename. Once the storage call has finished, the same
 * user id and the returned item or id are handed to a document indexing job queued through the
 * background controller. One check, AmIDocumentationAuthorizer, goes to the security context
 * instead of the documents controller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.DocumentIndexing.Interfaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize on the class applies to every action, so even the UnrestrictedAccess endpoints
    /// still reject anonymous calls. The route template makes each method name the last path
    /// segment, so renaming a method changes its URL for clients.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esDocumentsController : ControllerBase
    {
        /// <summary>
        /// Handles every action except AmIDocumentationAuthorizer. This class keeps no state of its
        /// own, so all returned data comes from here.
        /// </summary>
        private readonly IDocumentsController documentsController;
        /// <summary>
        /// Used only to queue indexing after upload, delete and rename. Its StartAsync calls are
        /// neither awaited nor stored, so responses never wait on indexing and indexing failures do
        /// not reach the caller.
        /// </summary>
        private readonly IBackgroundController backgroundController;
        /// <summary>
        /// Read only by AmIDocumentationAuthorizer.
        /// </summary>
        private readonly SecurityContext securityContext;

        /// <summary>
        /// All three dependencies are stored exactly as given, without null checks.
        /// </summary>
        public esDocumentsController(IDocumentsController documentsController, IBackgroundController backgroundController, SecurityContext securityContext)
        {
            this.documentsController = documentsController;
            this.backgroundController = backgroundController;
            this.securityContext = securityContext;
        }

        /// <summary>
        /// Returns whether the Documentation module is enabled for this user.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Secured by UserId and only Enabled data is returned")]
        public DocumentationEnabled DocumentationEnabled
        (
            [UserId] int userId
        )
        {
            // The UnrestrictedAccess justification relies on the documents controller limiting its
            // answer to this userId; no permission attribute narrows it here.
            return documentsController.DocumentationEnabled(userId);
        }


        /// <summary>
        /// Returns the authorization policy for the Documentation tab.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Secured by UserId and only options data is returned")]
        [AiExposed]
        public UserSettings GetAuthorizePolicy
        (
            [UserId] int userId
        )
        {
            // Same pattern as DocumentationEnabled: open to any authenticated caller, with the
            // scoping left to the documents controller.
            return documentsController.GetAuthorizePolicy(userId);
        }


        /// <summary>
        /// Returns the current team settings.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public UserSettings GetTeamSettings
        (
            [UserId] int userId
        )
        {
            // Unlike the two methods above, this read needs View on AppSettings.
            return documentsController.GetTeamSettings(userId);
        }

        /// <summary>
        /// Returns whether the team-and-channel creation progress task is scheduled or running.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public bool IsCreateTeamAndChannelTaskScheduled
        (
            [UserId] int userId
        )
        {
            // Reports the state of the job that CreateTeamAndChannelTask starts, as decided by the
            // documents controller.
            return documentsController.IsCreateTeamAndChannelTaskScheduled(userId);
        }

        /// <summary>
        /// Returns whether the team-owners sync progress task is scheduled or running.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public bool IsSyncTeamsOwnersTaskScheduled
        (
            [UserId] int userId
        )
        {
            // Counterpart for the job that SyncTeamsOwnersTask starts.
            return documentsController.IsSyncTeamsOwnersTaskScheduled(userId);
        }

        /// <summary>
        /// Checks if serveradmin_PartnerOrganizationId is specified.
        /// </summary>
        /// <returns>True if serveradmin_PartnerOrganizationId is specified, False otherwise</returns>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [Access(PeerPerm.AppOverviewMyEnterprise, RoleAccessType.View)]
        [AiExposed]
        public bool IsServeradminPartnerOrganizationSpecified()
        {
            // Takes no userId, so the answer does not depend on which user asks. Two Access
            // attributes are listed, one for AppSettings and one for AppOverviewMyEnterprise.
            return documentsController.IsServeradminPartnerOrganizationSpecified();
        }

        /// <summary>
        /// Returns whether the account that's currently logged in has a linked account in the server admin partner organization.
        /// </summary>
        /// <returns>True if the logged in user has such a linked account, False otherwise.</returns>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public bool HasCurrentUserLinkedServerAdminPartnerOrgAccount()
        {
            // Also takes no userId; identifying the logged-in account is left to the documents
            // controller.
            return documentsController.HasCurrentUserLinkedServerAdminPartnerOrgAccount();
        }

        /// <summary>
        /// Looks up the team specified by teamId and saves its settings.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Add, AccountTypes = PeerPermContext.Any)]
        public async Task<TeamChannelSettings> AttachTeam
        (
            [UserId] int userId,
            string teamId
        )
        {
            // ConfigureAwait(false) lets the continuation run on any thread. Nothing after the
            // await touches request state, so this only returns the awaited value.
            return await documentsController.AttachTeam(userId, teamId).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the reference to the organization's team.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Remove, AccountTypes = PeerPermContext.Any)]
        public void DetachTeam
        (
            [UserId] int userId
        )
        {
            // Synchronous and void, so any exception thrown by DetachTeam propagates straight to
            // the framework and no result body is produced.
            documentsController.DetachTeam(userId);
        }


        /// <summary>
        /// Synchronizes team owner users from the organization object's team definition with actual users from the team.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Write)]
        [Access(PeerPerm.AppUsers, RoleAccessType.Write)]
        public async Task SyncTeamOwners
        (
            [UserId] int userId
        )
        {
            // Waits for the whole sync inside this request, whereas SyncTeamsOwnersTask below
            // returns the int produced by the documents controller.
            await documentsController.SyncTeamOwners(userId).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronizes team owner users from the organization object's team definition with actual users from the team.
        /// Executes the operation as a background task, start it and report progress of it
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Write)]
        [Access(PeerPerm.AppUsers, RoleAccessType.Write)]
        public async Task<int> SyncTeamsOwnersTask
        (
            [UserId] int userId
        )
        {
            // Same permissions as SyncTeamOwners; only the call made on the documents controller
            // differs.
            return await documentsController.SyncTeamsOwnersTask(userId).ConfigureAwait(false);
        }


        /// <summary>
        /// Create team and PelsaTo channel.
        /// Run this task and report progress
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Add, AccountTypes = PeerPermContext.Any)]
        public int CreateTeamAndChannelTask([UserId] int userId)
        {
            // Synchronous, unlike SyncTeamsOwnersTask, so the int is returned directly rather than
            // awaited.
            return documentsController.CreateTeamAndChannelTask(userId);
        }


        /// <summary>
        /// Returns document index entries along with Channel info.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetTeamsChannelDocuments
        (
            [UserId] int userId,
            string folderId
        )
        {
            // folderId is forwarded without any check here; an empty or unknown id is handled, or
            // rejected, by the documents controller.
            return await documentsController.GetTeamsChannelDocuments(userId, folderId).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no folderId, unlike GetTeamsChannelDocuments, and returns the full array in one
        /// response.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetAllTeamsChannelDocuments([UserId] int userId)
        {
            return await documentsController.GetAllTeamsChannelDocuments(userId).ConfigureAwait(false);
        }


        /// <summary>
        /// Paging and filtering are done entirely by the documents controller; the filter object is
        /// forwarded untouched.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePaged
        (
            [UserId] int userId,
            DocumentsTablePagedFilter filter
        )
        {
            return await documentsController.GetTeamsChannelDocumentsTablePaged(userId, filter).ConfigureAwait(false);
        }

        /// <summary>
        /// Upload file to the Document Storage
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Add)]
        [Access(PeerPerm.AppAssets, RoleAccessType.Write)]
        [Access(PeerPerm.AppDevices, RoleAccessType.Write)]
        [Access(PeerPerm.AppAccounts, RoleAccessType.Write)]
        [Access(PeerPerm.AppLocations, RoleAccessType.Write)]
        public async Task<TeamChannelDocumentExt> UploadTeamsChannelDocument
        (
            [UserId] int userId,
            string parentFolderId,
            string fileName,
            byte[] buffer,
            DriveItemConflictBehavior conflictBehavior
        )
        {
            // Indexing is queued only after this await completes. A failed upload therefore throws
            // before any indexing starts, and the indexer receives the item returned by storage
            // rather than the request arguments. The whole file arrives as one byte array held in
            // memory for the request.
            var item = await documentsController.UploadTeamsChannelDocument(userId, parentFolderId, fileName, buffer, conflictBehavior).ConfigureAwait(false);
            // Index the uploaded document in the background (fire-and-forget).
            backgroundController.StartAsync<IDocumentIndexingController>(c => c.IndexDocumentAsync(userId, item, false, CancellationToken.None));
            // Returned without waiting for indexing, so a search made right after the upload may
            // not yet find the document.
            return item;
        }

        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        public async Task<byte[]> DownloadTeamsChannelDocument
        (
            [UserId] int userId,
            string fileId
        )
        {
            // The full file content comes back as a single byte array, so memory use grows with
            // file size.
            return await documentsController.DownloadTeamsChannelDocument(userId, fileId).ConfigureAwait(false);
        }

        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Remove)]
        [Access(PeerPerm.AppAssets, RoleAccessType.Write)]
        [Access(PeerPerm.AppDevices, RoleAccessType.Write)]
        [Access(PeerPerm.AppAccounts, RoleAccessType.Write)]
        [Access(PeerPerm.AppLocations, RoleAccessType.Write)]
        public async Task DeleteTeamsChannelDocument
        (
            [UserId] int userId,
            string driveItemId
        )
        {
            // Index removal is queued only if the delete succeeds. If the delete throws, the index
            // entry stays, and it is keyed by the same driveItemId the caller sent.
            await documentsController.DeleteTeamsChannelDocument(userId, driveItemId).ConfigureAwait(false);
            // Remove it from the index (fire-and-forget).
            backgroundController.StartAsync<IDocumentIndexingController>(c => c.RemoveDocumentFromIndexAsync(userId, driveItemId, CancellationToken.None));
        }

        /// <summary>
        /// Needs only Write on AppSettings, whereas upload and delete also list the asset, device,
        /// account and location permissions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Write)]
        public async Task<TeamChannelDocumentExt> RenameTeamsChannelDocument
        (
            [UserId] int userId,
            string parentFolderId,
            string fileId,
            string newFileName
        )
        {
            // Indexing is queued only after the rename succeeds, and uses the renamed item
            // returned by storage. The third indexing argument is true here, while upload passes
            // false.
            var item = await documentsController.RenameTeamsChannelDocument(userId, parentFolderId, fileId, newFileName).ConfigureAwait(false);
            // Re-index under the new name (fire-and-forget).
            backgroundController.StartAsync<IDocumentIndexingController>(c => c.IndexDocumentAsync(userId, item, true, CancellationToken.None));
            // As with upload, the response does not wait for re-indexing.
            return item;
        }

        /// <summary>
        /// Unlike upload and rename, creating a folder queues no indexing work.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.Write)]
        [Access(PeerPerm.AppAssets, RoleAccessType.Write)]
        [Access(PeerPerm.AppDevices, RoleAccessType.Write)]
        [Access(PeerPerm.AppAccounts, RoleAccessType.Write)]
        [Access(PeerPerm.AppLocations, RoleAccessType.Write)]
        public async Task<TeamChannelDocumentExt> CreateFolder
        (
            [UserId] int userId,
            string parentFolderId,
            string folderName
        )
        {
            // The created folder is returned as the same document type used for files.
            return await documentsController.CreateFolder(userId, parentFolderId, folderName).ConfigureAwait(false);
        }

        /// <summary>
        /// Read counterpart of CreateFolder, taking the same parentFolderId and folderName pair and
        /// requiring View instead of Write.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppSettings, RoleAccessType.View)]
        [Access(PeerPerm.AppAssets, RoleAccessType.View)]
        [Access(PeerPerm.AppDevices, RoleAccessType.View)]
        [Access(PeerPerm.AppAccounts, RoleAccessType.View)]
        [Access(PeerPerm.AppLocations, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt> GetFolder
        (
            [UserId] int userId,
            string parentFolderId,
            string folderName
        )
        {
            return await documentsController.GetFolder(userId, parentFolderId, folderName).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no userId, unlike the channel document reads above; the lookup is keyed only by
        /// assetId.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppAssets, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetAssetDocuments(int assetId)
        {
            return await documentsController.GetAssetDocuments(assetId).ConfigureAwait(false);
        }

        /// <summary>
        /// Keyed only by accountId, with View on AppAccounts as the sole permission listed.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppAccounts, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetActiveUserDocuments(int accountId)
        {
            return await documentsController.GetActiveUserDocuments(accountId).ConfigureAwait(false);
        }

        /// <summary>
        /// deviceId carries the DeviceId parameter attribute, while the asset, account and location
        /// ids are plain ints.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppDevices, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetDeviceDocuments([DeviceId] int deviceId)
        {
            return await documentsController.GetDeviceDocuments(deviceId).ConfigureAwait(false);
        }

        /// <summary>
        /// Same shape as GetAssetDocuments, gated by View on AppLocations.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.AppLocations, RoleAccessType.View)]
        [AiExposed]
        public async Task<TeamChannelDocumentExt[]> GetLocationDocuments(int locationId)
        {
            return await documentsController.GetLocationDocuments(locationId).ConfigureAwait(false);
        }


        /// <summary>
        /// Returns true if the specified user is a documentation authorizer.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccess("Returns only a boolean; caller must be authenticated")]
        public bool AmIDocumentationAuthorizer
        (
            int userId
        )
        {
            // Answered directly by the security context for the userId as received, without going
            // through the documents controller.
            return securityContext.TryIsDocAuthorizer(userId);
        }
    }
}
