using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the Teams channel documents calls (Proxy/MicrosoftOnlineServices.TeamsDocuments.cs).
    public partial class ApiEnviromentHelper {
        public Uri AttachTeam => new Uri(_baseUri, "MicrosoftOnlineServices/AttachTeam");
        public Uri SyncTeamOwners => new Uri(_baseUri, "MicrosoftOnlineServices/SyncTeamOwners");
        public Uri CreateTeamBaseGroup => new Uri(_baseUri, "MicrosoftOnlineServices/CreateTeamBaseGroup");
        public Uri HideGroupFromAddressLists => new Uri(_baseUri, "MicrosoftOnlineServices/HideGroupFromAddressLists");
        public Uri CreateTeamAndChannel => new Uri(_baseUri, "MicrosoftOnlineServices/CreateTeamAndChannel");
        public Uri GetTeamsChannelDocuments => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsChannelDocuments");
        public Uri GetTeamsChannelDocumentsByGroupedDriveItemIds => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsChannelDocumentsByGroupedDriveItemIds");
        public Uri GetTeamsChannelDocumentsTree => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsChannelDocumentsTree");
        public Uri GetTeamsChannelDocumentsTablePaged => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsChannelDocumentsTablePaged");
        public Uri UploadTeamsChannelDocument => new Uri(_baseUri, "MicrosoftOnlineServices/UploadTeamsChannelDocument");
        public Uri DownloadTeamsChannelDocument => new Uri(_baseUri, "MicrosoftOnlineServices/DownloadTeamsChannelDocument");
        public Uri DeleteTeamsChannelDocument => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteTeamsChannelDocument");
        public Uri RenameTeamsChannelDocument => new Uri(_baseUri, "MicrosoftOnlineServices/RenameTeamsChannelDocument");
        public Uri TeamsCreateFolder => new Uri(_baseUri, "MicrosoftOnlineServices/CreateFolder");
        public Uri TeamsGetFolder => new Uri(_baseUri, "MicrosoftOnlineServices/GetFolder");
    }
}
