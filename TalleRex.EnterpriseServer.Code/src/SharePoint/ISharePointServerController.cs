/*
 * Declares the controller contract for SharePoint sites and their users and groups within a
 * package. It offers raw paged DataSet queries, typed lists, and add, update and delete calls that
 * return int. It also covers virtual-server backup and restore with chunked binary transfer, web
 * part package management, and XML-based backup, restore and import of service items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.SharePoint;

/// <summary>
/// Represents a controller interface for SharePoint operations within the EnterpriseServer.
/// </summary>
public interface ISharePointServerController
{
    // Sites
    DataSet GetRawSharePointSitesPaged(int packageId, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows);

    /// <summary>
    /// Unlike the paged DataSet query, this typed list takes a recursive flag alongside packageId.
    /// </summary>
    List<SharePointSite> GetSharePointSites(int packageId, bool recursive);

    SharePointSite GetSite(int itemId);
    int AddSite(SharePointSite item);
    int DeleteSite(int itemId);
    string BackupVirtualServer(int itemId, string fileName, bool zipBackup, bool download, string folderName);
    /// <summary>
    /// Reads the slice given by offset and length from the file at path, while
    /// AppendSharePointBackupBinaryChunk goes the other way and accepts one byte chunk per call.
    /// </summary>
    byte[] GetSharePointBackupBinaryChunk(int itemId, string path, int offset, int length);
    string AppendSharePointBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);
    /// <summary>
    /// Takes an uploadedFile and a packageFile, the same pair of arguments InstallWebPartsPackage
    /// takes.
    /// </summary>
    int RestoreVirtualServer(int itemId, string uploadedFile, string packageFile);
    string[] GetInstalledWebParts(int itemId);
    int InstallWebPartsPackage(int itemId, string uploadedFile, string packageFile);
    int DeleteWebPartsPackage(int itemId, string packageName);

    // Sites users
    DataSet GetRawSharePointUsersPaged(int packageId,
        string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows);
    /// <summary>
    /// Users and groups use the operating-system SystemUser and SystemGroup types, and both follow
    /// the same paged, list, get, add, update and delete shape.
    /// </summary>
    List<SystemUser> GetSharePointUsers(int packageId, bool recursive);
    SystemUser GetSharePointUser(int itemId);
    int AddSharePointUser(SystemUser item);
    int UpdateSharePointUser(SystemUser item);
    int DeleteSharePointUser(int itemId);

    // Sites groups
    DataSet GetRawSharePointGroupsPaged(int packageId,
        string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows);
    List<SystemGroup> GetSharePointGroups(int packageId, bool recursive);
    SystemGroup GetSharePointGroup(int itemId);
    int AddSharePointGroup(SystemGroup item);
    int UpdateSharePointGroup(SystemGroup item);
    int DeleteSharePointGroup(int itemId);

    // Common Import/Export methods
    List<string> GetImportableItems(int packageId, int itemTypeId,
        Type itemType, ResourceGroupInfo group);
    /// <summary>
    /// GetImportableItems returns item names as strings, and ImportItem takes one such name
    /// together with the same package, item type and resource group arguments.
    /// </summary>
    void ImportItem(int packageId, int itemTypeId, Type itemType,
        ResourceGroupInfo group, string itemName);
    int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
    int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, 
        string itemName, int packageId, int serviceId, ResourceGroupInfo group);
}
