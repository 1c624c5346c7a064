// The "DatabaseServer" service that TalleRex.Server's DatabaseServerController creates with `new DatabaseServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Providers.Database;
using TalleRex.Core.Web;

namespace TalleRex.Providers.Database.WebServices
{
    public class DatabaseServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.Database.IDatabaseServer DatabaseServerProvider
        {
            get { return (TalleRex.Providers.Database.IDatabaseServer)Provider; }
        }

        public bool CheckConnectivity(string databaseName, string username, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckConnectivity", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.CheckConnectivity(databaseName, username, password);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckConnectivity", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckConnectivity", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Data.DataSet ExecuteSqlQuery(string databaseName, string commandText)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExecuteSqlQuery", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.ExecuteSqlQuery(databaseName, commandText);
                TalleRex.Core.Log.WriteEnd("'{0}' ExecuteSqlQuery", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExecuteSqlQuery", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ExecuteSqlNonQuery(string databaseName, string commandText)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExecuteSqlNonQuery", ProviderSettings.ProviderName);
                DatabaseServerProvider.ExecuteSqlNonQuery(databaseName, commandText);
                TalleRex.Core.Log.WriteEnd("'{0}' ExecuteSqlNonQuery", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExecuteSqlNonQuery", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public System.Data.DataSet ExecuteSqlQuerySafe(string databaseName, string username, string password, string commandText)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExecuteSqlQuerySafe", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.ExecuteSqlQuerySafe(databaseName, username, password, commandText);
                TalleRex.Core.Log.WriteEnd("'{0}' ExecuteSqlQuerySafe", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExecuteSqlQuerySafe", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ExecuteSqlNonQuerySafe(string databaseName, string username, string password, string commandText)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExecuteSqlNonQuerySafe", ProviderSettings.ProviderName);
                DatabaseServerProvider.ExecuteSqlNonQuerySafe(databaseName, username, password, commandText);
                TalleRex.Core.Log.WriteEnd("'{0}' ExecuteSqlNonQuerySafe", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExecuteSqlNonQuerySafe", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool DatabaseExists(string databaseName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DatabaseExists", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.DatabaseExists(databaseName);
                TalleRex.Core.Log.WriteEnd("'{0}' DatabaseExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DatabaseExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetDatabases()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDatabases", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.GetDatabases();
                TalleRex.Core.Log.WriteEnd("'{0}' GetDatabases", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDatabases", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Database.SqlDatabase GetDatabase(string databaseName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDatabase", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.GetDatabase(databaseName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDatabase", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateDatabase(TalleRex.Providers.Database.SqlDatabase database)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateDatabase", ProviderSettings.ProviderName);
                DatabaseServerProvider.CreateDatabase(database);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateDatabase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateDatabase(TalleRex.Providers.Database.SqlDatabase database)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDatabase", ProviderSettings.ProviderName);
                DatabaseServerProvider.UpdateDatabase(database);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDatabase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDatabase(string databaseName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDatabase", ProviderSettings.ProviderName);
                DatabaseServerProvider.DeleteDatabase(databaseName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDatabase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void TruncateDatabase(string databaseName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TruncateDatabase", ProviderSettings.ProviderName);
                DatabaseServerProvider.TruncateDatabase(databaseName);
                TalleRex.Core.Log.WriteEnd("'{0}' TruncateDatabase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TruncateDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetTempFileBinaryChunk(string path, long offset, int length)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.GetTempFileBinaryChunk(path, offset, length);
                TalleRex.Core.Log.WriteEnd("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.AppendTempFileBinaryChunk(fileName, path, chunk);
                TalleRex.Core.Log.WriteEnd("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string BackupDatabase(string databaseName, string backupName, bool zipBackup)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' BackupDatabase", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.BackupDatabase(databaseName, backupName, zipBackup);
                TalleRex.Core.Log.WriteEnd("'{0}' BackupDatabase", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' BackupDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RestoreDatabase(string databaseName, string[] fileNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RestoreDatabase", ProviderSettings.ProviderName);
                DatabaseServerProvider.RestoreDatabase(databaseName, fileNames);
                TalleRex.Core.Log.WriteEnd("'{0}' RestoreDatabase", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RestoreDatabase", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool UserExists(string userName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UserExists", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.UserExists(userName);
                TalleRex.Core.Log.WriteEnd("'{0}' UserExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UserExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetUsers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsers", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.GetUsers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TalleRex.Providers.Database.SqlUser GetUser(string username, string[] databases)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUser", ProviderSettings.ProviderName);
                var result = DatabaseServerProvider.GetUser(username, databases);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateUser(SqlUser user, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateUser", ProviderSettings.ProviderName);
                DatabaseServerProvider.CreateUser(user, password);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateUser(SqlUser user, string[] databases)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateUser", ProviderSettings.ProviderName);
                DatabaseServerProvider.UpdateUser(user, databases);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteUser(string username, string[] databases)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteUser", ProviderSettings.ProviderName);
                DatabaseServerProvider.DeleteUser(username, databases);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeUserPassword(string username, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeUserPassword", ProviderSettings.ProviderName);
                DatabaseServerProvider.ChangeUserPassword(username, password);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeUserPassword", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeUserPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
