/*
 * Exposes database-server operations over HTTP. Every action is a POST, and each one forwards its
 * arguments to the injected IDatabaseServerController and returns that result unchanged. The only
 * state is that one backend reference: the constructor sets it and every action uses it. Each
 * action carries Access attributes that pair a PeerPerm entry with a role level. Reads sit at
 * Access, creates at PackageAdmin, deletions at SubAdmin and most changes at User; the policy
 * reads, GetMySqlServiceHostConfig and SyncServiceUserHosts carry fewer entries than the rest. The
 * Add and Update actions also write an id from their own parameters into the posted object before
 * passing it on.
 */
using System.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.DatabaseServers;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Authorize at class level applies to every action, so no endpoint here is reachable anonymously.
/// The route template uses ASP.NET Core's token replacement, which drops the Controller suffix, so
/// GetSqlUsers is served at esDatabaseServers/GetSqlUsers. Renaming a method therefore changes its
/// URL.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esDatabaseServersController : ControllerBase
{
    /// <summary>
    /// The single backend every action delegates to. It is readonly and is assigned only in the
    /// constructor, so it cannot be swapped while a request runs.
    /// </summary>
    private readonly IDatabaseServerController _databaseServerController;

    /// <summary>
    /// ASP.NET Core builds the controller through dependency injection, so an
    /// IDatabaseServerController must be registered in the container. Without that registration,
    /// activation fails before any action runs.
    /// </summary>
    public esDatabaseServersController(IDatabaseServerController databaseServerController)
    {
        // The reference is stored as given, with no null check here.
        _databaseServerController = databaseServerController;
    }

    /// <summary>
    /// Two permission entries at Access level are listed for the MS SQL policy read. The userId
    /// parameter is marked with the UserId attribute and passed straight to the backend.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public Base.Users.UserSettings GetMsSqlPolicy([UserId] int userId)
        => _databaseServerController.GetMsSqlPolicy(userId);

    /// <summary>
    /// Only one permission entry guards the MySQL policy read, unlike the broader database actions
    /// further down.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public Base.Users.UserSettings GetMySqlPolicy([UserId] int userId)
        => _databaseServerController.GetMySqlPolicy(userId);

    /// <summary>
    /// The body calls the same backend method as GetMySqlPolicy, so for a given userId both actions
    /// return the same settings. Only the permission entry on the attribute differs between the two
    /// endpoints.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    public Base.Users.UserSettings GetMySqlLinuxPolicy([UserId] int userId)
        => _databaseServerController.GetMySqlPolicy(userId);

    /// <summary>
    /// Both MySQL-related permission entries appear here. The groupName may be null and is
    /// forwarded as is, so handling of a missing group belongs to the backend.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    public Base.DatabaseServers.MySqlServiceHostConfig GetMySqlServiceHostConfig([PackageId(false)] int packageId, string? groupName)
        => _databaseServerController.GetMySqlServiceHostConfig(packageId, groupName);

    /// <summary>
    /// This is the only action with a single permission entry at User level. Its serviceId
    /// parameter carries no parameter attribute, unlike the package, user and item ids elsewhere.
    /// It returns nothing, so a caller learns of failure only through an exception.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_SyncServiceUserHosts, PeerRoles.RoleAccessType.User)]
    public void SyncServiceUserHosts(int serviceId)
        => _databaseServerController.SyncServiceUserHosts(serviceId);

    /// <summary>
    /// The paging and filter arguments pass through untouched. startRow and maximumRows reach the
    /// backend exactly as posted, for example startRow 20 with maximumRows 10 for the third page of
    /// ten. The result is a raw DataSet rather than typed objects.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public DataSet GetRawSqlDatabasesPaged(
        [PackageId(false)] int packageId, string? groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows
    )
        => _databaseServerController.GetRawSqlDatabasesPaged(packageId, groupName, filterColumn, filterValue, sortColumn, startRow, maximumRows);

    /// <summary>
    /// The recursive flag is forwarded as posted; how far it widens the listing is decided by the
    /// backend.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public List<Providers.Database.SqlDatabase> GetSqlDatabases([PackageId(false)] int packageId, string? groupName, bool recursive)
        => _databaseServerController.GetSqlDatabases(packageId, groupName, recursive);

    /// <summary>
    /// The public action name GetSqlDatabasesCount maps to the backend's
    /// GetSqlDatabasesCountByPackageId. Callers use the shorter name in the URL.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public int GetSqlDatabasesCount([PackageId(false)] int packageId)
        => _databaseServerController.GetSqlDatabasesCountByPackageId(packageId);

    /// <summary>
    /// This takes both a packageId and a serviceId and forwards them together with groupName and
    /// recursive in that order.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public List<Providers.Database.SqlDatabase> GetSqlDatabasesByServiceId([PackageId(false)] int packageId, int serviceId, string? groupName, bool recursive)
        => _databaseServerController.GetSqlDatabasesByServiceId(packageId, serviceId, groupName, recursive);

    /// <summary>
    /// The return type is nullable, so a caller must expect null when the backend finds no database
    /// for itemId.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public Providers.Database.SqlDatabase? GetSqlDatabase([OrgItemId] int itemId)
        => _databaseServerController.GetSqlDatabase(itemId);

    /// <summary>
    /// Creating a database requires the PackageAdmin level on the listed permissions, a higher
    /// level than the User level used for updates.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.PackageAdmin)]
    public int AddSqlDatabase([PackageId(false)] int packageId, Providers.Database.SqlDatabase item, string? groupName)
    {
        // The packageId from the parameter overwrites whatever PackageId the posted item carried,
        // so the id passed to the PackageId attribute is the one the backend sees. Removing this
        // line would let the body's own value through. The incoming object is mutated rather than
        // copied.
        item.PackageId = packageId;
        // The backend's integer result is returned unchanged to the caller.
        return _databaseServerController.AddSqlDatabase(item, groupName);
    }

    /// <summary>
    /// Updates are allowed at User level on any of the five listed permission entries.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int UpdateSqlDatabase([OrgItemId] int itemId, Providers.Database.SqlDatabase item)
    {
        // The route's itemId replaces the item's own Id, so the object the backend updates is the
        // one named by the OrgItemId-marked parameter, not one chosen inside the body.
        item.Id = itemId;
        return _databaseServerController.UpdateSqlDatabase(item);
    }

    /// <summary>
    /// Deleting a database requires the SubAdmin level, the strictest level used among the database
    /// actions here.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.SubAdmin)]
    public int DeleteSqlDatabase([OrgItemId] int itemId)
        => _databaseServerController.DeleteSqlDatabase(itemId);

    /// <summary>
    /// The null-forgiving operator on backupName only silences the compiler's nullability check. A
    /// null backupName still reaches the backend as null, while folderName is forwarded as
    /// nullable.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public string? BackupSqlDatabase([OrgItemId] int itemId, string? backupName, bool zipBackup, bool download, string? folderName, bool isBacpac)
        => _databaseServerController.BackupSqlDatabase(itemId, backupName!, zipBackup, download, folderName, isBacpac);

    /// <summary>
    /// The path, offset and length pass through unchanged, so any range rules for reading a slice
    /// of a backup live in the backend. The byte array result is nullable.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public byte[]? GetSqlBackupBinaryChunk([OrgItemId] int itemId, string? path, int offset, int length)
        => _databaseServerController.GetSqlBackupBinaryChunk(itemId, path!, offset, length);

    /// <summary>
    /// This appends the posted chunk bytes for the given fileName and path. Both strings use the
    /// null-forgiving operator, so a null value still reaches the backend, and the returned string
    /// may be null.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public string? AppendSqlBackupBinaryChunk([OrgItemId] int itemId, string? fileName, string? path, byte[] chunk)
        => _databaseServerController.AppendSqlBackupBinaryChunk(itemId, fileName!, path!, chunk);

    /// <summary>
    /// Both file arrays are forwarded in the order uploadedFiles then packageFiles. Swapping the
    /// arguments would silently change which list the backend treats as uploaded.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int RestoreSqlDatabase([OrgItemId] int itemId, string[] uploadedFiles, string[] packageFiles)
        => _databaseServerController.RestoreSqlDatabase(itemId, uploadedFiles, packageFiles);

    /// <summary>
    /// Truncation sits at User level, the same as restore and backup, while deletion needs
    /// SubAdmin.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int TruncateSqlDatabase([OrgItemId] int itemId)
        => _databaseServerController.TruncateSqlDatabase(itemId);

    /// <summary>
    /// This returns the browser configuration for a package and optional group.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public Base.DatabaseServers.DatabaseBrowserConfiguration GetDatabaseBrowserConfiguration([PackageId(false)] int packageId, string? groupName)
        => _databaseServerController.GetDatabaseBrowserConfiguration(packageId, groupName);

    /// <summary>
    /// This returns the same DatabaseBrowserConfiguration type as GetDatabaseBrowserConfiguration,
    /// built from the extra username argument.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public Base.DatabaseServers.DatabaseBrowserConfiguration GetDatabaseBrowserLogonScript([PackageId(false)] int packageId, string? groupName, string username)
        => _databaseServerController.GetDatabaseBrowserLogonScript(packageId, groupName, username);

    /// <summary>
    /// These are the user counterparts of GetRawSqlDatabasesPaged, with the same seven arguments
    /// forwarded in the same order and a raw DataSet returned.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public DataSet GetRawSqlUsersPaged([PackageId(false)] int packageId, string? groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        => _databaseServerController.GetRawSqlUsersPaged(packageId, groupName, filterColumn, filterValue, sortColumn, startRow, maximumRows);

    /// <summary>
    /// This lists SQL users for the package, forwarding groupName and recursive as posted.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public List<Providers.Database.SqlUser> GetSqlUsers([PackageId(false)] int packageId, string? groupName, bool recursive)
        => _databaseServerController.GetSqlUsers(packageId, groupName, recursive);

    /// <summary>
    /// Here the public name matches the backend method, unlike the database count action above.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public int GetSqlUsersCountByPackageId([PackageId(false)] int packageId)
        => _databaseServerController.GetSqlUsersCountByPackageId(packageId);

    /// <summary>
    /// The result is nullable, so a missing user comes back as null rather than as an empty object.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public Providers.Database.SqlUser? GetSqlUser([OrgItemId] int itemId)
        => _databaseServerController.GetSqlUser(itemId);

    /// <summary>
    /// Adding a user requires PackageAdmin, the same as adding a database.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.PackageAdmin)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.PackageAdmin)]
    public int AddSqlUser([PackageId(false)] int packageId, Providers.Database.SqlUser item, string? groupName)
    {
        // The parameter packageId overwrites the posted item's PackageId before forwarding, for
        // the same reason as in AddSqlDatabase.
        item.PackageId = packageId;
        return _databaseServerController.AddSqlUser(item, groupName);
    }

    /// <summary>
    /// User updates are allowed at User level.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int UpdateSqlUser([OrgItemId] int itemId, Providers.Database.SqlUser item)
    {
        // The route itemId is written into item.Id so the backend updates the item named by the
        // OrgItemId-marked parameter.
        item.Id = itemId;
        return _databaseServerController.UpdateSqlUser(item);
    }

    /// <summary>
    /// Deleting a user requires SubAdmin.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.SubAdmin)]
    public int DeleteSqlUser([OrgItemId] int itemId)
        => _databaseServerController.DeleteSqlUser(itemId);

    /// <summary>
    /// The whole host list is sent in one call at User level. Removing a single host goes through
    /// DeleteSqlUserHost, which requires SubAdmin.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int UpdateSqlUserHosts([OrgItemId] int itemId, List<string> hostNames)
        => _databaseServerController.UpdateSqlUserHosts(itemId, hostNames);

    /// <summary>
    /// This removes one named host from the user item and requires the SubAdmin level.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.SubAdmin)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.SubAdmin)]
    public int DeleteSqlUserHost([OrgItemId] int itemId, string hostName)
        => _databaseServerController.DeleteSqlUserHost(itemId, hostName);

    /// <summary>
    /// This returns the host names as a plain string array.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public string[] GetSqlUserHosts([OrgItemId] int itemId)
        => _databaseServerController.GetSqlUserHosts(itemId);

    /// <summary>
    /// This lists application pool users for the package and optional group.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    [AiExposed]
    public List<Base.ApplicationPool.ApplicationPoolUserInfo> GetApplicationPoolUsers([PackageId(false)] int packageId, string? groupName)
        => _databaseServerController.GetApplicationPoolUsers(packageId, groupName);

    /// <summary>
    /// The suspend origin is fixed to Manual here, so a caller of this endpoint cannot pass any
    /// other ServiceItemSuspendOrigin.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int SuspendDatabase([OrgItemId] int itemId)
        => _databaseServerController.SuspendDatabase(itemId, Base.Common.ServiceItemSuspendOrigin.Manual);

    /// <summary>
    /// Resume takes only the item id; no origin is passed, unlike SuspendDatabase.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.User)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.User)]
    public int ResumeDatabase([OrgItemId] int itemId)
        => _databaseServerController.ResumeDatabase(itemId);

    /// <summary>
    /// This returns the state of one database item as a DatabaseState value.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public Providers.Base.Database.DatabaseState GetDatabaseState([OrgItemId] int itemId)
        => _databaseServerController.GetDatabaseState(itemId);

    /// <summary>
    /// The batch form takes an array of item ids plus package and group and returns a dictionary
    /// keyed by int. What an empty itemIds array yields is up to the backend.
    /// </summary>
    [HttpPost]
    [Access(PeerPerm.DatabaseServerController_Rs, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Ds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mds, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Mldp, PeerRoles.RoleAccessType.Access)]
    [Access(PeerPerm.DatabaseServerController_Nds, PeerRoles.RoleAccessType.Access)]
    public Dictionary<int, Providers.Base.Database.DatabaseState> GetDatabaseStates([PackageId(false)] int packageId, string? groupName, int[] itemIds)
        => _databaseServerController.GetDatabaseStates(packageId, groupName, itemIds);

}
