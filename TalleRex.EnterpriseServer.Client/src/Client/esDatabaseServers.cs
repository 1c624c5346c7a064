/*
 * Exposes the enterprise server's database operations as client calls: MS SQL and MySQL policies,
 * databases, database users and their hosts, backups, browser settings, application pool users and
 * database state. Every operation comes as a pair of methods that post to the same path string,
 * "esDatabaseServers/" followed by the operation name, resolved through EnviromentHelper.GetUri.
 * The blocking form hands a task-producing lambda to AsyncHelpers.RunSync, while the async form
 * awaits the inherited SendPostRequestAsync directly. A single scalar argument is posted as the
 * bare value, and several arguments are packed into one anonymous object. A response with
 * IsSuccess false is rethrown through GetException, otherwise its Data comes back unchanged, and
 * the class keeps no state between calls.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.ApplicationPool;
using TalleRex.EnterpriseServer.Base.DatabaseServers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Database;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client;

/// <summary>
/// Adds no fields or constructors, so an instance holds only what ServiceProxy holds, and every
/// request goes out through the inherited SendPostRequestAsync.
/// </summary>
public class esDatabaseServers : ServiceProxy
{

    #region GetMsSqlPolicy

    /// <summary>
    /// The userId is posted as a bare integer, not wrapped in an object, so the receiving side gets
    /// the number itself as the request body.
    /// </summary>
    public UserSettings GetMsSqlPolicy(int userId)
    {
        // Passing a lambda rather than a started task lets AsyncHelpers.RunSync decide when the
        // request task is created.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMsSqlPolicy"), userId));

        // The success flag is checked before Data is touched, so a failed call never hands back a
        // default or partial UserSettings.
        if (!response.IsSuccess)
        {
            // The caller sees whatever exception GetException returns for this response; nothing
            // here catches or wraps it.
            throw response.GetException();
        }

        // No null check is made on success, so a null Data from the server reaches the caller as
        // null.
        return response.Data;
    }

    /// <summary>
    /// Uses the same path and the same bare userId body as the blocking GetMsSqlPolicy, so both
    /// forms must change together or they will reach different operations.
    /// </summary>
    public async Task<UserSettings> GetMsSqlPolicyAsync(int userId)
    {
        var response = await this.SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMsSqlPolicy"), userId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetMySqlPolicy

    /// <summary>
    /// Same request shape as the MS SQL policy call; only the path segment differs, and that
    /// segment alone selects which policy comes back.
    /// </summary>
    public UserSettings GetMySqlPolicy(int userId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMySqlPolicy"), userId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited counterpart of GetMySqlPolicy with an identical path and body.
    /// </summary>
    public async Task<UserSettings> GetMySqlPolicyAsync(int userId)
    {
        var response = await this.SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMySqlPolicy"), userId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetMySqlLinuxPolicy

    /// <summary>
    /// Third policy variant, again differing from the other two only in the path segment, with the
    /// userId still sent unwrapped.
    /// </summary>
    public UserSettings GetMySqlLinuxPolicy(int userId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMySqlLinuxPolicy"), userId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of GetMySqlLinuxPolicy; the path strings of the pair have to stay identical.
    /// </summary>
    public async Task<UserSettings> GetMySqlLinuxPolicyAsync(int userId)
    {
        var response = await this.SendPostRequestAsync<UserSettings, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMySqlLinuxPolicy"), userId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetMySqlServiceHostConfig

    /// <summary>
    /// With two arguments, the values go into an anonymous object whose property names are taken
    /// from the parameter names, so renaming packageId or groupName renames the field the server
    /// receives. For example, packageId 12 and groupName "g1" give an object with packageId = 12
    /// and groupName = "g1".
    /// </summary>
    public MySqlServiceHostConfig GetMySqlServiceHostConfig(int packageId, string groupName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MySqlServiceHostConfig, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMySqlServiceHostConfig"), new { packageId, groupName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited form of GetMySqlServiceHostConfig that builds the same two-property body.
    /// </summary>
    public async Task<MySqlServiceHostConfig> GetMySqlServiceHostConfigAsync(int packageId, string groupName)
    {
        var response = await this.SendPostRequestAsync<MySqlServiceHostConfig, object>(EnviromentHelper.GetUri("esDatabaseServers/GetMySqlServiceHostConfig"), new { packageId, groupName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region SyncServiceUserHosts

    /// <summary>
    /// Returns nothing: it uses the SendPostRequestAsync overload with one type argument and never
    /// reads Data, so a caller learns only whether the call succeeded or threw.
    /// </summary>
    public void SyncServiceUserHosts(int serviceId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esDatabaseServers/SyncServiceUserHosts"), serviceId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Returns a plain Task, and an unsuccessful response surfaces as the faulted task's exception
    /// when it is awaited.
    /// </summary>
    public async Task SyncServiceUserHostsAsync(int serviceId)
    {
        var response = await this.SendPostRequestAsync<int>(EnviromentHelper.GetUri("esDatabaseServers/SyncServiceUserHosts"), serviceId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    #endregion

    #region GetRawSqlDatabasesPaged

    /// <summary>
    /// All seven values go into one object unchanged. The client does no paging arithmetic or
    /// validation, so startRow 40 with maximumRows 20 is sent exactly as 40 and 20, and null filter
    /// or sort strings are posted as null.
    /// </summary>
    public DataSet GetRawSqlDatabasesPaged(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esDatabaseServers/GetRawSqlDatabasesPaged"), new { packageId, groupName, filterColumn, filterValue, sortColumn, startRow, maximumRows }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Same seven-property body as the blocking paged call; the returned DataSet is the server's
    /// result passed through untouched.
    /// </summary>
    public async Task<DataSet> GetRawSqlDatabasesPagedAsync(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var response = await this.SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esDatabaseServers/GetRawSqlDatabasesPaged"), new { packageId, groupName, filterColumn, filterValue, sortColumn, startRow, maximumRows });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlDatabases

    /// <summary>
    /// The recursive flag is posted as is next to packageId and groupName; its effect is decided
    /// entirely by the receiving operation.
    /// </summary>
    public SqlDatabase[] GetSqlDatabases(int packageId, string groupName, bool recursive)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SqlDatabase[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabases"), new { packageId, groupName, recursive }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of GetSqlDatabases with the same three-property body.
    /// </summary>
    public async Task<SqlDatabase[]> GetSqlDatabasesAsync(int packageId, string groupName, bool recursive)
    {
        var response = await this.SendPostRequestAsync<SqlDatabase[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabases"), new { packageId, groupName, recursive });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlDatabasesCount

    /// <summary>
    /// Only packageId is sent, unwrapped, with no group name, so this count is not narrowed by
    /// group on the client side.
    /// </summary>
    public int GetSqlDatabasesCount(int packageId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabasesCount"), packageId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Returns the server's integer unchanged; a failure throws instead of yielding zero.
    /// </summary>
    public async Task<int> GetSqlDatabasesCountAsync(int packageId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabasesCount"), packageId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlDatabasesByServiceId

    /// <summary>
    /// Adds serviceId to the body used by GetSqlDatabases, posting four named properties in one
    /// object.
    /// </summary>
    public SqlDatabase[] GetSqlDatabasesByServiceId(int packageId, int serviceId, string groupName, bool recursive)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SqlDatabase[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabasesByServiceId"), new { packageId, serviceId, groupName, recursive }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of GetSqlDatabasesByServiceId that builds the identical four-property object.
    /// </summary>
    public async Task<SqlDatabase[]> GetSqlDatabasesByServiceIdAsync(int packageId, int serviceId, string groupName, bool recursive)
    {
        var response = await this.SendPostRequestAsync<SqlDatabase[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabasesByServiceId"), new { packageId, serviceId, groupName, recursive });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlDatabase

    /// <summary>
    /// A single database is requested by its itemId alone, posted as the bare integer.
    /// </summary>
    public SqlDatabase GetSqlDatabase(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SqlDatabase, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabase"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<SqlDatabase> GetSqlDatabaseAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<SqlDatabase, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlDatabase"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region AddSqlDatabase

    /// <summary>
    /// The SqlDatabase instance is nested in the body under the property name "item", taken from
    /// the parameter name. The returned integer is handed back without any client-side reading of
    /// its sign or value.
    /// </summary>
    public int AddSqlDatabase(int packageId, SqlDatabase item, string groupName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/AddSqlDatabase"), new { packageId, item, groupName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of AddSqlDatabase with the same packageId, item and groupName body.
    /// </summary>
    public async Task<int> AddSqlDatabaseAsync(int packageId, SqlDatabase item, string groupName)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/AddSqlDatabase"), new { packageId, item, groupName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region UpdateSqlDatabase

    /// <summary>
    /// Sends the target itemId and the full SqlDatabase object together; whatever integer the
    /// server answers with is returned as it comes.
    /// </summary>
    public int UpdateSqlDatabase(int itemId, SqlDatabase item)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/UpdateSqlDatabase"), new { itemId, item }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> UpdateSqlDatabaseAsync(int itemId, SqlDatabase item)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/UpdateSqlDatabase"), new { itemId, item });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region DeleteSqlDatabase

    /// <summary>
    /// Deletion is requested by itemId alone, and a reported failure is thrown before the returned
    /// integer is read.
    /// </summary>
    public int DeleteSqlDatabase(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/DeleteSqlDatabase"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> DeleteSqlDatabaseAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/DeleteSqlDatabase"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region BackupSqlDatabase

    /// <summary>
    /// All six arguments, including the three flags, are sent unchanged in one object, and the
    /// string that comes back is returned without being parsed or checked.
    /// </summary>
    public string BackupSqlDatabase(int itemId, string backupName, bool zipBackup, bool download, string folderName, bool isBacpac)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esDatabaseServers/BackupSqlDatabase"), new { itemId, backupName, zipBackup, download, folderName, isBacpac }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<string> BackupSqlDatabaseAsync(int itemId, string backupName, bool zipBackup, bool download, string folderName, bool isBacpac)
    {
        var response = await this.SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esDatabaseServers/BackupSqlDatabase"), new { itemId, backupName, zipBackup, download, folderName, isBacpac });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Each call fetches one piece, and this method keeps no position between calls, so the caller
    /// advances offset itself. Reading in 65536-byte pieces means offsets 0, then 65536, then
    /// 131072, with length 65536 each time.
    /// </summary>
    public byte[] GetSqlBackupBinaryChunk(int itemId, string path, int offset, int length)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlBackupBinaryChunk"), new { itemId, path, offset, length }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited form of the chunk read, posting the same itemId, path, offset and length.
    /// </summary>
    public async Task<byte[]> GetSqlBackupBinaryChunkAsync(int itemId, string path, int offset, int length)
    {
        var response = await this.SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlBackupBinaryChunk"), new { itemId, path, offset, length });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The body carries no offset, only fileName, path and the chunk bytes, so the order in which a
    /// caller makes these calls is the only ordering information the requests carry.
    /// </summary>
    public string AppendSqlBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esDatabaseServers/AppendSqlBackupBinaryChunk"), new { itemId, fileName, path, chunk }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited form of the chunk append. Calls for one file should be awaited one after another,
    /// since the request gives no position for the bytes.
    /// </summary>
    public async Task<string> AppendSqlBackupBinaryChunkAsync(int itemId, string fileName, string path, byte[] chunk)
    {
        var response = await this.SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esDatabaseServers/AppendSqlBackupBinaryChunk"), new { itemId, fileName, path, chunk });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region RestoreSqlDatabase

    /// <summary>
    /// Both file-name arrays are posted as whole arrays inside one object; the client does not
    /// check that either one is non-empty.
    /// </summary>
    public int RestoreSqlDatabase(int itemId, string[] uploadedFiles, string[] packageFiles)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/RestoreSqlDatabase"), new { itemId, uploadedFiles, packageFiles }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> RestoreSqlDatabaseAsync(int itemId, string[] uploadedFiles, string[] packageFiles)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/RestoreSqlDatabase"), new { itemId, uploadedFiles, packageFiles });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region TruncateSqlDatabase

    /// <summary>
    /// Truncation is requested by bare itemId, with the same throw-on-failure rule as every other
    /// call here.
    /// </summary>
    public int TruncateSqlDatabase(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/TruncateSqlDatabase"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of TruncateSqlDatabase that posts the same bare itemId.
    /// </summary>
    public async Task<int> TruncateSqlDatabaseAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/TruncateSqlDatabase"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetDatabaseBrowserConfiguration

    /// <summary>
    /// Browser settings are looked up by package and group, posted as a two-property object.
    /// </summary>
    public DatabaseBrowserConfiguration GetDatabaseBrowserConfiguration(int packageId, string groupName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DatabaseBrowserConfiguration, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseBrowserConfiguration"), new { packageId, groupName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<DatabaseBrowserConfiguration> GetDatabaseBrowserConfigurationAsync(int packageId, string groupName)
    {
        var response = await this.SendPostRequestAsync<DatabaseBrowserConfiguration, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseBrowserConfiguration"), new { packageId, groupName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Adds username to the package and group values, yet deserializes the reply into the same
    /// DatabaseBrowserConfiguration type as GetDatabaseBrowserConfiguration.
    /// </summary>
    public DatabaseBrowserConfiguration GetDatabaseBrowserLogonScript(int packageId, string groupName, string username)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DatabaseBrowserConfiguration, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseBrowserLogonScript"), new { packageId, groupName, username }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of GetDatabaseBrowserLogonScript that sends the same three properties.
    /// </summary>
    public async Task<DatabaseBrowserConfiguration> GetDatabaseBrowserLogonScriptAsync(int packageId, string groupName, string username)
    {
        var response = await this.SendPostRequestAsync<DatabaseBrowserConfiguration, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseBrowserLogonScript"), new { packageId, groupName, username });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetRawSqlUsersPaged

    /// <summary>
    /// Mirrors GetRawSqlDatabasesPaged property for property, differing only in the path segment,
    /// so the same pass-through rules for paging and filter values apply.
    /// </summary>
    public DataSet GetRawSqlUsersPaged(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esDatabaseServers/GetRawSqlUsersPaged"), new { packageId, groupName, filterColumn, filterValue, sortColumn, startRow, maximumRows }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited form of GetRawSqlUsersPaged with the same seven-property body.
    /// </summary>
    public async Task<DataSet> GetRawSqlUsersPagedAsync(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var response = await this.SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esDatabaseServers/GetRawSqlUsersPaged"), new { packageId, groupName, filterColumn, filterValue, sortColumn, startRow, maximumRows });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlUsers

    /// <summary>
    /// Same packageId, groupName and recursive body as GetSqlDatabases, answered with SqlUser items
    /// instead.
    /// </summary>
    public SqlUser[] GetSqlUsers(int packageId, string groupName, bool recursive)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SqlUser[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUsers"), new { packageId, groupName, recursive }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<SqlUser[]> GetSqlUsersAsync(int packageId, string groupName, bool recursive)
    {
        var response = await this.SendPostRequestAsync<SqlUser[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUsers"), new { packageId, groupName, recursive });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlUsersCountByPackageId

    /// <summary>
    /// Unlike the list call, this count sends only the bare packageId, with no group name and no
    /// recursive flag.
    /// </summary>
    public int GetSqlUsersCountByPackageId(int packageId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUsersCountByPackageId"), packageId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> GetSqlUsersCountByPackageIdAsync(int packageId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUsersCountByPackageId"), packageId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetSqlUser

    /// <summary>
    /// Fetches one user by bare itemId; a null Data on success is passed through as null.
    /// </summary>
    public SqlUser GetSqlUser(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<SqlUser, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUser"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<SqlUser> GetSqlUserAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<SqlUser, object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUser"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region AddSqlUser

    /// <summary>
    /// The SqlUser object travels nested under "item", in the same three-property shape used by
    /// AddSqlDatabase.
    /// </summary>
    public int AddSqlUser(int packageId, SqlUser item, string groupName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/AddSqlUser"), new { packageId, item, groupName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> AddSqlUserAsync(int packageId, SqlUser item, string groupName)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/AddSqlUser"), new { packageId, item, groupName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region UpdateSqlUser

    /// <summary>
    /// Posts itemId with the full SqlUser object and returns the server's integer unchanged.
    /// </summary>
    public int UpdateSqlUser(int itemId, SqlUser item)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/UpdateSqlUser"), new { itemId, item }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> UpdateSqlUserAsync(int itemId, SqlUser item)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/UpdateSqlUser"), new { itemId, item });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region DeleteSqlUser

    /// <summary>
    /// Removes a user by bare itemId and throws on failure before reading the integer result.
    /// </summary>
    public int DeleteSqlUser(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/DeleteSqlUser"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> DeleteSqlUserAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/DeleteSqlUser"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region Hosts

    /// <summary>
    /// The whole hostNames array goes in one request, and a null array is posted as null rather
    /// than being rejected here.
    /// </summary>
    public int UpdateSqlUserHosts(int itemId, string[] hostNames)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/UpdateSqlUserHosts"), new { itemId, hostNames }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> UpdateSqlUserHostsAsync(int itemId, string[] hostNames)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/UpdateSqlUserHosts"), new { itemId, hostNames });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Unlike UpdateSqlUserHosts, this names one host as a single string alongside the itemId.
    /// </summary>
    public int DeleteSqlUserHost(int itemId, string hostName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/DeleteSqlUserHost"), new { itemId, hostName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> DeleteSqlUserHostAsync(int itemId, string hostName)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/DeleteSqlUserHost"), new { itemId, hostName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Returns the host names array exactly as deserialized from Data, with no copying or sorting
    /// on the client.
    /// </summary>
    public string[] GetSqlUserHosts(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUserHosts"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<string[]> GetSqlUserHostsAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetSqlUserHosts"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region GetApplicationPoolUsers

    /// <summary>
    /// Looks up application pool users by package and group, using the same two-property body shape
    /// as the MySQL host config call.
    /// </summary>
    public ApplicationPoolUserInfo[] GetApplicationPoolUsers(int packageId, string groupName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ApplicationPoolUserInfo[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetApplicationPoolUsers"), new { packageId, groupName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<ApplicationPoolUserInfo[]> GetApplicationPoolUsersAsync(int packageId, string groupName)
    {
        var response = await this.SendPostRequestAsync<ApplicationPoolUserInfo[], object>(EnviromentHelper.GetUri("esDatabaseServers/GetApplicationPoolUsers"), new { packageId, groupName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion

    #region Management of databases

    /// <summary>
    /// Suspension is requested by bare itemId; the integer reply is returned without any client
    /// interpretation.
    /// </summary>
    public int SuspendDatabase(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/SuspendDatabase"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> SuspendDatabaseAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/SuspendDatabase"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Counterpart to SuspendDatabase, using the same bare-itemId body and path pattern.
    /// </summary>
    public int ResumeDatabase(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/ResumeDatabase"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> ResumeDatabaseAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esDatabaseServers/ResumeDatabase"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Reads one database's state by bare itemId, and the DatabaseState value comes straight from
    /// Data.
    /// </summary>
    public DatabaseState GetDatabaseState(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DatabaseState, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseState"), itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<DatabaseState> GetDatabaseStateAsync(int itemId)
    {
        var response = await this.SendPostRequestAsync<DatabaseState, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseState"), itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The itemIds array is sent whole next to packageId and groupName, and the reply is a
    /// dictionary keyed by integer. Which ids appear as keys depends entirely on what the server
    /// returns.
    /// </summary>
    public Dictionary<int, DatabaseState> GetDatabaseStates(int packageId, string groupName, int[] itemIds)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Dictionary<int, DatabaseState>, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseStates"), new { packageId, groupName, itemIds }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited form of GetDatabaseStates that builds the same three-property body and returns the
    /// deserialized dictionary unchanged.
    /// </summary>
    public async Task<Dictionary<int, DatabaseState>> GetDatabaseStatesAsync(int packageId, string groupName, int[] itemIds)
    {
        var response = await this.SendPostRequestAsync<Dictionary<int, DatabaseState>, object>(EnviromentHelper.GetUri("esDatabaseServers/GetDatabaseStates"), new { packageId, groupName, itemIds });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    #endregion
}
