// The database server contract that the server agent's "DatabaseServer" service (TalleRex.Providers.WebServices) casts its provider to; its
// members are the calls of TalleRex.Server's DatabaseServerController. SqlDatabase and SqlUser are service items.
using System;

namespace TalleRex.Providers.Database
{
    public interface IDatabaseServer
    {
        bool CheckConnectivity(string databaseName, string username, string password);
        System.Data.DataSet ExecuteSqlQuery(string databaseName, string commandText);
        void ExecuteSqlNonQuery(string databaseName, string commandText);
        System.Data.DataSet ExecuteSqlQuerySafe(string databaseName, string username, string password, string commandText);
        void ExecuteSqlNonQuerySafe(string databaseName, string username, string password, string commandText);
        bool DatabaseExists(string databaseName);
        string[] GetDatabases();
        SqlDatabase GetDatabase(string databaseName);
        void CreateDatabase(SqlDatabase database);
        void UpdateDatabase(SqlDatabase database);
        void DeleteDatabase(string databaseName);
        void TruncateDatabase(string databaseName);
        byte[] GetTempFileBinaryChunk(string path, long offset, int length);
        string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk);
        string BackupDatabase(string databaseName, string backupName, bool zipBackup);
        void RestoreDatabase(string databaseName, string[] fileNames);
        bool UserExists(string userName);
        string[] GetUsers();
        SqlUser GetUser(string username, string[] databases);
        void CreateUser(SqlUser user, string password);
        void UpdateUser(SqlUser user, string[] databases);
        void DeleteUser(string username, string[] databases);
        void ChangeUserPassword(string username, string password);
    }

    [Serializable]
    public class SqlDatabase : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
    }

    [Serializable]
    public class SqlUser : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        /// <summary>The password the enterprise server hands to the agent's CreateUser and ChangeUserPassword.</summary>
        public string Password { get; set; }
    }
}
