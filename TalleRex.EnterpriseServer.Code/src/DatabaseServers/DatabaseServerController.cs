using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.ApplicationPool;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.DatabaseServers;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Database;

namespace TalleRex.EnterpriseServer.Code.DatabaseServers;

/// <summary>
/// SQL databases and users of a space: each is a service item of one of the space's database services (the resource
/// group the caller names, e.g. a SQL Server or MySQL group), kept on the database server through the server agent's
/// DatabaseServer service. Backups travel between the database server's temporary files and the space's folders in
/// chunks.
/// </summary>
public class DatabaseServerController : IDatabaseServerController
{
	private const string DatabaseTaskSource = "SQL_DATABASE";
	private const string UserTaskSource = "SQL_USER";
	private const int ChunkSize = 262144;

	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;
	private readonly Defer<IFilesController> _filesController;
	private readonly Defer<IUserController> _userController;
	private readonly IDbContextFactory _dbContextFactory;

	public DatabaseServerController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IFilesController> filesController, Defer<IUserController> userController, IDbContextFactory dbContextFactory)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
		_filesController = filesController;
		_userController = userController;
		_dbContextFactory = dbContextFactory;
	}

	public DatabaseServerProxy GetDatabaseServer(int serviceId)
	{
		var proxy = new DatabaseServerProxy();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	private static void CopyItemFields(Providers.Base.Common.ServiceProviderItem from, Providers.Base.Common.ServiceProviderItem to)
	{
		to.Id = from.Id;
		to.Name = from.Name;
		to.PackageId = from.PackageId;
		to.ServiceId = from.ServiceId;
	}

	// Names of the space's databases on the same service: the databases a user of that service may be mapped to.
	// A suspended database (SuspendDatabase) is left out, so that no user is mapped to it until it is resumed.
	private string[] GetServiceDatabaseNames(int packageId, int serviceId)
	{
		var databases = _packageController.Value.GetPackageItemsByType(packageId, typeof(SqlDatabase)).Where(d => d.ServiceId == serviceId).ToList();
		var suspended = GetSuspendedItemIds(databases.Select(d => d.Id).ToList());
		return databases.Where(d => !suspended.Contains(d.Id)).Select(d => d.Name).ToArray();
	}

	private HashSet<int> GetSuspendedItemIds(List<int> itemIds)
	{
		if (itemIds.Count == 0)
		{
			return new HashSet<int>();
		}

		using var db = _dbContextFactory.Create();
		return db.SuspendedServiceItems.Where(s => itemIds.Contains(s.ItemId)).Select(s => s.ItemId).ToHashSet();
	}

	// Maps each SQL user of the space's service to the service's databases that are not suspended.
	private void RemapServiceUsers(int packageId, int serviceId)
	{
		var databaseServer = GetDatabaseServer(serviceId);
		var databases = GetServiceDatabaseNames(packageId, serviceId);

		foreach (var user in _packageController.Value.GetPackageItemsByType(packageId, typeof(SqlUser)).OfType<SqlUser>().Where(u => u.ServiceId == serviceId))
		{
			databaseServer.UpdateUser(user, databases);
		}
	}

	// The one service of the group in the space, 0 when the space has none (the same lookup AddSqlDatabase makes).
	private int GetGroupServiceId(int packageId, string groupName) =>
		string.IsNullOrEmpty(groupName) ? 0 : _packageController.Value.GetPackageServiceId(packageId, groupName);

	#region Databases

	public DataSet GetRawSqlDatabasesPaged(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, groupName, typeof(SqlDatabase), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<SqlDatabase> GetSqlDatabases(int packageId, string groupName, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, groupName, typeof(SqlDatabase), recursive).OfType<SqlDatabase>().ToList();
	}

	public List<SqlDatabase> GetSqlDatabasesByServiceId(int packageId, int serviceId, string groupName, bool recursive)
	{
		return GetSqlDatabases(packageId, groupName, recursive).Where(d => d.ServiceId == serviceId).ToList();
	}

	/// <summary>
	/// The database as the server holds it, with the stored item's id, name, space and service.
	/// </summary>
	public SqlDatabase GetSqlDatabase(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return null;
		}

		var database = GetDatabaseServer(item.ServiceId).GetDatabase(item.Name);

		if (database == null)
		{
			return item;
		}

		CopyItemFields(item, database);
		return database;
	}

	public int AddSqlDatabase(SqlDatabase item, string groupName)
	{
		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, groupName);

		using (_taskManager.StartTask(DatabaseTaskSource, "ADD", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				GetDatabaseServer(serviceId).CreateDatabase(item);

				var itemId = _packageController.Value.AddPackageItem(item);
				_taskManager.ItemId = itemId;
				return itemId;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int UpdateSqlDatabase(SqlDatabase item)
	{
		if (_packageController.Value.GetPackageItem(item.Id) is not SqlDatabase origItem)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(origItem.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "UPDATE", origItem.Name, item.Id))
		{
			try
			{
				CopyItemFields(origItem, item);
				GetDatabaseServer(origItem.ServiceId).UpdateDatabase(item);
				return _packageController.Value.UpdatePackageItem(item);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int DeleteSqlDatabase(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase origItem)
		{
			return 0;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "DELETE", origItem.Name, itemId))
		{
			try
			{
				GetDatabaseServer(origItem.ServiceId).DeleteDatabase(origItem.Name);
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public byte[] GetSqlBackupBinaryChunk(int itemId, string path, int offset, int length)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return null;
		}

		return GetDatabaseServer(item.ServiceId).GetTempFileBinaryChunk(path, offset, length);
	}

	public string AppendSqlBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return null;
		}

		return GetDatabaseServer(item.ServiceId).AppendTempFileBinaryChunk(fileName, path, chunk);
	}

	/// <summary>
	/// Restores the database from the files uploaded to the database server and from the space's files, which are
	/// copied there first.
	/// </summary>
	public int RestoreSqlDatabase(int itemId, string[] uploadedFiles, string[] packageFiles)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "RESTORE", item.Name, itemId))
		{
			try
			{
				var databaseServer = GetDatabaseServer(item.ServiceId);
				var files = new List<string>(uploadedFiles ?? []);

				foreach (var packageFile in packageFiles ?? [])
				{
					string serverFile = null;

					for (var offset = 0; ; )
					{
						var chunk = _filesController.Value.GetFileBinaryChunk(item.PackageId, packageFile, offset, ChunkSize);

						if (chunk == null || chunk.Length == 0)
						{
							break;
						}

						serverFile = databaseServer.AppendTempFileBinaryChunk(Path.GetFileName(packageFile), serverFile, chunk);
						offset += chunk.Length;

						if (chunk.Length < ChunkSize)
						{
							break;
						}
					}

					if (serverFile != null)
					{
						files.Add(serverFile);
					}
				}

				databaseServer.RestoreDatabase(item.Name, files.ToArray());
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int TruncateSqlDatabase(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "TRUNCATE", item.Name, itemId))
		{
			try
			{
				GetDatabaseServer(item.ServiceId).TruncateDatabase(item.Name);
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int GetSqlDatabasesCountByPackageId(int packageId)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, typeof(SqlDatabase)).Count;
	}

	#endregion

	#region Users

	public DataSet GetRawSqlUsersPaged(int packageId, string groupName, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, groupName, typeof(SqlUser), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<SqlUser> GetSqlUsers(int packageId, string groupName, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, groupName, typeof(SqlUser), recursive).OfType<SqlUser>().ToList();
	}

	/// <summary>
	/// The user as the server holds it for the space's databases of its service, with the stored item's id, name,
	/// space and service.
	/// </summary>
	public SqlUser GetSqlUser(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlUser item)
		{
			return null;
		}

		var user = GetDatabaseServer(item.ServiceId).GetUser(item.Name, GetServiceDatabaseNames(item.PackageId, item.ServiceId));

		if (user == null)
		{
			return item;
		}

		CopyItemFields(item, user);
		return user;
	}

	public int AddSqlUser(SqlUser item, string groupName)
	{
		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, groupName);

		using (_taskManager.StartTask(UserTaskSource, "ADD", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				GetDatabaseServer(serviceId).CreateUser(item, item.Password);

				var itemId = _packageController.Value.AddPackageItem(item);
				_taskManager.ItemId = itemId;
				return itemId;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// A password given with the user is set as its new password.
	/// </summary>
	public int UpdateSqlUser(SqlUser item)
	{
		if (_packageController.Value.GetPackageItem(item.Id) is not SqlUser origItem)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(origItem.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(UserTaskSource, "UPDATE", origItem.Name, item.Id))
		{
			try
			{
				CopyItemFields(origItem, item);
				var databaseServer = GetDatabaseServer(origItem.ServiceId);
				databaseServer.UpdateUser(item, GetServiceDatabaseNames(origItem.PackageId, origItem.ServiceId));

				if (!string.IsNullOrEmpty(item.Password))
				{
					databaseServer.ChangeUserPassword(item.Name, item.Password);
				}

				return _packageController.Value.UpdatePackageItem(item);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int DeleteSqlUser(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not SqlUser origItem)
		{
			return 0;
		}

		using (_taskManager.StartTask(UserTaskSource, "DELETE", origItem.Name, itemId))
		{
			try
			{
				GetDatabaseServer(origItem.ServiceId).DeleteUser(origItem.Name, GetServiceDatabaseNames(origItem.PackageId, origItem.ServiceId));
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// Maps the user to the named database on the user's database server.
	/// </summary>
	public void AttachDatabaseToUser(int sqlUserId, string sqlDatabaseName)
	{
		if (_packageController.Value.GetPackageItem(sqlUserId) is not SqlUser user)
		{
			return;
		}

		GetDatabaseServer(user.ServiceId).UpdateUser(user, [sqlDatabaseName]);
	}

	public int GetSqlUsersCountByPackageId(int packageId)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, typeof(SqlUser)).Count;
	}

	public UserSettings GetMsSqlPolicy(int userId)
	{
		return _userController.Value.GetUserSettings(userId, UserSettings.MSSQL_POLICY);
	}

	public UserSettings GetMySqlPolicy(int userId)
	{
		return _userController.Value.GetUserSettings(userId, UserSettings.MYSQL_POLICY);
	}

	#endregion

	#region Import, backup and restore

	/// <summary>
	/// Databases or users of the space's database server (the service of the given resource group) that the
	/// service holds no item of yet.
	/// </summary>
	public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
	{
		var items = new List<string>();
		var serviceId = string.IsNullOrEmpty(group?.GroupName) ? 0 : _packageController.Value.GetPackageServiceId(packageId, group.GroupName);

		if (serviceId == 0)
		{
			return items;
		}

		var databaseServer = GetDatabaseServer(serviceId);
		var names = itemType == typeof(SqlDatabase) ? databaseServer.GetDatabases()
			: itemType == typeof(SqlUser) ? databaseServer.GetUsers()
			: null;

		foreach (var name in names ?? [])
		{
			if (!_packageController.Value.CheckServiceItemExists(serviceId, name, itemType))
			{
				items.Add(name);
			}
		}

		return items;
	}

	public void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName)
	{
		var serviceId = string.IsNullOrEmpty(group?.GroupName) ? 0 : _packageController.Value.GetPackageServiceId(packageId, group.GroupName);

		Providers.Base.Common.ServiceProviderItem item = itemType == typeof(SqlDatabase) ? new SqlDatabase()
			: itemType == typeof(SqlUser) ? new SqlUser()
			: null;

		if (serviceId == 0 || item == null)
		{
			return;
		}

		item.Name = itemName;
		item.PackageId = packageId;
		item.ServiceId = serviceId;
		_packageController.Value.AddPackageItem(item);
	}

	/// <summary>
	/// A database is backed up on its server and the backup copied into tempFolder, its file name written with the
	/// item; a user is written as the server holds it.
	/// </summary>
	public int BackupItem(string tempFolder, XmlWriter writer, Providers.Base.Common.ServiceProviderItem item, ResourceGroupInfo group)
	{
		var databaseServer = GetDatabaseServer(item.ServiceId);

		if (item is SqlDatabase database)
		{
			var backupFile = databaseServer.BackupDatabase(database.Name, database.Name + ".bak", false);

			using (var stream = File.Create(Path.Combine(tempFolder, Path.GetFileName(backupFile))))
			{
				for (var offset = 0; ; )
				{
					var chunk = databaseServer.GetTempFileBinaryChunk(backupFile, offset, ChunkSize);

					if (chunk == null || chunk.Length == 0)
					{
						break;
					}

					stream.Write(chunk, 0, chunk.Length);
					offset += chunk.Length;

					if (chunk.Length < ChunkSize)
					{
						break;
					}
				}
			}

			writer.WriteElementString("BackupFile", Path.GetFileName(backupFile));
			ServiceItemBackup.Write(writer, database);
		}
		else if (item is SqlUser user)
		{
			ServiceItemBackup.Write(writer, databaseServer.GetUser(user.Name, GetServiceDatabaseNames(user.PackageId, user.ServiceId)) ?? user);
		}

		return 0;
	}

	/// <summary>
	/// A database missing on the server is created and restored from its backup file in tempFolder; a missing user is
	/// created. The space's item is added when the space has none of that name.
	/// </summary>
	public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
	{
		var databaseServer = GetDatabaseServer(serviceId);
		Providers.Base.Common.ServiceProviderItem item = null;

		if (itemType == typeof(SqlDatabase) && ServiceItemBackup.Read<SqlDatabase>(itemNode) is { } database)
		{
			if (!databaseServer.DatabaseExists(itemName))
			{
				databaseServer.CreateDatabase(database);

				var backupFile = itemNode.SelectSingleNode("BackupFile")?.InnerText;

				if (!string.IsNullOrEmpty(backupFile))
				{
					string serverFile = null;

					using (var stream = File.OpenRead(Path.Combine(tempFolder, backupFile)))
					{
						var buffer = new byte[ChunkSize];
						int read;

						while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							serverFile = databaseServer.AppendTempFileBinaryChunk(backupFile, serverFile, buffer.Take(read).ToArray());
						}
					}

					databaseServer.RestoreDatabase(itemName, [serverFile]);
				}
			}

			item = database;
		}
		else if (itemType == typeof(SqlUser) && ServiceItemBackup.Read<SqlUser>(itemNode) is { } user)
		{
			if (!databaseServer.UserExists(itemName))
			{
				databaseServer.CreateUser(user, user.Password);
			}

			item = user;
		}

		if (item != null && _packageController.Value.GetPackageItemByName(packageId, itemName, itemType) == null)
		{
			item.Name = itemName;
			item.PackageId = packageId;
			item.ServiceId = serviceId;
			_packageController.Value.AddPackageItem(item);
		}

		return 0;
	}

	#endregion

	#region Backup, browser, hosts and suspension

	/// <summary>
	/// Backs the database up on the database server. With download the backup's path there is returned (read it with
	/// GetSqlBackupBinaryChunk); otherwise the file is copied into folderName of the space and its path there returned.
	/// A bacpac export is refused: the agent's DatabaseServer service has BackupDatabase only.
	/// </summary>
	public string BackupSqlDatabase(int itemId, string backupName, bool zipBackup, bool download, string folderName, bool isBacpac)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return null;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "BACKUP", item.Name, itemId))
		{
			try
			{
				if (isBacpac)
				{
					throw new NotSupportedException("The server agent's DatabaseServer service has no bacpac export.");
				}

				var databaseServer = GetDatabaseServer(item.ServiceId);
				var backupFile = databaseServer.BackupDatabase(item.Name, backupName, zipBackup);

				if (download)
				{
					return backupFile;
				}

				var packageFile = Path.Combine(folderName ?? string.Empty, Path.GetFileName(backupFile));
				_filesController.Value.CreateFile(item.PackageId, packageFile);

				for (var offset = 0; ; )
				{
					var chunk = databaseServer.GetTempFileBinaryChunk(backupFile, offset, ChunkSize);

					if (chunk == null || chunk.Length == 0)
					{
						break;
					}

					_filesController.Value.AppendFileBinaryChunk(item.PackageId, packageFile, chunk);
					offset += chunk.Length;

					if (chunk.Length < ChunkSize)
					{
						break;
					}
				}

				return packageFile;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// The browser configuration of the space's service of the group; null when the space has no such service.
	/// DatabaseBrowserConfiguration holds no members, so the answer says no more than that the space has a database
	/// service of the group.
	/// </summary>
	public DatabaseBrowserConfiguration GetDatabaseBrowserConfiguration(int packageId, string groupName)
	{
		return GetGroupServiceId(packageId, groupName) > 0 ? new DatabaseBrowserConfiguration() : null;
	}

	/// <summary>
	/// The browser configuration built for username: null unless username is one of the space's SQL users of the group.
	/// </summary>
	public DatabaseBrowserConfiguration GetDatabaseBrowserLogonScript(int packageId, string groupName, string username)
	{
		if (string.IsNullOrEmpty(username) || !GetSqlUsers(packageId, groupName, false).Any(u => string.Equals(u.Name, username, StringComparison.OrdinalIgnoreCase)))
		{
			return null;
		}

		return GetDatabaseBrowserConfiguration(packageId, groupName);
	}

	// The agent's DatabaseServer service (TalleRex.CoreEsToServerProxy proxy, TalleRex.Server service) has no call that reads or sets a user's hosts, so the
	// host members refuse once the item is found.
	private static NotSupportedException NoUserHostCall() =>
		new NotSupportedException("The server agent's DatabaseServer service has no user host call.");

	public int UpdateSqlUserHosts(int itemId, List<string> hostNames)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlUser)
		{
			return 0;
		}

		throw NoUserHostCall();
	}

	public int DeleteSqlUserHost(int itemId, string hostName)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlUser)
		{
			return 0;
		}

		throw NoUserHostCall();
	}

	public string[] GetSqlUserHosts(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlUser)
		{
			return null;
		}

		throw NoUserHostCall();
	}

	public void SyncServiceUserHosts(int serviceId)
	{
		throw NoUserHostCall();
	}

	// Neither the agent's DatabaseServer service nor any data-provider method lists application pool users, and TalleRex.EnterpriseServer.Base's
	// ApplicationPoolUserInfo holds no members, so the call throws as the host members do.
	public List<ApplicationPoolUserInfo> GetApplicationPoolUsers(int packageId, string groupName)
	{
		throw new NotSupportedException("The server agent's DatabaseServer service has no application pool user call.");
	}

	/// <summary>
	/// The host configuration of the space's MySQL service of the group (MySqlServiceHostConfig holds no members to fill);
	/// null when the space has no such service.
	/// </summary>
	public MySqlServiceHostConfig GetMySqlServiceHostConfig(int packageId, string groupName)
	{
		return GetGroupServiceId(packageId, groupName) > 0 ? new MySqlServiceHostConfig() : null;
	}

	/// <summary>
	/// Takes the database out of every mapping of its service's users (the agent's UpdateUser with the service's
	/// databases that are not suspended; the agent has no suspend call of its own) and records the suspension, with its
	/// origin, in the item's SuspendedServiceItems row, as DnsServerController.SuspendZone does for zones. A suspended
	/// database stays as it is. Returns 0, a negative check code, or -1 when the item is no SQL database.
	/// </summary>
	public int SuspendDatabase(int itemId, ServiceItemSuspendOrigin origin = ServiceItemSuspendOrigin.System)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return -1;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "SUSPEND", item.Name, itemId))
		{
			try
			{
				using (var db = _dbContextFactory.Create())
				{
					if (db.SuspendedServiceItems.Any(s => s.ItemId == itemId))
					{
						return 0;
					}

					db.SuspendedServiceItems.Add(new SuspendedServiceItemsEntity
					{
						ItemId = itemId,
						SuspendOrigin = (byte)origin,
						SuspendedDate = DateTime.UtcNow,
						SuspendedByUserId = _securityContext.User?.UserId
					});
					db.SaveChanges();
				}

				RemapServiceUsers(item.PackageId, item.ServiceId);
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// Removes the suspension row and maps the service's users to the database again. A database that is not
	/// suspended stays as it is.
	/// </summary>
	public int ResumeDatabase(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return -1;
		}

		using (_taskManager.StartTask(DatabaseTaskSource, "RESUME", item.Name, itemId))
		{
			try
			{
				using (var db = _dbContextFactory.Create())
				{
					var suspended = db.SuspendedServiceItems.FirstOrDefault(s => s.ItemId == itemId);
					if (suspended == null)
					{
						return 0;
					}

					db.SuspendedServiceItems.Remove(suspended);
					db.SaveChanges();
				}

				RemapServiceUsers(item.PackageId, item.ServiceId);
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// Suspended while the database has a suspension row, Online when its database server holds it, Unknown when the
	/// item is no SQL database or the server does not hold it.
	/// </summary>
	public DatabaseState GetDatabaseState(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SqlDatabase item)
		{
			return DatabaseState.Unknown;
		}

		if (GetSuspendedItemIds([itemId]).Count > 0)
		{
			return DatabaseState.Suspended;
		}

		return GetDatabaseServer(item.ServiceId).DatabaseExists(item.Name) ? DatabaseState.Online : DatabaseState.Unknown;
	}

	/// <summary>
	/// The states of the space's databases of the group among itemIds; ids that are not such items are left out.
	/// </summary>
	public Dictionary<int, DatabaseState> GetDatabaseStates(int packageId, string groupName, int[] itemIds)
	{
		var result = new Dictionary<int, DatabaseState>();
		if (itemIds == null || itemIds.Length == 0)
		{
			return result;
		}

		var databases = GetSqlDatabases(packageId, groupName, false).Where(d => itemIds.Contains(d.Id)).ToList();
		var suspended = GetSuspendedItemIds(databases.Select(d => d.Id).ToList());

		foreach (var byService in databases.GroupBy(d => d.ServiceId))
		{
			var serverDatabases = new HashSet<string>(GetDatabaseServer(byService.Key).GetDatabases() ?? [], StringComparer.OrdinalIgnoreCase);

			foreach (var database in byService)
			{
				result[database.Id] = suspended.Contains(database.Id)
					? DatabaseState.Suspended
					: serverDatabases.Contains(database.Name) ? DatabaseState.Online : DatabaseState.Unknown;
			}
		}

		return result;
	}

	#endregion
}
