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
        public SharePointOnlineSiteCollection GetSiteCollection(int siteId, OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SharePointOnlineSiteCollection, object>(EnviromentHelper.GetSharePointOnlineSiteCollection, new { siteId, o365Settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string GetSiteOwnerTitle(Uri siteUrl, OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetSiteOwnerTitle, new { siteUrl, o365Settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public List<SiteList> GetSiteContexts(OrganizationO365Settings o365Settings, string siteUrl)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<SiteList>, object>(EnviromentHelper.GetSiteContexts, new { o365Settings, siteUrl }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string GetSharePointListNameById(OrganizationO365Settings o365Settings, string siteUrl, Guid id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetSharePointListNameById, new { o365Settings, siteUrl, id }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExternalLogResult<List<LibraryUserPermission>> GetListUserPermissions(OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount[] accounts, string listName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalLogResult<List<LibraryUserPermission>>, object>(EnviromentHelper.GetListUserPermissions, new { o365Settings, siteUrl, accounts, listName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExternalLogResult<List<LibraryUserPermission>> GetListUserPermissionsById(OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount[] accounts, Guid listId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalLogResult<List<LibraryUserPermission>>, object>(EnviromentHelper.GetListUserPermissionsById, new { o365Settings, siteUrl, accounts, listId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExternalLogResult<LibraryUserPermission> GetListOneUserPermissions(OrganizationO365Settings o365Settings, string siteUrl, ExchangeAccount account, Guid listId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalLogResult<LibraryUserPermission>, object>(EnviromentHelper.GetListOneUserPermissions, new { o365Settings, siteUrl, account, listId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void AddListUserPermissionLevel(OrganizationO365Settings o365Settings, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.AddListUserPermissionLevel, new { o365Settings, siteUrl, userPrincipalName, listId, roleDefinition }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveListUserPermissionLevel(OrganizationO365Settings o365Settings, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveListUserPermissionLevel, new { o365Settings, siteUrl, userPrincipalName, listId, roleDefinition }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public string AddOneDriveSharepointShortcut(OrganizationO365Settings o365Settings, string userPrincipalName, string shortcutName, string siteUrl, Guid listId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.AddOneDriveSharepointShortcut, new { o365Settings, userPrincipalName, shortcutName, siteUrl, listId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void DeleteOneDriveSharepointShortcut(OrganizationO365Settings o365Settings, string userPrincipalName, string driveItemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteOneDriveSharepointShortcut, new { o365Settings, userPrincipalName, driveItemId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RenameOneDriveSharepointShortcut(OrganizationO365Settings o365Settings, string userPrincipalName, string driveItemId, string shortcutName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RenameOneDriveSharepointShortcut, new { o365Settings, userPrincipalName, driveItemId, shortcutName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public int GetSharePointOneDriveRetentionDays(OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetSharePointOneDriveRetentionDays, new { o365Settings }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void SetSharePointOneDriveRetentionDays(OrganizationO365Settings o365Settings, int retentionDays)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetSharePointOneDriveRetentionDays, new { o365Settings, retentionDays }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }
    }
}
