/*
 * Exposes cloud-folder, personal-folder, drive-map, statistics, migration and WebDAV file
 * operations as HTTP actions, each backed by the one ICynedexCloudFoldersController held in a
 * readonly field. A request must satisfy the class-level Authorize and the action's Access
 * attribute. Its bound arguments then go to the matching controller method, sometimes with a flag
 * or string pinned to a constant. Actions keyed by a login string call CallerCanAccessLogin first
 * and skip the lookup when it fails. The file actions at the end pass a lambda to
 * ExecuteStorageSpaceQueryForUser, which gives the lambda a proxy, a file server and a UNC path to
 * work on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Thin HTTP layer over ICynedexCloudFoldersController. Every action is a POST routed as
    /// controller/action and requires an authenticated caller. Each action is also gated by its
    /// PeerRolesSecurity.Access permission and access type. Folder rules and data access sit behind
    /// the injected controller. The actions here only pin fixed arguments or wrap a per-login
    /// storage-space query.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esCynedexCloudFoldersController : ControllerBase
    {
        /// <summary>
        /// This is the only state the class holds. It is assigned once in the constructor and read
        /// by every action, so every action shares whatever this one instance does.
        /// </summary>
        private readonly ICynedexCloudFoldersController _enterpriseStorageController;


        /// <summary>
        /// ASP.NET Core builds the controller through dependency injection, so the interface must
        /// be registered in the container for any action here to run.
        /// </summary>
        public esCynedexCloudFoldersController(ICynedexCloudFoldersController enterpriseStorageController)
        {
            // The argument is stored as given. Nothing is checked or wrapped here.
            _enterpriseStorageController = enterpriseStorageController;
        }

        /// <summary>
        /// Hands the bound token object to AddWebDavAccessToken and returns its int unchanged. This
        /// action assigns no token fields itself.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public int AddWebDavAccessToken(TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken webDavAccessToken)
        {

            return _enterpriseStorageController.AddWebDavAccessToken(webDavAccessToken);

        }

        /// <summary>
        /// Takes no input. Which tokens count as expired is decided entirely by
        /// DeleteExpiredWebDavAccessTokens, and the void return gives the client no count of
        /// removed tokens.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public void DeleteExpiredWebDavAccessTokens()
        {

            _enterpriseStorageController.DeleteExpiredWebDavAccessTokens();

        }

        /// <summary>
        /// Looks a token up by its integer id. The sibling action below looks one up by its Guid
        /// value. Whatever either lookup returns for an unknown key, null included, is passed back
        /// as is.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken GetWebDavAccessTokenById(int id)
        {
            
            return _enterpriseStorageController.GetWebDavAccessTokenById(id);

        }

        /// <summary>
        /// The Guid arrives through model binding and is forwarded without any format check here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken GetWebDavAccessTokenByAccessToken(Guid accessToken)
        {

            return _enterpriseStorageController.GetWebDavAccessTokenByAccessToken(accessToken);

        }


        /// <summary>
        /// Unlike the folder actions around it, this one is gated by the FileServers permission,
        /// and serviceId carries no parameter marker.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed("Enterprise storage (CloudFolders) — Returns whether file services are installed on the specified service.")]
        public bool CheckFileServicesInstallation(int serviceId)
        {
            return _enterpriseStorageController.CheckFileServicesInstallation(serviceId);
        }

        /// <summary>
        /// Uses the two-argument GetFolder overload, so the flags that the V2 action exposes are
        /// left to that overload's own choice.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile GetEnterpriseFolder([OrgItemId] int itemId, string folderName)
        {
            // This is the shortest GetFolder call. The V2 and WithExtraData actions below reach
            // the same name with more flags.
            return _enterpriseStorageController.GetFolder(itemId, folderName);
        }

        /// <summary>
        /// Passes the three load flags straight through. The sixth argument is pinned to false, so
        /// no client can turn it on through this action.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile GetEnterpriseFolderV2([OrgItemId] int itemId, string folderName, bool loadMappedDriveInfo, bool loadUsages, bool loadRules)
        {
            return _enterpriseStorageController.GetFolder(itemId, folderName, loadMappedDriveInfo, loadUsages, loadRules, false);
        }

        /// <summary>
        /// Fetches statistics for one named folder through GetFolderStats. No folder object is
        /// loaded first.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public FolderStats GetEnterpriseFolderStats([OrgItemId] int itemId, string folderName)
        {
            return _enterpriseStorageController.GetFolderStats(itemId, folderName);
        }

        /// <summary>
        /// loadDriveMapInfo lands in the same position as loadMappedDriveInfo in the V2 action,
        /// though the two parameters are named differently.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile GetEnterpriseFolderWithExtraData([OrgItemId] int itemId, string folderName, bool loadDriveMapInfo)
        {
            // The fourth argument is pinned to true, which is the usage position in the five-flag
            // call above. Only drive-map loading is left to the caller.
            return _enterpriseStorageController.GetFolder(itemId, folderName, loadDriveMapInfo, true);
        }

        /// <summary>
        /// Needs Write access, where the edit actions need Update. All six values, quota and
        /// quotaType among them, are forwarded without range checks here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Write)]
        public ResultObject CreateEnterpriseFolder([OrgItemId] int itemId, string folderName, int quota, QuotaType quotaType, bool addDefaultGroup, string driveLetter)
        {
            return _enterpriseStorageController.CreateFolder(itemId, folderName, quota, quotaType, addDefaultGroup, driveLetter);
        }

        /// <summary>
        /// Needs the Delete access type. Whatever happens to the folder's contents is decided by
        /// DeleteFolder.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Delete)]
        public ResultObject DeleteEnterpriseFolder([OrgItemId] int itemId, string folderName)
        {
            return _enterpriseStorageController.DeleteFolder(itemId, folderName);
        }

        /// <summary>
        /// Returns an EsPermissionsWithHash. That is the same type the two
        /// SetEnterpriseFolderPermissionSettings actions accept, so a client can read permissions
        /// here, edit them and send them back.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash GetEnterpriseFolderPermissions([OrgItemId] int itemId, string folderName)
        {
            return _enterpriseStorageController.GetFolderPermissions(itemId, folderName);
        }

        /// <summary>
        /// Same input as GetEnterpriseFolderPermissions but calls GetFolderPermissionsWithMembers,
        /// which returns the same result type.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash GetEnterpriseFolderPermissionsWithMembers([OrgItemId] int itemId, string folderName)
        {
            return _enterpriseStorageController.GetFolderPermissionsWithMembers(itemId, folderName);
        }

        /// <summary>
        /// Applies to several folders at once. selectedFolders is an array of names and accountName
        /// is the single account they are all checked against.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public ResultObject RemoveSharedFoldersAccess([OrgItemId] int itemId, string[] selectedFolders, string accountName)
        {
            return _enterpriseStorageController.RemoveSharedFoldersAccess(itemId, selectedFolders, accountName);
        }

        /// <summary>
        /// Works on the whole organization identified by itemId. The two actions below narrow this
        /// to one named folder.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void FixFoldersPermissions([OrgItemId] int itemId)
        {
            _enterpriseStorageController.FixFoldersPermissions(itemId);
        }

        /// <summary>
        /// Runs the fix for one folder during the request. A failure can only reach the client as
        /// an exception.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void FixFolderPermissions([OrgItemId] int itemId, string folderName)
        {
            _enterpriseStorageController.FixFolderPermissions(itemId, folderName);
        }

        /// <summary>
        /// Same arguments as FixFolderPermissions but calls the Background variant. Being void, it
        /// hands the client no result to track.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void FixFolderPermissionsBackground([OrgItemId] int itemId, string folderName)
        {
            _enterpriseStorageController.FixFolderPermissionsBackground(itemId, folderName);
        }

        /// <summary>
        /// The filter and sort column names go through as raw strings. Their allowed values and how
        /// they are matched are set by SearchESAccounts.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<ExchangeAccount> SearchESAccounts([OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            return _enterpriseStorageController.SearchESAccounts(itemId, filterColumn, filterValue, sortColumn);
        }

        /// <summary>
        /// Same four arguments as SearchESAccounts. Only the delegate it calls differs.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<ExchangeAccount> SearchESAccountsWithPermissions([OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn)
        {
            return _enterpriseStorageController.SearchESAccountsWithPermissions(itemId, filterColumn, filterValue, sortColumn);
        }

        /// <summary>
        /// startRow and maximumRows are forwarded without any range check, so negative or zero
        /// values reach GetEnterpriseFoldersPaged exactly as sent.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFilesPaged GetEnterpriseFoldersPaged([OrgItemId] int itemId, bool loadUsagesData, bool loadMappedDrives, int personalFolderAccountId, string filterValue, string sortColumn, int startRow, int maximumRows, bool getWebDavRules = false)
        {
            // The argument before getWebDavRules is pinned to false, so this endpoint never lets a
            // client switch it on. getWebDavRules is optional and is false when the request omits
            // it.
            return _enterpriseStorageController.GetEnterpriseFoldersPaged(itemId, loadUsagesData, loadMappedDrives, personalFolderAccountId, filterValue, sortColumn, startRow, maximumRows, false, getWebDavRules);
        }

        /// <summary>
        /// When getWebDavRules is left out of the request it binds to its default of false.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<SystemFile> GetEnterpriseSharedFoldersFast([OrgItemId] int itemId, bool getWebDavRules = false)
        {
            // itemId and the flag are forwarded unchanged. The list is returned as the delegate
            // built it.
            return _enterpriseStorageController.GetEnterpriseSharedFoldersFast(itemId, getWebDavRules);
        }

        /// <summary>
        /// login has no parameter marker. The CallerCanAccessLogin call in the body is therefore
        /// the per-login check this action makes.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<SystemFile> GetUserFolders(string login, bool onlyMappedDriveFolders)
        {
            // A caller who may not see this login gets an empty list, and no folder lookup runs.
            // To the client that looks the same as a user who has no folders.
            if (!_enterpriseStorageController.CallerCanAccessLogin(login))
                return new List<SystemFile>();

            // The third argument is always false through this action.
            return _enterpriseStorageController.GetUserFolders(login, onlyMappedDriveFolders, false);
        }

        /// <summary>
        /// Not marked AiExposed, unlike GetUserFolders, and it takes no mapped-drive filter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public bool HasAnyFolderAssigned(string login)
        {
            // The order of the && matters. The folder lookup only runs after the access check
            // passes, and a denied caller simply reads false.
            return _enterpriseStorageController.CallerCanAccessLogin(login)
                && _enterpriseStorageController.HasAnyFolderAssigned(login);
        }

        /// <summary>
        /// mappedDrivesUrls is forwarded as an array of strings without inspection. What
        /// throwOnError changes is decided by GetUserFoldersWithErrors.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.StorageSpaces.UserFoldersOutcome GetUserFoldersWithErrors(string login, bool onlyMappedDriveFolders, string[] mappedDrivesUrls, bool throwOnError)
        {
            // Unlike GetUserFolders, a denied caller gets null here rather than an empty result,
            // so clients must handle null.
            if (!_enterpriseStorageController.CallerCanAccessLogin(login))
                return null;

            // The fourth argument is always false. throwOnError is passed through as the client
            // sent it.
            return _enterpriseStorageController.GetUserFoldersWithErrors(login, onlyMappedDriveFolders, mappedDrivesUrls, false, throwOnError);
        }

        /// <summary>
        /// Returns the SystemFile that RenameFolder produces. oldName and newName are forwarded as
        /// sent.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public SystemFile RenameEnterpriseFolder([OrgItemId] int itemId, string oldName, string newName)
        {
            return _enterpriseStorageController.RenameFolder(itemId, oldName, newName);
        }

        /// <summary>
        /// This is the only action in this class with two Access attributes. One names CloudFolders
        /// and the other names ActiveDirectories, both at Read.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexActiveDirectories, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public bool CheckUsersDomainExists([OrgItemId] int itemId)
        {
            // The bool comes straight from CheckUsersDomainExists for the organization item.
            return _enterpriseStorageController.CheckUsersDomainExists(itemId);
        }

        /// <summary>
        /// Settings travel as a single opaque string. This action returns it exactly as stored, and
        /// UpdateWebDavPortalUserSettings takes the same form.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public string GetWebDavPortalUserSettingsByAccountId([ExchangeAccountId] int accountId)
        {
            return _enterpriseStorageController.GetWebDavPortalUserSettingsByAccountId(accountId);
        }

        /// <summary>
        /// The action name differs from the delegate it calls, which is UpdateUserSettings. The
        /// settings string is passed without parsing.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public void UpdateWebDavPortalUserSettings([ExchangeAccountId] int accountId, string settings)
        {
             _enterpriseStorageController.UpdateUserSettings(accountId, settings);
        }

        /// <summary>
        /// searchPaths and searchText are forwarded unchanged, along with the recursive flag. The
        /// result array is returned directly.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile[] SearchFiles([OrgItemId] int itemId, string[] searchPaths, string searchText, string userPrincipalName, bool recursive)
        {
            return _enterpriseStorageController.SearchFiles(itemId, searchPaths, searchText, userPrincipalName, recursive);
        }

        /// <summary>
        /// login and path are handed to GetFolderChildItems as they arrive. No CallerCanAccessLogin
        /// call is made in this action.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile[] GetFolderChildItems(string login, string path)
        {
            return _enterpriseStorageController.GetFolderChildItems(login, path);
        }

        /// <summary>
        /// This is the only action here that narrows its permission with AccountTypes, set to the
        /// service-level context.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update, AccountTypes = TalleRex.Base.Access.PeerPermContext.Servicelevel)]
        public void SetEsFolderShareSettings([OrgItemId] int itemId, string folderName, bool abeIsEnabled, bool edaIsEnabled)
        {
            // The two share flags are forwarded unchanged. Both are required parameters, so a
            // client sets both on every call.
            _enterpriseStorageController.SetEsFolderShareSettings(itemId, folderName, abeIsEnabled, edaIsEnabled);
        }

        /// <summary>
        /// isSystemLevelMode is chosen by the caller and passed through along with the category and
        /// group strings.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.ResourcesChart.CloudFoldersResourcesDataChart GetResourcesData([OrgItemId] int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode)
        {
            return _enterpriseStorageController.GetResourcesData(itemId, resourceCategory, resourceGroup, isSystemLevelMode);
        }

        #region Personal folder

        /// <summary>
        /// Requires the PersonalFolders permission at Update. sourceFolderName and
        /// personalFolderName are passed so the delegate can tie an existing folder to accountId.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public ResultObject SetFolderAsPersonal([OrgItemId] int itemId, int accountId, string sourceFolderName, string personalFolderName)
        {
            return _enterpriseStorageController.SetFolderAsPersonal(itemId, accountId, sourceFolderName, personalFolderName);
        }

        /// <summary>
        /// Takes no addDefaultGroup value either, so a personal folder is created with five client
        /// values, against six for an enterprise folder.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Write)]
        public ResultObject CreatePersonalFolder([OrgItemId] int itemId, int accountId, string folderName, int quota, QuotaType quotaType)
        {
            // The trailing string argument is fixed. Unlike CreateEnterpriseFolder, this endpoint
            // takes no value for that position from the client.
            return _enterpriseStorageController.CreatePersonalFolder(itemId, accountId, folderName, quota, quotaType, "");
        }

        /// <summary>
        /// Both accountId and folderName are forwarded. Which of the two decides the target is left
        /// to DeletePersonalFolder.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Delete)]
        public ResultObject DeletePersonalFolder([OrgItemId] int itemId, int accountId, string folderName)
        {
            return _enterpriseStorageController.DeletePersonalFolder(itemId, accountId, folderName);
        }

        /// <summary>
        /// Keyed only by folderId, which carries no parameter marker, unlike the itemId-based
        /// actions around it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void DetachFolder(int folderId)
        {
            _enterpriseStorageController.DetachFolder(folderId);
        }

        /// <summary>
        /// loadUsage is forwarded as a flag. The folder is found from itemId and accountId, not
        /// from a name.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile GetPersonalFolder([OrgItemId] int itemId, int accountId, bool loadUsage)
        {
            return _enterpriseStorageController.GetPersonalFolder(itemId, accountId, loadUsage);
        }

        /// <summary>
        /// Stats are looked up by account, not by folder name as in GetEnterpriseFolderStats.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public FolderStats GetPersonalFolderStats([OrgItemId] int itemId, int accountId)
        {
            return _enterpriseStorageController.GetPersonalFolderStats(itemId, accountId);
        }

        /// <summary>
        /// Paging arguments are forwarded without range checks, as in GetEnterpriseFoldersPaged.
        /// loadUsage is the only extra flag.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFilesPaged GetPersonalFoldersPaged([OrgItemId] int itemId, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            return _enterpriseStorageController.GetPersonalFoldersPaged(itemId, filterValue, sortColumn, startRow, maximumRows, loadUsage);
        }

        /// <summary>
        /// newAccountId is a string while accountId is an int. Both are forwarded as sent, along
        /// with the whole folder object and driveLetter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public ResultObject ReassignPersonalFolderPermissions([OrgItemId] int itemId, string driveLetter, SystemFile folder, int accountId, string newAccountId)
        {
            return _enterpriseStorageController.ReassignPersonalFolderPermissions(itemId, driveLetter, folder, accountId, newAccountId);
        }

        #endregion

        #region Shared folder

        /// <summary>
        /// Sits in the Shared folder region but is gated by the PersonalFolders permission. Like
        /// DetachFolder, it takes only a folderId.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexPersonalFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void MakeFolderShared(int folderId)
        {
            _enterpriseStorageController.MakeFolderShared(folderId);
        }

        #endregion

        #region Enterprise folder

        /// <summary>
        /// The whole SystemFile is forwarded to SetESGeneralSettings, along with the browsing flag,
        /// the quota pair and the drive letter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void SetEnterpriseFolderGeneralSettings([OrgItemId] int itemId, SystemFile folder, bool directoyBrowsingEnabled, int quota, QuotaType quotaType, string driveLetter)
        {
            _enterpriseStorageController.SetESGeneralSettings(itemId, folder, directoyBrowsingEnabled, quota, quotaType, driveLetter);
        }

        /// <summary>
        /// Void counterpart of SetEnterpriseFolderPermissionSettings. It reports no ResultObject,
        /// so the client gets no outcome beyond an exception.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void SetEnterpriseFolderPermissionSettingsBackground([OrgItemId] int itemId, string folderName, TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash folderPermissions)
        {
            _enterpriseStorageController.SetESFolderPermissionSettingsBackground(itemId, folderName, folderPermissions);
        }

        /// <summary>
        /// Returns the ResultObject from SetESFolderPermissionSettings. This is the variant to use
        /// when the caller needs the outcome.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public ResultObject SetEnterpriseFolderPermissionSettings([OrgItemId] int itemId, string folderName, TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash folderPermissions)
        {
            return _enterpriseStorageController.SetESFolderPermissionSettings(itemId, folderName, folderPermissions);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.Providers.Base.HostedSolution.OrganizationUser[] GetFolderOwaAccounts([OrgItemId] int itemId, SystemFile folder)
        {
            // Only the folder's Name is forwarded. A request with no folder throws
            // NullReferenceException before anything is delegated.
            return _enterpriseStorageController.GetFolderOwaAccounts(itemId, folder.Name);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void SetFolderOwaAccounts([OrgItemId] int itemId, SystemFile folder, TalleRex.Providers.Base.HostedSolution.OrganizationUser[] users)
        {
            // Only folder.Name is used, the same as in GetFolderOwaAccounts. A null folder throws
            // here before the users are applied.
            _enterpriseStorageController.SetFolderOwaAccounts(itemId, folder.Name, users);
        }

        /// <summary>
        /// accountIds is forwarded as a list. An empty list reaches the delegate as is.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<string> GetUserEnterpriseFolderWithOwaEditPermission([OrgItemId] int itemId, List<int> accountIds)
        {
            return _enterpriseStorageController.GetUserEnterpriseFolderWithOwaEditPermission(itemId, accountIds);
        }
        #endregion

        #region Statistics

        /// <summary>
        /// Per-item statistics. The two actions below vary only the key or the delegate: the same
        /// itemId through GetStatisticsByOrganization, or a package id.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetStatistics([OrgItemId] int itemId)
        {
            return _enterpriseStorageController.GetStatistics(itemId);
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetStatisticsByOrganization([OrgItemId] int itemId)
        {
            return _enterpriseStorageController.GetStatisticsByOrganization(itemId);
        }

        /// <summary>
        /// The package id carries the PackageId marker rather than OrgItemId, the only statistics
        /// action to do so.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetStatisticsByPackage([PackageId()] int packageId)
        {
            return _enterpriseStorageController.GetStatisticsByPackage(packageId);
        }

        #endregion

        #region DriveMaps

        /// <summary>
        /// driveLetter, labelAs and folderName are forwarded unchanged. Drive-letter conflicts are
        /// left to CreateMappedDrive.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexDriveMaps, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public ResultObject CreateMappedDrive([OrgItemId] int itemId, string driveLetter, string labelAs, string folderName)
        {
            return _enterpriseStorageController.CreateMappedDrive(itemId, driveLetter, labelAs, folderName);
        }

        /// <summary>
        /// The mapping is identified by folderName, not by drive letter.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexDriveMaps, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Delete)]
        public ResultObject DeleteMappedDrive([OrgItemId] int itemId, string folderName)
        {
            return _enterpriseStorageController.DeleteMappedDrive(itemId, folderName);
        }

        /// <summary>
        /// Paging and filtering arguments pass straight through, as in the other paged actions.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexDriveMaps, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public MappedDrivesPaged GetDriveMapsPaged([OrgItemId] int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _enterpriseStorageController.GetDriveMapsPaged(itemId, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Same signature as GetDriveMapsPaged but calls the abandoned-drive query.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexDriveMaps, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public MappedDrivesPaged GetEnterpriseAbandonedDriveMapsPaged([OrgItemId] int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _enterpriseStorageController.GetEnterpriseAbandonedDriveMapsPaged(itemId, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Takes folder paths, not names, and calls DeleteAbandonedDrives, whose name differs from
        /// the action's.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexDriveMaps, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Delete)]
        public ResultObject DeleteEnterpriseAbandonedDriveMaps([OrgItemId] int itemId, string[] foldersPath)
        {
            return _enterpriseStorageController.DeleteAbandonedDrives(itemId, foldersPath);
        }

        /// <summary>
        /// Returns the letter array exactly as GetUsedDriveLetters gives it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexDriveMaps, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public string[] GetUsedDriveLetters([OrgItemId] int itemId)
        {
            return _enterpriseStorageController.GetUsedDriveLetters(itemId);
        }

        #endregion

        /// <summary>
        /// Takes only the organization item. The result is an array rather than a paged set.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public SystemFile[] GetNotMappedEnterpriseFolders([OrgItemId] int itemId)
        {
            return _enterpriseStorageController.GetNotMappedEnterpriseFolders(itemId);
        }


        #region Migration Logic

        /// <summary>
        /// The organization parameter is named orgId but carries the same OrgItemId marker as
        /// itemId elsewhere. The filter and sort strings are forwarded unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationFolder> GetMigrationFolders([OrgItemId] int orgId, int destinationCloudServiceId, int destinationSpaceId, string filter, string sort)
        {
            return _enterpriseStorageController.GetMigrationFolders(orgId, destinationCloudServiceId, destinationSpaceId, filter, sort);
        }

        /// <summary>
        /// Keyed by package, unlike GetMigrationFolders, with the destination space and service
        /// passed alongside.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationWebsite> GetMigrationWebsites([PackageId()] int packageId, int destinationSpaceId, int destServiceId)
        {
            return _enterpriseStorageController.GetMigrationWebsites(packageId, destinationSpaceId, destServiceId);
        }

        /// <summary>
        /// Takes no arguments, so the list does not depend on anything the request supplies.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public List<TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo> GetWebServices()
        {
            return _enterpriseStorageController.GetWebServices();
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            // Runs within the request. Like the other void actions, it reports failure only by
            // throwing.
            _enterpriseStorageController.MigrationStep1FileStructure(folderIds, destinationCloudServiceId, destinationSpaceId);
        }

        /// <summary>
        /// Takes the same three arguments as MigrationStep1FileStructure, so a client running both
        /// steps would pass the same folder ids and destinations.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
        {
            _enterpriseStorageController.MigrationStep2ShareAndWebapp(folderIds, destinationCloudServiceId, destinationSpaceId);
        }

        /// <summary>
        /// siteIds and the three destination ids are forwarded unchanged.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void MigrateWebsites(int[] siteIds, int destinationSpaceId, int destinationPackageId, int destinationServiceId)
        {
            _enterpriseStorageController.MigrateWebsites(siteIds, destinationSpaceId, destinationPackageId, destinationServiceId);
        }

        /// <summary>
        /// Takes only the site ids. Nothing about the destination is passed here.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void MigrationWebSiteSwitchDNS(int[] siteIds)
        {
            _enterpriseStorageController.MigrationWebSiteSwitchDNS(siteIds);
        }

        /// <summary>
        /// The organization parameter is named organizationId here and carries the OrgItemId
        /// marker.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexFileServers, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Update)]
        public void SwitchRootWebDavFolderToSpace([OrgItemId] int organizationId, int destinationSpaceId, int destinationServiceId)
        {
            _enterpriseStorageController.SwitchRootWebDavFolderToSpace(organizationId, destinationSpaceId, destinationServiceId);
        }
        #endregion
        #region Tests

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public int GetEnterpriseFolderFilesCount([OrgItemId] int itemId, string folderName)
        {
            // The third argument is always false for this endpoint.
            return _enterpriseStorageController.GetFolderFilesCount(itemId, folderName, false);
        }

        #endregion

        /// <summary>
        /// Uses the ExchangeAccountId marker. The bool is returned as
        /// IsPersonalFolderMissingInFileSystem gives it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexCloudFolders, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed()]
        public bool IsPersonalFolderMissingInFileSystem([ExchangeAccountId] int accountId)
        {
            return _enterpriseStorageController.IsPersonalFolderMissingInFileSystem(accountId);
        }

        /// <summary>
        /// The whole file arrives as one bound byte array, so the request carries the full content
        /// in one piece.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public void UploadFile(string login, string path, byte[] bytes)
        {
            // The query helper is generic over its result. Void operations therefore run it as
            // object and return null, and the null is discarded. The helper resolves login and
            // path into FileServer and UncPath before the lambda runs.
            _enterpriseStorageController.ExecuteStorageSpaceQueryForUser<object>(login, path, arg =>
            {
                //this is an overload that uses the bytes array
                arg.StorageSpacesProxy.UploadFile(arg.FileServer, arg.UncPath, bytes);

                // The lambda must return an object to match the helper's type parameter. This null
                // is the value the helper returns and the action drops.
                return null;
            });
        }

        /// <summary>
        /// Reads through the same per-user query helper as UploadFile. The byte array built in the
        /// lambda becomes the response value.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public byte[] GetFileBytes(string login, string path)
        {
            // Builds the whole file in memory from fixed-size chunks, so peak memory grows with
            // the file size rather than the chunk size.
            return _enterpriseStorageController.ExecuteStorageSpaceQueryForUser(login, path, arg =>
            {
                //get file content by chunks
                int position = 0;
                // A do-while always runs its body once, so chunk is assigned before the while
                // condition first reads it.
                byte[] chunk = null;
                // A List of byte grows by reallocating as chunks arrive, which is the spare
                // capacity the closing comment mentions.
                List<byte> outputBytes = new List<byte>();

                // The loop ends on the first chunk that is null, empty or shorter than requested.
                // A file whose size is an exact multiple of the chunk size, such as 10,000,000
                // bytes, costs one extra call that returns nothing. The chunk size appears both in
                // the request and in the while condition, and the two must stay equal.
                do
                {
                    // Requests up to 5,000,000 bytes at position. Example: a 12,000,000-byte file
                    // takes three calls at offsets 0, 5,000,000 and 10,000,000. The last call
                    // returns 2,000,000 bytes and ends the loop.
                    chunk = arg.StorageSpacesProxy.GetFileBinaryChunk(arg.FileServer, arg.UncPath, position, 5000000);
                    // A null or empty chunk adds nothing and leaves position unchanged.
                    if (chunk != null && chunk.Length > 0)
                    {
                        // ToArray copies the chunk before it is appended, so the list holds its
                        // own copy of every byte.
                        outputBytes.AddRange(chunk.ToArray());
                        // Advances by the length actually returned, not by the requested size.
                        // After one full chunk position is 5,000,000, the offset of the next
                        // request.
                        position += chunk.Length;
                    }
                }
                //while the returned chunk is the same size of the requested chunk
                while (chunk != null && chunk.Length == 5000000);

                // This makes a second full copy. A 12,000,000-byte file briefly occupies about
                // 24,000,000 bytes of arrays, plus the list's spare capacity.
                return outputBytes.ToArray();
            });
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public bool FileExist(string login, string path)
        {
            // Only InvalidOperationException becomes false. Any other exception, whether from
            // resolving the login and path or from the file server, still reaches the client.
            try
            {
                // The lambda returns the proxy's bool directly, so the helper's type argument is
                // inferred as bool.
                return _enterpriseStorageController.ExecuteStorageSpaceQueryForUser(login, path, arg => arg.StorageSpacesProxy.FileOrDirectoryExists(arg.FileServer, arg.UncPath));
            }
            catch (InvalidOperationException)
            {
                // A client therefore sees false both for an item that is not there and for a query
                // that raised InvalidOperationException.
                return false;
            }
        }


        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed("Enterprise storage (CloudFolders) — Returns the file metadata for the specified path and user login.")]
        public SystemFile GetFile(string login, string path)
        {
            // Returns the SystemFile from the proxy's GetFile unchanged, null included.
            return _enterpriseStorageController.ExecuteStorageSpaceQueryForUser(login, path, arg =>
            {
                SystemFile file = arg.StorageSpacesProxy.GetFile(arg.FileServer, arg.UncPath);

                return file;
            });
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public void DeleteItem(string login, string path)
        {
            // The type argument is given as object because the lambda's only return value is null.
            _enterpriseStorageController.ExecuteStorageSpaceQueryForUser<object>(login, path, arg =>
            {
                // DeleteFile is called for whatever kind of item the path names.
                arg.StorageSpacesProxy.DeleteFile(arg.FileServer, arg.UncPath);

                // Satisfies the helper's return type. The action discards this value.
                return null;
            });
        }

        /// <summary>
        /// path names the folder to create, and it is resolved to a UNC path before CreateFolder
        /// sees it.
        /// </summary>
        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public void CreateSubFolder(string login, string path)
        {
            _enterpriseStorageController.ExecuteStorageSpaceQueryForUser<object>(login, path, arg =>
            {
                // The proxy is given the resolved server and path. No name check is made here,
                // unlike in RenameItem.
                arg.StorageSpacesProxy.CreateFolder(arg.FileServer, arg.UncPath);
                // Satisfies the helper's return type. The action discards this value.
                return null;
            });
        }

        [HttpPost]
        [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.CynedexWebDavPortal, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Read)]
        public void RenameItem(string login, string path, string newName)
        {
            // The check runs before any storage query. A refused name never reaches the file
            // server, and no path resolution happens for it.
            if (!PackagePathResolver.IsPlainName(newName))
            {
                // This is the generic access-denied text, so the client cannot tell a refused name
                // from a refused path.
                throw new UnauthorizedAccessException("Access to the path is denied.");
            }
            // The lambda captures newName by closure, so the value checked above is the one used
            // inside the query.
            _enterpriseStorageController.ExecuteStorageSpaceQueryForUser<object>(login, path, arg =>
            {
                // RenameFolder is used for every item, file or folder. newName arrives here only
                // after passing the check above.
                arg.StorageSpacesProxy.RenameFolder(arg.FileServer, arg.UncPath, newName);
                // Satisfies the helper's return type. The action discards this value.
                return null;
            });
        }
    }
}
