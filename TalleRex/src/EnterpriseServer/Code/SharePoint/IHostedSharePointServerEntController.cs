/*
 * Declares the same members as IHostedSharePointServerController, with the site collection types
 * replaced by SharePointEnterpriseSiteCollection and its paged list type. Callers can therefore
 * drive the enterprise variant the same way, apart from the item type. Chunked backup transfer,
 * XML-based item backup and restore, and quota methods keep the same signatures.
 */
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base.SharePoint;
using TalleRex.CoreEnterpriseServer;
using System;
using System.Collections.Generic;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.SharePoint
{
    public interface IHostedSharePointServerEntController
    {
        SharePointEnterpriseSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<SharePointEnterpriseSiteCollection> GetSiteCollections(int organizationId);
        int[] GetSupportedLanguages(int packageId);
        /// <summary>
        /// This overload selects by packageId with a recursive flag; the other GetSiteCollections
        /// overload takes an organizationId.
        /// </summary>
        List<SharePointEnterpriseSiteCollection> GetSiteCollections(int packageId, bool recursive);
        SharePointEnterpriseSiteCollection GetSiteCollection(int itemId);
        int AddSiteCollection(SharePointEnterpriseSiteCollection item);
        int DeleteSiteCollection(int itemId);
        void DeleteSiteCollections(int organizationId);
        string BackupSiteCollection(int itemId, string fileName, bool zipBackup, bool download, string folderName);
        int RestoreSiteCollection(int itemId, string uploadedFile, string packageFile);
        /// <summary>
        /// Reads a large backup in parts when called repeatedly with offset moved forward by the
        /// length already read.
        /// </summary>
        byte[] GetBackupBinaryChunk(int itemId, string path, int offset, int length);
        /// <summary>
        /// Appends a single chunk per call; a full upload takes one call per chunk, in order.
        /// </summary>
        string AppendBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
        /// <summary>
        /// applyToSiteCollections chooses whether the new limits are also passed on to the site
        /// collections, not only stored for the item.
        /// </summary>
        int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections);
        /// <summary>
        /// Returns the per-site array and also a status through the out errorCode, which callers
        /// need to inspect.
        /// </summary>
        SharePointSiteDiskSpace[] CalculateSharePointSitesDiskSpace(int itemId, out int errorCode);
        void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage);
    }
}
