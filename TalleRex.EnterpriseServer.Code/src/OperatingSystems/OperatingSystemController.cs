using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.OperatingSystems;

/// <summary>
/// The operating system of a managed server through the server agent's OperatingSystem service: ODBC data sources of
/// a space (service items of its "OS" service), and the server's sessions, processes, services, event logs, hosts
/// file, reboot and trace route.
/// </summary>
public class OperatingSystemController : IOperatingSystemController
{
	private const string GroupName = "OS";
	private const string TaskSource = "ODBC_DSN";
	private const string ServerTaskSource = "SERVER";

	/// <summary>The hosts file of a Windows server, as the agent's file calls reach it.</summary>
	private const string HostsFile = @"C:\Windows\System32\drivers\etc\hosts";

	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;

	public OperatingSystemController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
	}

	private OperatingSystemProxy GetOS(int serviceId)
	{
		var proxy = new OperatingSystemProxy();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	private OperatingSystemProxy GetServerOS(int serverId)
	{
		var proxy = new OperatingSystemProxy();
		ServiceProviderHelper.ServerInit(_apiEnviromentHelper, _serverController.Value, proxy, serverId);
		return proxy;
	}

	// Runs a change on a server as an administrator's task; 0 on success, the account check's code when refused.
	private int RunServerAction(int serverId, string taskName, object itemName, Action<OperatingSystemProxy> action)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemoAdmin);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		using (_taskManager.StartTask(ServerTaskSource, taskName, itemName, serverId))
		{
			try
			{
				action(GetServerOS(serverId));
				return 0;
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	#region ODBC data sources

	public DataSet GetRawOdbcSourcesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(SystemDSN), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<SystemDSN> GetOdbcSources(int packageId, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(SystemDSN), recursive).OfType<SystemDSN>().ToList();
	}

	public string[] GetInstalledOdbcDrivers(int packageId)
	{
		return GetOS(_packageController.Value.GetPackageServiceId(packageId, GroupName)).GetInstalledOdbcDrivers();
	}

	/// <summary>
	/// The data source as the server holds it, with the stored item's id, name, space and service.
	/// </summary>
	public SystemDSN GetOdbcSource(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not SystemDSN item)
		{
			return null;
		}

		var dsn = GetOS(item.ServiceId).GetDSN(item.Name);

		if (dsn == null)
		{
			return item;
		}

		dsn.Id = item.Id;
		dsn.Name = item.Name;
		dsn.PackageId = item.PackageId;
		dsn.ServiceId = item.ServiceId;
		return dsn;
	}

	public int AddOdbcSource(SystemDSN item)
	{
		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);

		using (_taskManager.StartTask(TaskSource, "ADD", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				GetOS(serviceId).CreateDSN(item);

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

	public int UpdateOdbcSource(SystemDSN item)
	{
		if (_packageController.Value.GetPackageItem(item.Id) is not SystemDSN origItem)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(origItem.PackageId);
		if (check < 0)
		{
			return check;
		}

		using (_taskManager.StartTask(TaskSource, "UPDATE", origItem.Name, item.Id))
		{
			try
			{
				// The data source keeps its name, space and service.
				item.Name = origItem.Name;
				item.PackageId = origItem.PackageId;
				item.ServiceId = origItem.ServiceId;

				GetOS(origItem.ServiceId).UpdateDSN(item);
				return _packageController.Value.UpdatePackageItem(item);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int DeleteOdbcSource(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not SystemDSN origItem)
		{
			return 0;
		}

		using (_taskManager.StartTask(TaskSource, "DELETE", origItem.Name, itemId))
		{
			try
			{
				GetOS(origItem.ServiceId).DeleteDSN(origItem.Name);
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	#endregion

	#region Server

	public TerminalSession[] GetTerminalServicesSessions(int serverId)
	{
		return GetServerOS(serverId).GetTerminalServicesSessions();
	}

	public int CloseTerminalServicesSession(int serverId, int sessionId)
	{
		return RunServerAction(serverId, "CLOSE_TERMINAL_SESSION", sessionId, os => os.CloseTerminalServicesSession(sessionId));
	}

	public SystemProcess[] GetSystemProcesses(int serverId)
	{
		return GetServerOS(serverId).GetSystemProcesses();
	}

	public int TerminateSystemProcess(int serverId, int pid)
	{
		return RunServerAction(serverId, "TERMINATE_SYSTEM_PROCESS", pid, os => os.TerminateSystemProcess(pid));
	}

	public SystemService[] GetSystemServices(int serverId)
	{
		return GetServerOS(serverId).GetSystemServices();
	}

	public int ChangeSystemServiceStatus(int serverId, string id, SystemServiceStatus status)
	{
		return RunServerAction(serverId, "CHANGE_WINDOWS_SERVICE_STATUS", id, os => os.ChangeSystemServiceStatus(id, status));
	}

	public bool CheckFileServicesInstallation(int serviceId)
	{
		return GetOS(serviceId).CheckFileServicesInstallation();
	}

	public string[] GetLogNames(int serverId)
	{
		return GetServerOS(serverId).GetLogNames();
	}

	public SystemLogEntry[] GetLogEntries(int serverId, string logName)
	{
		return GetServerOS(serverId).GetLogEntries(logName);
	}

	public SystemLogEntriesPaged GetLogEntriesPaged(int serverId, string logName, int startRow, int maximumRows)
	{
		return GetServerOS(serverId).GetLogEntriesPaged(logName, startRow, maximumRows);
	}

	/// <summary>
	/// Without a type or filter this is the agent's page. Otherwise the log's entries are filtered here: by entry type
	/// (All keeps every type) and by filterValue found, case-insensitively, in the entry's property named filterColumn;
	/// then the page is cut from the filtered entries, and Count is their number.
	/// </summary>
	public SystemLogEntriesPaged GetLogEntriesPagedExt(int serverId, string logName, SystemLogEntryType entryType, string filterColumn, string filterValue, int startRow, int maximumRows)
	{
		var filtered = !string.IsNullOrEmpty(filterColumn) && !string.IsNullOrEmpty(filterValue);

		if (entryType == SystemLogEntryType.All && !filtered)
		{
			return GetLogEntriesPaged(serverId, logName, startRow, maximumRows);
		}

		IEnumerable<SystemLogEntry> entries = GetLogEntries(serverId, logName) ?? [];

		if (entryType != SystemLogEntryType.All)
		{
			entries = entries.Where(e => e.EntryType == entryType);
		}

		if (filtered)
		{
			var property = typeof(SystemLogEntry).GetProperty(filterColumn, global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.IgnoreCase);
			entries = property == null ? [] : entries.Where(e => property.GetValue(e)?.ToString()?.Contains(filterValue, StringComparison.OrdinalIgnoreCase) == true);
		}

		var list = entries.ToList();

		return new SystemLogEntriesPaged
		{
			Count = list.Count,
			Entries = list.Skip(Math.Max(startRow, 0)).Take(maximumRows > 0 ? maximumRows : list.Count).ToArray()
		};
	}

	public int ClearLog(int serverId, string logName)
	{
		return RunServerAction(serverId, "CLEAR_EVENT_LOG", logName, os => os.ClearLog(logName));
	}

	public int RebootSystem(int serverId)
	{
		return RunServerAction(serverId, "REBOOT", serverId, os => os.RebootSystem());
	}

	public TraceRouteResult TraceRoute(int serverId, string host)
	{
		return GetServerOS(serverId).TraceRoute(host);
	}

	public void AuthenticationCheck(int serverId)
	{
		GetServerOS(serverId).AuthenticationCheck();
	}

	/// <summary>
	/// Replaces each line of the server's hosts file that equals oldEntry (ignoring surrounding blanks) by newEntry.
	/// </summary>
	public int UpdateHostsEntry(string oldEntry, string newEntry, int serverId)
	{
		return RunServerAction(serverId, "UPDATE_HOSTS_ENTRY", newEntry, os => ChangeHosts(os, lines => lines.Select(l => l.Trim() == oldEntry?.Trim() ? newEntry : l).ToList()));
	}

	/// <summary>
	/// Appends the entry to the server's hosts file.
	/// </summary>
	public int AddHostsEntry(string entry, int serverId)
	{
		return RunServerAction(serverId, "ADD_HOSTS_ENTRY", entry, os => ChangeHosts(os, lines => lines.Append(entry).ToList()));
	}

	/// <summary>
	/// Removes each line of the server's hosts file that equals the entry (ignoring surrounding blanks).
	/// </summary>
	public int RemoveHostsEntry(string entry, int serverId)
	{
		return RunServerAction(serverId, "REMOVE_HOSTS_ENTRY", entry, os => ChangeHosts(os, lines => lines.Where(l => l.Trim() != entry?.Trim()).ToList()));
	}

	private static void ChangeHosts(OperatingSystemProxy os, Func<IEnumerable<string>, List<string>> change)
	{
		var text = os.GetFileTextContent(HostsFile) ?? string.Empty;
		var lines = text.Replace("\r\n", "\n").Split('\n').ToList();

		// The file's closing line break is kept as it is, not taken for an empty entry.
		if (lines.Count > 0 && lines[^1].Length == 0)
		{
			lines.RemoveAt(lines.Count - 1);
		}

		os.UpdateFileTextContent(HostsFile, string.Join("\r\n", change(lines)) + "\r\n");
	}

	#endregion

	#region Import, backup and restore

	/// <summary>
	/// Data sources of the space's server that the service holds no item of yet.
	/// </summary>
	public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
	{
		var items = new List<string>();

		if (itemType != typeof(SystemDSN))
		{
			return items;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return items;
		}

		foreach (var name in GetOS(serviceId).GetDSNNames() ?? [])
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
		if (itemType != typeof(SystemDSN))
		{
			return;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return;
		}

		_packageController.Value.AddPackageItem(new SystemDSN { Name = itemName, PackageId = packageId, ServiceId = serviceId });
	}

	/// <summary>
	/// Writes the data source as the server holds it.
	/// </summary>
	public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
	{
		if (item is SystemDSN dsn)
		{
			ServiceItemBackup.Write(writer, GetOS(dsn.ServiceId).GetDSN(dsn.Name) ?? dsn);
		}

		return 0;
	}

	/// <summary>
	/// Creates the data source on the server when the server no longer holds it, and the space's item when the space
	/// has none of that name.
	/// </summary>
	public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
	{
		if (itemType != typeof(SystemDSN) || ServiceItemBackup.Read<SystemDSN>(itemNode) is not { } dsn)
		{
			return 0;
		}

		var os = GetOS(serviceId);

		if (!(os.GetDSNNames() ?? []).Contains(itemName, StringComparer.OrdinalIgnoreCase))
		{
			os.CreateDSN(dsn);
		}

		if (_packageController.Value.GetPackageItemByName(packageId, itemName, typeof(SystemDSN)) == null)
		{
			dsn.Name = itemName;
			dsn.PackageId = packageId;
			dsn.ServiceId = serviceId;
			_packageController.Value.AddPackageItem(dsn);
		}

		return 0;
	}

	#endregion
}
