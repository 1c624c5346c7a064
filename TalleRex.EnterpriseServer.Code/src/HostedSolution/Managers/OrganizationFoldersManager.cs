using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Web;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    /// <summary>
    /// The storage-space folders of organizations (one per folder type and item) and of hosting
    /// spaces (FolderType.Package, its ItemID the space's id, sized by the space's OS.Diskspace
    /// quota), created and removed through the storage-space controller.
    /// </summary>
    public class OrganizationFoldersManager : IOrganizationFoldersManager
    {
        private const string DiskSpaceQuota = "OS.Diskspace";
        private const string PackageFolderGroup = "OS";

        private readonly IDataProvider _dataProvider;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<ICynedexStorageSpacesController> _storageSpacesController;
        private readonly IStorageSpaceSelector _storageSpaceSelector;

        public OrganizationFoldersManager(IDataProvider dataProvider, Defer<IPackageController> packageController,
            Defer<ICynedexStorageSpacesController> storageSpacesController, IStorageSpaceSelector storageSpaceSelector)
        {
            _dataProvider = dataProvider;
            _packageController = packageController;
            _storageSpacesController = storageSpacesController;
            _storageSpaceSelector = storageSpaceSelector;
        }

        public StorageSpaceFolder GetPackageFolder(int packageId)
        {
            return GetFolder(packageId, FolderType.Package);
        }

        public List<StorageSpaceFolder> GetFolders(int itemId, FolderType folderType)
        {
            return ReadFolders(itemId, folderType);
        }

        public StorageSpaceFolder GetFolder(int itemId, FolderType folderType)
        {
            return ReadFolders(itemId, folderType).FirstOrDefault();
        }

        /// <summary>
        /// The space's folder; when it has none, one is made in the given storage space (else the
        /// best space of the OS group) with the space's disk-space quota, named by the space's id.
        /// </summary>
        public StorageSpaceFolder CreatePackageFolder(int packageId, int? spaceId, bool useStorageSpaceWithUnc)
        {
            var existing = GetPackageFolder(packageId);
            if (existing != null)
                return existing;

            var quotaInBytes = _storageSpacesController.Value.GetFsrmQuotaInBytes(_packageController.Value.GetPackageQuota(packageId, DiskSpaceQuota));
            var storageSpaceId = spaceId ?? _storageSpaceSelector.FindBest(packageId, PackageFolderGroup, quotaInBytes, QuotaType.Hard)?.Id
                ?? throw new InvalidOperationException($"No storage space can hold the folder of hosting space {packageId}.");

            var result = _storageSpacesController.Value.CreateStorageSpaceFolder(storageSpaceId, string.Empty, packageId.ToString(),
                quotaInBytes, QuotaType.Hard, new SharePermission[0], null, packageId, null, FolderType.Package, useStorageSpaceWithUnc);
            ThrowOnError(result);

            return _storageSpacesController.Value.GetStorageSpaceFolderById(result.Value);
        }

        /// <summary>
        /// The site's folder inside the space's folder (named by the domain) on the space's file
        /// server, with the site given modify rights on it through its web server. It is no folder
        /// row of its own: it lies in the space's folder and counts against that folder's quota.
        /// </summary>
        public StorageSpaceFolder CreateWebsiteFolder(StorageSpaceFolder packageFolder, string domainName, WebSite site,
            Core.Server.Client.WebServerProxy webServer)
        {
            var space = _storageSpacesController.Value.GetStorageSpaceById(packageFolder.StorageSpaceId);
            var path = global::System.IO.Path.Combine(packageFolder.Path, domainName);
            _storageSpacesController.Value.GetStorageSpaceService(space.ServiceId)
                .CreateFolder(_storageSpacesController.Value.GetFileServer(space.VolumeId), path);

            var folder = new StorageSpaceFolder
            {
                Name = domainName,
                StorageSpaceId = packageFolder.StorageSpaceId,
                Path = path,
                UncPath = string.IsNullOrEmpty(packageFolder.UncPath) ? null : packageFolder.UncPath.TrimEnd('\\') + "\\" + domainName,
                Domain = domainName,
                ItemID = site.Id,
                FolderType = packageFolder.FolderType,
                FsrmQuotaType = packageFolder.FsrmQuotaType,
                FsrmQuotaSizeBytes = packageFolder.FsrmQuotaSizeBytes
            };

            webServer.GrantWebSiteAccessNTFS(folder.UncPath ?? folder.Path, webServer.GetSiteId(site.Name), TalleRex.Providers.Base.Common.NTFSPermission.Modify);
            return folder;
        }

        /// <summary>
        /// The accounts the site runs under (as its web server lists them), each with change rights:
        /// the share entries a space folder needs so the site can read and write its content.
        /// </summary>
        public SharePermission[] GetWebSitePermissions(Core.Server.Client.WebServerProxy webServer, WebSite site)
        {
            return (webServer.GetSitesAccounts(new[] { webServer.GetSiteId(site.Name) }) ?? new string[0])
                .Where(account => !string.IsNullOrEmpty(account))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(account => new SharePermission { Name = account, Change = true })
                .ToArray();
        }

        /// <summary>Sets the space folder's quota to the space's disk-space quota; false when the space has no folder.</summary>
        public bool UpdatePackageFolderQuota(int packageId)
        {
            var folder = GetPackageFolder(packageId);
            if (folder == null)
                return false;

            var quotaInBytes = _storageSpacesController.Value.GetFsrmQuotaInBytes(_packageController.Value.GetPackageQuota(packageId, DiskSpaceQuota));
            return _storageSpacesController.Value.SetStorageSpaceFolderQuota(folder.StorageSpaceId, folder.Id, quotaInBytes, folder.FsrmQuotaType).IsSuccess;
        }

        /// <summary>Shares the space's folder for the given accounts (nothing happens when it has no folder).</summary>
        public void UpdatePackageShare(int packageId, SharePermission[] permissions)
        {
            var folder = GetPackageFolder(packageId);
            if (folder == null)
                return;

            _storageSpacesController.Value.UpdatePermission(folder, permissions, !string.IsNullOrEmpty(folder.UncPath));
        }

        /// <summary>
        /// The organization's folder of the given type (named after the type), made in the given
        /// storage space or the best space of the cloud-folders group, shared for grantAccount.
        /// </summary>
        public StorageSpaceFolder CreateFolder(Organization org, int? spaceId, FolderType folderType, long quotaInBytes, QuotaType qoutaType, SharePermission[] grantAccount)
        {
            var storageSpaceId = spaceId ?? _storageSpaceSelector.FindBest(org.PackageId, ResourceGroups.EnterpriseStorage, quotaInBytes, qoutaType)?.Id
                ?? throw new InvalidOperationException($"No storage space can hold the {folderType} folder of organization {org.OrganizationId}.");

            var result = _storageSpacesController.Value.CreateStorageSpaceFolder(storageSpaceId, org.OrganizationId, folderType.ToString(),
                quotaInBytes, qoutaType, grantAccount ?? new SharePermission[0], null, org.Id, null, folderType);
            ThrowOnError(result);

            return _storageSpacesController.Value.GetStorageSpaceFolderById(result.Value);
        }

        public ResultObject DeleteFolder(int folderId)
        {
            var folder = _storageSpacesController.Value.GetStorageSpaceFolderById(folderId);
            if (folder == null)
            {
                var notFound = new ResultObject { IsSuccess = true };
                notFound.AddError("Storage space folder not found");
                return notFound;
            }

            return _storageSpacesController.Value.DeleteStorageSpaceFolder(folder.StorageSpaceId, folderId);
        }

        public ResultObject DeleteFolders(int itemId)
        {
            return DeleteAll(ReadFolders(itemId, null));
        }

        public ResultObject DeleteFolders(int itemId, FolderType folderType)
        {
            return DeleteAll(ReadFolders(itemId, folderType));
        }

        /// <summary>Every folder is tried; the errors of those that fail are gathered.</summary>
        private ResultObject DeleteAll(IEnumerable<StorageSpaceFolder> folders)
        {
            var result = new ResultObject { IsSuccess = true };
            foreach (var folder in folders)
            {
                var deleted = _storageSpacesController.Value.DeleteStorageSpaceFolder(folder.StorageSpaceId, folder.Id);
                if (!deleted.IsSuccess)
                {
                    foreach (var error in deleted.ErrorCodes ?? new List<string>())
                        result.AddError(error);
                    if (deleted.ErrorCodes == null || deleted.ErrorCodes.Count == 0)
                        result.AddError($"Folder {folder.Id} was not deleted");
                }
            }

            return result;
        }

        /// <summary>The item's folders (of one type, or all with null); the procedure's rows come in its second table.</summary>
        private List<StorageSpaceFolder> ReadFolders(int itemId, FolderType? folderType)
        {
            var ds = _dataProvider.GetEnterpriseFoldersFast(itemId, folderType);
            var folders = new List<StorageSpaceFolder>();
            if (ds != null && ds.Tables.Count > 1)
                ObjectUtils.FillCollectionFromDataView(folders, ds.Tables[1].DefaultView);
            return folders;
        }

        private static void ThrowOnError(ResultObject result)
        {
            if (!result.IsSuccess)
                throw new InvalidOperationException(string.Join("; ", result.ErrorCodes ?? new List<string>()));
        }
    }
}
