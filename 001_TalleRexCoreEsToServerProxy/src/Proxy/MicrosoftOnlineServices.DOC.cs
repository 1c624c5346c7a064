using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// IMicrosoftOnlineServices' Teams channel documents calls that 015's DocumentsController makes: each posts its arguments
    /// under the provider method's parameter names and throws when the server agent reports failure. (Rename takes the
    /// parent folder before the drive, as its caller passes them; the posted names decide.)
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public async Task<TeamChannelSettings> AttachTeamAsync(OrganizationO365Settings settings, string teamId, DocumentsPolicy documentsPolicy, string[] teamOwnerUserPrincipalNames)
        {
            var response = await SendPostRequestAsync<TeamChannelSettings, object>(EnviromentHelper.AttachTeam, new { settings, teamId, documentsPolicy, teamOwnerUserPrincipalNames });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<List<TeamOwnerActionResult>> SyncTeamOwnersAsync(OrganizationO365Settings settings, string teamId, string[] teamOwnerUserPrincipalNames)
        {
            var response = await SendPostRequestAsync<List<TeamOwnerActionResult>, object>(EnviromentHelper.SyncTeamOwners, new { settings, teamId, teamOwnerUserPrincipalNames });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<(string baseGroupId, List<TeamOwnerActionResult> ownerResults)> CreateTeamBaseGroupAsync(OrganizationO365Settings settings, string teamBaseName, DocumentsPolicy documentsPolicy, string[] teamOwnerUserPrincipalNames)
        {
            var response = await SendPostRequestAsync<(string baseGroupId, List<TeamOwnerActionResult> ownerResults), object>(EnviromentHelper.CreateTeamBaseGroup, new { settings, teamBaseName, documentsPolicy, teamOwnerUserPrincipalNames });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task HideGroupFromAddressListsAsync(OrganizationO365Settings settings, string groupId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.HideGroupFromAddressLists, new { settings, groupId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<TeamChannelSettings> CreateTeamAndChannelAsync(OrganizationO365Settings settings, string baseGroupId, string channelDisplayName)
        {
            var response = await SendPostRequestAsync<TeamChannelSettings, object>(EnviromentHelper.CreateTeamAndChannel, new { settings, baseGroupId, channelDisplayName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocument[]> GetTeamsChannelDocumentsAsync(OrganizationO365Settings settings, string driveId, string folderId)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument[], object>(EnviromentHelper.GetTeamsChannelDocuments, new { settings, driveId, folderId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocument[]> GetTeamsChannelDocumentsByGroupedDriveItemIdsAsync(OrganizationO365Settings settings, string driveId, DriveItemParentGroup[] groupedDriveItemIds)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument[], object>(EnviromentHelper.GetTeamsChannelDocumentsByGroupedDriveItemIds, new { settings, driveId, groupedDriveItemIds });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocument[]> GetTeamsChannelDocumentsTreeAsync(OrganizationO365Settings settings, string driveId, string rootFolderId)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument[], object>(EnviromentHelper.GetTeamsChannelDocumentsTree, new { settings, driveId, rootFolderId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePagedAsync(OrganizationO365Settings settings, string driveId, string folderId, DocumentsTablePagedFilter filter)
        {
            var response = await SendPostRequestAsync<TeamChannelDocumentsPaged, object>(EnviromentHelper.GetTeamsChannelDocumentsTablePaged, new { settings, driveId, folderId, filter });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocument> UploadTeamsChannelDocumentAsync(OrganizationO365Settings settings, string driveId, string folderId, string fileName, byte[] buffer, DriveItemConflictBehavior conflictBehavior)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument, object>(EnviromentHelper.UploadTeamsChannelDocument, new { settings, driveId, folderId, fileName, buffer, conflictBehavior });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<byte[]> DownloadTeamsChannelDocumentAsync(OrganizationO365Settings settings, string driveId, string fileId)
        {
            var response = await SendPostRequestAsync<byte[], object>(EnviromentHelper.DownloadTeamsChannelDocument, new { settings, driveId, fileId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task DeleteTeamsChannelDocumentAsync(OrganizationO365Settings settings, string driveId, string fileId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.DeleteTeamsChannelDocument, new { settings, driveId, fileId });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<TeamChannelDocument> RenameTeamsChannelDocumentAsync(OrganizationO365Settings settings, string parentFolderId, string driveId, string fileId, string newFileName)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument, object>(EnviromentHelper.RenameTeamsChannelDocument, new { settings, driveId, parentFolderId, fileId, newFileName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocument> CreateFolderAsync(OrganizationO365Settings settings, string driveId, string parentFolderId, string folderName)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument, object>(EnviromentHelper.TeamsCreateFolder, new { settings, driveId, parentFolderId, folderName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<TeamChannelDocument> GetFolderAsync(OrganizationO365Settings settings, string driveId, string parentFolderId, string folderName)
        {
            var response = await SendPostRequestAsync<TeamChannelDocument, object>(EnviromentHelper.TeamsGetFolder, new { settings, driveId, parentFolderId, folderName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
