using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SharePoint;

/// <summary>
/// Hosted SharePoint site collections of the organizations: each is a service item of the space's "Sharepoint  Server"
/// service that names its organization item, created and kept on the SharePoint farm through the server agent's
/// HostedSharePointServer service. Backups travel between the farm's temporary files and the space's folders in chunks.
/// </summary>
public class HostedSharePointServerController : IHostedSharePointServerController
{
	// The resource group's name as the ResourceGroups table holds it (ReportController looks the service up the same way).
	private const string GroupName = "Sharepoint  Server";
	private const string TaskSource = "HOSTED_SHAREPOINT";
	private const int ChunkSize = 262144;

	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;
	private readonly Defer<IFilesController> _filesController;

	public HostedSharePointServerController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IFilesController> filesController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
		_filesController = filesController;
	}

	private HostedSharePointServerProxy GetSharePoint(int serviceId)
	{
		var proxy = new HostedSharePointServerProxy();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	private static string UrlOf(SharePointSiteCollection siteCollection) =>
		string.IsNullOrEmpty(siteCollection.PhysicalAddress) ? siteCollection.Name : siteCollection.PhysicalAddress;

	/// <summary>
	/// The organization's site collections of the space, filtered by filterValue (its '%' wildcards ignored) found in
	/// the property named filterColumn (the name when none), ordered by sortColumn (a trailing " DESC" reverses) and cut
	/// to the page.
	/// </summary>
	public SharePointSiteCollectionListPaged GetSiteCollectionsPaged(int packageId, int organizationId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		IEnumerable<SharePointSiteCollection> items = GetSiteCollections(packageId, false);

		if (organizationId > 0)
		{
			items = items.Where(c => c.OrganizationId == organizationId);
		}

		if (!string.IsNullOrEmpty(filterValue?.Trim('%')))
		{
			var value = filterValue.Trim('%');
			var property = string.IsNullOrEmpty(filterColumn) ? null : typeof(SharePointSiteCollection).GetProperty(filterColumn, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase);
			items = items.Where(c => ((property == null ? c.Name : property.GetValue(c)?.ToString()) ?? string.Empty).Contains(value, StringComparison.OrdinalIgnoreCase));
		}

		if (!string.IsNullOrEmpty(sortColumn))
		{
			var descending = sortColumn.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase);
			var name = descending ? sortColumn[..^5].Trim() : sortColumn.Trim();
			var property = typeof(SharePointSiteCollection).GetProperty(name, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase);

			if (property != null)
			{
				items = descending ? items.OrderByDescending(c => property.GetValue(c)) : items.OrderBy(c => property.GetValue(c));
			}
		}

		var list = items.ToList();

		return new SharePointSiteCollectionListPaged
		{
			TotalRowCount = list.Count,
			SiteCollections = list.Skip(Math.Max(startRow, 0)).Take(maximumRows > 0 ? maximumRows : list.Count).ToList()
		};
	}

	/// <summary>
	/// The site collections of the organization item, from its space.
	/// </summary>
	public List<SharePointSiteCollection> GetSiteCollections(int organizationId)
	{
		if (_packageController.Value.GetPackageItem(organizationId) is not Organization org)
		{
			return new List<SharePointSiteCollection>();
		}

		return GetSiteCollections(org.PackageId, false).Where(c => c.OrganizationId == organizationId).ToList();
	}

	public int[] GetSupportedLanguages(int packageId)
	{
		return GetSharePoint(_packageController.Value.GetPackageServiceId(packageId, GroupName)).GetSupportedLanguages();
	}

	public List<SharePointSiteCollection> GetSiteCollections(int packageId, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(SharePointSiteCollection), recursive).OfType<SharePointSiteCollection>().ToList();
	}

	/// <summary>
	/// The site collection as the farm holds it, with the stored item's id, name, space, service and organization.
	/// </summary>
	public SharePointSiteCollection GetSiteCollection(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SharePointSiteCollection item)
		{
			return null;
		}

		var siteCollection = GetSharePoint(item.ServiceId).GetSiteCollection(UrlOf(item));

		if (siteCollection == null)
		{
			return item;
		}

		siteCollection.Id = item.Id;
		siteCollection.Name = item.Name;
		siteCollection.PackageId = item.PackageId;
		siteCollection.ServiceId = item.ServiceId;
		siteCollection.OrganizationId = item.OrganizationId;
		siteCollection.PhysicalAddress = UrlOf(item);
		return siteCollection;
	}

	/// <summary>
	/// Creates the site collection on the farm for the organization it names, limits its people picker to the
	/// organization's directory unit, and adds the space's item.
	/// </summary>
	public int AddSiteCollection(SharePointSiteCollection item)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		var packageCheck = _securityContext.CheckPackage(item.PackageId, DemandPackage.IsActive);
		if (packageCheck < 0)
		{
			return packageCheck;
		}

		var org = _packageController.Value.GetPackageItem(item.OrganizationId) as Organization;
		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);

		using (_taskManager.StartTask(TaskSource, "ADD_SITE", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				item.PhysicalAddress = UrlOf(item);

				var sharePoint = GetSharePoint(serviceId);
				sharePoint.CreateSiteCollection(item);

				if (!string.IsNullOrEmpty(org?.DistinguishedName))
				{
					sharePoint.SetPeoplePickerOu(item.PhysicalAddress, org.DistinguishedName);
				}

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

	public int DeleteSiteCollection(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not SharePointSiteCollection origItem)
		{
			return 0;
		}

		using (_taskManager.StartTask(TaskSource, "DELETE_SITE", origItem.Name, itemId))
		{
			try
			{
				GetSharePoint(origItem.ServiceId).DeleteSiteCollection(origItem);
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public void DeleteSiteCollections(int organizationId)
	{
		foreach (var siteCollection in GetSiteCollections(organizationId))
		{
			DeleteSiteCollection(siteCollection.Id);
		}
	}

	/// <summary>
	/// Backs the site collection up on the farm. With download the backup's path there is returned (read it with
	/// GetBackupBinaryChunk); otherwise the file is copied into folderName of the space and its path there returned.
	/// </summary>
	public string BackupSiteCollection(int itemId, string fileName, bool zipBackup, bool download, string folderName)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SharePointSiteCollection item)
		{
			return null;
		}

		using (_taskManager.StartTask(TaskSource, "BACKUP_SITE", item.Name, itemId))
		{
			try
			{
				var sharePoint = GetSharePoint(item.ServiceId);
				var backupFile = sharePoint.BackupSiteCollection(UrlOf(item), fileName, zipBackup);

				if (download)
				{
					return backupFile;
				}

				var packageFile = Path.Combine(folderName ?? string.Empty, Path.GetFileName(backupFile));
				_filesController.Value.CreateFile(item.PackageId, packageFile);

				for (var offset = 0; ; )
				{
					var chunk = sharePoint.GetTempFileBinaryChunk(backupFile, offset, ChunkSize);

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
	/// Restores from a file uploaded to the farm or, when packageFile is given, from that file of the space, copied to
	/// the farm first.
	/// </summary>
	public int RestoreSiteCollection(int itemId, string uploadedFile, string packageFile)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SharePointSiteCollection item)
		{
			return 0;
		}

		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		using (_taskManager.StartTask(TaskSource, "RESTORE_SITE", item.Name, itemId))
		{
			try
			{
				var sharePoint = GetSharePoint(item.ServiceId);
				var serverFile = uploadedFile;

				if (!string.IsNullOrEmpty(packageFile))
				{
					serverFile = null;

					for (var offset = 0; ; )
					{
						var chunk = _filesController.Value.GetFileBinaryChunk(item.PackageId, packageFile, offset, ChunkSize);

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
				}

				sharePoint.RestoreSiteCollection(item, serverFile);
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public byte[] GetBackupBinaryChunk(int itemId, string path, int offset, int length)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SharePointSiteCollection item)
		{
			return null;
		}

		return GetSharePoint(item.ServiceId).GetTempFileBinaryChunk(path, offset, length);
	}

	public string AppendBackupBinaryChunk(int itemId, string fileName, string path, byte[] chunk)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SharePointSiteCollection item)
		{
			return null;
		}

		return GetSharePoint(item.ServiceId).AppendTempFileBinaryChunk(fileName, path, chunk);
	}

	/// <summary>
	/// Site collections of the space's farm that the service holds no item of yet.
	/// </summary>
	public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
	{
		var items = new List<string>();

		if (itemType != typeof(SharePointSiteCollection))
		{
			return items;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return items;
		}

		foreach (var siteCollection in GetSharePoint(serviceId).GetSiteCollections() ?? [])
		{
			var name = UrlOf(siteCollection);

			if (!_packageController.Value.CheckServiceItemExists(serviceId, name, itemType))
			{
				items.Add(name);
			}
		}

		return items;
	}

	public void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName)
	{
		if (itemType != typeof(SharePointSiteCollection))
		{
			return;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return;
		}

		var siteCollection = GetSharePoint(serviceId).GetSiteCollection(itemName) ?? new SharePointSiteCollection();
		siteCollection.Name = itemName;
		siteCollection.PhysicalAddress = itemName;
		siteCollection.PackageId = packageId;
		siteCollection.ServiceId = serviceId;
		_packageController.Value.AddPackageItem(siteCollection);
	}

	/// <summary>
	/// Writes the site collection's item and copies its farm backup into tempFolder, naming the file beside the item.
	/// </summary>
	public int BackupItem(string tempFolder, XmlWriter writer, Providers.Base.Common.ServiceProviderItem item, ResourceGroupInfo group)
	{
		if (item is not SharePointSiteCollection siteCollection)
		{
			return 0;
		}

		var sharePoint = GetSharePoint(siteCollection.ServiceId);
		var backupFile = sharePoint.BackupSiteCollection(UrlOf(siteCollection), siteCollection.Id + ".bsh", true);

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
		ServiceItemBackup.Write(writer, siteCollection);
		return 0;
	}

	/// <summary>
	/// Restores the site collection on the farm from its backup file in tempFolder, and adds the space's item when the
	/// space has none of that name.
	/// </summary>
	public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
	{
		if (itemType != typeof(SharePointSiteCollection) || ServiceItemBackup.Read<SharePointSiteCollection>(itemNode) is not { } siteCollection)
		{
			return 0;
		}

		var sharePoint = GetSharePoint(serviceId);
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

			sharePoint.RestoreSiteCollection(siteCollection, serverFile);
		}

		if (_packageController.Value.GetPackageItemByName(packageId, itemName, typeof(SharePointSiteCollection)) == null)
		{
			siteCollection.Name = itemName;
			siteCollection.PackageId = packageId;
			siteCollection.ServiceId = serviceId;
			_packageController.Value.AddPackageItem(siteCollection);
		}

		return 0;
	}

	/// <summary>
	/// Keeps the limits in the organization item's storage pair (the one storage pair Organization holds, as
	/// SharePointOnlineController does: -1 unlimited, else warning capped at max); with applyToSiteCollections each of
	/// the organization's site collections gets them on the farm through UpdateQuota. -2009 when a site fails, as there.
	/// </summary>
	public int SetStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		using (_taskManager.StartTask(TaskSource, "SET_STORAGE_LIMITS", itemId))
		{
			try
			{
				if (_packageController.Value.GetPackageItem(itemId) is not Organization org)
				{
					return 0;
				}

				org.MaxSharePointOnlineStorage = maxStorage;
				org.WarningSharePointOnlineStorage = maxStorage == -1 ? -1 : Math.Min(warningStorage, maxStorage);
				_packageController.Value.UpdatePackageItem(org);

				if (!applyToSiteCollections)
				{
					return 0;
				}

				foreach (var siteCollection in GetSiteCollections(itemId))
				{
					try
					{
						UpdateQuota(itemId, siteCollection.Id, maxStorage, maxStorage == -1 ? -1 : warningStorage);
					}
					catch (Exception ex)
					{
						_taskManager.WriteError(ex);
						return -2009;
					}
				}

				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// The used disk space of each site collection of the organization item, as the farm measures it.
	/// </summary>
	public SharePointSiteDiskSpacesResultObject CalculateSharePointSitesDiskSpace(int itemId)
	{
		var result = new SharePointSiteDiskSpacesResultObject { IsSuccess = true };

		try
		{
			var siteCollections = GetSiteCollections(itemId);

			if (siteCollections.Count == 0)
			{
				result.Value = [];
				return result;
			}

			result.Value = GetSharePoint(siteCollections[0].ServiceId).CalculateSiteCollectionsDiskSpace(siteCollections.Select(UrlOf).ToArray());
		}
		catch (Exception ex)
		{
			result.AddError("HOSTED_SHAREPOINT_CALCULATE_DISK_SPACE", ex);
		}

		return result;
	}

	/// <summary>
	/// Sets the site collection's quota on the farm and keeps it with its item.
	/// </summary>
	public void UpdateQuota(int itemId, int siteCollectionId, int maxStorage, int warningStorage)
	{
		if (_packageController.Value.GetPackageItem(siteCollectionId) is not SharePointSiteCollection siteCollection)
		{
			return;
		}

		GetSharePoint(siteCollection.ServiceId).UpdateQuotas(UrlOf(siteCollection), maxStorage, warningStorage);

		siteCollection.MaxSiteStorage = maxStorage;
		siteCollection.WarningStorage = warningStorage;
		_packageController.Value.UpdatePackageItem(siteCollection);
	}
}
