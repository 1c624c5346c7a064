/*
 * Exposes SharePoint site, backup, web part, user and group operations as HTTP actions. Each
 * action passes its arguments unchanged to the injected ISharePointServerController and returns
 * that result as is, so this class adds no logic of its own. Access control is declared on the
 * actions: the class needs an authenticated caller, and each action has Access attributes naming a
 * PeerPerm value and, on most writes, a RoleAccessType. Item and package arguments are marked with
 * [OrgItemId] or [PackageId].
 */
namespace TalleRex.EnterpriseServer.Controllers
{
    using System.Data;
    using System.Collections.Generic;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using TalleRex.Providers.SharePoint;
    using TalleRex.EnterpriseServer.Code.SharePoint;
    using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
    using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
    using TalleRex.EnterpriseServer.Base.Users;
    using TalleRex.Base.Access;
    using TalleRex.Base.MvcWebApi.Attributes;
    using TalleRex.Providers.Base.OS;

    /// <summary>
    /// [Authorize] on the class covers every action, and no action opts out. The route template
    /// makes each method name its URL segment, for example esSharePointServers/GetSharePointSites.
    /// Every action is POST-only, reads included.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSharePointServersController: ControllerBase
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. Every action goes through it, so this
        /// controller keeps no state of its own between requests.
        /// </summary>
        private readonly ISharePointServerController _sharePointServerController;

        /// <summary>
        /// ASP.NET Core resolves this parameter from dependency injection when it creates the
        /// controller for a request.
        /// </summary>
        public esSharePointServersController(ISharePointServerController sharePointServerController)
        {
            _sharePointServerController = sharePointServerController;
        }
		#region Sites
        /// <summary>
        /// The filter, sort and paging arguments pass through untouched. Nothing here checks column
        /// names or bounds startRow and maximumRows, so any such rules live behind the backend
        /// call. The same holds for the paged user and group actions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        public DataSet GetRawSharePointSitesPaged([PackageId]int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _sharePointServerController.GetRawSharePointSitesPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows );
        }

        /// <summary>
        /// This is the only action with two Access attributes, SharePointServerView and
        /// SharePointServerViewAllSites. The recursive flag is forwarded as given.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [Access(PeerPerm.SharePointServerViewAllSites)]
        [AiExposed]
        public List<SharePointSite> GetSharePointSites([PackageId] int packageId, bool recursive)
        {
            return _sharePointServerController.GetSharePointSites(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [AiExposed]
        public SharePointSite GetSharePointSite([OrgItemId] int itemId)
        {
            return _sharePointServerController.GetSite(itemId);
        }

        /// <summary>
        /// The write actions follow a pattern in the RoleAccessType they pass to Access. Adds use
        /// Account. Updates, backup, restore and package installs use Owner. Deletes use Admin.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Account)]
        public int AddSharePointSite(SharePointSite item)
        {
            return _sharePointServerController.AddSite(item);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Admin)]
        public int DeleteSharePointSite([OrgItemId] int itemId)
        {
            return _sharePointServerController.DeleteSite(itemId);
        }
        #endregion

		#region Backup
        /// <summary>
        /// Returns the string from the backend unchanged. The file name, folder name and both flags
        /// are forwarded without checks.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerBackUp, RoleAccessType.Owner)]
        public string BackupVirtualServer([OrgItemId] int itemId, string fileName, bool zipBackup, bool download, string folderName)
        {
            return _sharePointServerController.BackupVirtualServer(itemId, fileName, zipBackup, download, folderName);
        }

        /// <summary>
        /// Reading and appending chunks needs only SharePointServerBackUp with no RoleAccessType,
        /// unlike backup and restore, which add Owner. The offset and length reach the backend
        /// unchecked.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerBackUp)]
        public byte[] GetSharePointBackupBinaryChunk([OrgItemId] int itemId, string path, int offset, int length)
        {
            return _sharePointServerController.GetSharePointBackupBinaryChunk(itemId, path, offset, length);
        }

        /// <summary>
        /// The whole chunk array is forwarded in one call, together with fileName and path. The
        /// string the backend returns goes back to the caller as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerBackUp)]
        public string AppendSharePointBackupBinaryChunk([OrgItemId] int itemId, string fileName, string path, byte[] chunk)
        {
            return _sharePointServerController.AppendSharePointBackupBinaryChunk(itemId, fileName, path, chunk);
        }

        /// <summary>
        /// Takes the same uploadedFile and packageFile pair as InstallWebPartsPackage. The int
        /// result comes straight from the backend.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerBackUp, RoleAccessType.Owner)]
        public int RestoreVirtualServer([OrgItemId] int itemId, string uploadedFile, string packageFile)
        {
            return _sharePointServerController.RestoreVirtualServer(itemId, uploadedFile, packageFile);
        }
		#endregion

		#region WebParts
        /// <summary>
        /// A read-only action that needs only SharePointServerView and returns the backend's string
        /// array as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [AiExposed]
        public string[] GetInstalledWebParts([OrgItemId] int itemId)
        {
            return _sharePointServerController.GetInstalledWebParts(itemId);
        }

        /// <summary>
        /// Installing a package needs the Owner access type, while deleting one needs Admin.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Owner)]
        public int InstallWebPartsPackage([OrgItemId] int itemId, string uploadedFile, string packageFile)
        {
            return _sharePointServerController.InstallWebPartsPackage(itemId, uploadedFile, packageFile);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Admin)]
        public int DeleteWebPartsPackage([OrgItemId] int itemId, string packageName)
        {
            return _sharePointServerController.DeleteWebPartsPackage(itemId, packageName);
        }
        #endregion

		#region Users
        /// <summary>
        /// This mirrors the paged site query, but for users. Its arguments are forwarded in the
        /// same order.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        public DataSet GetRawSharePointUsersPaged([PackageId] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _sharePointServerController.GetRawSharePointUsersPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [AiExposed]
        public List<SystemUser> GetSharePointUsers([PackageId] int packageId, bool recursive)
        {
            return _sharePointServerController.GetSharePointUsers(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [AiExposed]
        public SystemUser GetSharePointUser([OrgItemId] int itemId)
        {
            return _sharePointServerController.GetSharePointUser(itemId);
        }

        /// <summary>
        /// Takes a whole SystemUser object rather than an item id, so this action has no
        /// [OrgItemId] parameter.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Account)]
        public int AddSharePointUser(SystemUser item)
        {
            return _sharePointServerController.AddSharePointUser(item);
        }

        /// <summary>
        /// As with the group update, the full object is forwarded, and whatever identifies the user
        /// travels inside it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Owner)]
        public int UpdateSharePointUser(SystemUser item)
        {
            return _sharePointServerController.UpdateSharePointUser(item);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Admin)]
        public int DeleteSharePointUser([OrgItemId] int itemId)
        {
            return _sharePointServerController.DeleteSharePointUser(itemId);
        }

        #endregion

		#region Groups
        /// <summary>
        /// The group actions repeat the user actions' permissions and access types one for one, so
        /// a change to either set may need matching in the other.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        public DataSet GetRawSharePointGroupsPaged([PackageId] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return _sharePointServerController.GetRawSharePointGroupsPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [AiExposed]
        public List<SystemGroup> GetSharePointGroups([PackageId] int packageId, bool recursive)
        {
            return _sharePointServerController.GetSharePointGroups(packageId, recursive);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView)]
        [AiExposed]
        public SystemGroup GetSharePointGroup([OrgItemId] int itemId)
        {
            return _sharePointServerController.GetSharePointGroup(itemId);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Account)]
        public int AddSharePointGroup(SystemGroup item)
        {
            return _sharePointServerController.AddSharePointGroup(item);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Owner)]
        public int UpdateSharePointGroup(SystemGroup item)
        {
            return _sharePointServerController.UpdateSharePointGroup(item);
        }

        [HttpPost]
        [Access(PeerPerm.SharePointServerView, RoleAccessType.Admin)]
        public int DeleteSharePointGroup([OrgItemId] int itemId)
        {
            return _sharePointServerController.DeleteSharePointGroup(itemId);
        }

        #endregion

    }
}
