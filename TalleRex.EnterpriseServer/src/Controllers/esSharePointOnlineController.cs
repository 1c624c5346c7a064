/*
 * Exposes SharePoint Online and OneDrive operations as HTTP POST endpoints. Each endpoint passes
 * its arguments to the injected ISharePointOnlineController and returns its result, with no logic
 * of its own. The class route is "[controller]/[action]", so each URL is built from the class and
 * method name. Renaming a method therefore changes its address, even where it calls a differently
 * named service method. Authorization comes only from attributes: [Authorize] on the class, then a
 * per-action permission and access level, with the organization item parameter tagged [OrgItemId].
 * The class holds no state beyond the one service reference.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.SharePointOnlineServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.SharePointOnline;
using TalleRex.EnterpriseServer.Code.SharePointOnline;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// [Authorize] covers every action here, and the per-action Access attributes add a permission
    /// check on top of it. No action opts out with AllowAnonymous.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSharePointOnlineController : ControllerBase
    {
        /// <summary>
        /// Set once by the constructor and never reassigned. Every action calls through it, so all
        /// validation, results and errors come from that service.
        /// </summary>
        private readonly ISharePointOnlineController _sharePointOnlineController;

        /// <summary>
        /// The service comes from dependency injection, and there is no null check. If the
        /// interface is not registered, the container fails when it tries to build this controller
        /// for a request.
        /// </summary>
        public esSharePointOnlineController(ISharePointOnlineController sharePointOnlineController)
        {
            _sharePointOnlineController = sharePointOnlineController;
        }

        /// <summary>
        /// Every Read action in this class, and the retention getter, carries [AiExposed]; none of
        /// the Add or Modify actions do. Keep that split in mind when adding an action.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public bool CheckAccessToDefaultSite([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.CheckAccessToDefaultSite(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged([PackageId(false)] int packageId, [OrgItemId] int organizationId, DataQueryOptions dataQueryOptions)
        {
            // The action name differs from the service method, so the URL stays
            // .../GetSharePointOnlineSiteCollectionsPaged. A fixed true is passed as the third
            // argument, and callers have no way to change it.
            return _sharePointOnlineController.GetSiteCollectionsPaged(packageId, organizationId, true, dataQueryOptions);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public SharePointOnlineSiteCollection GetSharePointOnlineSiteCollection([OrgItemId] int itemId, int siteId)
        {
            return _sharePointOnlineController.GetSiteCollection(itemId, siteId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public string GetSiteOwnerTitle([OrgItemId] int itemId, Uri siteUrl)
        {
            return _sharePointOnlineController.GetSiteOwnerTitle(itemId, siteUrl);
        }

        /// <summary>
        /// Creation requires Add access rather than Modify. The int from the service is returned to
        /// the caller unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Add)]
        public int AddSharePointOnlineSiteCollection([OrgItemId] int itemId, SharePointOnlineSiteCollection siteProps)
        {
            return _sharePointOnlineController.AddSiteCollection(itemId, siteProps);
        }

        /// <summary>
        /// Removal is gated by Modify, not by a separate delete level, so any role with
        /// Office365Server Modify can call it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Modify)]
        public int RemoveSharePointOnlineSiteCollection([OrgItemId] int itemId, SharePointOnlineSiteCollection siteProps)
        {
            return _sharePointOnlineController.RemoveSiteCollection(itemId, siteProps);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public SpoUser[] GetCompanyAdministrators([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.GetCompanyAdministrators(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public int[] GetSharePointOnlineSupportedLanguages([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.GetSupportedLanguages(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections([OrgItemId] int itemId, bool withDetails)
        {
            return _sharePointOnlineController.GetAllSharePointOnlineSiteCollections(itemId, withDetails);
        }

        /// <summary>
        /// From here on, the document-library and storage actions check
        /// PeerPerm.OneDriveForBusiness instead of Office365Server. A role needs that permission to
        /// reach them, even though they sit in the same controller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OneDriveForBusiness, RoleAccessType.Read)]
        [AiExposed]
        public List<SiteListOfSite> GetAllDocumentsLibraries([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.GetAllDocumentsLibraries(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.OneDriveForBusiness, RoleAccessType.Read)]
        [AiExposed]
        public List<SiteListOfSite> GetSiteDocumentsLibraries([OrgItemId] int itemId, string siteUrl, string siteTitle)
        {
            return _sharePointOnlineController.GetSiteDocumentsLibraries(itemId, siteUrl, siteTitle);
        }

        /// <summary>
        /// The route uses the method name exactly as declared, SetSharePpointOnlineStorageSettings,
        /// so clients must call that path. applyToSiteCollections goes to SetStorageSettings
        /// unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.OneDriveForBusiness, RoleAccessType.Modify)]
        public int SetSharePpointOnlineStorageSettings([OrgItemId] int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
        {
            return _sharePointOnlineController.SetStorageSettings(itemId, maxStorage, warningStorage, applyToSiteCollections);
        }

        [HttpPost]
        [Access(PeerPerm.OneDriveForBusiness, RoleAccessType.Read)]
        [AiExposed]
        public SharePointOnlineSiteDiskSpacesResultObject GetSharePointOnlineSitesDiskSpace([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.GetSharePointSitesDiskSpace(itemId);
        }

        /// <summary>
        /// Unlike the surrounding storage actions, per-site quota updates check Office365Server
        /// Modify. This means the tenant-wide storage setting and this action can be granted to
        /// different roles.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Modify)]
        public void UpdateQuotas([OrgItemId] int itemId, int siteCollectionId, int maxStorage, int warningStorage)
        {
            // As a void action, it sends an empty success response once the service returns. Any
            // exception from the service surfaces through the ASP.NET Core pipeline instead.
            _sharePointOnlineController.UpdateQuota(itemId, siteCollectionId, maxStorage, warningStorage);
        }

        [HttpPost]
        [Access(PeerPerm.OneDriveForBusiness, RoleAccessType.Read)]
        [AiExposed]
        public double GetAvailableUsage([OrgItemId] int itemId)
        {
            // The double from the service is returned as is, with no rounding or unit conversion
            // here.
            return _sharePointOnlineController.GetAvailableUsage(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.OneDriveForBusiness, RoleAccessType.Read)]
        [AiExposed]
        public double GetTenantStorageQuota([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.GetTenantStorageQuota(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public List<SiteList> GetSiteContexts([OrgItemId] int itemId, string siteUrl)
        {
            return _sharePointOnlineController.GetSiteContexts(itemId, siteUrl);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public string GetSiteListName([OrgItemId] int itemId, string siteUrl, Guid id)
        {
            // The list is identified by Guid here, and the service resolves it against siteUrl.
            return _sharePointOnlineController.GetSiteListName(itemId, siteUrl, id);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public List<LibraryUserPermission> GetListUserPermissions([OrgItemId] int itemId, string siteUrl, string listName)
        {
            return _sharePointOnlineController.GetListUserPermissions(itemId, siteUrl, listName);
        }

        /// <summary>
        /// Takes the list Guid where GetListUserPermissions takes a list name. The two call
        /// separate service methods.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public List<LibraryUserPermission> GetListUserPermissionsRecursive([OrgItemId] int itemId, string siteUrl, Guid id)
        {
            return _sharePointOnlineController.GetListUserPermissionsRecursive(itemId, siteUrl, id);
        }

        /// <summary>
        /// The parameter is named orgItemId here rather than itemId. Model binding matches by name,
        /// so clients must send it under that name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public ExchangeAccount[] GetO365AccountsForPermissions([OrgItemId] int orgItemId)
        {
            return _sharePointOnlineController.GetO365AccountsForPermissions(orgItemId);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public List<LibraryUserPermission> GetGroupMembersWithOverrides([OrgItemId] int orgItemId, string siteUrl, Guid listId, string groupDisplayName, List<RoleDefinition> permissionLevels)
        {
            // permissionLevels and groupDisplayName go to the service unchanged, with no filtering
            // in this action.
            return _sharePointOnlineController.GetGroupMembersWithOverrides(orgItemId, siteUrl, listId, groupDisplayName, permissionLevels);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public LibraryUserPermission GetListOneUserPermissions([OrgItemId] int itemId, string userPrincipalName, string siteUrl, Guid listId)
        {
            return _sharePointOnlineController.GetListOneUserPermissions(itemId, userPrincipalName, siteUrl, listId);
        }

        /// <summary>
        /// Adding and removing a permission level both require Modify. They take the same five
        /// arguments in the same order and differ only in the service method called.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Modify)]
        public void AddListUserPermissionLevel([OrgItemId] int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
           _sharePointOnlineController.AddListUserPermissionLevel(itemId, siteUrl, userPrincipalName, listId, roleDefinition);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Modify)]
        public void RemoveListUserPermissionLevel([OrgItemId] int itemId, string siteUrl, string userPrincipalName, Guid listId, RoleDefinition roleDefinition)
        {
            _sharePointOnlineController.RemoveListUserPermissionLevel(itemId, siteUrl, userPrincipalName, listId, roleDefinition);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public string GetOneDriveShortcutName([OrgItemId] int orgItemId, string siteUrl, Guid listId)
        {
            return _sharePointOnlineController.GetOneDriveShortcutName(orgItemId, siteUrl, listId);
        }

        /// <summary>
        /// Both listId and listName are sent, and the service receives both along with the new
        /// name.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Modify)]
        public void SetOneDriveShortcut([OrgItemId] int orgItemId, string siteUrl, Guid listId, string listName, string name)
        {
            _sharePointOnlineController.SetOneDriveShortcut(orgItemId, siteUrl, listId, listName, name);
        }

        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Read)]
        [AiExposed]
        public ICollection<SharepointOnlineOneDriveShortcut> GetOneDriveShoutcuts([OrgItemId] int orgItemId)
        {
            return _sharePointOnlineController.GetOneDriveShoutcuts(orgItemId);
        }

        /// <summary>
        /// parentShourtcutName is the only nullable parameter in this class, and a null value
        /// reaches the service unchanged. userPrincipalNames carries all the affected names in one
        /// array.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.Office365Server, RoleAccessType.Modify)]
        public void SetOneDriveShoutcutsOverride([OrgItemId] int orgItemId, string siteUrl, Guid listId, string listName, string? parentShourtcutName, string[] userPrincipalNames, bool overriden, string shourtcutName)
        {
            _sharePointOnlineController.SetOneDriveShoutcutsOverride(orgItemId, siteUrl, listId, listName, parentShourtcutName, userPrincipalNames, overriden, shourtcutName);
        }

        /// <summary>
        /// This getter is not gated by a PeerPerm check; it uses
        /// [UnrestrictedAccessSecuredByOrgItemId]. The setter below requires
        /// SharePointOnlineOtherSettings Modify. Changing either attribute changes who can read or
        /// write the retention value, independently of the other.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccessSecuredByOrgItemId]
        [AiExposed]
        public int GetSharePointOneDriveRetentionDays([OrgItemId] int itemId)
        {
            return _sharePointOnlineController.GetSharePointOneDriveRetentionDays(itemId);
        }

        /// <summary>
        /// retentionDays is forwarded without range checking here, so any bounds must come from the
        /// service.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointOnlineOtherSettings, RoleAccessType.Modify)]
        public void SetSharePointOneDriveRetentionDays([OrgItemId] int itemId, int retentionDays)
        {
            _sharePointOnlineController.SetSharePointOneDriveRetentionDays(itemId, retentionDays);
        }
    }
}
