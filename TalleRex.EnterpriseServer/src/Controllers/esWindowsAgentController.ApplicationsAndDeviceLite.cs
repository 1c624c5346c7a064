/*
 * Exposes device remote-access, application inventory, application group, block list and device
 * lookup operations as HTTP POST endpoints on esWindowsAgentController. Each method body is a
 * single call that passes its arguments, unchanged and in the same order, to the matching method
 * of the _windowsAgentController field, then returns or awaits its result. Authorization is
 * declared rather than coded: each method has PeerRolesSecurity.Access attributes naming a
 * permission and an access type, and parameter attributes (OrgItemId, DeviceId, DeviceGuid) mark
 * which argument identifies an organization item or a device. The only state the methods share is
 * the _windowsAgentController field.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using Microsoft.AspNetCore.Authorization;

namespace TalleRex.EnterpriseServer.Controllers
{
   public partial class esWindowsAgentController : ControllerBase
   {
      /// <summary>
      /// This endpoint carries two Access attributes, and the filter's OrgItemId check names
      /// TalleRexViewAllOrganizations rather than TalleRexView, so the filter is checked against a
      /// different permission than the one the second attribute names.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexViewAllOrganizations, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
      [AiExposed]
      public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationLocation[] GetDevicesOrgLocations(
            [PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.TalleRexViewAllOrganizations)]TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesFilter filter)
      {
         // The array from _windowsAgentController is returned as is, with no filtering or
         // projection at this layer.
         return _windowsAgentController.GetDevicesOrgLocations(filter);
      }
      
      /// <summary>
      /// Reads the users allowed remote access to one device. The only permission named is show
      /// access on TalleRexView, and the DeviceId attribute marks deviceId for the
      /// PeerRolesSecurity parameter rules.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
      [HttpPost]
      [AiExposed]
      public  TalleRex.Providers.Base.HostedSolution.OrganizationUser[] GetDeviceRemoteAccessUsers(
                [PeerRolesSecurity.ParameterAttributes.DeviceId]int deviceId)
      {
        return _windowsAgentController.GetDeviceRemoteAccessUsers(deviceId);
      }

      
      /// <summary>
      /// Unlike GetDeviceRemoteAccessUsers, this requires change access on TalleRexView. deviceId
      /// is checked through its DeviceId attribute, while accountIds is forwarded as received.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.change)]
      [HttpPost]
      public  void SetDeviceRemoteAccessUsers(
                [PeerRolesSecurity.ParameterAttributes.DeviceId]int deviceId, int[] accountIds)
      {
          // Whether this replaces or extends the current list for the device is decided by
          // _windowsAgentController.SetDeviceRemoteAccessUsers. The Add and Remove endpoints below
          // are the batch forms that take several device ids.
          _windowsAgentController.SetDeviceRemoteAccessUsers(deviceId, accountIds);
      }

      /// <summary>
      /// This is the batch form over many devices. Neither array carries a PeerRolesSecurity
      /// parameter attribute, so the only permission named is show access on ServerChangeOptions
      /// rather than TalleRexView.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.ServerChangeOptions, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
      [HttpPost]
      public  void AddDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds)
      {
         this._windowsAgentController.AddDeviceRemoteAccessUsers(deviceIds, accountIds);
      }

      /// <summary>
      /// Mirrors AddDeviceRemoteAccessUsers but names ServerChangeOptionsDelete, so adding and
      /// removing can be granted separately. Both still use the show access type.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.ServerChangeOptionsDelete, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
      [HttpPost]
      public  void RemoveDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds)
      {
         this._windowsAgentController.RemoveDeviceRemoteAccessUsers(deviceIds, accountIds);
      }

      /// <summary>
      /// Looks up devices from the account side instead of the device side. accountId has no
      /// parameter attribute, and the permission named is WindowsAgentSetup rather than the
      /// TalleRexView used by the per-device remote access reads.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
      [HttpPost]
      [AiExposed]
      public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteExt[] GetDevicesByRemoteAccessAccountId(int accountId)
      {
          return this._windowsAgentController.GetDevicesByRemoteAccessAccountId(accountId);
      }

      #region Application Management
		/// <summary>
		/// Every application read in this region names both AllApplicationsView and
		/// SoftwareInventory with show access, while its OrgItemId parameter attribute names only
		/// AllApplicationsView. orgItemId is nullable here, unlike the plain int used by the device
		/// endpoints further down, so null is a valid value and is forwarded as is.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		[AiExposed]
		public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo> GetApplicationById(
            [PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
            int id)
		{
			// The task from the called method is awaited and its ApplicationInfo is handed back
			// unchanged.
			return await _windowsAgentController.GetApplicationById(orgItemId, id);
		}

		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		[AiExposed]
		public async Task<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationInfo>> GetApplicationsPaged(
			[PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
			bool isIntuneAppsOnly,
			int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
		{
            // All seven arguments pass through in declaration order. pageSize, pageIndex,
            // searchColumn, searchInput and orderBy are not checked here, so their allowed ranges
            // and accepted column names are whatever _windowsAgentController.GetApplicationsPaged
            // accepts.
            return await _windowsAgentController.GetApplicationsPaged(orgItemId, isIntuneAppsOnly, pageSize, pageIndex, searchColumn, searchInput, orderBy);
		}

		/// <summary>
		/// C# allows the trailing comma inside the attribute list, and it adds no attribute, so
		/// this method carries the same two Access attributes as its neighbours.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
		[HttpPost]
		[AiExposed]
		public async Task<Dictionary<int, int>> GetApplicationIdsByIntuneAppIds(
			[PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
			int[] intuneAppIds)
		{
			// The dictionary comes straight from the called method. How its keys and values relate
			// to the intuneAppIds passed in, and what happens to ids with no match, is defined
			// there.
			return await _windowsAgentController.GetApplicationIdsByIntuneAppIds(orgItemId, intuneAppIds);
		}

		/// <summary>
		/// Takes the same paging arguments as GetApplicationsPaged, plus applicationId to pick
		/// which application's devices are listed. applicationId has no parameter attribute.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show), ]
		[HttpPost]
		[AiExposed]
		public async Task<TalleRex.EnterpriseServer.Base.Common.PagedData<TalleRex.EnterpriseServer.Base.WindowsAgent.ApplicationDeviceInfo>> GetApplicationDevicesPaged(
            [PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
            int applicationId, int pageSize, int pageIndex, string searchColumn, string searchInput, string orderBy)
		{
			return await _windowsAgentController.GetApplicationDevicesPaged(orgItemId, applicationId, pageSize, pageIndex, searchColumn, searchInput, orderBy);
		}

		/// <summary>
		/// The export returns raw bytes built by _windowsAgentController, which also sets the
		/// format. Neither export carries AiExposed, unlike the paged reads that return structured
		/// data.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
        [HttpPost]
		public async Task<byte[]> ExportApplications(
			[PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId)
		{
			return await _windowsAgentController.ExportApplications(orgItemId);
		}

		/// <summary>
		/// applicationId has no parameter attribute, so only orgItemId takes part in the
		/// PeerRolesSecurity parameter rules for this export.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
        [HttpPost]
		public async Task<byte[]> ExportApplicationDevices(
			[PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
			int applicationId)
		{
			return await _windowsAgentController.ExportApplicationDevices(orgItemId, applicationId);
		}
		#endregion
   	  #region Application Groups

		/// <summary>
		/// The application group endpoints name AllApplicationsView, and the access type follows
		/// the operation: show for reads, add for create, change for update and for adding or
		/// removing apps, delete for delete. None of them takes an orgItemId.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
		[HttpPost]
		[AiExposed]
		public async Task<List<DeviceAppGroupInfo>> GetDeviceAppGroups()
		{
			return await _windowsAgentController.GetDeviceAppGroups();
		}

		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
		[HttpPost]
		[AiExposed]
		public async Task<DeviceAppGroupInfo> GetDeviceAppGroup(int id)
		{
			return await _windowsAgentController.GetDeviceAppGroup(id);
		}

		/// <summary>
		/// info is forwarded without a null check at this layer, and the returned int is the one
		/// CreateDeviceAppGroup produces.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.add),]
		[HttpPost]
		public async Task<int> CreateDeviceAppGroup(Base.WindowsAgent.DeviceAppGroupInfo info)
		{
			return await _windowsAgentController.CreateDeviceAppGroup(info);
		}

		/// <summary>
		/// Update uses the change access type, so a caller with only show or add access on
		/// AllApplicationsView does not match this attribute.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.change),]
		[HttpPost]
		public async Task UpdateDeviceAppGroup(Base.WindowsAgent.DeviceAppGroupInfo info)
		{
			await _windowsAgentController.UpdateDeviceAppGroup(info);
		}

		/// <summary>
		/// This is the only group endpoint that names the delete access type. Only the id is passed
		/// on.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.delete),]
		[HttpPost]
		public async Task DeleteDeviceAppGroup(int id)
		{
			await _windowsAgentController.DeleteDeviceAppGroup(id);
		}

		/// <summary>
		/// Apps are named by string here rather than by the int application ids used by the block
		/// list and paged reads. An empty appNames array is forwarded as is.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.change),]
		[HttpPost]
		public async Task AddAppsToDeviceAppGroup(int groupId, string[] appNames)
		{
			await _windowsAgentController.AddAppsToDeviceAppGroup(groupId, appNames);
		}

		/// <summary>
		/// Uses change access, the same as adding apps, so one access type covers membership edits
		/// in both directions.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.change),]
		[HttpPost]
		public async Task RemoveAppsFromDeviceAppGroup(int groupId, string[] appNames)
		{
			await _windowsAgentController.RemoveAppsFromDeviceAppGroup(groupId, appNames);
		}

		/// <summary>
		/// Unlike the other group endpoints, this one also names SoftwareInventory, which matches
		/// the application reads above. It takes no group id and looks up membership only by the
		/// given app names.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		[AiExposed]
		public async Task<Dictionary<string, DeviceAppGroupAppInfo>> GetDeviceAppGroupMembershipByAppNames(string[] appNames)
		{
            return await _windowsAgentController.GetDeviceAppGroupMembershipByAppNames(appNames);
		}
		#endregion

      /// <summary>
      /// Names both TalleRexView and WorkstationsView with show access. orgItemId is a plain int
      /// here, and its OrgItemId attribute gives no permission argument, unlike the application
      /// endpoints that pass AllApplicationsView.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),
       PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WorkstationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
      [HttpPost]
      public bool AnyRemoteAdDevice(
                  [PeerRolesSecurity.ParameterAttributes.OrgItemId] int orgItemId)
      {
          return _windowsAgentController.AnyRemoteAdDevice(orgItemId);
      }
      
      /// <summary>
      /// Returns the bool from _windowsAgentController.CheckDevicesAccess for the organization
      /// item; this method does not compute access itself.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
      [HttpPost]
      [AiExposed]
      public bool CheckDevicesAccess(
            [PeerRolesSecurity.ParameterAttributes.OrgItemId] int orgItemId)
      {
         return _windowsAgentController.CheckDevicesAccess(orgItemId);
      }

      /// <summary>
      /// localUserId is a Guid with no parameter attribute, so the only permission named is show
      /// access on TalleRexView.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.TalleRexView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
      [HttpPost]
      [AiExposed]
      public DeviceActiveUsersHistoryItem[] GetLoginHistoryByLocalUserId(Guid localUserId)
      {
         return _windowsAgentController.GetLoginHistoryByLocalUserId(localUserId);
      }

      /// <summary>
      /// The filter and its paging travel as one object, and show access on ActiveDirectoryDevices
      /// is the only permission named.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.ActiveDirectoryDevices, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
		[HttpPost]
		[AiExposed]
		public async Task<UnmanagedDevicesPaged> GetUnmanagedDevices(UnmanagedDevicesFilterPaged filter)
		{
			return await _windowsAgentController.GetUnmanagedDevices(filter);
		}

		/// <summary>
		///Arguments: 
		/// - `orgItemId` organization item id
		/// - `devicesIds` array of devices ids
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.ActiveDirectoryDevices, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.delete),]
		[HttpPost]
		public async Task DeleteUnmanagedDevices([PeerRolesSecurity.ParameterAttributes.OrgItemId] int orgItemId, string[] devicesIds)
		{
			// Device ids here are strings, not the int ids or Guids used by other endpoints.
			// devicesIds has no parameter attribute; only orgItemId does.
			await _windowsAgentController.DeleteUnmanagedDevices(orgItemId, devicesIds);
		}


      /// <summary>
      /// Synchronous and void, unlike RunWingetUpdates below, which awaits a Task.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsDiskCleanup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
		[HttpPost]
		public void RunWindowsDiskCleanup(
                [PeerRolesSecurity.ParameterAttributes.DeviceId]int deviceId)
      {
            _windowsAgentController.RunWindowsDiskCleanup(deviceId);
      }

      /// <summary>
      /// The permission named is ApplicationClearDevicesCache with show access. The int deviceId is
      /// marked by its DeviceId attribute.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.ApplicationClearDevicesCache, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show),]
		[HttpPost]
		public async Task RunWingetUpdates(
                [PeerRolesSecurity.ParameterAttributes.DeviceId]int deviceId)
      {
				await _windowsAgentController.RunWingetUpdates(deviceId);
      }


		#region ManageBlockedApplications
		/// <summary>
		/// Adding to the block list needs the add access type on both AllApplicationsView and
		/// SoftwareInventory, while removal below needs delete. applicationIds has no parameter
		/// attribute.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.add),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.add), ]
		[HttpPost]
		public async Task AddApplicationsToBlockList(
			[PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
			int[] applicationIds)
		{
			await _windowsAgentController.AddApplicationsToBlockList(orgItemId, applicationIds);
		}

		/// <summary>
		/// The delete access type is named on both permissions. Null orgItemId is forwarded as in
		/// the other block list call.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.AllApplicationsView, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.delete),
		 PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.SoftwareInventory, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.delete),]
		[HttpPost]
		public async Task RemoveApplicationsFromBlockList(
			[PeerRolesSecurity.ParameterAttributes.OrgItemId(TalleRex.Base.Access.PeerPerm.AllApplicationsView)]int? orgItemId,
			int[] applicationIds)
		{
			await _windowsAgentController.RemoveApplicationsFromBlockList(orgItemId, applicationIds);
		}
		#endregion

		/// <summary>
		/// Arguments: 
		///  - `guid` guid of device
		///  - `deleted` filter by deleted
		/// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		[AiExposed]
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLite GetDeviceLite(
                    [PeerRolesSecurity.ParameterAttributes.DeviceGuid]Guid guid
                    , bool? deleted)
      {
         // From here on every lookup names show access on WindowsAgentSetup. deleted is nullable
         // and forwarded as is, so null, true and false reach the called method as three distinct
         // values.
         return _windowsAgentController.GetDeviceLite(guid, deleted);
      }

		/// <summary>
		/// Arguments: 
		///  - `guid` guid of device
		/// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		[AiExposed]
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLite GetDeviceLiteForOrg(
                     [PeerRolesSecurity.ParameterAttributes.DeviceGuid]Guid guid,
                     [PeerRolesSecurity.ParameterAttributes.OrgItemId]int orgItemId)
      {
         // Both the device Guid and orgItemId carry parameter attributes, so the PeerRolesSecurity
         // rules see the device and the organization item together.
         return _windowsAgentController.GetDeviceLiteForOrg(guid, orgItemId);
      }

		/// <summary>
		/// guid has no DeviceGuid attribute here, while orgItemId keeps its OrgItemId attribute, so
		/// only the organization item is marked for the parameter rules.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public bool IsDeviceDeletedInOrg(Guid guid,
                     [PeerRolesSecurity.ParameterAttributes.OrgItemId]int orgItemId)
      {
         return _windowsAgentController.IsDeviceDeletedInOrg(guid, orgItemId);
      }
      
      /// <summary>
      /// None of the three arguments carries a parameter attribute. When deviceGuid is omitted it
      /// defaults to null, and that null is forwarded unchanged.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public bool IsOrganizationItem(
                  int serviceItemId, string entryPoint, Guid? deviceGuid = null)
      {
         return _windowsAgentController.IsOrganizationItem(serviceItemId, entryPoint, deviceGuid);
      }
      
      /// <summary>
      /// Has the same arguments and attribute layout as IsDeviceDeletedInOrg but returns nothing.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public void EnsureDeviceForOrg(Guid guid,
                     [PeerRolesSecurity.ParameterAttributes.OrgItemId]int orgItemId)
      {
         _windowsAgentController.EnsureDeviceForOrg(guid, orgItemId);
      }

      /// <summary>
      /// Takes the int device id, not a Guid, and marks it with the DeviceId attribute.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public void RecoverDeletedDevice(
            [PeerRolesSecurity.ParameterAttributes.DeviceId] int deviceId)
      {
         _windowsAgentController.RecoverDeletedDevice(deviceId);
      }

		/// <summary>
		/// Arguments: 
		///  - `guid` guid of device
		/// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteApiKey GetDeviceLiteWithApiKey(
                    [PeerRolesSecurity.ParameterAttributes.DeviceGuid]Guid guid)
      {
         // Like GetDeviceLite without the deleted argument, but it returns DeviceInfoLiteApiKey
         // instead of DeviceInfoLite.
         return _windowsAgentController.GetDeviceLiteWithApiKey(guid);
      }

		/// <summary>
		/// Arguments: 
		///  - `guid` guid of device
		/// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfoLiteApiKey GetDeviceLiteWithApiKeyForOrg(
                     [PeerRolesSecurity.ParameterAttributes.DeviceGuid]Guid guid,
                     [PeerRolesSecurity.ParameterAttributes.OrgItemId]int orgItemId)
      {
         return _windowsAgentController.GetDeviceLiteWithApiKeyForOrg(guid, orgItemId);
      }

      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public  Task SetDeviceApplications(
                [PeerRolesSecurity.ParameterAttributes.DeviceId]int deviceId,
                List<TalleRex.EnterpriseServer.Base.WindowsAgent.Infos.DeviceInfo_App> applications)
      {
         // The called method's Task is returned without being awaited, so no async state machine
         // is built here. If SetDeviceApplications throws before producing a Task, the exception
         // leaves this method directly rather than through a faulted Task.
         return _windowsAgentController.SetDeviceApplications(deviceId,applications);
      }

      /// <summary>
      /// Returns the int produced by CreateDeviceForApiKey. guid has no DeviceGuid attribute, so
      /// only orgItemId is marked.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public int CreateDeviceForApiKey(Guid guid,
                    [PeerRolesSecurity.ParameterAttributes.OrgItemId]int orgItemId)
      {
         return _windowsAgentController.CreateDeviceForApiKey(guid, orgItemId);
      }

		/// <summary>
		/// This is the only DeviceGuid attribute in the file that sets AllOrganizations = true.
		/// clientId has no attribute and is forwarded unchanged.
		/// </summary>
		[PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
		[HttpPost]
		public void UpdateScreenConnectId(
               [PeerRolesSecurity.ParameterAttributes.DeviceGuid(AllOrganizations = true)]Guid guid,
               string clientId)
      {
          _windowsAgentController.UpdateScreenConnectId(guid, clientId);
      }

      /// <summary>
      /// Returns the string produced by _windowsAgentController.GetWsusCertificate for the device
      /// whose Guid is marked by the DeviceGuid attribute.
      /// </summary>
      [PeerRolesSecurity.Access(TalleRex.Base.Access.PeerPerm.WindowsAgentSetup, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.show)]
      [HttpPost]
      public string GetWsusCertificate(
               [PeerRolesSecurity.ParameterAttributes.DeviceGuid]Guid guid)
      {
          return _windowsAgentController.GetWsusCertificate(guid);
      }

	}
}
