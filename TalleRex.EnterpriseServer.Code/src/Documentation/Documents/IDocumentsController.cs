/*
 * Declares the operations for a user's documentation settings and authorizers, and for the team
 * channel attached to that user. Through that channel a caller can attach or detach a team,
 * schedule or run owner-sync and team-creation work, and list, upload, download, rename and delete
 * files and folders. Most members take the acting user's id. The last four look documents up by
 * asset, account, device or location id instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;

namespace TalleRex.EnterpriseServer.Code.Documentation.Documents;

public interface IDocumentsController
{
    DocumentationEnabled DocumentationEnabled(int userId);
    UserSettings GetAuthorizePolicy(int userId);
    UserSettings GetTeamSettings(int userId);
    /// <summary>
    /// Besides the bool, this hands back the data owner's user info and the main user settings
    /// through out parameters. C# requires both to be assigned before any normal return, whatever
    /// the answer.
    /// </summary>
    public bool IsDocumentationAuthorizer(int userIdToCheck, int dataOwnerUserId, out UserInfo dataOwnerUser, out UserSettings mainUserSettings);
    List<int> GetDocumentationAuthorizerIds(int dataOwnerUserId);

    /// <summary>
    /// This is the query paired with CreateTeamAndChannelTask below, keyed by the same user id.
    /// </summary>
    bool IsCreateTeamAndChannelTaskScheduled(int userId);

    /// <summary>
    /// This is the query paired with SyncTeamsOwnersTask below, keyed by the same user id.
    /// </summary>
    bool IsSyncTeamsOwnersTaskScheduled(int userId);

    bool IsServeradminPartnerOrganizationSpecified();

    bool HasCurrentUserLinkedServerAdminPartnerOrgAccount();

    #region teams

    /// <summary>
    /// teamId is a string, not a local int id. The returned settings describe the team and channel
    /// now bound to userId.
    /// </summary>
    Task<TeamChannelSettings> AttachTeam(int userId, string teamId);

    void DetachTeam(int userId);

    Task<int> SyncTeamsOwnersTask(int userId);

    Task SyncTeamsOwners(int userId);

    Task SyncTeamOwners(int userId);

    /// <summary>
    /// Two entry points exist for the same work: this one returns an int synchronously, while
    /// CreateTeamAndChannel returns a Task with no value.
    /// </summary>
    int CreateTeamAndChannelTask(int userId);

    Task CreateTeamAndChannel(int userId);

    /// <summary>
    /// folderId narrows the listing to one folder, whereas GetAllTeamsChannelDocuments takes only
    /// the user id.
    /// </summary>
    Task<TeamChannelDocumentExt[]> GetTeamsChannelDocuments(int userId, string folderId);

    Task<TeamChannelDocumentExt[]> GetAllTeamsChannelDocuments(int userId);

    Task<TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePaged(int userId, DocumentsTablePagedFilter filter);

    /// <summary>
    /// The whole file arrives as one byte array. conflictBehavior decides what happens when
    /// fileName already exists under parentFolderId.
    /// </summary>
    Task<TeamChannelDocumentExt> UploadTeamsChannelDocument(int userId, string parentFolderId, string fileName, byte[] buffer,
                                             DriveItemConflictBehavior conflictBehavior);

    /// <summary>
    /// The whole file content is returned as a single in-memory byte array.
    /// </summary>
    Task<byte[]> DownloadTeamsChannelDocument(int userId, string fileId);

    Task DeleteTeamsChannelDocument(int userId, string driveItemId);

    Task<TeamChannelDocumentExt> RenameTeamsChannelDocument(int userId, string parentFolderId, string fileId, string newFileName);

    Task<TeamChannelDocumentExt> CreateFolder(int userId, string parentFolderId, string folderName);

    Task<TeamChannelDocumentExt> GetFolder(int userId, string parentFolderId, string folderName);

    Task<TeamChannelDocumentExt[]> GetAssetDocuments(int assetId);
    Task<TeamChannelDocumentExt[]> GetActiveUserDocuments(int accountId);
    Task<TeamChannelDocumentExt[]> GetDeviceDocuments(int deviceId);
    Task<TeamChannelDocumentExt[]> GetLocationDocuments(int locationId);

    #endregion
}
