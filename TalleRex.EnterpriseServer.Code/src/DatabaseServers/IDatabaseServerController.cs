/*
 * Declares operations on hosted SQL databases and SQL users within a hosting package: paged and
 * typed listing, create, update and delete, backup and restore, per-user host lists, import,
 * policy reads, suspension and state queries. Most calls address an existing item by its item id,
 * while listing and creation take a package id together with a resource group name. Backup files
 * can be moved in pieces through the chunk read and append calls instead of one large transfer.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.DatabaseServers
{
    /// <summary>
    /// StandaloneServer is set to 0 explicitly, so the next two members take 1 and 2 by the
    /// language's implicit numbering.
    /// </summary>
    public enum ServerConfigurationType
    {
        StandaloneServer = 0,
        SeparateStandaloneServers,
        SeparateDomainJoinedServers,
    }
    public interface IDatabaseServerController : IController
    {
        DatabaseServerProxy GetDatabaseServer(int serviceId);
        /// <summary>
        /// Paged form returning an untyped DataSet: filterColumn and filterValue narrow the rows,
        /// sortColumn orders them, and startRow with maximumRows picks the window.
        /// </summary>
        DataSet GetRawSqlDatabasesPaged(int packageId, string groupName, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);
        List<SqlDatabase> GetSqlDatabases(int packageId, string groupName, bool recursive);
        List<SqlDatabase> GetSqlDatabasesByServiceId(int packageId, int serviceId, string groupName, bool recursive);
        SqlDatabase GetSqlDatabase(int itemId);
        int AddSqlDatabase(SqlDatabase item, string groupName);
        int UpdateSqlDatabase(SqlDatabase item);
        int DeleteSqlDatabase(int itemId);
        /// <summary>
        /// Returns a string, unlike the add, update and delete calls that return an int.
        /// </summary>
        string BackupSqlDatabase(int itemId, string backupName, bool zipBackup, bool download, string folderName, bool isBacpac);
        /// <summary>
        /// Takes a path, an offset and a length, so a large file can be fetched in successive
        /// pieces by moving offset forward.
        /// </summary>
        public byte[] GetSqlBackupBinaryChunk(int itemId, string path, int offset, int length);
        /// <summary>
        /// Upload counterpart of the chunk read, taking one byte chunk per call for the named file
        /// and returning a string.
        /// </summary>
        public string AppendSqlBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk);
        /// <summary>
        /// Restore accepts two file lists: files uploaded by the caller and files already in the
        /// package.
        /// </summary>
        int RestoreSqlDatabase(int itemId, string[] uploadedFiles, string[] packageFiles);
        int TruncateSqlDatabase(int itemId);
        DatabaseBrowserConfiguration GetDatabaseBrowserConfiguration(int packageId, string groupName);
        DatabaseBrowserConfiguration GetDatabaseBrowserLogonScript(int packageId, string groupName, string username);

        /// <summary>
        /// Same paging parameters as the database listing, applied to SQL users.
        /// </summary>
        DataSet GetRawSqlUsersPaged(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows);
        
        List<SqlUser> GetSqlUsers(int packageId, string groupName, bool recursive);
        
        SqlUser GetSqlUser(int itemId);
        int AddSqlUser(SqlUser item, string groupName);
        int UpdateSqlUser(SqlUser item);
        int DeleteSqlUser(int itemId);

        /// <summary>
        /// Replaces a user's host names with a whole list in one call, while DeleteSqlUserHost
        /// removes a single name.
        /// </summary>
        int UpdateSqlUserHosts(int itemId, List<string> hostNames);

        int DeleteSqlUserHost(int itemId, string hostName);
        string[] GetSqlUserHosts(int itemId);
        void AttachDatabaseToUser(int sqlUserId, string sqlDatabaseName);
        List<ApplicationPoolUserInfo> GetApplicationPoolUsers(int packageId, string groupName);

        // import
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);

        // backup/restore
        int BackupItem(string tempFolder, XmlWriter writer, Providers.Base.Common.ServiceProviderItem item, ResourceGroupInfo group);
        /// <summary>
        /// RestoreItem reads from an XmlNode where BackupItem writes to an XmlWriter, and both work
        /// inside tempFolder.
        /// </summary>
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName,
                        int packageId, int serviceId, ResourceGroupInfo group);
        
        /// <summary>
        /// Policies are read per user id and come back as UserSettings, one call for MS SQL and one
        /// for MySQL.
        /// </summary>
        UserSettings GetMsSqlPolicy(int userId);

        UserSettings GetMySqlPolicy(int userId);

        int GetSqlDatabasesCountByPackageId(int packageId);

        int GetSqlUsersCountByPackageId(int packageId);

        MySqlServiceHostConfig GetMySqlServiceHostConfig(int packageId, string groupName);

        void SyncServiceUserHosts(int serviceId);

        /// <summary>
        /// Suspends a SQL database.
        /// </summary>
        int SuspendDatabase(int itemId, ServiceItemSuspendOrigin origin = ServiceItemSuspendOrigin.System);

        /// <summary>
        /// Resumes a suspended SQL database.
        /// </summary>
        int ResumeDatabase(int itemId);

        /// <summary>
        /// Returns the current state of a SQL database.
        /// </summary>
        DatabaseState GetDatabaseState(int itemId);

        /// <summary>
        /// Batch form of GetDatabaseState, keyed by item id, for the ids in itemIds within the
        /// given package and group.
        /// </summary>
        Dictionary<int, DatabaseState> GetDatabaseStates(int packageId, string groupName, int[] itemIds);
    }
}
