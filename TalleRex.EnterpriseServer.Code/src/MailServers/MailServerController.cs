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
using TalleRex.Providers.Base.Mail;
using AgentMailAccount = TalleRex.Providers.Mail.MailAccount;
using AgentMailAlias = TalleRex.Providers.Mail.MailAlias;
using AgentMailGroup = TalleRex.Providers.Mail.MailGroup;

namespace TalleRex.EnterpriseServer.Code.MailServers;

/// <summary>
/// Mail domains, accounts, forwardings, groups and lists of a space: each is a service item of the space's "Mail"
/// service, kept on the mail server through the server agent's MailServer service. Items are stored under the agent's
/// types (TalleRex.Providers.Mail), which are the TalleRex.Providers.Base.Mail types the callers name.
/// </summary>
public class MailServerController : IMailServerController
{
	private const string GroupName = "Mail";

	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;

	public MailServerController(SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController)
	{
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
	}

	public MailServerProxy GetMailServer(int serviceId)
	{
		var proxy = new MailServerProxy();
		ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
		return proxy;
	}

	#region Common item steps

	private DataSet GetRawItemsPaged(int packageId, Type itemType, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return _packageController.Value.GetRawPackageItemsPaged(packageId, GroupName, itemType, true, filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	private List<T> GetItems<T>(int packageId, Type itemType, bool recursive)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, itemType, recursive).OfType<T>().ToList();
	}

	private int GetItemsCount(int packageId, Type itemType)
	{
		return _packageController.Value.GetPackageItemsByType(packageId, GroupName, itemType, false).Count;
	}

	// The item as the mail server holds it, with the stored item's id, name, space and service; the stored item when
	// the server returns none.
	private T GetItem<T>(int itemId, Func<MailServerProxy, string, T> get) where T : ServiceProviderItem
	{
		if (_packageController.Value.GetPackageItem(itemId) is not T item)
		{
			return null;
		}

		var serverItem = get(GetMailServer(item.ServiceId), item.Name);

		if (serverItem == null)
		{
			return item;
		}

		CopyItemFields(item, serverItem);
		return serverItem;
	}

	private static void CopyItemFields(ServiceProviderItem from, ServiceProviderItem to)
	{
		to.Id = from.Id;
		to.Name = from.Name;
		to.PackageId = from.PackageId;
		to.ServiceId = from.ServiceId;
	}

	// The item under the agent's type T: the item itself when it is one, else a T carrying its readable properties.
	private static T ToAgent<T>(ServiceProviderItem source) where T : ServiceProviderItem, new()
	{
		if (source is T agentItem)
		{
			return agentItem;
		}

		var target = new T();

		foreach (var property in source.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.DeclaringType!.IsAssignableFrom(typeof(T))))
		{
			property.SetValue(target, property.GetValue(source));
		}

		return target;
	}

	private int AddItem<T>(T item, string taskSource, Action<MailServerProxy, T> create) where T : ServiceProviderItem
	{
		var check = _securityContext.CheckAccountAndPackage(item.PackageId);
		if (check < 0)
		{
			return check;
		}

		var serviceId = item.ServiceId > 0 ? item.ServiceId : _packageController.Value.GetPackageServiceId(item.PackageId, GroupName);

		using (_taskManager.StartTask(taskSource, "ADD", item.Name))
		{
			try
			{
				item.ServiceId = serviceId;
				create(GetMailServer(serviceId), item);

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

	private int UpdateItem<T>(T item, string taskSource, Action<MailServerProxy, T> update) where T : ServiceProviderItem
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

		using (_taskManager.StartTask(taskSource, "UPDATE", origItem.Name, item.Id))
		{
			try
			{
				// The item keeps its name, space and service.
				CopyItemFields(origItem, item);
				update(GetMailServer(origItem.ServiceId), item);
				return _packageController.Value.UpdatePackageItem(item);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	private int DeleteItem<T>(int itemId, string taskSource, Action<MailServerProxy, T> delete) where T : ServiceProviderItem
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

		using (_taskManager.StartTask(taskSource, "DELETE", origItem.Name, itemId))
		{
			try
			{
				delete(GetMailServer(origItem.ServiceId), origItem);
				return _packageController.Value.DeletePackageItem(itemId);
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	#endregion

	#region Accounts

	public DataSet GetRawMailAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return GetRawItemsPaged(packageId, typeof(AgentMailAccount), filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<MailAccount> GetMailAccounts(int packageId, bool recursive)
	{
		return GetItems<MailAccount>(packageId, typeof(AgentMailAccount), recursive);
	}

	public int GetMailAccountsCount(int packageId)
	{
		return GetItemsCount(packageId, typeof(AgentMailAccount));
	}

	public MailAccount GetMailAccount(int itemId)
	{
		return GetItem<MailAccount>(itemId, (mail, name) => mail.GetAccount(name));
	}

	public int AddMailAccount(MailAccount item)
	{
		return AddItem(ToAgent<AgentMailAccount>(item), "MAIL_ACCOUNT", (mail, account) => mail.CreateAccount(account));
	}

	public int UpdateMailAccount(MailAccount item)
	{
		return UpdateItem(ToAgent<AgentMailAccount>(item), "MAIL_ACCOUNT", (mail, account) => mail.UpdateAccount(account));
	}

	public int DeleteMailAccount(int itemId)
	{
		return DeleteItem<MailAccount>(itemId, "MAIL_ACCOUNT", (mail, account) => mail.DeleteAccount(account.Name));
	}

	#endregion

	#region Forwardings

	public DataSet GetRawMailForwardingsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return GetRawItemsPaged(packageId, typeof(AgentMailAlias), filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<MailAlias> GetMailForwardings(int packageId, bool recursive)
	{
		return GetItems<MailAlias>(packageId, typeof(AgentMailAlias), recursive);
	}

	public int GetMailForwardingsCount(int packageId)
	{
		return GetItemsCount(packageId, typeof(AgentMailAlias));
	}

	public MailAlias GetMailForwarding(int itemId)
	{
		return GetItem<MailAlias>(itemId, (mail, name) => mail.GetMailAlias(name));
	}

	/// <summary>
	/// The forwarding's target must be a well-formed address.
	/// </summary>
	public int AddMailForwarding(MailAlias item)
	{
		CheckAddresses(item.ForwardTo);
		return AddItem(ToAgent<AgentMailAlias>(item), "MAIL_FORWARDING", (mail, alias) => mail.CreateMailAlias(alias));
	}

	public int UpdateMailForwarding(MailAlias item)
	{
		CheckAddresses(item.ForwardTo);
		return UpdateItem(ToAgent<AgentMailAlias>(item), "MAIL_FORWARDING", (mail, alias) => mail.UpdateMailAlias(alias));
	}

	public int DeleteMailForwarding(int itemId)
	{
		return DeleteItem<MailAlias>(itemId, "MAIL_FORWARDING", (mail, alias) => mail.DeleteMailAlias(alias.Name));
	}

	private static void CheckAddresses(params string[] addresses)
	{
		if (!MailAddressFormat.AllValid(addresses))
		{
			throw new ArgumentException("Invalid e-mail address: " + string.Join(", ", addresses.Where(a => !string.IsNullOrWhiteSpace(a) && !MailAddressFormat.IsValid(a))));
		}
	}

	#endregion

	#region Groups

	public DataSet GetRawMailGroupsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return GetRawItemsPaged(packageId, typeof(AgentMailGroup), filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<MailGroup> GetMailGroups(int packageId, bool recursive)
	{
		return GetItems<MailGroup>(packageId, typeof(AgentMailGroup), recursive);
	}

	public int GetMailGroupsCount(int packageId)
	{
		return GetItemsCount(packageId, typeof(AgentMailGroup));
	}

	public MailGroup GetMailGroup(int itemId)
	{
		return GetItem<MailGroup>(itemId, (mail, name) => mail.GetGroup(name));
	}

	/// <summary>
	/// Every member must be a well-formed address (blank entries are skipped).
	/// </summary>
	public int AddMailGroup(MailGroup item)
	{
		CheckAddresses(item.Members ?? []);
		return AddItem(ToAgent<AgentMailGroup>(item), "MAIL_GROUP", (mail, group) => mail.CreateGroup(group));
	}

	public int UpdateMailGroup(MailGroup item)
	{
		CheckAddresses(item.Members ?? []);
		return UpdateItem(ToAgent<AgentMailGroup>(item), "MAIL_GROUP", (mail, group) => mail.UpdateGroup(group));
	}

	public int DeleteMailGroup(int itemId)
	{
		return DeleteItem<MailGroup>(itemId, "MAIL_GROUP", (mail, group) => mail.DeleteGroup(group.Name));
	}

	#endregion

	#region Lists

	public DataSet GetRawMailListsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return GetRawItemsPaged(packageId, typeof(MailList), filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<MailList> GetMailLists(int packageId, bool recursive)
	{
		return GetItems<MailList>(packageId, typeof(MailList), recursive);
	}

	public int GetMailListsCount(int packageId)
	{
		return GetItemsCount(packageId, typeof(MailList));
	}

	public MailList GetMailList(int itemId)
	{
		return GetItem<MailList>(itemId, (mail, name) => mail.GetList(name));
	}

	public int AddMailList(MailList item)
	{
		return AddItem(item, "MAIL_LIST", (mail, list) => mail.CreateList(list));
	}

	public int UpdateMailList(MailList item)
	{
		return UpdateItem(item, "MAIL_LIST", (mail, list) => mail.UpdateList(list));
	}

	public int DeleteMailList(int itemId)
	{
		return DeleteItem<MailList>(itemId, "MAIL_LIST", (mail, list) => mail.DeleteList(list.Name));
	}

	#endregion

	#region Domains

	public DataSet GetRawMailDomainsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return GetRawItemsPaged(packageId, typeof(MailDomain), filterColumn, filterValue, sortColumn, startRow, maximumRows);
	}

	public List<MailDomain> GetMailDomains(int packageId, bool recursive)
	{
		return GetItems<MailDomain>(packageId, typeof(MailDomain), recursive);
	}

	public int GetMailDomainsCount(int packageId)
	{
		return GetItemsCount(packageId, typeof(MailDomain));
	}

	public MailDomain GetMailDomain(int packageId, string mailDomainName)
	{
		return _packageController.Value.GetPackageItemByName(packageId, mailDomainName, typeof(MailDomain)) is MailDomain item ? GetMailDomain(item.Id) : null;
	}

	public MailDomain GetMailDomain(int itemId)
	{
		return GetItem<MailDomain>(itemId, (mail, name) => mail.GetDomain(name));
	}

	public int AddMailDomain(int packageId, int serviceId, string domainName)
	{
		return AddMailDomain(new MailDomain { Name = domainName, PackageId = packageId, ServiceId = serviceId });
	}

	/// <summary>
	/// The space's domain of the same name, when there is one, is pointed at the new mail domain.
	/// </summary>
	public int AddMailDomain(MailDomain item)
	{
		var itemId = AddItem(item, "MAIL_DOMAIN", (mail, domain) => mail.CreateDomain(domain));

		if (itemId > 0 && _serverController.Value.GetDomain(item.Name) is { } domainInfo)
		{
			domainInfo.MailDomainId = itemId;
			_serverController.Value.UpdateDomain(domainInfo);
		}

		return itemId;
	}

	public int UpdateMailDomain(MailDomain item)
	{
		return UpdateItem(item, "MAIL_DOMAIN", (mail, domain) => mail.UpdateDomain(domain));
	}

	/// <summary>
	/// Domains of the space that pointed at the mail domain point at none afterwards.
	/// </summary>
	public int DeleteMailDomain(int itemId)
	{
		var packageId = _packageController.Value.GetPackageItem(itemId)?.PackageId ?? 0;
		var result = DeleteItem<MailDomain>(itemId, "MAIL_DOMAIN", (mail, domain) => mail.DeleteDomain(domain.Name));

		if (result >= 0 && packageId > 0)
		{
			foreach (var domainInfo in _serverController.Value.GetDomains(packageId).Where(d => d.MailDomainId == itemId))
			{
				domainInfo.MailDomainId = 0;
				_serverController.Value.UpdateDomain(domainInfo);
			}
		}

		return result;
	}

	// The domain's service: the stored item's when the caller's item names none.
	private MailServerProxy GetDomainMailServer(MailDomain item)
	{
		var serviceId = item.ServiceId > 0 ? item.ServiceId : _packageController.Value.GetPackageItem(item.Id)?.ServiceId ?? 0;
		return GetMailServer(serviceId);
	}

	public string GetDKIMCert(MailDomain item)
	{
		return GetDomainMailServer(item).GetDKIMCert(item.Name);
	}

	public string GenerateDKIMCert(MailDomain item)
	{
		return GetDomainMailServer(item).GenerateDKIMCert(item.Name);
	}

	public bool EnableDKIMSigning(MailDomain item)
	{
		return GetDomainMailServer(item).SetEnableDKIMSigning(item.Name);
	}

	/// <summary>
	/// The agent has one switch, setEnableDKIMSigning, whose answer is whether signing is on after the call. When a
	/// call leaves signing on, it was off before and the second call turns it off again. True when signing ends off.
	/// </summary>
	public bool DisableDKIMSigning(MailDomain item)
	{
		var mail = GetDomainMailServer(item);
		return !mail.SetEnableDKIMSigning(item.Name) || !mail.SetEnableDKIMSigning(item.Name);
	}

	/// <summary>
	/// Domains of the mail domain's space that point at it as domain pointers.
	/// </summary>
	public List<DomainInfo> GetMailDomainPointers(int itemId)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not MailDomain item)
		{
			return new List<DomainInfo>();
		}

		return _serverController.Value.GetDomains(item.PackageId).Where(d => d.IsDomainPointer && d.MailDomainId == itemId).ToList();
	}

	/// <summary>
	/// Adds the domain as an alias of the mail domain on the mail server and points the domain at the mail domain.
	/// </summary>
	public int AddMailDomainPointer(int itemId, int domainId)
	{
		return ChangeDomainPointer(itemId, domainId, "ADD_POINTER", (mail, mailDomain, domain) =>
		{
			mail.AddDomainAlias(mailDomain.Name, domain.DomainName);
			domain.MailDomainId = itemId;
		});
	}

	public int DeleteMailDomainPointer(int itemId, int domainId)
	{
		return ChangeDomainPointer(itemId, domainId, "DELETE_POINTER", (mail, mailDomain, domain) =>
		{
			mail.DeleteDomainAlias(mailDomain.Name, domain.DomainName);
			domain.MailDomainId = 0;
		});
	}

	private int ChangeDomainPointer(int itemId, int domainId, string taskName, Action<MailServerProxy, MailDomain, DomainInfo> change)
	{
		if (_packageController.Value.GetPackageItem(itemId) is not MailDomain mailDomain)
		{
			return 0;
		}

		var check = _securityContext.CheckAccountAndPackage(mailDomain.PackageId);
		if (check < 0)
		{
			return check;
		}

		if (_serverController.Value.GetDomain(domainId) is not { } domain)
		{
			return 0;
		}

		using (_taskManager.StartTask("MAIL_DOMAIN", taskName, mailDomain.Name, itemId))
		{
			try
			{
				change(GetMailServer(mailDomain.ServiceId), mailDomain, domain);
				return _serverController.Value.UpdateDomain(domain);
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
	/// Domains of the space's mail server, or the accounts, forwardings, groups or lists of the space's mail domains
	/// there, that the service holds no item of yet.
	/// </summary>
	public List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group)
	{
		var items = new List<string>();
		var serviceId = _packageController.Value.GetPackageServiceId(packageId, GroupName);

		if (serviceId == 0)
		{
			return items;
		}

		var mail = GetMailServer(serviceId);
		IEnumerable<string> names;

		if (itemType == typeof(MailDomain))
		{
			names = mail.GetDomains() ?? [];
		}
		else
		{
			Func<string, IEnumerable<ServiceProviderItem>> list =
				itemType == typeof(AgentMailAlias) ? d => mail.GetMailAliases(d)
				: itemType == typeof(AgentMailGroup) ? d => mail.GetGroups(d)
				: itemType == typeof(MailList) ? d => mail.GetLists(d)
				: itemType == typeof(AgentMailAccount) ? d => mail.GetAccounts(d)
				: null;

			if (list == null)
			{
				return items;
			}

			names = GetMailDomains(packageId, false).SelectMany(d => list(d.Name) ?? []).Select(i => i.Name);
		}

		foreach (var name in names)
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

		if (serviceId == 0 || NewItem(itemType) is not { } item)
		{
			return;
		}

		item.Name = itemName;
		item.PackageId = packageId;
		item.ServiceId = serviceId;
		_packageController.Value.AddPackageItem(item);
	}

	private static ServiceProviderItem NewItem(Type itemType)
	{
		return itemType == typeof(MailDomain) ? new MailDomain()
			: itemType == typeof(AgentMailAlias) ? new AgentMailAlias()
			: itemType == typeof(AgentMailGroup) ? new AgentMailGroup()
			: itemType == typeof(MailList) ? new MailList()
			: itemType == typeof(AgentMailAccount) ? new AgentMailAccount()
			: null;
	}

	/// <summary>
	/// Writes the item as the mail server holds it (the stored item when the server returns none).
	/// </summary>
	public int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group)
	{
		var mail = GetMailServer(item.ServiceId);

		ServiceProviderItem serverItem = item switch
		{
			MailDomain => mail.GetDomain(item.Name),
			MailAlias => mail.GetMailAlias(item.Name),
			MailGroup => mail.GetGroup(item.Name),
			MailList => mail.GetList(item.Name),
			MailAccount => mail.GetAccount(item.Name),
			_ => null
		};

		if (serverItem != null || NewItem(item.GetType()) != null)
		{
			ServiceItemBackup.Write(writer, serverItem ?? item);
		}

		return 0;
	}

	/// <summary>
	/// Creates the item on the mail server when the server no longer holds it, and the space's item when the space has
	/// none of that name.
	/// </summary>
	public int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group)
	{
		var mail = GetMailServer(serviceId);
		ServiceProviderItem item = null;

		if (itemType == typeof(MailDomain) && ServiceItemBackup.Read<MailDomain>(itemNode) is { } domain)
		{
			if (!mail.DomainExists(itemName))
			{
				mail.CreateDomain(domain);
			}

			item = domain;
		}
		else if (itemType == typeof(AgentMailAlias) && ServiceItemBackup.Read<AgentMailAlias>(itemNode) is { } alias)
		{
			if (!mail.MailAliasExists(itemName))
			{
				mail.CreateMailAlias(alias);
			}

			item = alias;
		}
		else if (itemType == typeof(AgentMailGroup) && ServiceItemBackup.Read<AgentMailGroup>(itemNode) is { } mailGroup)
		{
			if (!mail.GroupExists(itemName))
			{
				mail.CreateGroup(mailGroup);
			}

			item = mailGroup;
		}
		else if (itemType == typeof(MailList) && ServiceItemBackup.Read<MailList>(itemNode) is { } list)
		{
			if (!mail.ListExists(itemName))
			{
				mail.CreateList(list);
			}

			item = list;
		}
		else if (itemType == typeof(AgentMailAccount) && ServiceItemBackup.Read<AgentMailAccount>(itemNode) is { } account)
		{
			if (!mail.AccountExists(itemName))
			{
				mail.CreateAccount(account);
			}

			item = account;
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
