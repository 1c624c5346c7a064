/*
 * Declares management of storage space folders tied to packages, websites and organizations. It
 * gets and creates package, website and typed organization folders, and reads a website's share
 * permissions from a web server proxy. It updates the package quota and share, and deletes folders
 * by id, by organization, or by organization and folder type.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.Web;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using Quota = TalleRex.Providers.OS.Quota;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
	public interface IOrganizationFoldersManager
	{
        StorageSpaceFolder GetPackageFolder(int packageId);
        /// <summary>
        /// GetFolders returns every match as a list for an itemId and folderType, and GetFolder
        /// returns a single StorageSpaceFolder for the same pair.
        /// </summary>
        List<StorageSpaceFolder> GetFolders(int itemId, FolderType folderType);
        StorageSpaceFolder GetFolder(int itemId, FolderType folderType);
        /// <summary>
        /// spaceId is nullable, and useStorageSpaceWithUnc has no default here.
        /// </summary>
        StorageSpaceFolder CreatePackageFolder(int packageId, int? spaceId, bool useStorageSpaceWithUnc);
	    /// <summary>
	    /// Takes an existing package folder and a web server proxy of the same type that
	    /// GetWebSitePermissions takes.
	    /// </summary>
	    StorageSpaceFolder CreateWebsiteFolder(StorageSpaceFolder packageFolder, string domainName, WebSite site,
	        Core.Server.Client.WebServerProxy webServer);
        SharePermission[] GetWebSitePermissions(Core.Server.Client.WebServerProxy webServer, WebSite site);
		bool UpdatePackageFolderQuota(int packageId);
        void UpdatePackageShare(int packageId, SharePermission[] permissions);

        /// <summary>
        /// The quota is a long byte count with a QuotaType, and grantAccount takes SharePermission
        /// values.
        /// </summary>
        StorageSpaceFolder CreateFolder(Organization org, int? spaceId,
            FolderType folderType, long quotaInBytes, QuotaType qoutaType, SharePermission[] grantAccount);

        ResultObject DeleteFolder(int folderId);
        ResultObject DeleteFolders(int itemId);
        /// <summary>
        /// Adds a folderType to the itemId overload.
        /// </summary>
        ResultObject DeleteFolders(int itemId, FolderType folderType);
	}
}
