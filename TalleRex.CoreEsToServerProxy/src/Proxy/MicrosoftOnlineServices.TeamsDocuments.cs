using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// IMicrosoftOnlineServices' Teams channel documents calls that TalleRex.EnterpriseServer.Code's DocumentsController makes: each posts its arguments
    /// under the provider method's parameter names and throws when the server agent reports failure. (Rename takes the
    /// parent folder before the drive, as its caller passes them; the posted names decide.)
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public Task<TeamChannelSettings> AttachTeamAsync(OrganizationO365Settings settings, string teamId, DocumentsPolicy documentsPolicy, string[] teamOwnerUserPrincipalNames) =>
            PostAsync<TeamChannelSettings>(EnviromentHelper.AttachTeam, new { settings, teamId, documentsPolicy, teamOwnerUserPrincipalNames });

        public Task<List<TeamOwnerActionResult>> SyncTeamOwnersAsync(OrganizationO365Settings settings, string teamId, string[] teamOwnerUserPrincipalNames) =>
            PostAsync<List<TeamOwnerActionResult>>(EnviromentHelper.SyncTeamOwners, new { settings, teamId, teamOwnerUserPrincipalNames });

        public Task<(string baseGroupId, List<TeamOwnerActionResult> ownerResults)> CreateTeamBaseGroupAsync(OrganizationO365Settings settings, string teamBaseName, DocumentsPolicy documentsPolicy, string[] teamOwnerUserPrincipalNames) =>
            PostAsync<(string baseGroupId, List<TeamOwnerActionResult> ownerResults)>(EnviromentHelper.CreateTeamBaseGroup, new { settings, teamBaseName, documentsPolicy, teamOwnerUserPrincipalNames });

        public Task HideGroupFromAddressListsAsync(OrganizationO365Settings settings, string groupId) =>
            PostAsync(EnviromentHelper.HideGroupFromAddressLists, new { settings, groupId });

        public Task<TeamChannelSettings> CreateTeamAndChannelAsync(OrganizationO365Settings settings, string baseGroupId, string channelDisplayName) =>
            PostAsync<TeamChannelSettings>(EnviromentHelper.CreateTeamAndChannel, new { settings, baseGroupId, channelDisplayName });

        public Task<TeamChannelDocument[]> GetTeamsChannelDocumentsAsync(OrganizationO365Settings settings, string driveId, string folderId) =>
            PostAsync<TeamChannelDocument[]>(EnviromentHelper.GetTeamsChannelDocuments, new { settings, driveId, folderId });

        public Task<TeamChannelDocument[]> GetTeamsChannelDocumentsByGroupedDriveItemIdsAsync(OrganizationO365Settings settings, string driveId, DriveItemParentGroup[] groupedDriveItemIds) =>
            PostAsync<TeamChannelDocument[]>(EnviromentHelper.GetTeamsChannelDocumentsByGroupedDriveItemIds, new { settings, driveId, groupedDriveItemIds });

        public Task<TeamChannelDocument[]> GetTeamsChannelDocumentsTreeAsync(OrganizationO365Settings settings, string driveId, string rootFolderId) =>
            PostAsync<TeamChannelDocument[]>(EnviromentHelper.GetTeamsChannelDocumentsTree, new { settings, driveId, rootFolderId });

        public Task<TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePagedAsync(OrganizationO365Settings settings, string driveId, string folderId, DocumentsTablePagedFilter filter) =>
            PostAsync<TeamChannelDocumentsPaged>(EnviromentHelper.GetTeamsChannelDocumentsTablePaged, new { settings, driveId, folderId, filter });

        public Task<TeamChannelDocument> UploadTeamsChannelDocumentAsync(OrganizationO365Settings settings, string driveId, string folderId, string fileName, byte[] buffer, DriveItemConflictBehavior conflictBehavior) =>
            PostAsync<TeamChannelDocument>(EnviromentHelper.UploadTeamsChannelDocument, new { settings, driveId, folderId, fileName, buffer, conflictBehavior });

        public Task<byte[]> DownloadTeamsChannelDocumentAsync(OrganizationO365Settings settings, string driveId, string fileId) =>
            PostAsync<byte[]>(EnviromentHelper.DownloadTeamsChannelDocument, new { settings, driveId, fileId });

        public Task DeleteTeamsChannelDocumentAsync(OrganizationO365Settings settings, string driveId, string fileId) =>
            PostAsync(EnviromentHelper.DeleteTeamsChannelDocument, new { settings, driveId, fileId });

        public Task<TeamChannelDocument> RenameTeamsChannelDocumentAsync(OrganizationO365Settings settings, string parentFolderId, string driveId, string fileId, string newFileName) =>
            PostAsync<TeamChannelDocument>(EnviromentHelper.RenameTeamsChannelDocument, new { settings, driveId, parentFolderId, fileId, newFileName });

        public Task<TeamChannelDocument> CreateFolderAsync(OrganizationO365Settings settings, string driveId, string parentFolderId, string folderName) =>
            PostAsync<TeamChannelDocument>(EnviromentHelper.TeamsCreateFolder, new { settings, driveId, parentFolderId, folderName });

        public Task<TeamChannelDocument> GetFolderAsync(OrganizationO365Settings settings, string driveId, string parentFolderId, string folderName) =>
            PostAsync<TeamChannelDocument>(EnviromentHelper.TeamsGetFolder, new { settings, driveId, parentFolderId, folderName });
    }
}
