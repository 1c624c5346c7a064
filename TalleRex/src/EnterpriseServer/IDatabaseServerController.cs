using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Data.SqlClient;
using TalleRex.Core.Common;
using TalleRex.Core.Common.Common;
using TalleRex.Core.Common.Interfaces;
using TalleRex.Core.Common.Providers.Attributes;
using TalleRex.Core.Common.Providers.Base.Database;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Utils;
using TalleRex.CoreEsToServerProxy.DatabaseServerService;
using TalleRex.CoreTemplates.UI;
using TalleRex.Core.Common.Common.Security;
using TalleRex.Core.Common.Providers.Base.Services;
using DatabaseServer = TalleRex.CoreEsToServerProxy.Proxy.DatabaseServer;


namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Contract for the database service layer: paged and listed databases and users, backup and
    /// restore through chunked file transfer, and import, backup and restore of hosted items.
    /// </summary>
    public interface IDatabaseServerController : IController
    {
        /// <summary>
        /// Resolves the server proxy for the given service; calls for a database item go to the
        /// service that hosts it.
        /// </summary>
        DatabaseServer GetDatabaseServer(int serviceId);

        #region Sql server methods

        #region Databases

        /// <summary>
        /// Gets raw sql databases paged.
        /// </summary>
        /// <param name="packageId">The package ID.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="filterColumn">The filter column.</param>
        /// <param name="filterValue">The filter value.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="maximumRows">The maximum rows.</param>
        /// <returns></returns>
        DataSet GetRawSqlDatabasesPaged(int packageId, string groupName,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Gets the SQL databases.
        /// </summary>
        /// <param name="packageId">The space id.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        List<SqlDatabase> GetSqlDatabases(int packageId, string groupName, bool recursive);

        /// <summary>
        /// Gets the SQL database.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>The sql database</returns>
        SqlDatabase GetSqlDatabase(int itemId);

        /// <summary>
        /// Adds the SQL database.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns>The identifier of the new SQL database</returns>
        int AddSqlDatabase(SqlDatabase item, string groupName);

        /// <summary>
        /// Updates the SQL database.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        int UpdateSqlDatabase(SqlDatabase item);

        /// <summary>
        /// Deletes the SQL database.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns></returns>
        int DeleteSqlDatabase(int itemId);

        /// <summary>
        /// Backups the SQL database.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="backupName">Name of the backup.</param>
        /// <param name="zipBackup">if set to <c>true</c> [zip backup].</param>
        /// <param name="download">if set to <c>true</c> [download].</param>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns></returns>
        string BackupSqlDatabase(int itemId, string backupName, bool zipBackup,
                                        bool download, string folderName);

        /// <summary>
        /// Reads part of a backup file so large backups can be downloaded in pieces; offset and
        /// length are in bytes within the file at path.
        /// </summary>
        byte[] GetSqlBackupBinaryChunk(int itemId, string path, int offset, int length);

        /// <summary>
        /// Uploads a restore file in pieces; each chunk is appended to the file in order, so chunks
        /// must be sent in sequence.
        /// </summary>
        string AppendSqlBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);

        /// <summary>
        /// Restores the SQL database.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <param name="uploadedFiles">The uploaded files.</param>
        /// <param name="packageFiles">The package files.</param>
        /// <returns></returns>
        int RestoreSqlDatabase(int itemId, string[] uploadedFiles, string[] packageFiles);
        /// <summary>
        /// Truncate the SQL database.
        /// </summary>
        /// <param name="itemId">The item id.</param>        
        /// <returns></returns>
        int TruncateSqlDatabase(int itemId);

        /// <summary>
        /// Returns the database browser settings for the package's resource group.
        /// </summary>
        DatabaseBrowserConfiguration GetDatabaseBrowserConfiguration(int packageId, string groupName);
        /// <summary>
        /// Same as the browser configuration, but for logging on as the given database user.
        /// </summary>
        DatabaseBrowserConfiguration GetDatabaseBrowserLogonScript(int packageId, string groupName, string username);
        
        #endregion

        #region Users

        /// <summary>
        /// Gets the raw SQL users paged.
        /// </summary>
        /// <param name="packageId">The package ID.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="filterColumn">The filter column.</param>
        /// <param name="filterValue">The filter value.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="maximumRows">The maximum rows.</param>
        /// <returns></returns>
        DataSet GetRawSqlUsersPaged(int packageId, string groupName, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows);

        /// <summary>
        /// Gets the SQL users.
        /// </summary>
        /// <param name="packageId">The package ID.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        List<SqlUser> GetSqlUsers(int packageId, string groupName, bool recursive);

        /// <summary>
        /// Gets the SQL user.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns></returns>
        SqlUser GetSqlUser(int itemId);

        /// <summary>
        /// Adds the SQL user.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        int AddSqlUser(SqlUser item, string groupName);

        /// <summary>
        /// Updates the SQL user.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Returns 0 if the method succeeds. Returns a negative number if the method fails</returns>
        int UpdateSqlUser(SqlUser item);

        /// <summary>
        /// Deletes the SQL user.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>Returns 0 if the method succeeds. Returns a negative number if the method fails</returns>
        int DeleteSqlUser(int itemId);

        #endregion


        #endregion

        #region Import/Export support

        /// <summary>
        /// Lists item names on the server that are not yet recorded for the package and can be
        /// imported.
        /// </summary>
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);

        /// <summary>
        /// Records an existing server item under the package so it becomes managed like a newly
        /// created one.
        /// </summary>
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);

        /// <summary>
        /// Writes one item into the backup XML; files the item needs go to tempFolder.
        /// </summary>
        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);

        /// <summary>
        /// Rebuilds an item from its backup XML node, reading files back from tempFolder and
        /// binding the item to the given package and service.
        /// </summary>
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);

        #endregion
    }
}
