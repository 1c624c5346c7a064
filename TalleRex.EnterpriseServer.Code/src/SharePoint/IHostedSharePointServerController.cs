using System;
using System.Collections.Generic;
using System.Xml;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.SharePoint;

/// <summary>
/// Interface defining operations for managing SharePoint Server integration with BRILALIN resources, including site collection management,
/// quota settings, and platform interaction.
/// </summary>
public interface IHostedSharePointServerController
{
    /// <summary>
    /// Both ints on this method are required: rows are scoped by packageId and then by
    /// organizationId. startRow and maximumRows set the page window.
    /// </summary>
    public SharePointSiteCollectionListPaged GetSiteCollectionsPaged(
        int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows);
    /// <summary>
    /// This overload is keyed by organizationId. The (int, bool) overload below takes a packageId,
    /// so swapping the two compiles silently and queries the wrong scope.
    /// </summary>
    List<SharePointSiteCollection> GetSiteCollections(int organizationId);
    int[] GetSupportedLanguages(int packageId);
    /// <summary>
    /// recursive controls whether collections from packages below packageId are included as well.
    /// </summary>
    List<SharePointSiteCollection> GetSiteCollections(int packageId, bool recursive);
    SharePointSiteCollection GetSiteCollection(int itemId);
    int AddSiteCollection(SharePointSiteCollection item);
    int DeleteSiteCollection(int itemId);
    void DeleteSiteCollections(int organizationId);
    /// <summary>
    /// The returned string identifies the produced backup. The zipBackup, download and folderName
    /// parameters choose its packaging and where it ends up.
    /// </summary>
    string BackupSiteCollection(int itemId, string fileName, bool zipBackup, bool download, string folderName);
    /// <summary>
    /// Takes either an uploadedFile or a packageFile as the source. Which one is used is decided by
    /// the implementation.
    /// </summary>
    int RestoreSiteCollection(int itemId, string uploadedFile, string packageFile);
    /// <summary>
    /// Returns one slice of the file at path, given by offset and length, so large backups can be
    /// moved in pieces instead of as one array.
    /// </summary>
    byte[] GetBackupBinaryChunk(int itemId, string path, int offset, int length);
    /// <summary>
    /// This is the upload counterpart of GetBackupBinaryChunk. The returned path is what the next
    /// chunk for the same file should be appended to.
    /// </summary>
    string AppendBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);
    List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
    void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
    int BackupItem(string tempFolder, XmlWriter writer, Providers.Base.Common.ServiceProviderItem item, ResourceGroupInfo group);
    int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
    /// <summary>
    /// When applyToSiteCollections is true, the limits go to existing site collections and not only
    /// to the item's settings.
    /// </summary>
    int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections);
    Providers.Base.ResultObjects.SharePointSiteDiskSpacesResultObject CalculateSharePointSitesDiskSpace(int itemId);

    /// <summary>
    /// Updates the quota settings of a site collection.
    /// </summary>
    /// <param name="itemId">Service account item id. (SharePoint Service)</param>
    /// <param name="siteCollectionId">Site ID.</param>
    /// <param name="maxStorage">Max site storage.</param>
    /// <param name="warningStorage">Warning site storage.</param>
    void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage);
}
