/*
 * Exposes remote database administration as blocking calls: connectivity checks, SQL execution,
 * database and user management, backup, restore and chunked temp-file transfer. Each method builds
 * an endpoint through EnviromentHelper and sends one request through ServiceProxy, waiting on it
 * with AsyncHelpers.RunSync. An unsuccessful result is turned into a System.Exception carrying
 * result.Error; otherwise Data is returned or the call simply completes. Calls share no state, so
 * the only ordering is what the caller imposes, such as reading or appending file chunks in
 * sequence.
 */
namespace TalleRex.CoreEsToServerProxy.Proxy
{
    using System.Data;
    using Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    using Core.Common.Extensions;
    using TalleRex.Providers.Database;

    public class DatabaseServer : ServiceProxy
    {
        /// <summary>
        /// Uses the two-type-argument POST form, so the reply Data is a string, which ToBool turns
        /// into a bool. The credentials travel in the body next to the database name.
        /// </summary>
        public bool CheckConnectivity(string databaseName, string username, string password)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync<string, object>(EnviromentHelper.CheckConnectivity, new
                {
                    databaseName = databaseName,
                    username = username,
                    password = password
                })
            );

            // A failed request throws rather than returning false, so false only ever comes from a
            // successful reply.
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data.ToBool();
        }

        /// <summary>
        /// commandText is passed on unchanged, and the rows come back typed as a
        /// System.Data.DataSet.
        /// </summary>
        public DataSet ExecuteSqlQuery(string databaseName, string commandText)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync<DataSet, object>(EnviromentHelper.ExecuteSqlQuery, new
                {
                    databaseName = databaseName,
                    commandText = commandText
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// Uses the non-generic POST, so no data is read back; success or an exception is all the
        /// caller learns.
        /// </summary>
        public void ExecuteSqlNonQuery(string databaseName, string commandText)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.ExecuteSqlNonQuery, new
                {
                    databaseName = databaseName,
                    commandText = commandText
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Same request shape as ExecuteSqlNonQuery, but it also sends a username and password in
        /// the body.
        /// </summary>
        public void ExecuteSqlNonQuerySafe(string databaseName, string username, string password, string commandText)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.ExecuteSqlNonQuerySafe, new
                {
                    databaseName = databaseName,
                    username = username,
                    password = password,
                    commandText = commandText
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Same pattern as UserExists: the name is built into the endpoint, and the string reply is
        /// turned into a bool with ToBool.
        /// </summary>
        public bool DatabaseExists(string databaseName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string>(EnviromentHelper.DatabaseExists(databaseName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data.ToBool();
        }

        public string[] GetDatabases()
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string[]>(EnviromentHelper.GetDatabases)
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public SqlDatabase GetDatabase(string databaseName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<SqlDatabase>(EnviromentHelper.GetDatabase(databaseName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// The SqlDatabase object itself is the POST body, not wrapped in an anonymous object;
        /// UpdateDatabase sends it the same way.
        /// </summary>
        public void CreateDatabase(SqlDatabase database)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.CreateDatabase, database)
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public void UpdateDatabase(SqlDatabase database)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.UpdateDatabase, database)
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// The database name goes into the endpoint, and the call is sent as a DELETE.
        /// </summary>
        public void DeleteDatabase(string databaseName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendDeleteRequestAsync(EnviromentHelper.DeleteDatabase(databaseName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Sent as a GET with no type argument, so only success is checked and nothing is returned.
        /// </summary>
        public void TruncateDatabase(string databaseName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync(EnviromentHelper.TruncateDatabase(databaseName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Uses SendPostContentRequestAsync, whose Data comes back as raw bytes. For example, a
        /// caller reading 4096 bytes at a time would pass offset 0, then 4096, then 8192, with
        /// length 4096 each time.
        /// </summary>
        public byte[] GetTempFileBinaryChunk(string path, int offset, int length)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostContentRequestAsync(EnviromentHelper.GetTempFileBinaryChunk, new
                {
                    path = path,
                    offset = offset,
                    length = length
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// The chunk bytes go in the POST body with fileName and path, and the string the server
        /// returns is handed back unchanged. Calls for one file run one after another, since each
        /// blocks until done.
        /// </summary>
        public string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync<string, object>(EnviromentHelper.AppendTempFileBinaryChunk, new
                {
                    fileName = fileName,
                    path = path,
                    chunk = chunk
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// All three arguments, including the zipBackup flag, are built into the GET endpoint by
        /// EnviromentHelper.BackupDatabase; the string reply is returned as is.
        /// </summary>
        public string BackupDatabase(string databaseName, string backupName, bool zipBackup)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string>(EnviromentHelper.BackupDatabase(databaseName, backupName, zipBackup))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// Sends the whole list of file names in one POST body together with the target database
        /// name.
        /// </summary>
        public void RestoreDatabase(string databaseName, string[] fileNames)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.RestoreDatabase, new
                {
                    databaseName = databaseName,
                    fileNames = fileNames
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public bool UserExists(string userName)
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string>(EnviromentHelper.UserExists(userName))
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data.ToBool();
        }

        public string[] GetUsers()
        {
            var result = AsyncHelpers.RunSync(()
                => SendGetRequestAsync<string[]>(EnviromentHelper.GetUsers)
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// Reads a user but is sent as a POST, carrying the username and the databases array in the
        /// body; the reply is typed as SqlUser.
        /// </summary>
        public SqlUser GetUser(string username, string[] databases)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync<SqlUser, object>(EnviromentHelper.GetUser, new
                {
                    username = username,
                    databases = databases
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        /// <summary>
        /// The password travels in the body beside the SqlUser object rather than inside it.
        /// </summary>
        public void CreateUser(SqlUser user, string password)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.CreateUser, new
                {
                    user = user,
                    password = password
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// The databases array is sent alongside the SqlUser in the same POST body.
        /// </summary>
        public void UpdateUser(SqlUser user, string[] databases)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.UpdateUser, new
                {
                    user = user,
                    databases = databases
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Sent as a POST with the username and databases array in the body, not as a DELETE like
        /// DeleteDatabase.
        /// </summary>
        public void DeleteUser(string username, string[] databases)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.DeleteUser, new
                {
                    username = username,
                    databases = databases
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        /// <summary>
        /// Only the username and the new password are sent; there is no data in the reply, and a
        /// failed request throws.
        /// </summary>
        public void ChangeUserPassword(string username, string password)
        {
            var result = AsyncHelpers.RunSync(()
                => SendPostRequestAsync(EnviromentHelper.ChangeUserPassword, new
                {
                    username = username,
                    password = password
                })
            );

            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }
    }
}
