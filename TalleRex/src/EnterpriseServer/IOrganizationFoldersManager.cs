/*
 * Declares a contract for storage-space folders that are looked up by package id or by item id and
 * FolderType. Creation takes an organization, an optional space id, a package, a byte quota, a
 * quota type and share permissions. Deletions report through ResultObject.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Enums;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.OS;
using TalleRex.Core.Common.Providers.Base.StorageSpaces;
using TalleRex.Core.Common.Providers.StorageSpaces;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Utils;
using TalleRex.CoreEnterpriseServer;


namespace TalleRex.EnterpriseServer
{
    public interface IOrganizationFoldersManager
    {
        StorageSpaceFolder GetPackageFolder(int packageId);
        List<StorageSpaceFolder> GetFolders(int itemId, FolderType folderType);
        StorageSpaceFolder GetFolder(int itemId, FolderType folderType);
        StorageSpaceFolder CreatePackageFolder(int packageId, int? spaceId);
        bool UpdatePackageFolderQuota(int packageId);
        StorageSpaceFolder CreateFolder(Organization org, int? spaceId, PackageInfo package, FolderType folderType, long quotaInBytes, QuotaType qoutaType, SharePermission[] grantAccount);
        ResultObject DeleteFolder(int folderId);
        /// <summary>
        /// DeleteFolders is overloaded: one form takes only the item id, and the other also takes a
        /// FolderType.
        /// </summary>
        ResultObject DeleteFolders(int itemId);
        ResultObject DeleteFolders(int itemId, FolderType folderType);
    }
}
