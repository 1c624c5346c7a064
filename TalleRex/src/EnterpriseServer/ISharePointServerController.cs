/*
 * Declares SharePoint server operations for a package's sites, users and groups: raw paged DataSet
 * reads and typed reads, add, update and delete. It also covers virtual-server backup and restore,
 * with backup files moved in binary chunks, web-part package handling, and import, backup and
 * restore of single items through XML. Import and item backup and restore take the item's Type and
 * resource group.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Providers.Base;
using TalleRex.Core.Common.Providers.Base.OS;
using TalleRex.Core.Common.Providers.Base.SharePoint;

namespace TalleRex.EnterpriseServer
{
    public interface ISharePointServerController
    {
        DataSet GetRawSharePointSitesPaged(int packageId,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<SharePointSite> GetSharePointSites(int packageId, bool recursive);
        SharePointSite GetSite(int itemId);
        int AddSite(SharePointSite item);
        int DeleteSite(int itemId);

        string BackupVirtualServer(int itemId, string fileName, bool zipBackup, bool download, string folderName);
        /// <summary>
        /// Reads one chunk of a backup file, given by offset and length. Callers repeat the call
        /// with a growing offset to fetch a large file piece by piece.
        /// </summary>
        byte[] GetSharePointBackupBinaryChunk(int itemId, string path, int offset, int length);
        /// <summary>
        /// Uploads go the other way: each call passes one byte chunk for the named file, and a
        /// string is returned.
        /// </summary>
        string AppendSharePointBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);
        int RestoreVirtualServer(int itemId, string uploadedFile, string packageFile);
        string[] GetInstalledWebParts(int itemId);
        int InstallWebPartsPackage(int itemId, string uploadedFile, string packageFile);
        int DeleteWebPartsPackage(int itemId, string packageName);

        DataSet GetRawSharePointUsersPaged(int packageId,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<SystemUser> GetSharePointUsers(int packageId, bool recursive);
        SystemUser GetSharePointUser(int itemId);
        int AddSharePointUser(SystemUser item);
        int UpdateSharePointUser(SystemUser item);
        int DeleteSharePointUser(int itemId);

        DataSet GetRawSharePointGroupsPaged(int packageId,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<SystemGroup> GetSharePointGroups(int packageId, bool recursive);
        SystemGroup GetSharePointGroup(int itemId);
        int AddSharePointGroup(SystemGroup item);
        int UpdateSharePointGroup(SystemGroup item);
        int DeleteSharePointGroup(int itemId);

        //import
        List<string> GetImportableItems(int packageId,
            int itemTypeId, Type itemType, TalleRex.CoreEnterpriseServer.ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType,
            TalleRex.CoreEnterpriseServer.ResourceGroupInfo group, string itemName);

        /// <summary>
        /// Backup writes through an XmlWriter, and RestoreItem reads back from an XmlNode.
        /// </summary>
        int BackupItem(string tempFolder, XmlWriter writer, TalleRex.Core.Common.ServiceProviderItem item, TalleRex.CoreEnterpriseServer.ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId,
            int serviceId, TalleRex.CoreEnterpriseServer.ResourceGroupInfo group);



    }
}
