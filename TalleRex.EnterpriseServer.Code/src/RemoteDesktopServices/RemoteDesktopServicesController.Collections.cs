using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;
using ResultObject = TalleRex.Providers.Base.ResultObjects.ResultObject;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices;

/// <summary>
/// The rest of the RDS members: collections, session hosts, users and local administrators carried out on the agent
/// with the organization's Azure sign-in (its O365 settings), certificates, Chocolatey packages, letters and import.
/// </summary>
public partial class RemoteDesktopServicesController
{
	private const string MosGroupName = "MicrosoftOnlineServices";

	// MicrosoftOnlineServiceUtils's Microsoft login URL and the Graph resource; the agent takes them with the
	// organization's O365 settings for Azure-connected organizations.
	private const string MicrosoftLoginUrl = "https://login.microsoftonline.com";
	private const string ResourceUrl = "https://graph.microsoft.com";

	private OrganizationO365Settings O365(Organization org) => _organizationController.Value.GetOrganizationO365Settings(org.Id);

	private Organization Org(int itemId) => _organizationController.Value.GetOrganization(itemId);

	// The proxy of the RDS service a host is reached through: its organization's, else GetRemoteDesktopServiceID's.
	private RemoteDesktopServicesProxy GetHostRds(int? itemId, int? serverId, int? azureServiceId)
		=> itemId is > 0 ? GetRds(itemId.Value) : _helpers.GetRemoteDesktopServices(GetRemoteDesktopServiceID(0, serverId, azureServiceId));

	private RemoteDesktopServicesProxy GetServerRds(RdsServer server) => GetHostRds(server.ItemId, server.ServerId, server.AzureServiceId);

	#region Services

	// RdsServer's ServerId/AzureServiceId: an Azure service id is the service itself, a server's first RDS
	// service is used next, else the space's RDS service.
	public int GetRemoteDesktopServiceID(int packageId, int? serverId, int? azureServiceId)
	{
		if (azureServiceId is > 0)
			return azureServiceId.Value;
		if (serverId is > 0)
			return _serverController.Value.GetServicesByServerIdGroupName(serverId.Value, GroupName).FirstOrDefault()?.ServiceId ?? 0;
		return _packageController.Value.GetPackageServiceId(packageId, GroupName);
	}

	/// <summary>The space's Microsoft Online Services service.</summary>
	public int GetMosServiceId(int packageId) => _packageController.Value.GetPackageServiceId(packageId, MosGroupName);

	// The services of the Microsoft Online Services group are the platform's Azure services.
	public List<ServiceInfo> GetAzureServices() => _serverController.Value.GetServicesByGroupName(MosGroupName);

	public List<ServiceInfo> GetAzureServicesByItemId(int itemId)
	{
		var org = Org(itemId);
		int serviceId = org == null ? 0 : GetMosServiceId(org.PackageId);
		return serviceId > 0 ? new List<ServiceInfo> { _serverController.Value.GetServiceInfo(serviceId) } : new List<ServiceInfo>();
	}

	// An organization is Azure-connected when its O365 settings hold a tenant.
	public Dictionary<int, string> GetAzureConnectedOrganizationsForDropdown()
		=> _organizationController.Value.GetAllOrganizationsForActor(_securityContext.User.UserId)
			.Where(org => O365(org)?.TenantId != null)
			.GroupBy(org => org.Id)
			.ToDictionary(group => group.Key, group => group.First().Name);

	// Allowed for an RDS service (by its group).
	public bool ImportCollectionAllowed(int serviceId)
		=> string.Equals(_serverController.Value.GetServiceInfo(serviceId)?.GroupName, GroupName, StringComparison.OrdinalIgnoreCase);

	#endregion

	#region Servers

	public RdsServersPaged GetRdsServersPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		=> ToServersPaged(_dataProvider.GetRDSServersPaged(null, null, filterColumn, filterValue, sortColumn, startRow, maximumRows, true, true));

	/// <summary>The servers of no organization.</summary>
	public RdsServersPaged GetFreeRdsServersPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		=> ToServersPaged(_dataProvider.GetRDSServersPaged(null, null, filterColumn, filterValue, sortColumn, startRow, maximumRows, false, true));

	public RdsServersPaged GetOrganizationRdsServersPaged(int itemId, int? collectionId, string filterColumn, string filterValue, string sortColumn,
		int startRow, int maximumRows)
		=> ToServersPaged(_dataProvider.GetRDSServersPaged(itemId, collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows, false,
			!collectionId.HasValue));

	/// <summary>The organization's servers in no collection.</summary>
	public RdsServersPaged GetOrganizationFreeRdsServersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow,
		int maximumRows)
		=> ToServersPaged(_dataProvider.GetRDSServersPaged(itemId, null, filterColumn, filterValue, sortColumn, startRow, maximumRows, false, false));

	private static RdsServersPaged ToServersPaged(global::System.Data.DataSet dataSet)
	{
		var (count, rows) = ReadPaged<RdsServer>(dataSet);
		return new RdsServersPaged { RecordsCount = count, Servers = rows.ToArray() };
	}

	/// <summary>Adds the host to the RDS deployment and keeps it; with an organization, moves it to the tenant's OU.</summary>
	public ResultObject AddRdsServer(RdsServer rdsServer, int? itemId)
		=> RunRdsAction("ADD_RDS_SERVER", rdsServer.Name, itemId ?? 0, "REMOTE_DESKTOP_SERVICES_ADD_RDS_SERVER", () =>
		{
			var rds = GetHostRds(itemId, rdsServer.ServerId, rdsServer.AzureServiceId);
			if (!rds.CheckServerAvailability(rdsServer.FqdName))
				return false;

			rdsServer.NetBiosName = rds.GetServerNetBiosName(rdsServer.FqdName);
			if (!rds.AddRdsServersToDeployment(new[] { rdsServer }))
				return false;

			rdsServer.Id = _dataProvider.AddRDSServer(rdsServer.Name, rdsServer.FqdName, rdsServer.Description, rdsServer.NetBiosName,
				rdsServer.ServerId, rdsServer.AzureServiceId);
			if (itemId is > 0)
			{
				var org = Org(itemId.Value);
				rds.MoveRdsServerToTenantOU(rdsServer, org.OrganizationId, ResourceUrl, MicrosoftLoginUrl, O365(org));
				_dataProvider.AddRDSServerToOrganization(itemId.Value, rdsServer.Id);
			}

			return true;
		});

	public ResultObject AddRdsServerToOrganization(int itemId, int serverId)
	{
		var server = GetRdsServer(serverId);
		return RunRdsAction("ADD_RDS_SERVER_TO_ORGANIZATION", server?.Name, itemId, "REMOTE_DESKTOP_SERVICES_ADD_RDS_SERVER_TO_ORGANIZATION", () =>
		{
			var org = Org(itemId);
			if (server == null || org == null)
				return false;

			GetRds(itemId).MoveRdsServerToTenantOU(server, org.OrganizationId, ResourceUrl, MicrosoftLoginUrl, O365(org));
			_dataProvider.AddRDSServerToOrganization(itemId, serverId);
			return true;
		});
	}

	public ResultObject RemoveRdsServerFromOrganization(int itemId, int rdsServerId)
	{
		var server = GetRdsServer(rdsServerId);
		return RunRdsAction("REMOVE_RDS_SERVER_FROM_ORGANIZATION", server?.Name, itemId, "REMOTE_DESKTOP_SERVICES_REMOVE_RDS_SERVER_FROM_ORGANIZATION", () =>
		{
			var org = Org(itemId);
			if (server == null || org == null)
				return false;

			GetRds(itemId).RemoveRdsServerFromTenantOU(server, org.OrganizationId, ResourceUrl, MicrosoftLoginUrl, O365(org));
			_dataProvider.RemoveRDSServerFromOrganization(rdsServerId);
			return true;
		});
	}

	public ResultObject AddRdsServerToCollection(int itemId, RdsServer rdsServer, RdsCollection rdsCollection)
		=> RunRdsAction("ADD_RDS_SERVER_TO_COLLECTION", rdsServer.Name, itemId, "REMOTE_DESKTOP_SERVICES_ADD_RDS_SERVER_TO_COLLECTION", () =>
		{
			var org = Org(itemId);
			GetRds(itemId).AddSessionHostServerToCollection(org.OrganizationId, rdsCollection.Name, rdsServer, ResourceUrl, MicrosoftLoginUrl, O365(org));
			_dataProvider.AddRDSServerToCollection(rdsServer.Id, rdsCollection.Id);
			return true;
		});

	public ResultObject RemoveRdsServerFromCollection(int itemId, RdsServer rdsServer, RdsCollection rdsCollection)
		=> RunRdsAction("REMOVE_RDS_SERVER_FROM_COLLECTION", rdsServer.Name, itemId, "REMOTE_DESKTOP_SERVICES_REMOVE_RDS_SERVER_FROM_COLLECTION", () =>
		{
			var org = Org(itemId);
			GetRds(itemId).RemoveSessionHostServerFromCollection(org.OrganizationId, rdsCollection.Name, rdsServer, ResourceUrl, MicrosoftLoginUrl, O365(org));
			_dataProvider.RemoveRDSServerFromCollection(rdsServer.Id);
			return true;
		});

	/// <summary>Takes the host out of the RDS deployment and forgets it.</summary>
	public ResultObject RemoveRdsServer(int rdsServerId)
	{
		var server = GetRdsServer(rdsServerId);
		return RunRdsAction("REMOVE_RDS_SERVER", server?.Name, server?.ItemId ?? 0, "REMOTE_DESKTOP_SERVICES_REMOVE_RDS_SERVER", () =>
		{
			if (server == null || !GetServerRds(server).RemoveRDServer(server))
				return false;

			_dataProvider.DeleteRDSServer(rdsServerId);
			return true;
		});
	}

	// Forgets the host in the panel only, leaving the RDS deployment as it is.
	public ResultObject DetachRdsServer(int rdsServerId)
		=> RunRdsAction("DETACH_RDS_SERVER", rdsServerId, 0, "REMOTE_DESKTOP_SERVICES_DETACH_RDS_SERVER", () =>
		{
			_dataProvider.DeleteRDSServer(rdsServerId);
			return true;
		});

	public ResultObject LogOffRdsUser(int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId)
		=> RunRdsAction("LOG_OFF_RDS_USER", hostServer, itemId, "REMOTE_DESKTOP_SERVICES_LOG_OFF_USER", () =>
		{
			GetHostRds(itemId, serverId, azureServiceId).LogOffRdsUser(unifiedSessionId, hostServer);
			return true;
		});

	public RdsServerInfo GetRdsServerInfo(int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		=> GetHostRds(itemId, serverId, azureServiceId).GetRdsServerInfo(fqdnName);

	/// <summary>The host's status as the agent words it.</summary>
	public RdsServerStatusInfo GetRdsServerStatus(int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		=> new RdsServerStatusInfo { Status = GetHostRds(itemId, serverId, azureServiceId).GetRdsServerStatus(fqdnName) };

	public ResultObject ShutDownRdsServer(int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		=> RunRdsAction("SHUTDOWN_RDS_SERVER", fqdnName, itemId ?? 0, "REMOTE_DESKTOP_SERVICES_SHUTDOWN_RDS_SERVER", () =>
		{
			GetHostRds(itemId, serverId, azureServiceId).ShutDownRdsServer(fqdnName);
			return true;
		});

	public ResultObject RestartRdsServer(int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		=> RunRdsAction("RESTART_RDS_SERVER", fqdnName, itemId ?? 0, "REMOTE_DESKTOP_SERVICES_RESTART_RDS_SERVER", () =>
		{
			GetHostRds(itemId, serverId, azureServiceId).RestartRdsServer(fqdnName);
			return true;
		});

	#endregion

	#region Certificates

	public RdsCertificate GetRdsCertificateByItemId(int? itemId, int? serverId, int? azureServiceId)
	{
		int serviceId = itemId is > 0 ? GetRemoteDesktopServiceId(itemId.Value) : GetRemoteDesktopServiceID(0, serverId, azureServiceId);
		return GetRdsCertificateByServiceId(serviceId);
	}

	// Content is the base64 certificate file and Hash its password text, stored as its UTF-8 bytes.
	public ResultObject AddRdsCertificate(RdsCertificate certificate)
		=> RunRdsAction("ADD_RDS_CERTIFICATE", certificate.FileName, 0, "REMOTE_DESKTOP_SERVICES_ADD_RDS_CERTIFICATE", () =>
		{
			certificate.Id = _dataProvider.AddRdsCertificate(certificate.ServiceId, certificate.Content,
				certificate.Hash == null ? null : Encoding.UTF8.GetBytes(certificate.Hash), certificate.FileName, certificate.ValidFrom, certificate.ExpiryDate);
			return true;
		});

	/// <summary>Installs the certificate of the host's RDS service on the host.</summary>
	public ResultObject InstallSessionHostsCertificate(RdsServer rdsServer)
		=> RunRdsAction("INSTALL_CERTIFICATE", rdsServer.Name, rdsServer.ItemId ?? 0, "REMOTE_DESKTOP_SERVICES_INSTALL_CERTIFICATE", () =>
		{
			var certificate = GetRdsCertificateByItemId(rdsServer.ItemId, rdsServer.ServerId, rdsServer.AzureServiceId);
			if (certificate == null || string.IsNullOrEmpty(certificate.Content))
				return false;

			GetServerRds(rdsServer).InstallCertificate(Convert.FromBase64String(certificate.Content), certificate.Hash, new[] { rdsServer.FqdName });
			return true;
		});

	#endregion

	#region Collections

	/// <summary>Creates the collection on the agent and keeps it with its default settings and hosts; the new id.</summary>
	public int AddRdsCollection(int itemId, RdsCollection collection)
	{
		var prepared = CreateRdsCollectionPrepareForTaskExecute(itemId, collection);
		try
		{
			CreateRdsCollectionTaskExecute(prepared);
		}
		catch
		{
			CleanupRdsCollectionTaskExecute(prepared.Id);
			throw;
		}

		return prepared.Id;
	}

	// Runs the three steps as AddRdsCollection does, in this call.
	public int SetCreateRdsCollectionTask(int orgItemId, RdsCollection collection) => AddRdsCollection(orgItemId, collection);

	/// <summary>Keeps the collection (its formatted name) with the default settings; the collection with its id.</summary>
	public RdsCollection CreateRdsCollectionPrepareForTaskExecute(int orgItemId, RdsCollection collection)
	{
		var org = Org(orgItemId);
		collection.ItemId = orgItemId;
		collection.DisplayName = string.IsNullOrEmpty(collection.DisplayName) ? collection.Name : collection.DisplayName;
		collection.Name = _helpers.GetFormattedCollectionName(collection.DisplayName, org.OrganizationId);
		collection.Id = _dataProvider.AddRDSCollection(orgItemId, collection.Name, collection.Description, collection.DisplayName);

		var settings = _helpers.GetDefaultCollectionSettings();
		settings.RdsCollectionId = collection.Id;
		_dataProvider.AddRdsCollectionSettings(settings);
		return collection;
	}

	/// <summary>Creates the kept collection on the agent and links its hosts.</summary>
	public void CreateRdsCollectionTaskExecute(RdsCollection collection)
	{
		var org = Org(collection.ItemId);
		if (!GetRds(collection.ItemId).CreateCollection(org.OrganizationId, collection, ResourceUrl, MicrosoftLoginUrl, O365(org)))
			throw new InvalidOperationException("The RDS collection " + collection.Name + " was not created.");

		foreach (var server in collection.Servers ?? new List<RdsServer>())
			_dataProvider.AddRDSServerToCollection(server.Id, collection.Id);
	}

	/// <summary>Removes a collection whose creation failed: from the agent where it stands, and from the panel.</summary>
	public void CleanupRdsCollectionTaskExecute(int rdsCollectionId)
	{
		var collection = GetRdsCollection(rdsCollectionId);
		if (collection == null)
			return;

		var servers = GetCollectionRdsServers(rdsCollectionId);
		try
		{
			var org = Org(collection.ItemId);
			GetRds(collection.ItemId).RemoveCollection(org.OrganizationId, collection.Name, servers.ToArray(), ResourceUrl, MicrosoftLoginUrl, O365(org));
		}
		catch (Exception ex)
		{
			_taskManager.WriteWarning(ex.Message);
		}

		ForgetCollection(rdsCollectionId, servers);
	}

	private void ForgetCollection(int collectionId, List<RdsServer> servers)
	{
		foreach (var server in servers)
			_dataProvider.RemoveRDSServerFromCollection(server.Id);
		_dataProvider.DeleteRDSCollection(collectionId);
	}

	/// <summary>Matches the collection's hosts on the agent to the given list (added and removed) and keeps the new details.</summary>
	public ResultObject EditRdsCollection(int itemId, RdsCollection collection)
		=> RunRdsAction("EDIT_RDS_COLLECTION", collection.Name, itemId, "REMOTE_DESKTOP_SERVICES_EDIT_RDS_COLLECTION", () =>
		{
			var org = Org(itemId);
			var rds = GetRds(itemId);
			var existing = GetCollectionRdsServers(collection.Id);
			var wanted = collection.Servers ?? new List<RdsServer>();
			var added = wanted.Where(s => existing.All(e => e.Id != s.Id)).ToArray();
			var removed = existing.Where(e => wanted.All(s => s.Id != e.Id)).ToList();

			if (added.Length > 0)
				rds.AddSessionHostServersToCollection(org.OrganizationId, collection.Name, added, ResourceUrl, MicrosoftLoginUrl, O365(org));
			if (removed.Count > 0)
				rds.RemoveSessionHostServersFromCollection(org.OrganizationId, collection.Name, removed, ResourceUrl, MicrosoftLoginUrl, O365(org));

			foreach (var server in added)
				_dataProvider.AddRDSServerToCollection(server.Id, collection.Id);
			foreach (var server in removed)
				_dataProvider.RemoveRDSServerFromCollection(server.Id);

			collection.ItemId = itemId;
			_dataProvider.UpdateRDSCollection(collection);
			return true;
		});

	public ResultObject EditRdsCollectionSettings(int itemId, RdsCollection collection)
		=> RunRdsAction("EDIT_RDS_COLLECTION_SETTINGS", collection.Name, itemId, "REMOTE_DESKTOP_SERVICES_EDIT_RDS_COLLECTION_SETTINGS", () =>
		{
			var org = Org(itemId);
			GetRds(itemId).EditRdsCollectionSettings(org.OrganizationId, collection, ResourceUrl, MicrosoftLoginUrl, O365(org));
			return true;
		});

	public ResultObject UpdateRdsCollectionCustomSettings(int itemId, RdsCollection collection)
		=> RunRdsAction("UPDATE_RDS_COLLECTION_CUSTOM_SETTINGS", collection.Name, itemId, "REMOTE_DESKTOP_SERVICES_UPDATE_CUSTOM_SETTINGS", () =>
		{
			_dataProvider.RemoveRDSCollectionCustomSettings(collection.Id);
			foreach (var setting in collection.CustomSettings ?? new List<RdsCollectionCustomSetting>())
				_dataProvider.AddRDSCollectionCustomSetting(collection.Id, setting.RdpSettingId, null);

			GetRds(itemId).UpdateRdsCollectionCustomSettings(collection);
			return true;
		});

	public ResultObject RemoveRdsCollection(int itemId, RdsCollection collection)
		=> RunRdsAction("REMOVE_RDS_COLLECTION", collection.Name, itemId, "REMOTE_DESKTOP_SERVICES_REMOVE_RDS_COLLECTION", () =>
		{
			var org = Org(itemId);
			var servers = GetCollectionRdsServers(collection.Id);
			if (!GetRds(itemId).RemoveCollection(org.OrganizationId, collection.Name, servers.ToArray(), ResourceUrl, MicrosoftLoginUrl, O365(org)))
				return false;

			ForgetCollection(collection.Id, servers);
			return true;
		});

	// Forgets the collection in the panel only, leaving it on the RDS deployment.
	public ResultObject DetachRdsCollection(int rdsCollectionId)
		=> RunRdsAction("DETACH_RDS_COLLECTION", rdsCollectionId, 0, "REMOTE_DESKTOP_SERVICES_DETACH_RDS_COLLECTION", () =>
		{
			ForgetCollection(rdsCollectionId, GetCollectionRdsServers(rdsCollectionId));
			return true;
		});

	public ResultObject SetRdsCollectionProfileDisk(int itemId, RdsCollectionProfileDisk profileDisk, bool enable)
		=> RunRdsAction("SET_RDS_COLLECTION_PROFILE_DISK", profileDisk.RdsCollectionId, itemId, "REMOTE_DESKTOP_SERVICES_SET_PROFILE_DISK", () =>
		{
			var collection = GetRdsCollection(profileDisk.RdsCollectionId);
			if (collection == null)
				return false;

			GetRds(itemId).SetRdsCollectionUserProfileDisk(profileDisk, collection.Name, enable);
			if (GetRdsCollectionProfileDisk(profileDisk.RdsCollectionId) is { } stored)
			{
				profileDisk.Id = stored.Id;
				_dataProvider.UpdateRdsProfileDisk(profileDisk);
			}
			else
			{
				profileDisk.Id = _dataProvider.AddRdsProfileDisk(profileDisk);
			}

			return true;
		});

	/// <summary>Replaces the collection's remote applications on the agent with the given ones.</summary>
	public ResultObject SetRemoteApplicationsToRdsCollection(int itemId, int collectionId, List<RemoteApplication> remoteApps)
	{
		var collection = GetRdsCollection(collectionId);
		return RunRdsAction("SET_REMOTE_APPS_TO_COLLECTION", collection?.Name, itemId, "REMOTE_DESKTOP_SERVICES_SET_REMOTE_APPS", () =>
		{
			if (collection == null)
				return false;

			var rds = GetRds(itemId);
			foreach (var app in rds.GetCollectionRemoteApplications(collection.Name) ?? new List<RemoteApplication>())
				rds.RemoveRemoteApplication(collection.Name, app);
			return rds.AddRemoteApplications(collection.Name, remoteApps ?? new List<RemoteApplication>());
		});
	}

	// Refuses: RemoteApplication carries no name to ask the agent's GetApplicationUsers(collection, applicationName) for.
	public List<string> GetApplicationUserGroups(int itemId, int collectionId, RemoteApplication remoteApp)
		=> throw new NotSupportedException("The user groups of a remote application cannot be read: RemoteApplication carries no name.");

	/// <summary>Takes a collection that stands on the RDS deployment into the organization with its session hosts.</summary>
	public async global::System.Threading.Tasks.Task<ResultObject> ImportCollection(int itemId, string collectionName, int? serviceId)
	{
		await global::System.Threading.Tasks.Task.CompletedTask;
		return RunRdsAction("IMPORT_RDS_COLLECTION", collectionName, itemId, "REMOTE_DESKTOP_SERVICES_IMPORT_COLLECTION", () =>
		{
			var org = Org(itemId);
			var rds = serviceId is > 0 ? _helpers.GetRemoteDesktopServices(serviceId.Value) : GetRds(itemId);
			if (org == null || rds.GetExistingCollection(collectionName) == null)
				return false;

			var collection = new RdsCollection { ItemId = itemId, Name = collectionName, DisplayName = collectionName };
			collection.Id = _dataProvider.AddRDSCollection(itemId, collection.Name, collection.Description, collection.DisplayName);
			var settings = _helpers.GetDefaultCollectionSettings();
			settings.RdsCollectionId = collection.Id;
			_dataProvider.AddRdsCollectionSettings(settings);

			var known = ReadPaged<RdsServer>(_dataProvider.GetRDSServersPaged(null, null, null, null, null, 0, int.MaxValue, true, true)).Rows;
			_helpers.FillSessionHosts(rds.GetRdsCollectionSessionHosts(collectionName) ?? new List<string>(), known, collection.Id, itemId, rds);
			rds.ImportCollection(org.OrganizationId, collection, Array.Empty<string>(), ResourceUrl, MicrosoftLoginUrl, O365(org));
			return true;
		});
	}

	/// <summary>Removes the organization's collections from the agent and takes its hosts out of the organization.</summary>
	public ResultObject DeleteRemoteDesktopService(int itemId)
	{
		var result = new ResultObject { IsSuccess = true };
		foreach (var collection in GetOrganizationRdsCollections(itemId))
			CopyErrors(result, RemoveRdsCollection(itemId, collection));
		foreach (var server in GetOrganizationRdsServers(itemId))
			CopyErrors(result, RemoveRdsServerFromOrganization(itemId, server.Id));
		return result;
	}

	private static void CopyErrors(ResultObject result, ResultObject step)
	{
		foreach (var code in step.ErrorCodes ?? new List<string>())
			result.AddError(code);
	}

	// The agent's ApplyGPO with the default GPO settings for each of the organization's collections.
	public void InvokeGpUpdate(Organization org, RemoteDesktopServicesProxy rds)
	{
		foreach (var collection in GetOrganizationRdsCollections(org.Id))
			rds.ApplyGPO(org.OrganizationId, collection.Name, _helpers.GetDefaultGpoSettings(), ResourceUrl, MicrosoftLoginUrl, O365(org), collection);
	}

	// Refuses (with SetFullDesktopSettings): RdsFullDesktopSettings carries no members and nothing keeps them.
	public RdsFullDesktopSettings GetFullDesktopSettings(int itemId, int collectionId)
		=> throw new NotSupportedException("Full-desktop settings cannot be read: RdsFullDesktopSettings has no members and nothing keeps them.");

	public void SetFullDesktopSettings(int itemId, int collectionId, RdsFullDesktopSettings settings)
		=> throw new NotSupportedException("Full-desktop settings cannot be kept: RdsFullDesktopSettings has no members and nothing keeps them.");

	// Refuses (with UpdateRdpSettings): RdpCollectionSetting carries no members and no procedure lists the RDP settings.
	public List<RdpCollectionSetting> GetRdpSettings()
		=> throw new NotSupportedException("RDP settings cannot be read: RdpCollectionSetting has no members and no procedure lists them.");

	public void UpdateRdpSettings(List<RdpCollectionSetting> rdpSettings)
		=> throw new NotSupportedException("RDP settings cannot be kept: RdpCollectionSetting has no members and no procedure keeps them.");

	#endregion

	#region Users and local administrators

	/// <summary>Sets the collection's users on the agent to the kept ones, after dropping those marked for deletion.</summary>
	public ResultObject SetUsersToRdsCollection(int itemId, int collectionId)
	{
		var collection = GetRdsCollection(collectionId);
		return RunRdsAction("SET_RDS_COLLECTION_USERS", collection?.Name, itemId, "REMOTE_DESKTOP_SERVICES_SET_COLLECTION_USERS", () =>
		{
			var org = Org(itemId);
			if (collection == null || org == null)
				return false;

			_dataProvider.RemoveMarkedRDSCollectionUsers(collectionId);
			var users = GetRdsCollectionUsers(collectionId).Select(u => u.SamAccountName).ToArray();
			return GetRds(itemId).SetUsersInCollection(org.OrganizationId, collection.Name, users, ResourceUrl, MicrosoftLoginUrl, O365(org));
		});
	}

	/// <summary>Makes the account a user of exactly the given collections of the organization.</summary>
	public ResultObject SetUserToRDSCollections(int itemId, int accountId, List<int> rdsCollectionIds)
	{
		var result = new ResultObject { IsSuccess = true };
		var wanted = rdsCollectionIds ?? new List<int>();
		var current = GetRDSCollectionIdsByAccountId(accountId);
		var orgCollections = GetOrganizationRdsCollections(itemId).Select(c => c.Id).ToHashSet();

		foreach (var id in current.Where(id => orgCollections.Contains(id) && !wanted.Contains(id)))
			_dataProvider.RemoveRDSUserFromRDSCollection(id, accountId);
		foreach (var id in wanted.Where(id => !current.Contains(id)))
			_dataProvider.AddRDSUserToRDSCollection(id, accountId);

		foreach (var id in current.Union(wanted).Where(orgCollections.Contains).Distinct())
			CopyErrors(result, SetUsersToRdsCollection(itemId, id));
		return result;
	}

	public ResultObject AddNewRdsCollectionUsers(int packageId, int collectionId, List<OrganizationUser> users)
	{
		var collection = GetRdsCollection(collectionId);
		if (collection == null)
		{
			var result = new ResultObject { IsSuccess = true };
			result.AddError("REMOTE_DESKTOP_SERVICES_COLLECTION_NOT_FOUND");
			return result;
		}

		foreach (var user in users ?? new List<OrganizationUser>())
			_dataProvider.AddRDSUserToRDSCollection(collectionId, user.AccountId);
		return SetUsersToRdsCollection(collection.ItemId, collectionId);
	}

	/// <summary>The accounts the agent lists as the collection's local administrators, as the organization knows them.</summary>
	public async global::System.Threading.Tasks.Task<List<OrganizationUser>> GetRdsCollectionLocalAdmins(int collectionId)
	{
		await global::System.Threading.Tasks.Task.CompletedTask;
		var collection = GetRdsCollection(collectionId);
		var org = collection == null ? null : Org(collection.ItemId);
		if (org == null)
			return new List<OrganizationUser>();

		var names = GetRds(collection.ItemId).GetRdsCollectionLocalAdmins(org.OrganizationId, collection.Name, ResourceUrl, MicrosoftLoginUrl, O365(org))
			?? new List<string>();
		var known = GetRdsCollectionUsers(collectionId).Concat(GetRdsCollectionLocalAdminsPages(collectionId, null, null, null, 0, int.MaxValue)).ToList();
		return names.Select(name => known.FirstOrDefault(u => string.Equals(u.SamAccountName, name, StringComparison.OrdinalIgnoreCase)
				|| (u.SamAccountName != null && name.EndsWith("\\" + u.SamAccountName, StringComparison.OrdinalIgnoreCase)))
			?? new OrganizationUser { SamAccountName = name, DisplayName = name }).ToList();
	}

	/// <summary>Keeps the agent's list of the collection's local administrators (the known accounts).</summary>
	public async global::System.Threading.Tasks.Task UpdateRDSLocalAdmins(int collectionId)
	{
		var admins = await GetRdsCollectionLocalAdmins(collectionId);
		_dataProvider.UpdateRdsLocalAdmins(collectionId, string.Join(",", admins.Where(a => a.AccountId > 0).Select(a => a.AccountId)));
	}

	/// <summary>Sets the kept local administrators (those marked for deletion dropped) on the collection's hosts.</summary>
	public ResultObject SaveRdsCollectionLocalAdmins(int collectionId)
	{
		var collection = GetRdsCollection(collectionId);
		return RunRdsAction("SAVE_RDS_LOCAL_ADMINS", collection?.Name, collection?.ItemId ?? 0, "REMOTE_DESKTOP_SERVICES_SAVE_LOCAL_ADMINS", () =>
		{
			var org = collection == null ? null : Org(collection.ItemId);
			if (org == null)
				return false;

			_dataProvider.RemoveMarkedRDSLocalAdmins(collectionId);
			var users = GetRdsCollectionLocalAdminsPages(collectionId, null, null, null, 0, int.MaxValue).Select(u => u.SamAccountName).ToArray();
			var hosts = GetCollectionRdsServers(collectionId).Select(s => s.FqdName).ToArray();
			GetRds(collection.ItemId).SaveRdsCollectionLocalAdmins(users, hosts, org.OrganizationId, collection.Name, ResourceUrl, MicrosoftLoginUrl, O365(org));
			return true;
		});
	}

	/// <summary>The accounts that are users of a collection of an organization in the space.</summary>
	public int[] GetAllRdsAccountIds(int packageId)
		=> _packageController.Value.GetPackageItemsByType(packageId, typeof(Organization), true).OfType<Organization>()
			.SelectMany(org => GetOrganizationRdsCollections(org.Id))
			.SelectMany(collection => GetRdsCollectionUsers(collection.Id))
			.Select(user => user.AccountId).Distinct().ToArray();

	#endregion

	#region Setup letter

	/// <summary>The RDS setup letter of the organization's space owner, filled for the organization and account.</summary>
	public string GetRdsSetupLetter(int itemId, int? accountId)
	{
		var org = Org(itemId);
		var package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
		var owner = package == null ? null : _userController.Value.GetUser(package.UserId);
		if (owner == null)
			return null;

		var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.RDS_SETUP_LETTER);
		string body = owner.HtmlMail ? template?.HtmlBody : template?.TextBody;
		return string.IsNullOrEmpty(body) ? null : _helpers.EvaluateMailboxTemplate(owner, body, org, accountId, itemId);
	}

	/// <summary>Sends the letter; 0 when sent, -1 when there is no letter.</summary>
	public int SendRdsSetupLetter(int itemId, int? accountId, string to, string cc)
	{
		var org = Org(itemId);
		var package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
		var owner = package == null ? null : _userController.Value.GetUser(package.UserId);
		var template = owner == null ? null : _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.RDS_SETUP_LETTER);
		string body = GetRdsSetupLetter(itemId, accountId);
		if (template == null || string.IsNullOrEmpty(body))
			return -1;

		string ccAll = string.Join(",", new[] { template.CC, cc }.Where(c => !string.IsNullOrEmpty(c)));
		string subject = _helpers.EvaluateMailboxTemplate(owner, template.Subject, org, accountId, itemId);
		return _mailHelper.Value.SendMessage(template.From, to, ccAll, subject, body, null, owner.HtmlMail);
	}

	#endregion

	#region Chocolatey

	public ChocoPackagesPaged GetChocoPackagesPaged(int sourceId, string filterColumn, string filterValue, string sortColumn, int startRow,
		int maximumRows, ChocoPackageStatus? status)
	{
		var (count, rows) = ReadPaged<ChocoPackage>(_dataProvider.GetChocoPackagesPaged(sourceId, filterColumn, filterValue, sortColumn, startRow,
			maximumRows, status.HasValue ? (int)status.Value : null));
		return new ChocoPackagesPaged { RecordsCount = count, Packages = rows.ToArray() };
	}

	public ChocoApplicationsPaged GetRdsServerChocoApplications(int serverId, string filterColumn, string filterValue, string sortColumn, int startRow,
		int maximumRows, ChocoOperationType? operationType)
		=> ToApplicationsPaged(_dataProvider.GetRDSServerChocoApplicationsPaged(serverId, filterColumn, filterValue, sortColumn, startRow, maximumRows,
			operationType));

	public ChocoApplicationsPaged GetRdsCollectionChocoApplications(int collectionId, string filterColumn, string filterValue, string sortColumn,
		int startRow, int maximumRows, ChocoOperationType? operationType)
		=> ToApplicationsPaged(_dataProvider.GetRDSCollectionChocoApplicationsPaged(collectionId, filterColumn, filterValue, sortColumn, startRow,
			maximumRows, operationType));

	private static ChocoApplicationsPaged ToApplicationsPaged(global::System.Data.DataSet dataSet)
	{
		var (count, rows) = ReadPaged<ChocoPackage>(dataSet);
		return new ChocoApplicationsPaged { RecordsCount = count, Packages = rows.ToArray() };
	}

	// Runs a Chocolatey step for the package on the server and keeps what the server holds.
	private ResultObject OnChocoServer(int serverId, int packageId, string taskName, Action<RemoteDesktopServicesProxy, RdsServer, ChocoPackage> step)
	{
		var server = GetRdsServer(serverId);
		var package = GetChocoPackage(packageId);
		return RunRdsAction(taskName, package?.Name, server?.ItemId ?? 0, "REMOTE_DESKTOP_SERVICES_" + taskName, () =>
		{
			if (server == null || package == null)
				return false;

			step(GetServerRds(server), server, package);
			return true;
		});
	}

	public ResultObject InstallChocoPackageOnRdsServer(int serverId, int packageId)
		=> OnChocoServer(serverId, packageId, "INSTALL_CHOCO_PACKAGE", (rds, server, package) =>
		{
			rds.InstallChocoPackageOnServer(server.FqdName, package);
			if (!_dataProvider.CheckChocoPackageOnServer(package.Id, server.Id))
				_dataProvider.AddChocoPackageToRDSServer(server.Id, package);
		});

	public ResultObject UninstallChocoPackageOnRdsServer(int serverId, int packageId)
		=> OnChocoServer(serverId, packageId, "UNINSTALL_CHOCO_PACKAGE", (rds, server, package) =>
		{
			rds.UninstallChocoPackageOnServer(server.FqdName, package);
			_dataProvider.RemoveChocoPackageFromRDSServer(server.Id, package.Id);
		});

	public ResultObject UpgradeChocoPackageOnRdsServer(int serverId, int packageId)
		=> OnChocoServer(serverId, packageId, "UPGRADE_CHOCO_PACKAGE", (rds, server, package) =>
		{
			rds.UpgradeChocoPackageOnServer(server.FqdName, package);
			_dataProvider.UpdateChocoPackageForRdsServer(server.Id, package);
		});

	private ResultObject OnCollectionServers(int collectionId, int[] packageIds, Func<int, int, ResultObject> step)
	{
		var result = new ResultObject { IsSuccess = true };
		foreach (var server in GetCollectionRdsServers(collectionId))
			foreach (var packageId in packageIds ?? Array.Empty<int>())
				CopyErrors(result, step(server.Id, packageId));
		return result;
	}

	public ResultObject InstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds)
		=> OnCollectionServers(collectionId, packageIds, InstallChocoPackageOnRdsServer);

	public ResultObject UninstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds)
		=> OnCollectionServers(collectionId, packageIds, UninstallChocoPackageOnRdsServer);

	public ResultObject UpgradeChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds)
		=> OnCollectionServers(collectionId, packageIds, UpgradeChocoPackageOnRdsServer);

	#endregion
}
