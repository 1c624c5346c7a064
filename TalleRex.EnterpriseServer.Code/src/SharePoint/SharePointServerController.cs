using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.SharePoint;

/// <summary>
/// SharePoint sites (virtual servers extended on a web application), users and groups of a space: each is a service
/// item of the space's "SharePoint" service, kept on the SharePoint server through the server agent's SharePointServer
/// service. Backups travel between the SharePoint server's temporary files and the space's folders in chunks.
/// </summary>
public class SharePointServerController : ISharePointServerController
{
	private const string GroupName = "SharePoint";
	private const string TaskSource = "SHAREPOINT";
	private const int ChunkSize = 262144;

	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;
	private readonly Defer<IFilesController> _filesController;

	public SharePointServerController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IFilesController> filesController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
		_filesController = filesController;
	}

	private SharePointServer GetSharePoint(int serviceId)
	{
		var proxy = new SharePointServer();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	#region Sites

	public DataSet GetRawSharePointSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(SharePointSite), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<SharePointSite> GetSharePointSites(int packageId, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(SharePointSite), recursive).OfType<SharePointSite>().ToList();
	}

	public SharePointSite GetSite(int itemId)
	{
		return _packageController.Value.GetPackageItem(itemId) as SharePointSite;
	}

	public int AddSite(SharePointSite item)
	{
		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);

		using (_taskManager.StartTask(TaskSource, "ADD_SITE", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				GetSharePoint(serviceId).ExtendVirtualServer(item);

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
	/// Removes SharePoint from the site's virtual server; the web site and its content stay.
	/// </summary>
	public int DeleteSite(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (GetSite(itemId) is not { } site)
		{
			return 0;
		}

		using (_taskManager.StartTask(TaskSource, "DELETE_SITE", site.Name, itemId))
		{
			try
			{
				GetSharePoint(site.ServiceId).UnextendVirtualServer(site.Name, false);
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// Backs the site's virtual server up on the SharePoint server. With download the backup's path there is returned
	/// (read it with GetSharePointBackupBinaryChunk); otherwise the file is copied into folderName of the site's space
	/// and its path in the space is returned.
	/// </summary>
	public string BackupVirtualServer(int itemId, string fileName, bool zipBackup, bool download, string folderName)
	{
		if (GetSite(itemId) is not { } site)
		{
			return null;
		}

		using (_taskManager.StartTask(TaskSource, "BACKUP_SITE", site.Name, itemId))
		{
			try
			{
				var sharePoint = GetSharePoint(site.ServiceId);
				var backupFile = sharePoint.BackupVirtualServer(site.Name, fileName, zipBackup);

				if (download)
				{
					return backupFile;
				}

				var packageFile = Path.Combine(folderName ?? string.Empty, Path.GetFileName(backupFile));
				_filesController.Value.CreateFile(site.PackageId, packageFile);

				for (var offset = 0; ; )
				{
					var chunk = sharePoint.GetTempFileBinaryChunk(backupFile, offset, ChunkSize);

					if (chunk == null || chunk.Length == 0)
					{
						break;
					}

					_filesController.Value.AppendFileBinaryChunk(site.PackageId, packageFile, chunk);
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

	public byte[] GetSharePointBackupBinaryChunk(int itemId, string path, int offset, int length)
	{
		if (GetSite(itemId) is not { } site)
		{
			return null;
		}

		return GetSharePoint(site.ServiceId).GetTempFileBinaryChunk(path, offset, length);
	}

	public string AppendSharePointBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk)
	{
		if (GetSite(itemId) is not { } site)
		{
			return null;
		}

		return GetSharePoint(site.ServiceId).AppendTempFileBinaryChunk(fileName, path, chunk);
	}

	public int RestoreVirtualServer(int itemId, string uploadedFile, string packageFile)
	{
		if (GetSite(itemId) is not { } site)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(site.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(TaskSource, "RESTORE_SITE", site.Name, itemId))
		{
			try
			{
				var sharePoint = GetSharePoint(site.ServiceId);
				sharePoint.RestoreVirtualServer(site.Name, ServerFile(sharePoint, site.PackageId, uploadedFile, packageFile));
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public string[] GetInstalledWebParts(int itemId)
	{
		if (GetSite(itemId) is not { } site)
		{
			return null;
		}

		return GetSharePoint(site.ServiceId).GetInstalledWebParts(site.Name);
	}

	public int InstallWebPartsPackage(int itemId, string uploadedFile, string packageFile)
	{
		if (GetSite(itemId) is not { } site)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(site.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(TaskSource, "INSTALL_WEBPARTS", site.Name, itemId))
		{
			try
			{
				var sharePoint = GetSharePoint(site.ServiceId);
				sharePoint.InstallWebPartsPackage(site.Name, ServerFile(sharePoint, site.PackageId, uploadedFile, packageFile));
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int DeleteWebPartsPackage(int itemId, string packageName)
	{
		if (GetSite(itemId) is not { } site)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(site.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(TaskSource, "UNINSTALL_WEBPARTS", site.Name, itemId))
		{
			try
			{
				GetSharePoint(site.ServiceId).DeleteWebPartsPackage(site.Name, packageName);
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	// The SharePoint server's path of the source file: an uploaded file is there already; a file of the space is
	// copied into a temporary file there in chunks.
	private string ServerFile(SharePointServer sharePoint, int packageId, string uploadedFile, string packageFile)
	{
		if (string.IsNullOrEmpty(packageFile))
		{
			return uploadedFile;
		}

		string serverFile = null;

		for (var offset = 0; ; )
		{
			var chunk = _filesController.Value.GetFileBinaryChunk(packageId, packageFile, offset, ChunkSize);

			if (chunk == null || chunk.Length == 0)
			{
				break;
			}

			serverFile = sharePoint.AppendTempFileBinaryChunk(Path.GetFileName(packageFile), serverFile, chunk);
			offset += chunk.Length;

			if (chunk.Length < ChunkSize)
			{
				break;
			}
		}

		return serverFile;
	}

	#endregion

	#region Users

	public DataSet GetRawSharePointUsersPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(SystemUser), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<SystemUser> GetSharePointUsers(int packageId, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(SystemUser), recursive).OfType<SystemUser>().ToList();
	}

	/// <summary>
	/// The user as the SharePoint server holds it, with the stored item's id, name, space and service.
	/// </summary>
	public SystemUser GetSharePointUser(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SystemUser item)
		{
			return null;
		}

		var user = GetSharePoint(item.ServiceId).GetUser(item.Name);

		if (user == null)
		{
			return item;
		}

		CopyItemFields(item, user);
		return user;
	}

	public int AddSharePointUser(SystemUser item)
	{
		return AddAccount(item, "ADD_USER", (sharePoint, user) => sharePoint.CreateUser(user));
	}

	public int UpdateSharePointUser(SystemUser item)
	{
		return UpdateAccount(item, "UPDATE_USER", (sharePoint, user) => sharePoint.UpdateUser(user));
	}

	public int DeleteSharePointUser(int itemId)
	{
		return DeleteAccount<SystemUser>(itemId, "DELETE_USER", (sharePoint, name) => sharePoint.DeleteUser(name));
	}

	#endregion

	#region Groups

	public DataSet GetRawSharePointGroupsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(SystemGroup), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<SystemGroup> GetSharePointGroups(int packageId, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(SystemGroup), recursive).OfType<SystemGroup>().ToList();
	}

	public SystemGroup GetSharePointGroup(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SystemGroup item)
		{
			return null;
		}

		var group = GetSharePoint(item.ServiceId).GetGroup(item.Name);

		if (group == null)
		{
			return item;
		}

		CopyItemFields(item, group);
		return group;
	}

	public int AddSharePointGroup(SystemGroup item)
	{
		return AddAccount(item, "ADD_GROUP", (sharePoint, group) => sharePoint.CreateGroup(group));
	}

	public int UpdateSharePointGroup(SystemGroup item)
	{
		return UpdateAccount(item, "UPDATE_GROUP", (sharePoint, group) => sharePoint.UpdateGroup(group));
	}

	public int DeleteSharePointGroup(int itemId)
	{
		return DeleteAccount<SystemGroup>(itemId, "DELETE_GROUP", (sharePoint, name) => sharePoint.DeleteGroup(name));
	}

	private static void CopyItemFields(ServiceProviderItem from, ServiceProviderItem to)
	{
		to.Id = from.Id;
		to.Name = from.Name;
		to.PackageId = from.PackageId;
		to.ServiceId = from.ServiceId;
	}

	private int AddAccount<T>(T item, string taskName, Action<SharePointServer, T> create) where T : ServiceProviderItem
	{
		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);

		using (_taskManager.StartTask(TaskSource, taskName, item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				create(GetSharePoint(serviceId), item);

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

	private int UpdateAccount<T>(T item, string taskName, Action<SharePointServer, T> update) where T : ServiceProviderItem
	{
		if (_packageController.Value.GetPackageItem(item.Id) is not T origItem)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(origItem.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(TaskSource, taskName, origItem.Name, item.Id))
		{
			try
			{
				// The account keeps its name, space and service.
				CopyItemFields(origItem, item);
				update(GetSharePoint(origItem.ServiceId), item);
				return _packageController.Value.UpdatePackageItem(item);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	private int DeleteAccount<T>(int itemId, string taskName, Action<SharePointServer, string> delete) where T : ServiceProviderItem
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not T origItem)
		{
			return 0;
		}

		using (_taskManager.StartTask(TaskSource, taskName, origItem.Name, itemId))
		{
			try
			{
				delete(GetSharePoint(origItem.ServiceId), origItem.Name);
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	#endregion

	#region Import, backup and restore

	/// <summary>
	/// Users or groups of the space's SharePoint server that the service holds no item of yet (the server lists no
	/// sites).
	/// </summary>
	public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
	{
		var items = new List<string>();
		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return items;
		}

		var names = itemType == typeof(SystemUser) ? GetSharePoint(serviceId).GetUsers()
			: itemType == typeof(SystemGroup) ? GetSharePoint(serviceId).GetGroups()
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
		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return;
		}

		ServiceProviderItem item = itemType == typeof(SystemUser) ? new SystemUser()
			: itemType == typeof(SystemGroup) ? new SystemGroup()
			: itemType == typeof(SharePointSite) ? new SharePointSite()
			: null;

		if (item == null)
		{
			return;
		}

		item.Name = itemName;
		item.PackageId = packageId;
		item.ServiceId = serviceId;
		_packageController.Value.AddPackageItem(item);
	}

	/// <summary>
	/// Users and groups are written as the SharePoint server holds them; a site is written as its item, with its
	/// virtual server's backup copied into tempFolder.
	/// </summary>
	public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
	{
		var sharePoint = GetSharePoint(item.ServiceId);

		switch (item)
		{
			case SystemUser user:
				ServiceItemBackup.Write(writer, sharePoint.GetUser(user.Name) ?? user);
				break;
			case SystemGroup systemGroup:
				ServiceItemBackup.Write(writer, sharePoint.GetGroup(systemGroup.Name) ?? systemGroup);
				break;
			case SharePointSite site:
				var backupFile = sharePoint.BackupVirtualServer(site.Name, site.Name + ".bsh", true);

				using (var stream = File.Create(Path.Combine(tempFolder, Path.GetFileName(backupFile))))
				{
					for (var offset = 0; ; )
					{
						var chunk = sharePoint.GetTempFileBinaryChunk(backupFile, offset, ChunkSize);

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
				ServiceItemBackup.Write(writer, site);
				break;
		}

		return 0;
	}

	/// <summary>
	/// Creates the user or group on the SharePoint server when it no longer holds it; a site's virtual server is
	/// restored from its backup file in tempFolder. The space's item is added when the space has none of that name.
	/// </summary>
	public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
	{
		var sharePoint = GetSharePoint(serviceId);
		ServiceProviderItem item = null;

		if (itemType == typeof(SystemUser) && ServiceItemBackup.Read<SystemUser>(itemNode) is { } user)
		{
			if (!sharePoint.UserExists(itemName))
			{
				sharePoint.CreateUser(user);
			}

			item = user;
		}
		else if (itemType == typeof(SystemGroup) && ServiceItemBackup.Read<SystemGroup>(itemNode) is { } systemGroup)
		{
			if (!sharePoint.GroupExists(itemName))
			{
				sharePoint.CreateGroup(systemGroup);
			}

			item = systemGroup;
		}
		else if (itemType == typeof(SharePointSite) && ServiceItemBackup.Read<SharePointSite>(itemNode) is { } site)
		{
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
						serverFile = sharePoint.AppendTempFileBinaryChunk(backupFile, serverFile, buffer.Take(read).ToArray());
					}
				}

				sharePoint.RestoreVirtualServer(itemName, serverFile);
			}

			item = site;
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
