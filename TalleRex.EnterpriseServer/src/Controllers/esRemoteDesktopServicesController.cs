/*
 * Exposes remote desktop collections, servers, users, local admins, package installs,
 * certificates, sessions and messages as POST actions. Each action passes its arguments to an
 * injected remote desktop services controller and returns that controller's result unchanged. Most
 * actions first call the injected ownership validator with the ids they received, so the check
 * comes before the read or change. Some actions also reload server records by Id or overwrite
 * posted fields with stored values before forwarding. The Exchange controller serves only one
 * listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Providers.Base.RemoteDesktopServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using PeerPerm = TalleRex.Base.Access.PeerPerm;
using RoleAccessType = TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType;


namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller, and the route template joins the controller
    /// and action names, so GetRdsCollection is reached at
    /// esRemoteDesktopServices/GetRdsCollection. Per-action permission comes from the Access
    /// attributes, which pair a PeerPerm value with a RoleAccessType such as View, Add, ModUpdate
    /// or Delete.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
	public class esRemoteDesktopServicesController : ControllerBase
	{
		/// <summary>
		/// Receives every forwarded call; the actions add no logic around its results.
		/// </summary>
		private readonly IRemoteDesktopServicesController _remoteDesktopServicesController;
		/// <summary>
		/// Used only by GetExchangeOrganizationsWithRdsCollection.
		/// </summary>
		private readonly IExchangeServerController _exchangeServerController;
		/// <summary>
		/// Each of its Demand calls runs before the forwarded call that uses the same ids. Several
		/// overloads take an item id as well, tying the resource to that organization item rather
		/// than only to the caller.
		/// </summary>
		private readonly IRdsResourceOwnershipValidator _rdsResourceOwnershipValidator;

		/// <summary>
		/// All three dependencies come from the dependency injection container, and they are stored
		/// without null checks.
		/// </summary>
		public esRemoteDesktopServicesController(
			IRemoteDesktopServicesController remoteDesktopServicesController,
			IExchangeServerController exchangeServerController,
			IRdsResourceOwnershipValidator rdsResourceOwnershipValidator)
		{
			_remoteDesktopServicesController = remoteDesktopServicesController;
			_exchangeServerController = exchangeServerController;
			_rdsResourceOwnershipValidator = rdsResourceOwnershipValidator;
		}

		/// <summary>
		/// Replaces collection.Servers with a new list in which every server was first checked as
		/// assignable to itemId and then swapped for its stored record when GetRdsServer finds one.
		/// A posted server whose Id has no stored record stays as posted. For example, Servers [{Id
		/// 5}, {Id 9}] with itemId 3 checks 5 against 3 and loads server 5, then checks 9 and keeps
		/// the posted {Id 9} if the lookup returns null. The caller's collection object is changed
		/// in place.
		/// </summary>
		private void DemandAssignableRdsServers(int itemId, RdsCollection collection)
		{
			// A null collection or a null server list returns at once with no checks. The callee
			// then receives the object exactly as posted.
			if (collection?.Servers == null)
			{
				return;
			}

			// Select is deferred, and ToList forces it here. Without ToList, the checks and
			// lookups would run only when the forwarded callee enumerated Servers, or never if it
			// did not.
			collection.Servers = collection.Servers
				.Select(server =>
				{
					_rdsResourceOwnershipValidator.DemandRdsServerAssignable(server.Id, itemId);
					return _remoteDesktopServicesController.GetRdsServer(server.Id) ?? server;
				})
				.ToList();
		}

		/// <summary>
		/// Checks ownership by collection id alone, then returns the collection read by the same
		/// id.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsCollection GetRdsCollection(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollection(collectionId);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsCollectionSettings GetRdsCollectionSettings(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionSettings(collectionId);
		}

		/// <summary>
		/// No validator call. Access rests on the attribute and on the OrgItemId marking of itemId.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdsCollection> GetOrganizationRdsCollections([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetOrganizationRdsCollections(itemId);
		}

		/// <summary>
		/// The new collection itself gets no ownership check, but each listed server must be
		/// assignable to itemId and is reloaded before the add. The returned int comes straight
		/// from the callee.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.Add)]
		public int AddRdsCollection([OrgItemId] int itemId, RdsCollection collection)
		{
			this.DemandAssignableRdsServers(itemId, collection);
			return _remoteDesktopServicesController.AddRdsCollection(itemId, collection);
		}

		/// <summary>
		/// Uses the same server check and reload as AddRdsCollection, then hands the collection to
		/// the task-creating call instead of the direct add.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.Add)]
		public int SetCreateRdsCollectionTask([OrgItemId] int itemId, RdsCollection collection)
		{
			this.DemandAssignableRdsServers(itemId, collection);
			return _remoteDesktopServicesController.SetCreateRdsCollectionTask(itemId, collection);
		}

		/// <summary>
		/// Collection ownership for itemId is checked first, and then the server list is checked
		/// and reloaded. An edit therefore cannot attach a server that is not assignable to the
		/// same item.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject EditRdsCollection([OrgItemId] int itemId, RdsCollection collection)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collection);
			this.DemandAssignableRdsServers(itemId, collection);
			return _remoteDesktopServicesController.EditRdsCollection(itemId, collection);
		}

		/// <summary>
		/// Only the collection is checked. Its Servers list, if any, is forwarded as posted,
		/// without reload.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject EditRdsCollectionSettings([OrgItemId] int itemId, RdsCollection collection)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collection);
			return _remoteDesktopServicesController.EditRdsCollectionSettings(itemId, collection);
		}

		/// <summary>
		/// Filter, sort, start row and page size pass through unchanged. Paging and filtering
		/// happen in the callee.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsCollectionPaged GetRdsCollectionsPaged([OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return _remoteDesktopServicesController.GetRdsCollectionsPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.Delete)]
		public ResultObject RemoveRdsCollection([OrgItemId] int itemId, RdsCollection collection)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collection);
			return _remoteDesktopServicesController.RemoveRdsCollection(itemId, collection);
		}

		/// <summary>
		/// Takes no item or package id, so only the esras View permission governs it.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.View)]
		public RdsServersPaged GetRdsServersPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return _remoteDesktopServicesController.GetRdsServersPaged(filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Two Access attributes are stacked on this action. packageId is marked PackageId with
		/// ignoreDemo set to false, and it is forwarded as the scope for free servers.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.View)]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public RdsServersPaged GetFreeRdsServersPaged([PackageId(ignoreDemo: false)] int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return _remoteDesktopServicesController.GetFreeRdsServersPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public RdsServersPaged GetOrganizationRdsServersPaged([OrgItemId] int itemId, int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return _remoteDesktopServicesController.GetOrganizationRdsServersPaged(itemId, collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public RdsServersPaged GetOrganizationFreeRdsServersPaged([OrgItemId] int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return _remoteDesktopServicesController.GetOrganizationFreeRdsServersPaged(itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Checks ownership of the server id alone, without an item id, before reading it.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.View)]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public RdsServer GetRdsServer(int rdsSeverId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsSeverId);
			return _remoteDesktopServicesController.GetRdsServer(rdsSeverId);
		}

		/// <summary>
		/// The server must belong to itemId before its new-connection flag is set to
		/// newConnectionAllowed.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.ModUpdate)]
		public ResultObject SetRDServerNewConnectionAllowed([OrgItemId] int itemId, bool newConnectionAllowed, int rdsSeverId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsSeverId, itemId);
			return _remoteDesktopServicesController.SetRDServerNewConnectionAllowed(itemId, newConnectionAllowed, rdsSeverId);
		}

		/// <summary>
		/// Collection ownership is checked before listing that collection's servers.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdsServer> GetCollectionRdsServers(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetCollectionRdsServers(collectionId);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public List<RdsServer> GetOrganizationRdsServers([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetOrganizationRdsServers(itemId);
		}

		/// <summary>
		/// No validator call. itemId is nullable and its OrgItemId marking sets AllowZero, and the
		/// value, including null, goes to the callee unchanged.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.Add)]
		public ResultObject AddRdsServer(RdsServer rdsServer, [OrgItemId(AllowZero = true)] int? itemId)
		{
			return _remoteDesktopServicesController.AddRdsServer(rdsServer, itemId);
		}

		/// <summary>
		/// rdsServer must be non-null because its Id is read. The steps run in order: collection
		/// ownership for itemId, server assignability to itemId, then the stored server record
		/// replaces the posted one when found. The callee therefore works with stored server fields
		/// rather than client-supplied ones whenever the Id exists.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.Add)]
		public ResultObject AddRdsServerToCollection([OrgItemId] int itemId, RdsServer rdsServer, RdsCollection rdsCollection)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, rdsCollection);
			_rdsResourceOwnershipValidator.DemandRdsServerAssignable(rdsServer.Id, itemId);
			rdsServer = _remoteDesktopServicesController.GetRdsServer(rdsServer.Id) ?? rdsServer;
			return _remoteDesktopServicesController.AddRdsServerToCollection(itemId, rdsServer, rdsCollection);
		}

		/// <summary>
		/// Only the server's assignability to itemId is checked before it is added to the
		/// organization.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.Add)]
		public ResultObject AddRdsServerToOrganization([OrgItemId] int itemId, int serverId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerAssignable(serverId, itemId);
			return _remoteDesktopServicesController.AddRdsServerToOrganization(itemId, serverId);
		}

		/// <summary>
		/// Ownership is checked on the server id alone before removal.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.Delete)]
		public ResultObject RemoveRdsServer(int rdsServerId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsServerId);
			return _remoteDesktopServicesController.RemoveRdsServer(rdsServerId);
		}

		/// <summary>
		/// Uses the same ownership check as RemoveRdsServer but forwards to the detach call
		/// instead.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.Delete)]
		public ResultObject DetachRdsServer(int rdsServerId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsServerId);
			return _remoteDesktopServicesController.DetachRdsServer(rdsServerId);
		}

		/// <summary>
		/// Expression-bodied pass-through with no validator call. The attribute restricts it with
		/// AccountTypes = PeerPermContext.Server.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.Delete, AccountTypes = PeerPermContext.Server)]
		public ResultObject DetachRdsCollection(int rdsCollectionId) => _remoteDesktopServicesController.DetachRdsCollection(rdsCollectionId);

		/// <summary>
		/// The server check takes itemId and rdsCollection.Id together, tying the server to that
		/// collection in that item. Both rdsServer and rdsCollection must be non-null. The server
		/// is reloaded by Id as in AddRdsServerToCollection before removal.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject RemoveRdsServerFromCollection([OrgItemId] int itemId, RdsServer rdsServer, RdsCollection rdsCollection)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, rdsCollection);
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsServer.Id, itemId, rdsCollection.Id);
			rdsServer = _remoteDesktopServicesController.GetRdsServer(rdsServer.Id) ?? rdsServer;
			return _remoteDesktopServicesController.RemoveRdsServerFromCollection(itemId, rdsServer, rdsCollection);
		}

		/// <summary>
		/// The server must be owned within itemId before it is removed from that organization.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.ModUpdate)]
		public ResultObject RemoveRdsServerFromOrganization([OrgItemId] int itemId, int rdsServerId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsServerId, itemId);
			return _remoteDesktopServicesController.RemoveRdsServerFromOrganization(itemId, rdsServerId);
		}

		/// <summary>
		/// Only rdsServer.Id is checked. Unlike the add and remove actions, the posted object is
		/// forwarded as is, so its other fields reach UpdateRdsServer unchanged.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.ModUpdate)]
		public ResultObject UpdateRdsServer(RdsServer rdsServer)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsServer.Id);
			return _remoteDesktopServicesController.UpdateRdsServer(rdsServer);
		}

		/// <summary>
		/// Collection ownership is checked before its users are listed.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<OrganizationUser> GetRdsCollectionUsers(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionUsers(collectionId);
		}

		/// <summary>
		/// The account's ownership is checked instead of a collection's, because the collections
		/// are looked up through the account.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdsCollection> GetRdsCollectionsByAccountId(int accountId)
		{
			_rdsResourceOwnershipValidator.DemandOrganizationAccountOwnership(accountId);
			return _remoteDesktopServicesController.GetRdsCollectionsByAccountId(accountId);
		}

		/// <summary>
		/// Checks collection ownership, then forwards the paging and filter arguments untouched.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public OrganizationUsersPaged GetRdsCollectionUsersPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionUsersPaged(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Same check and forwarding as GetRdsCollectionUsersPaged, aimed at the local-admin
		/// listing.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public OrganizationUsersPaged GetRdsLocalAdminsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsLocalAdminsPaged(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Server ownership is checked before listing its packages. operationType is forwarded to
		/// the callee as given.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.View)]
		public ChocoApplicationsPaged GetRdsServerChocoApplications(int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, ChocoOperationType operationType)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(serverId);
			return _remoteDesktopServicesController.GetRdsServerChocoApplications(serverId, filterColumn, filterValue, sortColumn, startRow, maximumRows, operationType);
		}

		/// <summary>
		/// Same as the server variant but scoped by collection ownership.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.View)]
		public ChocoApplicationsPaged GetRdsCollectionChocoApplications(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, ChocoOperationType operationType)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionChocoApplications(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows, operationType);
		}

		/// <summary>
		/// Server ownership comes first. packageId is then wrapped in a one-element array so single
		/// and batch installs go through the same installable check.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public ResultObject InstallChocoPackageOnRdsServer(int serverId, int packageId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(serverId);
			_rdsResourceOwnershipValidator.DemandChocoPackagesInstallable(new[] { packageId });
			return _remoteDesktopServicesController.InstallChocoPackageOnRdsServer(serverId, packageId);
		}

		/// <summary>
		/// The collection is checked first, then every id in packageIds together, before the
		/// install is queued for the collection's servers.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public ResultObject InstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			_rdsResourceOwnershipValidator.DemandChocoPackagesInstallable(packageIds);
			return _remoteDesktopServicesController.InstallChocoPackagesOnRdsCollectionServers(collectionId, packageIds);
		}

		/// <summary>
		/// Only server ownership is checked here. packageId is forwarded without the installable
		/// check that install and upgrade use.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public ResultObject UninstallChocoPackageOnRdsServer(int serverId, int packageId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(serverId);
			return _remoteDesktopServicesController.UninstallChocoPackageOnRdsServer(serverId, packageId);
		}

		/// <summary>
		/// Only collection ownership is checked. packageIds are forwarded as given.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public ResultObject UninstallChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.UninstallChocoPackagesOnRdsCollectionServers(collectionId, packageIds);
		}

		/// <summary>
		/// Mirrors InstallChocoPackageOnRdsServer: server ownership, then the one-element
		/// installable check on packageId.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public ResultObject UpgradeChocoPackageOnRdsServer(int serverId, int packageId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(serverId);
			_rdsResourceOwnershipValidator.DemandChocoPackagesInstallable(new[] { packageId });
			return _remoteDesktopServicesController.UpgradeChocoPackageOnRdsServer(serverId, packageId);
		}

		/// <summary>
		/// Mirrors the batch install: collection ownership, then the installable check over all
		/// packageIds.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public ResultObject UpgradeChocoPackagesOnRdsCollectionServers(int collectionId, int[] packageIds)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			_rdsResourceOwnershipValidator.DemandChocoPackagesInstallable(packageIds);
			return _remoteDesktopServicesController.UpgradeChocoPackagesOnRdsCollectionServers(collectionId, packageIds);
		}

		/// <summary>
		/// This overload takes the collection id first and the item id second, the reverse of the
		/// overloads that take an RdsCollection object.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject SetUsersToRdsCollection([OrgItemId] int itemId, int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			return _remoteDesktopServicesController.SetUsersToRdsCollection(itemId, collectionId);
		}

		/// <summary>
		/// Two checks run before any change. The account must belong to itemId, and then every id
		/// in rdsCollectionIds is checked against itemId in one call.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject SetUserToRDSCollections([OrgItemId] int itemId, int accountId, List<int> rdsCollectionIds)
		{
			_rdsResourceOwnershipValidator.DemandOrganizationAccountOwnership(accountId, itemId);
			_rdsResourceOwnershipValidator.DemandRdsCollectionsOwnership(itemId, rdsCollectionIds);
			return _remoteDesktopServicesController.SetUserToRDSCollections(itemId, accountId, rdsCollectionIds);
		}
		
		/// <summary>
		/// The check runs synchronously before the await. An exception from either step propagates
		/// to the caller.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public async Task UpdateRDSLocalAdmins(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			await _remoteDesktopServicesController.UpdateRDSLocalAdmins(collectionId);
		}
		
		/// <summary>
		/// Returns nothing. Only collection ownership is checked before the reset.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public void RdsCollectionUsersResetParams(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			_remoteDesktopServicesController.RdsCollectionUsersResetParams(collectionId);
		}

		/// <summary>
		/// Forwards a fixed true as the second argument after the ownership check.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public void RDSCollectionUsersResetLocalAdmins(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			_remoteDesktopServicesController.RDSCollectionUsersResetLocalAdmins(collectionId, true);
		}
		
		/// <summary>
		/// No validator call. The attribute uses the esWarehouse permission with AccountTypes =
		/// PeerPermContext.Server, and the result maps integer keys to strings.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esWarehouse, RoleAccessType.View, AccountTypes = PeerPermContext.Server)]
		public Dictionary<int, string> GetAzureConnectedOrganizationsForDropdown()
		{
			return _remoteDesktopServicesController.GetAzureConnectedOrganizationsForDropdown();
		}
		
		/// <summary>
		/// The collection must be in packageId, and then every posted user must be valid for that
		/// collection, before both go to the callee.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject AddNewRdsCollectionUsers([PackageId(ignoreDemo: false)] int packageId, int collectionId, List<OrganizationUser> users)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionInPackage(collectionId, packageId);
			_rdsResourceOwnershipValidator.DemandOrganizationAccountsInRdsCollection(collectionId, users);
			return _remoteDesktopServicesController.AddNewRdsCollectionUsers(packageId, collectionId, users);
		}
		
		/// <summary>
		/// The posted users are checked against the collection before being added as local admins.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public void AddNewRdsLocalAdmins(int collectionId, List<OrganizationUser> users)
		{
			_rdsResourceOwnershipValidator.DemandOrganizationAccountsInRdsCollection(collectionId, users);
			_remoteDesktopServicesController.AddNewRdsLocalAdmins(collectionId, users);
		}

		/// <summary>
		/// Users are checked against the collection before being marked for deletion.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public void RDSCollectionUsersMarkForDeletion(int collectionId, List<OrganizationUser> users)
		{
			_rdsResourceOwnershipValidator.DemandOrganizationAccountsInRdsCollection(collectionId, users);
			_remoteDesktopServicesController.RDSCollectionUsersMarkForDeletion(collectionId, users);
		}

		/// <summary>
		/// Uses the same user check as RDSCollectionUsersMarkForDeletion, forwarding to the
		/// local-admin variant.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public void RDSLocalAdminsMarkForDeletion(int collectionId, List<OrganizationUser> users)
		{
			_rdsResourceOwnershipValidator.DemandOrganizationAccountsInRdsCollection(collectionId, users);
			_remoteDesktopServicesController.RDSLocalAdminsMarkForDeletion(collectionId, users);
		}

		/// <summary>
		/// Uses the overload that identifies the collection by itemId and name rather than by id.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RemoteApplication> GetCollectionRemoteApplications([OrgItemId] int itemId, string collectionName)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collectionName);
			return _remoteDesktopServicesController.GetCollectionRemoteApplications(itemId, collectionName);
		}

		/// <summary>
		/// Both identifiers the callee receives are checked against itemId: first the id, then the
		/// name. Neither can point at a collection outside the item.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<StartMenuApp> GetAvailableRemoteApplications([OrgItemId] int itemId, string collectionName, int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collectionName);
			return _remoteDesktopServicesController.GetAvailableRemoteApplications(itemId, collectionName, collectionId);
		}

		/// <summary>
		/// Collection ownership is checked, and the application object is forwarded as posted.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject AddRemoteApplicationToCollection([OrgItemId] int itemId, RdsCollection collection, RemoteApplication application)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collection);
			return _remoteDesktopServicesController.AddRemoteApplicationToCollection(itemId, collection, application);
		}

		/// <summary>
		/// Uses the same check as AddRemoteApplicationToCollection before the removal.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject RemoveRemoteApplicationFromCollection([OrgItemId] int itemId, RdsCollection collection, RemoteApplication application)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collection);
			return _remoteDesktopServicesController.RemoveRemoteApplicationFromCollection(itemId, collection, application);
		}

		/// <summary>
		/// Only the collection is checked. The whole remoteApps list is forwarded unchanged.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject SetRemoteApplicationsToRdsCollection([OrgItemId] int itemId, int collectionId, List<RemoteApplication> remoteApps)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			return _remoteDesktopServicesController.SetRemoteApplicationsToRdsCollection(itemId, collectionId, remoteApps);
		}

		/// <summary>
		/// Returns nothing. The settings object is forwarded after collection ownership for itemId
		/// is checked.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public void SetFullDesktopSettings([OrgItemId] int itemId, int collectionId, RdsFullDesktopSettings settings)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			_remoteDesktopServicesController.SetFullDesktopSettings(itemId, collectionId, settings);
		}

		/// <summary>
		/// Uses the same check as SetFullDesktopSettings before the read.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsFullDesktopSettings GetFullDesktopSettings([OrgItemId] int itemId, int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			return _remoteDesktopServicesController.GetFullDesktopSettings(itemId, collectionId);
		}

		/// <summary>
		/// No validator call. The count relies on the attribute and the OrgItemId marking of
		/// itemId.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public int GetOrganizationRdsUsersCount([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetOrganizationRdsUsersCount(itemId);
		}

		/// <summary>
		/// Like the users count but gated by the esRDS_Certificates permission.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public int GetOrganizationRdsServersCount([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetOrganizationRdsServersCount(itemId);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public int GetOrganizationRdsCollectionsCount([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetOrganizationRdsCollectionsCount(itemId);
		}

		/// <summary>
		/// Collection ownership for itemId is checked. remoteApp is forwarded as posted.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<string> GetApplicationUserGroups([OrgItemId] int itemId, int collectionId, RemoteApplication remoteApp)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			return _remoteDesktopServicesController.GetApplicationUserGroups(itemId, collectionId, remoteApp);
		}

		/// <summary>
		/// Uses the same check as GetApplicationUserGroups. userGroups is forwarded unchanged.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject SetApplicationUserGroups([OrgItemId] int itemId, int collectionId, RemoteApplication remoteApp, List<string> userGroups)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId, itemId);
			return _remoteDesktopServicesController.SetApplicationUserGroups(itemId, collectionId, remoteApp, userGroups);
		}

		/// <summary>
		/// The check depends on which id is supplied. With collectionId 7, collection 7 is checked
		/// against itemId, which may itself be null. With no collectionId, organization access is
		/// demanded for itemId, or for 0 when itemId is null. Both nullable ids then reach the
		/// callee as received.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdsUserSession> GetRdsUserSessions(int? collectionId, [OrgItemId(AllowZero = true)] int? itemId)
		{
			if (collectionId.HasValue)
			{
				_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId.Value, itemId);
			}
			else
			{
				_rdsResourceOwnershipValidator.DemandRdsOrganizationAccess(itemId ?? 0);
			}

			return _remoteDesktopServicesController.GetRdsUserSessions(collectionId, itemId);
		}

		/// <summary>
		/// The validator returns a resolved target, and its host name, server id and service id
		/// replace the posted ones. The item id falls back to the posted itemId only when
		/// target.ItemId is null. For example, if the target's ItemId is null, the call uses the
		/// posted itemId with the target's HostName.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_RemoteApp, RoleAccessType.ModUpdate)]
		public ResultObject LogOffRdsUser([OrgItemId] int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId)
		{
			var target = _rdsResourceOwnershipValidator.DemandRdsHostOwnership(itemId, hostServer, serverId, azureServiceId);
			return _remoteDesktopServicesController.LogOffRdsUser(target.ItemId ?? itemId, unifiedSessionId, target.HostName, target.ServerId, target.AzureServiceId);
		}

		/// <summary>
		/// Same body as LogOffRdsUser, but gated by the esRDS permission instead of
		/// esRDS_RemoteApp.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject RdsCollectionLogOffRdsUser([OrgItemId] int itemId, string unifiedSessionId, string hostServer, int? serverId, int? azureServiceId)
		{
			var target = _rdsResourceOwnershipValidator.DemandRdsHostOwnership(itemId, hostServer, serverId, azureServiceId);
			return _remoteDesktopServicesController.LogOffRdsUser(target.ItemId ?? itemId, unifiedSessionId, target.HostName, target.ServerId, target.AzureServiceId);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<string> GetRdsCollectionSessionHosts(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionSessionHosts(collectionId);
		}

		/// <summary>
		/// itemId is nullable here, so target.ItemId is forwarded without the fallback used by the
		/// log-off actions. fqdnName is resolved through the same host check.
		/// </summary>
		[HttpPost, AiExposed]
		[Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsServerInfo GetRdsServerInfo([OrgItemId(AllowZero = true)] int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		{
			var target = _rdsResourceOwnershipValidator.DemandRdsHostOwnership(itemId, fqdnName, serverId, azureServiceId);
			return _remoteDesktopServicesController.GetRdsServerInfo(target.ItemId, target.HostName, target.ServerId, target.AzureServiceId);
		}

		/// <summary>
		/// Same target resolution as GetRdsServerInfo, returning status instead of info.
		/// </summary>
		[HttpPost, AiExposed]
		[Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsServerStatusInfo GetRdsServerStatus([OrgItemId(AllowZero = true)] int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		{
			var target = _rdsResourceOwnershipValidator.DemandRdsHostOwnership(itemId, fqdnName, serverId, azureServiceId);
			return _remoteDesktopServicesController.GetRdsServerStatus(target.ItemId, target.HostName, target.ServerId, target.AzureServiceId);
		}

		/// <summary>
		/// The shutdown is issued against the validator's resolved target, not the posted host
		/// values.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.esras, RoleAccessType.ModUpdate)]
		public ResultObject ShutDownRdsServer([OrgItemId(AllowZero = true)] int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		{
			var target = _rdsResourceOwnershipValidator.DemandRdsHostOwnership(itemId, fqdnName, serverId, azureServiceId);
			return _remoteDesktopServicesController.ShutDownRdsServer(target.ItemId, target.HostName, target.ServerId, target.AzureServiceId);
		}

		/// <summary>
		/// Same resolution as ShutDownRdsServer, forwarding to the restart call.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.esras, RoleAccessType.ModUpdate)]
		public ResultObject RestartRdsServer([OrgItemId(AllowZero = true)] int? itemId, string fqdnName, int? serverId, int? azureServiceId)
		{
			var target = _rdsResourceOwnershipValidator.DemandRdsHostOwnership(itemId, fqdnName, serverId, azureServiceId);
			return _remoteDesktopServicesController.RestartRdsServer(target.ItemId, target.HostName, target.ServerId, target.AzureServiceId);
		}

		/// <summary>
		/// Forwards to GetRdsCollectionLocalAdminsPages and returns its list. No paged wrapper type
		/// is involved.
		/// </summary>
		[HttpPost, AiExposed]
		[Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<OrganizationUser> GetRdsCollectionLocalAdminsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionLocalAdminsPages(collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
		}
		
		/// <summary>
		/// The ownership check runs before the awaited read.
		/// </summary>
		[HttpPost, AiExposed]
		[Access(PeerPerm.esRDS, RoleAccessType.View)]
		public async Task<List<OrganizationUser>> GetRdsCollectionLocalAdmins(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return await _remoteDesktopServicesController.GetRdsCollectionLocalAdmins(collectionId);
		}

		/// <summary>
		/// Checks collection ownership, then saves with only the collection id.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject SaveRdsCollectionLocalAdmins(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.SaveRdsCollectionLocalAdmins(collectionId);
		}
		
		/// <summary>
		/// rdsServer must be non-null. Only its Id is checked, and the stored record then replaces
		/// the posted one when found, so the certificate install uses stored server data.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.esRDS_Certificates, RoleAccessType.ModUpdate)]
		public ResultObject InstallSessionHostsCertificate(RdsServer rdsServer)
		{
			_rdsResourceOwnershipValidator.DemandRdsServerOwnership(rdsServer.Id);
			rdsServer = _remoteDesktopServicesController.GetRdsServer(rdsServer.Id) ?? rdsServer;
			return _remoteDesktopServicesController.InstallSessionHostsCertificate(rdsServer);
		}

		/// <summary>
		/// No validator call. The attribute restricts it with AccountTypes =
		/// PeerPermContext.Server.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View, AccountTypes = PeerPermContext.Server)]
		public RdsCertificate GetRdsCertificateByServiceId(int serviceId)
		{
			return _remoteDesktopServicesController.GetRdsCertificateByServiceId(serviceId);
		}
		
		/// <summary>
		/// The validator receives itemId ?? 0, but the callee receives the original nullable
		/// itemId. A null item is checked as 0 yet forwarded as null.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public RdsCertificate GetRdsCertificateByItemId([OrgItemId(AllowZero = true)] int? itemId, int? serverId, int? azureServiceId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServiceOwnership(itemId ?? 0, serverId, azureServiceId);
			return _remoteDesktopServicesController.GetRdsCertificateByItemId(itemId, serverId, azureServiceId);
		}

		/// <summary>
		/// No validator call. Access rests on the attribute with AccountTypes =
		/// PeerPermContext.Server.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.ModUpdate, AccountTypes = PeerPermContext.Server)]
		public ResultObject AddRdsCertificate(RdsCertificate certificate)
		{
			return _remoteDesktopServicesController.AddRdsCertificate(certificate);
		}
		
		/// <summary>
		/// The account check runs only when accountId has a value. A null accountId skips it and
		/// forwards null.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public string GetRdsSetupLetter([OrgItemId] int itemId, int? accountId)
		{
			if (accountId.HasValue)
			{
				_rdsResourceOwnershipValidator.DemandOrganizationAccountOwnership(accountId.Value, itemId);
			}
			return _remoteDesktopServicesController.GetRdsSetupLetter(itemId, accountId);
		}

		/// <summary>
		/// Uses the same conditional account check as GetRdsSetupLetter. The to and cc strings are
		/// forwarded unchanged, and the int result comes from the callee.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public int SendRdsSetupLetter([OrgItemId] int itemId, int? accountId, string to, string cc)
		{
			if (accountId.HasValue)
			{
				_rdsResourceOwnershipValidator.DemandOrganizationAccountOwnership(accountId.Value, itemId);
			}
			return _remoteDesktopServicesController.SendRdsSetupLetter(itemId, accountId, to, cc);
		}

		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esras, RoleAccessType.View)]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.View)]
		public RdsServerSettings GetRdsServerSettings(int serverId, string settingsName)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(serverId);
			return _remoteDesktopServicesController.GetRdsServerSettings(serverId, settingsName);
		}

		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_Certificates, RoleAccessType.ModUpdate)]
		public int UpdateRdsServerSettings(int serverId, string settingsName, RdsServerSettings rdsServerSettings)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(serverId);
			return _remoteDesktopServicesController.UpdateRdsServerSettings(serverId, settingsName, rdsServerSettings);
		}

		/// <summary>
		/// null goes in the argument position that GetRdsCertificateByItemId fills with serverId,
		/// and serviceId in the position it fills with azureServiceId. The check runs before the
		/// awaited import.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public async Task<ResultObject> ImportCollection([OrgItemId] int itemId, string collectionName, int? serviceId)
		{
			_rdsResourceOwnershipValidator.DemandRdsServiceOwnership(itemId, null, serviceId);
			return await _remoteDesktopServicesController.ImportCollection(itemId, collectionName, serviceId);
		}

		/// <summary>
		/// No validator call. serviceId goes straight to the callee.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.esRDS, RoleAccessType.View)]
		public  bool ImportCollectionAllowed(int serviceId)
		{
			return _remoteDesktopServicesController.ImportCollectionAllowed(serviceId);
		}
		
		/// <summary>
		/// No validator call. The service id for itemId is read and returned as an int.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public int GetRemoteDesktopServiceId([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetRemoteDesktopServiceId(itemId);
		}
		
		/// <summary>
		/// The validator returns a recipient array, and that array, not the posted one, is what
		/// SendMessage receives. Recipients are sent only in the form the validator produced for
		/// itemId and rdsCollectionId.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS_RemoteApp, RoleAccessType.ModUpdate)]
		public ResultObject SendMessage(RdsMessageRecipient[] recipients, string text, [OrgItemId] int itemId, int rdsCollectionId, string userName)
		{
			recipients = _rdsResourceOwnershipValidator.DemandRdsMessageRecipientsOwnership(itemId, rdsCollectionId, recipients);
			return _remoteDesktopServicesController.SendMessage(recipients, text, itemId, rdsCollectionId, userName);
		}
		
		/// <summary>
		/// Collection ownership is checked before its messages are listed.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdsMessage> GetRdsMessagesByCollectionId(int rdsCollectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(rdsCollectionId);
			return _remoteDesktopServicesController.GetRdsMessagesByCollectionId(rdsCollectionId);
		}
		
		/// <summary>
		/// Collection ownership is checked before the profile disk is read.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public RdsCollectionProfileDisk GetRdsCollectionProfileDisk(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionProfileDisk(collectionId);
		}

		/// <summary>
		/// profileDisk must be non-null. After the ownership check, Id, StorageSpaceId,
		/// StorageFolderId and DiskPath are overwritten from the stored profile disk, so client
		/// values for them never reach the callee. With no stored disk, they become 0, 0, 0 and
		/// null. A posted Id of 99 against a stored Id of 4 is sent as 4.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject SetRdsCollectionProfileDisk([OrgItemId] int itemId, RdsCollectionProfileDisk profileDisk, bool enable)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(profileDisk.RdsCollectionId, itemId);
			var existingProfileDisk = _remoteDesktopServicesController.GetRdsCollectionProfileDisk(profileDisk.RdsCollectionId);
			profileDisk.Id = existingProfileDisk?.Id ?? 0;
			profileDisk.StorageSpaceId = existingProfileDisk?.StorageSpaceId ?? 0;
			profileDisk.StorageFolderId = existingProfileDisk?.StorageFolderId ?? 0;
			profileDisk.DiskPath = existingProfileDisk?.DiskPath;

			return _remoteDesktopServicesController.SetRdsCollectionProfileDisk(itemId, profileDisk, enable);
		}
		
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdsCollectionCustomSetting> GetRdsCollectionCustomSettings(int collectionId)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(collectionId);
			return _remoteDesktopServicesController.GetRdsCollectionCustomSettings(collectionId);
		}

		/// <summary>
		/// After the ownership check, every custom setting is stamped with collection.Id. Settings
		/// posted with another collection id are sent under the checked one. A null CustomSettings
		/// list is treated as empty, so nothing is stamped.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate)]
		public ResultObject UpdateRdsCollectionCustomSettings([OrgItemId] int itemId, RdsCollection collection)
		{
			_rdsResourceOwnershipValidator.DemandRdsCollectionOwnership(itemId, collection);
			foreach (var customSetting in collection.CustomSettings ?? new List<RdsCollectionCustomSetting>())
			{
				customSetting.RdsCollectionId = collection.Id;
			}

			return _remoteDesktopServicesController.UpdateRdsCollectionCustomSettings(itemId, collection);
		}
		
		/// <summary>
		/// Expression-bodied read with no arguments and no validator call.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public List<RdpCollectionSetting> GetRdpSettings() => _remoteDesktopServicesController.GetRdpSettings();
		
		/// <summary>
		/// Returns nothing. The list is forwarded unchanged, and the attribute restricts it with
		/// AccountTypes = PeerPermContext.Server.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.ModUpdate, AccountTypes = PeerPermContext.Server)]
		public void UpdateRdpSettings(List<RdpCollectionSetting> rdpSettings) => _remoteDesktopServicesController.UpdateRdpSettings(rdpSettings);

		/// <summary>
		/// No validator call. The attribute pairs the esWarehouse permission with AccountTypes =
		/// PeerPermContext.Server.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esWarehouse, RoleAccessType.View, AccountTypes = PeerPermContext.Server)]
		public List<ServiceInfo> GetAzureServices()
		{
			return _remoteDesktopServicesController.GetAzureServices();
		}
		
		/// <summary>
		/// No validator call. The services are read for itemId under the esWarehouse permission.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esWarehouse, RoleAccessType.View)]
		public List<ServiceInfo> GetAzureServicesByItemId([OrgItemId] int itemId)
		{
			return _remoteDesktopServicesController.GetAzureServicesByItemId(itemId);
		}
		
		/// <summary>
		/// This and the source and package actions below call no validator. Only the esRDSApps
		/// permission governs them.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.View)]
		public List<ChocoSource> GetChocoSources()
		{
			return _remoteDesktopServicesController.GetChocoSources();
		}
		
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.View)]
		public ChocoSource GetChocoSource(int id)
		{
			return _remoteDesktopServicesController.GetChocoSource(id);
		}
		
		/// <summary>
		/// Returns the int produced by the callee for the new source.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.Add)]
		public int AddChocoSource(ChocoSource chocoSource)
		{
			return _remoteDesktopServicesController.AddChocoSource(chocoSource);
		}
		
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public void UpdateChocoSource(ChocoSource chocoSource)
		{
			_remoteDesktopServicesController.UpdateChocoSource(chocoSource);
		}
		
		/// <summary>
		/// The id is forwarded with no lookup or check first.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.Delete)]
		public void RemoveChocoSource(int id)
		{
			_remoteDesktopServicesController.RemoveChocoSource(id);
		}
		
		/// <summary>
		/// status is nullable and forwarded as is, alongside the unchanged paging arguments.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.View)]
		public ChocoPackagesPaged GetChocoPackagesPaged(int sourceId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, ChocoPackageStatus? status)
		{
			return _remoteDesktopServicesController.GetChocoPackagesPaged(sourceId, filterColumn, filterValue, sortColumn, startRow, maximumRows, status);
		}
		
		/// <summary>
		/// Every id in packageIds receives the same status in one forwarded call.
		/// </summary>
		[HttpPost]
		[PeerRolesSecurity.Access(PeerPerm.esRDSApps, RoleAccessType.ModUpdate)]
		public void UpdateChocoPackages(int[] packageIds, ChocoPackageStatus status)
		{
			_remoteDesktopServicesController.UpdateChocoPackages(packageIds, status);
		}
		
		/// <summary>
		/// The only action served by the Exchange controller rather than the remote desktop one.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esWarehouse, RoleAccessType.View, AccountTypes = PeerPermContext.Server)]
		public List<ExchangeOrganizationExt> GetExchangeOrganizationsWithRdsCollection()
		{
			return _exchangeServerController.GetExchangeOrganizationsWithRdsCollection();
		}
		
		/// <summary>
		/// packageId is marked PackageId with ignoreDemo set to false. No validator call is made
		/// before the ids are returned.
		/// </summary>
		[HttpPost, AiExposed]
		[PeerRolesSecurity.Access(PeerPerm.esRDS, RoleAccessType.View)]
		public int[] GetAllRdsAccountIds([PackageId(ignoreDemo: false)] int packageId)
		{
			return _remoteDesktopServicesController.GetAllRdsAccountIds(packageId);
		}
	}
}
