using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StatisticsServers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.StatisticsServers;

/// <summary>
/// Statistics sites of a space: each is a service item of the space's "Statistics" service, created, changed and
/// removed on the statistics server through the server agent's StatisticsServer service.
/// </summary>
public class StatisticsServerController : IStatisticsServerController
{
	private const string GroupName = "Statistics";
	private const string TaskSource = "STATS_SITE";

	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;

	public StatisticsServerController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
	}

	public StatisticsServerProxy GetStatisticsServer(int serviceId)
	{
		var proxy = new StatisticsServerProxy();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	public DataSet GetRawStatisticsSitesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, typeof(StatsSite), true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<StatsSite> GetStatisticsSites(int packageId, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, typeof(StatsSite), recursive).OfType<StatsSite>().ToList();
	}

	public StatsServer[] GetServers(int serviceId)
	{
		return GetStatisticsServer(serviceId).GetServers();
	}

	/// <summary>
	/// The stored item, completed by the statistics server's own view of the site; the stored id, name, space and
	/// service are kept.
	/// </summary>
	public StatsSite GetSite(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not StatsSite item)
		{
			return null;
		}

		var site = GetStatisticsServer(item.ServiceId).GetSite(item.SiteId);

		if (site == null)
		{
			return item;
		}

		site.Id = item.Id;
		site.Name = item.Name;
		site.PackageId = item.PackageId;
		site.ServiceId = item.ServiceId;
		site.SiteId = item.SiteId;
		return site;
	}

	/// <summary>
	/// The sign-in that the service's StatisticsURL setting gives for the site: its bracketed names are filled from the
	/// site ([site_id], [domain_name]) and from the service's settings of the same name; a [password] so filled is the
	/// sign-in's password.
	/// </summary>
	public StatsSiteLogin GetSiteLogin(int itemId)
	{
		var site = GetSite(itemId);

		if (site == null)
		{
			return null;
		}

		var settings = _serverController.Value.GetServiceSettings(site.ServiceId);
		var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		if (settings != null)
		{
			foreach (string key in settings.Keys)
			{
				values[key] = settings[key];
			}
		}

		values["site_id"] = site.SiteId;
		values["domain_name"] = site.Name;

		var template = values.TryGetValue("StatisticsURL", out var statisticsUrl) ? statisticsUrl : null;
		values.TryGetValue("password", out var password);

		var url = string.IsNullOrEmpty(template) ? template : Regex.Replace(template, @"\[([^\]]+)\]", m => values.TryGetValue(m.Groups[1].Value, out var value) ? value ?? string.Empty : m.Value);

		return StatsSiteLoginBuilder.Build(url, password);
	}

	public int AddSite(StatsSite item)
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

		var serviceId = _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);

		using (_taskManager.StartTask(TaskSource, "ADD", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				item.SiteId = GetStatisticsServer(serviceId).AddSite(item);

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

	public int UpdateSite(StatsSite item)
	{
		if (_packageController.Value.GetPackageItem(item.Id) is not StatsSite origItem)
		{
			return 0;
		}

		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		var packageCheck = _securityContext.CheckPackage(origItem.PackageId, DemandPackage.IsActive);
		if (packageCheck < 0)
		{
			return packageCheck;
		}

		using (_taskManager.StartTask(TaskSource, "UPDATE", origItem.Name, item.Id))
		{
			try
			{
				// The site keeps its identity on the statistics server and in the space.
				item.SiteId = origItem.SiteId;
				item.Name = origItem.Name;
				item.PackageId = origItem.PackageId;
				item.ServiceId = origItem.ServiceId;

				GetStatisticsServer(origItem.ServiceId).UpdateSite(item);
				return _packageController.Value.UpdatePackageItem(item);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public int DeleteSite(int itemId)
	{
		var accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
		if (accountCheck < 0)
		{
			return accountCheck;
		}

		if (_packageController.Value.GetPackageItem(itemId) is not StatsSite origItem)
		{
			return 0;
		}

		using (_taskManager.StartTask(TaskSource, "DELETE", origItem.Name, itemId))
		{
			try
			{
				GetStatisticsServer(origItem.ServiceId).DeleteSite(origItem.SiteId);
				return _packageController.Value.DeletePackageItem(origItem.Id);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	/// <summary>
	/// Sites of the space's statistics server that the service holds no item of yet.
	/// </summary>
	public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
	{
		var items = new List<string>();

		if (itemType != typeof(StatsSite))
		{
			return items;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return items;
		}

		foreach (var name in GetStatisticsServer(serviceId).GetSites() ?? [])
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
		if (itemType != typeof(StatsSite))
		{
			return;
		}

		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return;
		}

		var site = new StatsSite
		{
			Name = itemName,
			PackageId = packageId,
			ServiceId = serviceId,
			SiteId = GetStatisticsServer(serviceId).GetSiteId(itemName)
		};

		_packageController.Value.AddPackageItem(site);
	}

	/// <summary>
	/// Writes the site as the statistics server holds it.
	/// </summary>
	public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
	{
		if (item is not StatsSite site)
		{
			return 0;
		}

		var serverSite = GetStatisticsServer(site.ServiceId).GetSite(site.SiteId);

		if (serverSite != null)
		{
			ServiceItemBackup.Write(writer, serverSite);
		}

		return 0;
	}

	/// <summary>
	/// Creates the site on the statistics server when the server no longer holds it, and the space's item when the
	/// space has none of that name.
	/// </summary>
	public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
	{
		if (itemType != typeof(StatsSite))
		{
			return 0;
		}

		var site = ServiceItemBackup.Read<StatsSite>(itemNode);

		if (site == null)
		{
			return 0;
		}

		var statisticsServer = GetStatisticsServer(serviceId);
		var siteId = statisticsServer.GetSiteId(itemName);

		if (string.IsNullOrEmpty(siteId))
		{
			siteId = statisticsServer.AddSite(site);
		}

		if (_packageController.Value.GetPackageItemByName(packageId, itemName, typeof(StatsSite)) == null)
		{
			site.Name = itemName;
			site.PackageId = packageId;
			site.ServiceId = serviceId;
			site.SiteId = siteId;
			_packageController.Value.AddPackageItem(site);
		}

		return 0;
	}
}
