using System;
using System.Collections.Generic;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using SiteList = TalleRex.Providers.Base.MicrosoftOnlineServices.SiteList;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The SharePoint Online calls of IMicrosoftOnlineServices that the enterprise server's SharePointOnlineController
    /// makes (GetSiteCollection by id and GetSiteOwnerTitle are that controller's own, the contract names neither): each
    /// posts its arguments under the provider method's parameter names and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public SharePointOnlineSiteCollection GetSiteCollection(int siteId, OrganizationO365Settings o365Settings) =>
            Post<SharePointOnlineSiteCollection>(EnviromentHelper.GetSharePointOnlineSiteCollection, new { siteId, o365Settings });

        public string GetSiteOwnerTitle(Uri siteUrl, OrganizationO365Settings o365Settings) =>
            Post<string>(EnviromentHelper.GetSiteOwnerTitle, new { siteUrl, o365Settings });

        public List<SiteList> GetSiteContexts(OrganizationO365Settings o365Settings, string siteUrl) =>
            Post<List<SiteList>>(EnviromentHelper.GetSiteContexts, new { o365Settings, siteUrl });

        public string GetSharePointListNameById(OrganizationO365Settings o365Settings, string siteUrl, Guid id) =>
            Post<string>(EnviromentHelper.GetSharePointListNameById, new { o365Settings, siteUrl, id });

        public ExternalLogResult<List<LibraryUserPermission>> GetListUserPermissions(OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount[] accounts, string listName) =>
            Post<ExternalLogResult<List<LibraryUserPermission>>>(EnviromentHelper.GetListUserPermissions, new { o365Settings, siteUrl, accounts, listName });

        public ExternalLogResult<List<LibraryUserPermission>> GetListUserPermissionsById(OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount[] accounts, Guid listId) =>
            Post<ExternalLogResult<List<LibraryUserPermission>>>(EnviromentHelper.GetListUserPermissionsById, new { o365Settings, siteUrl, accounts, listId });

        public ExternalLogResult<LibraryUserPermission> GetListOneUserPermissions(OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount account, Guid listId) =>
            Post<ExternalLogResult<LibraryUserPermission>>(EnviromentHelper.GetListOneUserPermissions, new { o365Settings, siteUrl, account, listId });

        public void AddListUserPermissionLevel(OrganizationO365Settings o365Settings, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition) =>
            Post(EnviromentHelper.AddListUserPermissionLevel, new { o365Settings, siteUrl, userPrincipalName, listId, roleDefinition });

        public void RemoveListUserPermissionLevel(OrganizationO365Settings o365Settings, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition) =>
            Post(EnviromentHelper.RemoveListUserPermissionLevel, new { o365Settings, siteUrl, userPrincipalName, listId, roleDefinition });

        public string AddOneDriveSharepointShortcut(OrganizationO365Settings o365Settings, string userPrincipalName, string shortcutName, string siteUrl, Guid listId) =>
            Post<string>(EnviromentHelper.AddOneDriveSharepointShortcut, new { o365Settings, userPrincipalName, shortcutName, siteUrl, listId });

        public void DeleteOneDriveSharepointShortcut(OrganizationO365Settings o365Settings, string userPrincipalName, string driveItemId) =>
            Post(EnviromentHelper.DeleteOneDriveSharepointShortcut, new { o365Settings, userPrincipalName, driveItemId });

        public void RenameOneDriveSharepointShortcut(OrganizationO365Settings o365Settings, string userPrincipalName, string driveItemId, string shortcutName) =>
            Post(EnviromentHelper.RenameOneDriveSharepointShortcut, new { o365Settings, userPrincipalName, driveItemId, shortcutName });

        public int GetSharePointOneDriveRetentionDays(OrganizationO365Settings o365Settings) =>
            Post<int>(EnviromentHelper.GetSharePointOneDriveRetentionDays, new { o365Settings });

        public void SetSharePointOneDriveRetentionDays(OrganizationO365Settings o365Settings, int retentionDays) =>
            Post(EnviromentHelper.SetSharePointOneDriveRetentionDays, new { o365Settings, retentionDays });
    }
}
