/*
 * Declares the enterprise SharePoint controller contract. It covers listing site collections per
 * package or per organization, creating and deleting them, and backing them up or restoring them,
 * with backup files moved in binary chunks. Service items are exported and imported through XML.
 * It has the same members as IHostedSharePointServerController but works with the
 * SharePointEnterpriseSiteCollection types.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.SharePoint;

/// <summary>
/// Interface for hosted SharePoint Server enterprise controller operations.
/// </summary>
public interface IHostedSharePointServerEntController
{
    /// <summary>
    /// The page window is set by startRow and maximumRows, while filterColumn, filterValue and
    /// sortColumn are passed as plain strings.
    /// </summary>
    public SharePointEnterpriseSiteCollectionListPaged GetSiteCollectionsPaged(
        int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows);
    List<SharePointEnterpriseSiteCollection> GetSiteCollections(int organizationId);
    int[] GetSupportedLanguages(int packageId);
    /// <summary>
    /// Both GetSiteCollections overloads take an int first, and only the bool argument selects this
    /// package overload, so GetSiteCollections(5) resolves to the organization overload.
    /// </summary>
    List<SharePointEnterpriseSiteCollection> GetSiteCollections(int packageId, bool recursive);
    SharePointEnterpriseSiteCollection GetSiteCollection(int itemId);
    int AddSiteCollection(SharePointEnterpriseSiteCollection item);
    int DeleteSiteCollection(int itemId);
    void DeleteSiteCollections(int organizationId);
    string BackupSiteCollection(int itemId, string fileName, bool zipBackup, bool download, string folderName);
    int RestoreSiteCollection(int itemId, string uploadedFile, string packageFile);
    /// <summary>
    /// The offset and length arguments select one slice of the backup file at path, so a file can
    /// be read in slices over several calls.
    /// </summary>
    byte[] GetBackupBinaryChunk(int itemId, string path, int offset, int length);
    string AppendBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);
    List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
    void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
    /// <summary>
    /// BackupItem writes into the supplied XmlWriter and RestoreItem reads back an XmlNode, and
    /// both take a temporary folder path alongside the XML.
    /// </summary>
    int BackupItem(string tempFolder, XmlWriter writer, Providers.Base.Common.ServiceProviderItem item, ResourceGroupInfo group);
    int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
    int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections);
    Providers.Base.ResultObjects.SharePointSiteDiskSpacesResultObject CalculateSharePointSitesDiskSpace(int itemId);

    /// <summary>
    /// Updates quota.
    /// </summary>
    /// <param name="itemId">Service account item id. (SharePoint Service)</param>
    /// <param name="siteCollectionId">Site ID.</param>
    /// <param name="maxStorage">Max site storage.</param>
    /// <param name="warningStorage">Warning site storage.</param>
    void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage);
}
