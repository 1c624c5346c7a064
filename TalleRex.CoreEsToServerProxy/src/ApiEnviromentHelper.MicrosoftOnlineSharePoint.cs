using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.SharePointOnline.cs.
    public partial class ApiEnviromentHelper {
        public Uri GetSharePointOnlineSiteCollection => new Uri(_baseUri, "MicrosoftOnlineServices/GetSiteCollection");
        public Uri GetSiteOwnerTitle => new Uri(_baseUri, "MicrosoftOnlineServices/GetSiteOwnerTitle");
        public Uri GetSiteContexts => new Uri(_baseUri, "MicrosoftOnlineServices/GetSiteContexts");
        public Uri GetSharePointListNameById => new Uri(_baseUri, "MicrosoftOnlineServices/GetSharePointListNameById");
        public Uri GetListUserPermissions => new Uri(_baseUri, "MicrosoftOnlineServices/GetListUserPermissions");
        public Uri GetListUserPermissionsById => new Uri(_baseUri, "MicrosoftOnlineServices/GetListUserPermissionsById");
        public Uri GetListOneUserPermissions => new Uri(_baseUri, "MicrosoftOnlineServices/GetListOneUserPermissions");
        public Uri AddListUserPermissionLevel => new Uri(_baseUri, "MicrosoftOnlineServices/AddListUserPermissionLevel");
        public Uri RemoveListUserPermissionLevel => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveListUserPermissionLevel");
        public Uri AddOneDriveSharepointShortcut => new Uri(_baseUri, "MicrosoftOnlineServices/AddOneDriveSharepointShortcut");
        public Uri DeleteOneDriveSharepointShortcut => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteOneDriveSharepointShortcut");
        public Uri RenameOneDriveSharepointShortcut => new Uri(_baseUri, "MicrosoftOnlineServices/RenameOneDriveSharepointShortcut");
        public Uri GetSharePointOneDriveRetentionDays => new Uri(_baseUri, "MicrosoftOnlineServices/GetSharePointOneDriveRetentionDays");
        public Uri SetSharePointOneDriveRetentionDays => new Uri(_baseUri, "MicrosoftOnlineServices/SetSharePointOneDriveRetentionDays");
    }
}
