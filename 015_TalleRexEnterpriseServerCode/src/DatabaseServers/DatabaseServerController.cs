using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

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

	public DatabaseServerController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IFilesController> filesController, Defer<IUserController> userController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
		_filesController = filesController;
		_userController = userController;
	}

	public DatabaseServerProxy GetDatabaseServer(int serviceId)
	{
		var proxy = new DatabaseServerProxy();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	private int CheckAccountAndPackage(int packageId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		return _securityContext.CheckPackage(packageId, DemandPackage.IsActive);
	}

	private static void CopyItemFields(Providers.Base.Common.ServiceProviderItem from, Providers.Base.Common.ServiceProviderItem to)
	{
		to.Id = from.Id;
		to.Name = from.Name;
		to.PackageId = from.PackageId;
		to.ServiceId = from.ServiceId;
	}

	// Names of the space's databases on the same service: the databases a user of that service may be mapped to.
	private string[] GetServiceDatabaseNames(int packageId, int serviceId)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, typeof(SqlDatabase)).Where(d => d.ServiceId == serviceId).Select(d => d.Name).ToArray();
	}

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
		var check = CheckAccountAndPackage(item.PackageId);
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

		var check = CheckAccountAndPackage(origItem.PackageId);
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

		var check = CheckAccountAndPackage(item.PackageId);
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

		var check = CheckAccountAndPackage(item.PackageId);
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
		var check = CheckAccountAndPackage(item.PackageId);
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

		var check = CheckAccountAndPackage(origItem.PackageId);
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
}
