using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices;

/// <summary>
/// Remote desktop collections, session host servers, their users and local administrators, certificates, messages
/// and Chocolatey sources of the organizations: kept through the data provider's RDS procedures, carried out on the
/// RDS servers through the server agent's RemoteDesktopServices service (RemoteDesktopServicesHelpers creates its
/// proxy).
/// </summary>
public partial class RemoteDesktopServicesController : IRemoteDesktopServicesController
{
	private const string GroupName = "RDS";

	private readonly IDataProvider _dataProvider;
	private readonly SecurityContext _securityContext;
	private readonly ITaskManager _taskManager;
	private readonly ApiEnviromentHelper _apiEnviromentHelper;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<IServerController> _serverController;
	private readonly IRemoteDesktopServicesHelpers _helpers;
	private readonly Defer<HostedSolution.IOrganizationController> _organizationController;
	private readonly Defer<Users.IUserController> _userController;
	private readonly Defer<IMailHelper> _mailHelper;

	public RemoteDesktopServicesController(IDataProvider dataProvider, SecurityContext securityContext, ITaskManager taskManager, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController, IRemoteDesktopServicesHelpers helpers, Defer<HostedSolution.IOrganizationController> organizationController, Defer<Users.IUserController> userController, Defer<IMailHelper> mailHelper)
	{
		_organizationController = organizationController;
		_userController = userController;
		_mailHelper = mailHelper;
		_dataProvider = dataProvider;
		_securityContext = securityContext;
		_taskManager = taskManager;
		_apiEnviromentHelper = apiEnviromentHelper;
		_packageController = packageController;
		_serverController = serverController;
		_helpers = helpers;
	}

	// The row count of a paged procedure's first table and the rows of its second.
	private static (int Count, List<T> Rows) ReadPaged<T>(DataSet dataSet) where T : new()
	{
		var rows = new List<T>();

		if (dataSet == null || dataSet.Tables.Count < 2)
		{
			return (0, rows);
		}

		ObjectUtils.FillCollectionFromDataView(rows, dataSet.Tables[1].DefaultView);
		return (Convert.ToInt32(dataSet.Tables[0].Rows[0][0]), rows);
	}

	/// <summary>
	/// The space's RDS service of the organization item.
	/// </summary>
	public int GetRemoteDesktopServiceId(int itemId)
	{
		var org = _packageController.Value.GetPackageItem(itemId);
		return org == null ? 0 : _packageController.Value.GetPackageServiceId(org.PackageId, GroupName);
	}

	#region Collections

	public RdsCollection GetRdsCollection(int collectionId)
	{
		return _dataProvider.GetRDSCollectionById(collectionId).FillObjectFromDataReader<RdsCollection>();
	}

	public RdsCollectionSettings GetRdsCollectionSettings(int collectionId)
	{
		return _dataProvider.GetRdsCollectionSettingsByCollectionId(collectionId).FillObjectFromDataReader<RdsCollectionSettings>();
	}

	public List<RdsCollection> GetOrganizationRdsCollections(int itemId)
	{
		return _dataProvider.GetRDSCollectionsByItemId(itemId).CreateListFromDataReader<RdsCollection>();
	}

	public RdsCollectionPaged GetRdsCollectionsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		var (count, rows) = ReadPaged<RdsCollection>(_dataProvider.GetRDSCollectionsPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows));
		return new RdsCollectionPaged { RecordsCount = count, Collections = rows.ToArray() };
	}

	/// <summary>
	/// The collections the account is a user of.
	/// </summary>
	public List<RdsCollection> GetRdsCollectionsByAccountId(int accountId)
	{
		return GetRDSCollectionIdsByAccountId(accountId).Select(GetRdsCollection).Where(c => c != null).ToList();
	}

	public int GetOrganizationRdsCollectionsCount(int itemId)
	{
		return _dataProvider.GetOrganizationRdsCollectionsCount(itemId);
	}

	public List<RdsCollectionCustomSetting> GetRdsCollectionCustomSettings(int collectionId)
	{
		return _dataProvider.GetRdsCollectionCustomSettingsByCollectionId(collectionId).CreateListFromDataReader<RdsCollectionCustomSetting>();
	}

	public List<RdsMessage> GetRdsMessagesByCollectionId(int rdsCollectionId)
	{
		return ObjectUtils.CreateListFromDataSet<RdsMessage>(_dataProvider.GetRDSMessagesByCollectionId(rdsCollectionId));
	}

	#endregion

	#region Servers

	public RdsServer GetRdsServer(int rdsSeverId)
	{
		return _dataProvider.GetRDSServerById(rdsSeverId).FillObjectFromDataReader<RdsServer>();
	}

	public List<RdsServer> GetCollectionRdsServers(int collectionId)
	{
		return _dataProvider.GetRDSServersByCollectionId(collectionId).CreateListFromDataReader<RdsServer>();
	}

	public List<RdsServer> GetOrganizationRdsServers(int itemId)
	{
		return _dataProvider.GetRDSServersByItemId(itemId).CreateListFromDataReader<RdsServer>();
	}

	public int GetOrganizationRdsServersCount(int itemId)
	{
		return _dataProvider.GetOrganizationRdsServersCount(itemId);
	}

	#endregion

	#region Users and local administrators

	public List<OrganizationUser> GetRdsCollectionUsers(int collectionId)
	{
		return _dataProvider.GetRDSCollectionUsersByRDSCollectionId(collectionId).CreateListFromDataReader<OrganizationUser>();
	}

	public OrganizationUsersPaged GetRdsCollectionUsersPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		var (count, rows) = ReadPaged<OrganizationUser>(_dataProvider.GetRDSCollectionUsersPaged(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows));
		return new OrganizationUsersPaged { RecordsCount = count, PageUsers = rows.ToArray() };
	}

	public OrganizationUsersPaged GetRdsLocalAdminsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		var (count, rows) = ReadPaged<OrganizationUser>(_dataProvider.GetRDSLocalAdminsPaged(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows));
		return new OrganizationUsersPaged { RecordsCount = count, PageUsers = rows.ToArray() };
	}

	/// <summary>
	/// The page of the collection's local administrators as stored (GetRdsLocalAdminsPaged's rows).
	/// </summary>
	public List<OrganizationUser> GetRdsCollectionLocalAdminsPages(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
	{
		return ReadPaged<OrganizationUser>(_dataProvider.GetRDSLocalAdminsPaged(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows)).Rows;
	}

	/// <summary>
	/// One row per stored local administrator of each collection of each organization in the space and the spaces
	/// below it.
	/// </summary>
	public List<RDSUsersReport> GenerateRdsCollectionLocalAdminsReport(int packageId)
	{
		var report = new List<RDSUsersReport>();

		foreach (var org in _packageController.Value.GetPackageItemsByType(packageId, typeof(Organization), true).OfType<Organization>())
		{
			foreach (var collection in GetOrganizationRdsCollections(org.Id))
			{
				foreach (var admin in GetRdsCollectionLocalAdminsPages(collection.Id, null, null, null, 0, int.MaxValue))
				{
					report.Add(new RDSUsersReport
					{
						OrganizationName = org.Name,
						CollectionName = string.IsNullOrEmpty(collection.DisplayName) ? collection.Name : collection.DisplayName,
						UserName = admin.DisplayName,
						SamAccountName = admin.SamAccountName,
						FirstName = admin.FirstName,
						LastName = admin.LastName
					});
				}
			}
		}

		return report;
	}

	/// <summary>
	/// The workbook of the report: its rows grouped by organization and collection with their counts
	/// (RemoteDesktopServicesHelpers.GetRdsUsersReport), on one sheet.
	/// </summary>
	public global::System.IO.MemoryStream GeneratRdsCollectionLocalAdminsReportExcelData(List<RDSUsersReport> users)
	{
		var rows = _helpers.GetRdsUsersReport((users ?? new List<RDSUsersReport>()).ToArray()).ToList();
		var columns = new RDSUsersReportManager(rows, _taskManager).GenerateReportExcelData();
		return SchedulerTasks.Helpers.ExcelAttachmentsHelper.GenerateExcelFileData(columns, "RDSLocalAdminsReport");
	}

	public int GetOrganizationRdsUsersCount(int itemId)
	{
		return _dataProvider.GetOrganizationRdsUsersCount(itemId);
	}

	public void RdsCollectionUsersResetParams(int collectionId)
	{
		_dataProvider.RDSCollectionUsersResetParams(collectionId);
	}

	public void RDSCollectionUsersResetLocalAdmins(int collectionId, bool onSave)
	{
		_dataProvider.RDSCollectionUsersResetLocalAdmins(collectionId, onSave);
	}

	public void RDSCollectionUsersMarkForDeletion(int collectionId, List<OrganizationUser> users)
	{
		foreach (var user in users ?? [])
		{
			_dataProvider.RDSCollectionUsersMarkForDeletion(user.AccountId, collectionId);
		}
	}

	public void AddNewRdsLocalAdmins(int collectionId, List<OrganizationUser> users)
	{
		foreach (var user in users ?? [])
		{
			_dataProvider.AddLocalAdminToRDSCollection(collectionId, user.AccountId);
		}
	}

	public void RDSLocalAdminsMarkForDeletion(int collectionId, List<OrganizationUser> users)
	{
		foreach (var user in users ?? [])
		{
			_dataProvider.RDSLocalAdminsMarkForDeletion(user.AccountId, collectionId);
		}
	}

	/// <summary>
	/// Ids of the collections the account is a user of (the first column of each row).
	/// </summary>
	public List<int> GetRDSCollectionIdsByAccountId(int accountId)
	{
		var ids = new List<int>();

		using (var reader = _dataProvider.GetRDSCollectionIdsByAccountId(accountId))
		{
			while (reader.Read())
			{
				ids.Add(Convert.ToInt32(reader[0]));
			}
		}

		return ids;
	}

	public void RemoveRDSUserFromEveryRDSCollection(int accountId)
	{
		_dataProvider.DeleteRDSCollectonUsersByAccount(accountId);
	}

	public void AddRDSUserToRDSCollection(int accountId, int collectionId)
	{
		_dataProvider.AddRDSUserToRDSCollection(collectionId, accountId);
	}

	public bool CheckRDSUserExists(int accountId)
	{
		return _dataProvider.CheckRDSUserExists(accountId);
	}

	#endregion

	#region Certificates

	public RdsCertificate GetRdsCertificateByServiceId(int serviceId)
	{
		return _dataProvider.GetRdsCertificateByServiceId(serviceId).FillObjectFromDataReader<RdsCertificate>();
	}

	#endregion

	#region Collections on the RDS servers

	// The RDS service proxy of the organization item's space.
	private TalleRex.Core.Server.Client.RemoteDesktopServicesProxy GetRds(int itemId)
	{
		return _helpers.GetRemoteDesktopServices(GetRemoteDesktopServiceId(itemId));
	}

	public RdsCollectionProfileDisk GetRdsCollectionProfileDisk(int collectionId)
	{
		return _dataProvider.GetProfileDiskByCollectionId(collectionId).FillObjectFromDataReader<RdsCollectionProfileDisk>();
	}

	/// <summary>
	/// The session hosts the RDS deployment lists for the collection.
	/// </summary>
	public List<string> GetRdsCollectionSessionHosts(int collectionId)
	{
		var collection = GetRdsCollection(collectionId);
		return collection == null ? new List<string>() : GetRds(collection.ItemId).GetRdsCollectionSessionHosts(collection.Name);
	}

	public List<RemoteApplication> GetCollectionRemoteApplications(int itemId, string collectionName)
	{
		return GetRds(itemId).GetCollectionRemoteApplications(collectionName);
	}

	/// <summary>
	/// Sessions of the given collection, or of every collection of the organization when no collection is given.
	/// </summary>
	public List<RdsUserSession> GetRdsUserSessions(int? collectionId, int? itemId)
	{
		var collections = collectionId.HasValue ? new List<RdsCollection> { GetRdsCollection(collectionId.Value) }
			: itemId.HasValue ? GetOrganizationRdsCollections(itemId.Value)
			: new List<RdsCollection>();

		var sessions = new List<RdsUserSession>();

		foreach (var collection in collections.Where(c => c != null))
		{
			sessions.AddRange(GetRds(collection.ItemId).GetRdsUserSessions(collection.Name) ?? []);
		}

		return sessions;
	}

	/// <summary>
	/// Sends the message to the recipients' sessions and keeps it in the collection's message log.
	/// </summary>
	public TalleRex.Providers.Base.ResultObjects.ResultObject SendMessage(RdsMessageRecipient[] recipients, string text, int itemId, int rdsCollectionId, string userName)
	{
		var result = new TalleRex.Providers.Base.ResultObjects.ResultObject { IsSuccess = true };

		using (_taskManager.StartTask("REMOTE_DESKTOP_SERVICES", "SEND_MESSAGE", itemId))
		{
			try
			{
				GetRds(itemId).SendMessage(recipients, text);
				_dataProvider.AddRDSMessage(rdsCollectionId, text, userName);
			}
			catch (Exception ex)
			{
				result.AddError("REMOTE_DESKTOP_SERVICES_SEND_MESSAGE", ex);
				_taskManager.WriteError(ex);
			}
		}

		return result;
	}

	/// <summary>
	/// The stored settings of the name for the server, one row a setting.
	/// </summary>
	public RdsServerSettings GetRdsServerSettings(int serverId, string settingsName)
	{
		return new RdsServerSettings { Settings = _dataProvider.GetRdsServerSettings(serverId, settingsName).CreateListFromDataReader<RdsServerSetting>() };
	}

	// Runs an RDS change as a task; a failure is written to the task and returned as the result's error.
	private TalleRex.Providers.Base.ResultObjects.ResultObject RunRdsAction(string taskName, object itemName, int itemId, string errorCode, Func<bool> action)
	{
		var result = new TalleRex.Providers.Base.ResultObjects.ResultObject { IsSuccess = true };

		using (_taskManager.StartTask("REMOTE_DESKTOP_SERVICES", taskName, itemName, itemId))
		{
			try
			{
				if (!action())
				{
					result.AddError(errorCode);
				}
			}
			catch (Exception ex)
			{
				result.AddError(errorCode, ex);
				_taskManager.WriteError(ex);
			}
		}

		return result;
	}

	public List<StartMenuApp> GetAvailableRemoteApplications(int itemId, string collectionName, int collectionId)
	{
		return GetRds(itemId).GetAvailableRemoteApplications(collectionName);
	}

	/// <summary>
	/// Programs installed on the collection's session hosts.
	/// </summary>
	public List<string> GetRemoteInstalledApplications(int itemId, string collectionName, int collectionId)
	{
		var servers = GetCollectionRdsServers(collectionId).Select(s => s.FqdName).ToArray();
		return GetRds(itemId).GetRemoteInstalledPrograms(collectionName, servers);
	}

	public TalleRex.Providers.Base.ResultObjects.ResultObject AddRemoteApplicationToCollection(int itemId, RdsCollection collection, RemoteApplication application)
	{
		return RunRdsAction("ADD_REMOTE_APP_TO_COLLECTION", collection.Name, itemId, "REMOTE_DESKTOP_SERVICES_ADD_REMOTE_APP_TO_COLLECTION",
			() => GetRds(itemId).AddRemoteApplication(collection.Name, application));
	}

	public TalleRex.Providers.Base.ResultObjects.ResultObject RemoveRemoteApplicationFromCollection(int itemId, RdsCollection collection, RemoteApplication application)
	{
		return RunRdsAction("REMOVE_REMOTE_APP_FROM_COLLECTION", collection.Name, itemId, "REMOTE_DESKTOP_SERVICES_REMOVE_REMOTE_APP_FROM_COLLECTION",
			() => GetRds(itemId).RemoveRemoteApplication(collection.Name, application));
	}

	public TalleRex.Providers.Base.ResultObjects.ResultObject SetApplicationUserGroups(int itemId, int collectionId, RemoteApplication remoteApp, List<string> userGroups)
	{
		var collection = GetRdsCollection(collectionId);

		return RunRdsAction("SET_REMOTE_APP_USERS", collection?.Name, itemId, "REMOTE_DESKTOP_SERVICES_SET_REMOTE_APP_USERS",
			() => collection != null && GetRds(itemId).SetApplicationUsers(collection.Name, remoteApp, (userGroups ?? new List<string>()).ToArray()));
	}

	/// <summary>
	/// Allows or refuses new connections on the session host, and keeps the choice with the server.
	/// </summary>
	public TalleRex.Providers.Base.ResultObjects.ResultObject SetRDServerNewConnectionAllowed(int itemId, bool newConnectionAllowed, int rdsSeverId)
	{
		var server = GetRdsServer(rdsSeverId);

		return RunRdsAction("SET_RDS_SERVER_NEW_CONNECTIONS_ALLOWED", server?.Name, itemId, "REMOTE_DESKTOP_SERVICES_SET_RDS_SERVER_NEW_CONNECTIONS_ALLOWED", () =>
		{
			if (server == null)
			{
				return false;
			}

			GetRds(itemId).SetRDServerNewConnectionAllowed(newConnectionAllowed, server);
			server.ConnectionEnabled = newConnectionAllowed;
			_dataProvider.UpdateRDSServer(server);
			return true;
		});
	}

	public TalleRex.Providers.Base.ResultObjects.ResultObject UpdateRdsServer(RdsServer rdsServer)
	{
		return RunRdsAction("UPDATE_RDS_SERVER", rdsServer.Name, rdsServer.ItemId ?? 0, "REMOTE_DESKTOP_SERVICES_UPDATE_RDS_SERVER", () =>
		{
			_dataProvider.UpdateRDSServer(rdsServer);
			return true;
		});
	}

	public int UpdateRdsServerSettings(int serverId, string settingsName, RdsServerSettings settings)
	{
		_dataProvider.UpdateRdsServerSettings(serverId, settingsName, _helpers.GetSettingsXml(settings));
		return 0;
	}

	#endregion

	#region Chocolatey

	public List<ChocoSource> GetChocoSources()
	{
		return _dataProvider.GetChocoSources().CreateListFromDataReader<ChocoSource>();
	}

	public ChocoSource GetChocoSource(int id)
	{
		return _dataProvider.GetChocoSource(id).FillObjectFromDataReader<ChocoSource>();
	}

	public int AddChocoSource(ChocoSource chocoSource)
	{
		return _dataProvider.AddChocoSource(chocoSource);
	}

	public void UpdateChocoSource(ChocoSource source)
	{
		_dataProvider.UpdateChocoSource(source);
	}

	public void RemoveChocoSource(int id)
	{
		_dataProvider.RemoveChocoSource(id);
	}

	public ChocoPackage GetChocoPackage(int id)
	{
		return _dataProvider.GetChocoPackage(id).FillObjectFromDataReader<ChocoPackage>();
	}

	public List<ChocoPackage> GetChocoPackages(int sourceId)
	{
		return _dataProvider.GetChocoPackages(sourceId).CreateListFromDataReader<ChocoPackage>();
	}

	/// <summary>
	/// Sets each package's status; ids of packages that no longer exist are skipped.
	/// </summary>
	public void UpdateChocoPackages(int[] packageIds, ChocoPackageStatus status)
	{
		foreach (var id in packageIds ?? [])
		{
			if (GetChocoPackage(id) is { } package)
			{
				package.Status = status;
				_dataProvider.UpdateChocoPackage(package);
			}
		}
	}

	#endregion
}
