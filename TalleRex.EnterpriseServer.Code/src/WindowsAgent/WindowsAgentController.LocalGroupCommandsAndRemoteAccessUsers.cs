using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands.LocalGroup;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		// Triggers a devices group sync for the given organizations. Organizations without a sync schedule
		// are left to the shared daily sync.
		private void StartDevicesGroupSync(IEnumerable<int> itemIds, string reason)
		{
			try
			{
#if WA_OTHER_GENERATION
				List<ScheduleInfo>? schedules = null;
				_securityContext.ExecuteBehalf(1, () => schedules = _serverController.Value.SearchScheduledJobs(new ScheduleParameters
				{
					TypeName = "WindowsAgentDevicesGroupSyncJob",
					IncludeAllSchedules = true
				}));
				foreach (int itemId in itemIds)
				{
					string? organizationId = _organizationController.Value.GetOrganization(itemId)?.OrganizationId;
					if (string.IsNullOrEmpty(organizationId))
					{
						continue;
					}
					ScheduleInfo? schedule = schedules!.FirstOrDefault((ScheduleInfo s) => string.Equals(s.ItemOrganizationId, organizationId, StringComparison.OrdinalIgnoreCase));
					if (schedule == null)
					{
						_taskManager.Write($"No devices group sync schedule of organization '{organizationId}' to start after {reason}; the shared daily sync picks the change up.");
						continue;
					}
					_taskManager.Write($"Starting devices group sync (ScheduleId={schedule.ScheduleId}) for organization '{organizationId}' after {reason}.");
					ScheduleActionResult result = ScheduleActionResult.Success;
					_securityContext.ExecuteBehalf(1, () => result = _serverController.Value.TriggerScheduleJob(new ScheduleParameters
					{
						ScheduleId = schedule.ScheduleId
					}));
					if (result != 0)
					{
						_taskManager.Write($"Devices group sync (ScheduleId={schedule.ScheduleId}) for organization '{organizationId}' not started: {result}.");
					}
				}
#else
				// The scheduled-jobs search and trigger by job type name (ScheduleParameters, SearchScheduledJobs,
				// TriggerScheduleJob) are another generation's: the organization's devices group sync is the scheduler's
				// SCHEDULE_TASK_AZURE_DEVICES_GROUP_SYNC schedule whose ORGANIZATION_ID is the organization's id.
				foreach (int itemId in itemIds)
				{
					string? organizationId = _organizationController.Value.GetOrganization(itemId)?.OrganizationId;
					if (string.IsNullOrEmpty(organizationId))
					{
						continue;
					}
					ScheduleInfo? schedule = null;
					_securityContext.ExecuteBehalf(1, () => schedule = _schedulerController.Value.GetSchedulersByTask(
						ScheduleTaskParamters.AzureDevicesGroupSyncTask.ScheduleTaskId,
						ScheduleTaskParamters.AzureDevicesGroupSyncTask.OrganizationId,
						organizationId).FirstOrDefault());
					if (schedule == null)
					{
						_taskManager.Write($"No devices group sync schedule of organization '{organizationId}' to start after {reason}; the shared daily sync picks the change up.");
						continue;
					}
					_taskManager.Write($"Starting devices group sync (ScheduleId={schedule.ScheduleId}) for organization '{organizationId}' after {reason}.");
					int result = 0;
					_securityContext.ExecuteBehalf(1, () => result = _schedulerController.Value.StartSchedule(schedule.ScheduleId));
					if (result != 0)
					{
						_taskManager.Write($"Devices group sync (ScheduleId={schedule.ScheduleId}) for organization '{organizationId}' not started: {(ScheduleActionResult)result}.");
					}
				}
#endif
			}
			catch (Exception error)
			{
				_taskManager.WriteError(error, "Error starting devices group sync after " + reason);
			}
		}

		public bool IsDeviceOperationSystemMeetSla(int deviceId)
		{
			try
			{
				DeviceInfo device = GetDevice(deviceId, true, false);
				AgentInfo? agentInfo = JsonConvert.DeserializeObject<AgentInfo>(device.Info);
				DeviceInfo_OS? os = agentInfo?.SystemInfo?.OS;
				string? osCaption = os?.Caption;
				if (osCaption == null)
				{
					throw new InvalidOperationException($"OS information is empty for Device {deviceId}, {device.Name}, {device.CurrentUser}, {device.IoTName}");
				}
				string caption = osCaption;
				return _windowsAgentService.Value.IsDeviceOperationSystemMeetSla(caption, os!.BuildNumber);
			}
			catch (Exception exception)
			{
				using (_taskManager.StartTask("WINDOWS_AGENT", "IsDeviceOperationSystemMeetSla", deviceId))
				{
					_taskManager.WriteError(exception);
					return false;
				}
			}
		}

		public string GetWsusCertificate(Guid deviceGuid)
		{
			try
			{
				DeviceInfoLite deviceLite = GetDeviceLite(deviceGuid);
				Organization organization = _organizationController.Value.GetOrganization(deviceLite.ItemId);
				int wsusServiceId = _dataProvider.GetAllPackageServiceIdDynamic(organization.PackageId, "Wsus").FirstOrDefault();
				if (wsusServiceId > 0)
				{
					global::System.Collections.Specialized.StringDictionary serviceSettings = _serverController.Value.GetServiceSettings(wsusServiceId);
					string certificateData = serviceSettings["CertificateData"];
					Convert.FromBase64String(certificateData);
					return certificateData;
				}
				return null!;
			}
			catch (Exception exception)
			{
				using (_taskManager.StartTask("WINDOWS_AGENT", "GetWsusCertificate"))
				{
					_taskManager.WriteError(exception);
					throw;
				}
			}
		}

		public string GetAgentLatestVersionByPackageName(string packageName)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "GET_AGENT_LATEST_VERSION"))
			{
				try
				{
					return EsUpgradeHelper.GetLatestAgentVersionNumber(_systemController, packageName);
				}
				catch (Exception exception)
				{
					_taskManager.WriteError(exception);
					throw;
				}
			}
		}

		public void DeleteLocalGroupCommand(Guid groupId)
		{
			using (_taskManager.StartTask("DEVICE", "DELETE_LOCAL_GROUP_COMMAND"))
			{
				try
				{
					DeviceLocalGroup deviceLocalGroup = _windowsAgentDataProvider.GetDeviceLocalGroup(groupId);
					if (deviceLocalGroup != null)
					{
						DeleteLocalGroupCommand cmd = new DeleteLocalGroupCommand
						{
							Name = deviceLocalGroup.Name,
							SID = deviceLocalGroup.SID
						};
						AddDeviceCommand(deviceLocalGroup.DeviceId, cmd);
						_windowsAgentDataProvider.DeleteDeviceLocalGroup(deviceLocalGroup.Id);
					}
				}
				catch (Exception exception)
				{
					_taskManager.WriteError(exception);
					throw;
				}
			}
		}

		public void UpdateLocalGroupCommand(DeviceLocalGroup deviceLocalGroup)
		{
			ArgumentNullException.ThrowIfNull(deviceLocalGroup, "deviceLocalGroup");
			using (_taskManager.StartTask("DEVICE", "UPDATE_LOCAL_GROUP_COMMAND"))
			{
				try
				{
					DeviceLocalGroup storedGroup = _windowsAgentDataProvider.GetDeviceLocalGroup(deviceLocalGroup.Id);
					if (storedGroup != null)
					{
						UpdateLocalGroupCommand cmd = new UpdateLocalGroupCommand
						{
							Name = storedGroup.Name,
							SID = storedGroup.SID,
							Description = deviceLocalGroup.Description
						};
						AddDeviceCommand(storedGroup.DeviceId, cmd);
						storedGroup.Description = deviceLocalGroup.Description;
						storedGroup.LastUpdate = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
						_windowsAgentDataProvider.UpdateDeviceLocalGroup(storedGroup);
					}
				}
				catch (Exception exception)
				{
					_taskManager.WriteError(exception);
					throw;
				}
			}
		}

		public void AddUserToLocalGroupCommand(int deviceId, Guid groupId, Guid userId)
		{
			using (_taskManager.StartTask("DEVICE", "ADD_USER_TO_LOCAL_GROUP_COMMAND"))
			{
				try
				{
					DeviceLocalGroup? deviceLocalGroup = _windowsAgentDataProvider.GetDeviceLocalGroup(groupId);
					DeviceLocalUser? deviceLocalUser = _windowsAgentDataProvider.GetDeviceLocalUser(userId);
					if (deviceLocalGroup != null && deviceLocalUser != null)
					{
						AddUserToLocalGroupCommand cmd = new AddUserToLocalGroupCommand
						{
							GroupName = deviceLocalGroup.Name,
							UserName = deviceLocalUser.Name
						};
						AddDeviceCommand(deviceLocalGroup.DeviceId, cmd);
						DeviceLocalUserMemberOfEntity memberOf = new DeviceLocalUserMemberOfEntity
						{
							DeviceId = deviceId,
							GroupName = deviceLocalGroup.Name,
							GroupSID = deviceLocalGroup.SID,
							UserName = deviceLocalUser.Name,
							UserSID = deviceLocalUser.SID,
							LastUpdate = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime
						};
						_windowsAgentDataProvider.AddUserToLocalGroup(memberOf);
					}
				}
				catch (Exception exception)
				{
					_taskManager.WriteError(exception);
					throw;
				}
			}
		}

		public void DeleteUserFromGroupCommand(int deviceId, Guid groupId, Guid userId)
		{
			using (_taskManager.StartTask("DEVICE", "DELETE_USER_FROM_GROUP_COMMAND"))
			{
				try
				{
					DeviceLocalGroup? deviceLocalGroup = _windowsAgentDataProvider.GetDeviceLocalGroup(groupId);
					DeviceLocalUser? deviceLocalUser = _windowsAgentDataProvider.GetDeviceLocalUser(userId);
					if (deviceLocalGroup != null && deviceLocalUser != null)
					{
						DeleteUserFromGroupCommand cmd = new DeleteUserFromGroupCommand
						{
							GroupName = deviceLocalGroup.Name,
							UserName = deviceLocalUser.Name
						};
						AddDeviceCommand(deviceLocalGroup.DeviceId, cmd);
						_windowsAgentDataProvider.DeleteUserFromGroup(deviceId, groupId, userId);
					}
				}
				catch (Exception exception)
				{
					_taskManager.WriteError(exception);
					throw;
				}
			}
		}

		public OrganizationUser[] GetDeviceRemoteAccessUsers(int deviceId)
		{
			_securityContext.CheckDeviceAccess(deviceId);
			using EnterpriseServerContext enterpriseServerContext = _dbContextFactory.Create();
			IQueryable<OrganizationUser> query = from x in enterpriseServerContext.DeviceRemoteAccessUsers.Include((DeviceRemoteAccessUsersEntity x) => x.Account).Where((DeviceRemoteAccessUsersEntity x) => x.DeviceId == deviceId)
				select new OrganizationUser
				{
					AccountId = x.AccountId,
					AccountName = EnterpriseServerContext.CYNEDEXDecryptString(x.Account.AccountName),
					DisplayName = EnterpriseServerContext.CYNEDEXDecryptString(x.Account.DisplayName),
					UserPrincipalName = EnterpriseServerContext.CYNEDEXDecryptString(x.Account.UserPrincipalName)
				};
			return enterpriseServerContext.OpenCryptoKey(() => query.ToArray());
		}

		public void SetDeviceRemoteAccessUsers(int deviceId, int[] accountIds)
		{
			DeviceInfoLite deviceLite = GetDeviceLite(deviceId);
			_securityContext.CheckDeviceOrganizationAccess(deviceLite.ItemId);
			bool canConfigureAccounts = _securityContext.HasPeerPerm(PeerPerm.Device_Details_GeneralTab_RemoteAccess_UserAccounts_ConfigureAccounts, RoleAccessType.Organization);
			bool canViewAccounts = _securityContext.HasPeerPerm(PeerPerm.Device_Details_GeneralTab_RemoteAccess_UserAccounts_ViewAccounts, RoleAccessType.Organization);
			using (EnterpriseServerContext enterpriseServerContext = _dbContextFactory.Create())
			{
				DeviceRemoteAccessUsersEntity[] accounts = enterpriseServerContext.DeviceRemoteAccessUsers.Where((DeviceRemoteAccessUsersEntity x) => x.DeviceId == deviceId).ToArray();
				if (canConfigureAccounts)
				{
					CheckRemoteAccessAccounts(accountIds.Where((int x) => !accounts.Any((DeviceRemoteAccessUsersEntity acc) => acc.AccountId == x)), deviceLite.ItemId);
				}
				if (canViewAccounts)
				{
					foreach (DeviceRemoteAccessUsersEntity item in accounts.Where((DeviceRemoteAccessUsersEntity x) => !accountIds.Contains(x.AccountId)))
					{
						enterpriseServerContext.DeviceRemoteAccessUsers.Remove(item);
					}
				}
				if (canConfigureAccounts)
				{
					foreach (int accountId in accountIds.Where((int x) => !accounts.Any((DeviceRemoteAccessUsersEntity acc) => acc.AccountId == x)))
					{
						enterpriseServerContext.DeviceRemoteAccessUsers.Add(new DeviceRemoteAccessUsersEntity
						{
							AccountId = accountId,
							DeviceId = deviceId
						});
					}
				}
				enterpriseServerContext.SaveChanges();
			}
		}

		private void CheckRemoteAccessAccounts(IEnumerable<int> accountIds, int deviceItemId)
		{
			foreach (int item in accountIds.Distinct())
			{
				_securityContext.CheckAccountBelongsToOrganization(item, deviceItemId);
			}
		}

		public void AddDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds)
		{
			using EnterpriseServerContext enterpriseServerContext = _dbContextFactory.Create();
			foreach (int checkedDeviceId in deviceIds)
			{
				DeviceInfoLite checkedDevice = GetDeviceLite(checkedDeviceId);
				_securityContext.CheckDeviceOrganizationAccess(checkedDevice.ItemId);
				CheckRemoteAccessAccounts(accountIds, checkedDevice.ItemId);
			}
			int[] array = deviceIds;
			foreach (int deviceId in array)
			{
				DeviceInfoLite deviceLite = GetDeviceLite(deviceId);
				_securityContext.CheckDeviceOrganizationAccess(deviceLite.ItemId);
				DeviceRemoteAccessUsersEntity[] accounts = enterpriseServerContext.DeviceRemoteAccessUsers.Where((DeviceRemoteAccessUsersEntity x) => x.DeviceId == deviceId).ToArray();
				foreach (int item in accountIds.Where((int x) => !accounts.Any((DeviceRemoteAccessUsersEntity acc) => acc.AccountId == x)))
				{
					enterpriseServerContext.DeviceRemoteAccessUsers.Add(new DeviceRemoteAccessUsersEntity
					{
						AccountId = item,
						DeviceId = deviceId
					});
				}
			}
			enterpriseServerContext.SaveChanges();
		}

		public void RemoveDeviceRemoteAccessUsers(int[] deviceIds, int[] accountIds)
		{
			using EnterpriseServerContext enterpriseServerContext = _dbContextFactory.Create();
			int[] array = deviceIds;
			foreach (int deviceId in array)
			{
				DeviceInfoLite deviceLite = GetDeviceLite(deviceId);
				_securityContext.CheckDeviceOrganizationAccess(deviceLite.ItemId);
				foreach (DeviceRemoteAccessUsersEntity item in from x in enterpriseServerContext.DeviceRemoteAccessUsers.Where((DeviceRemoteAccessUsersEntity x) => x.DeviceId == deviceId).ToArray()
					where accountIds.Contains(x.AccountId)
					select x)
				{
					enterpriseServerContext.DeviceRemoteAccessUsers.Remove(item);
				}
			}
			enterpriseServerContext.SaveChanges();
		}

		public void UpdateScreenConnectId(Guid deviceGuid, string? clientId)
		{
			_securityContext.CheckDeviceAccessAllOrganizations(deviceGuid);
			_windowsAgentDataProvider.UpdateScreenConnectId(deviceGuid, clientId);
		}

		public bool AnyRemoteAdDevice(int orgItemId)
		{
			using EnterpriseServerContext enterpriseServerContext = _dbContextFactory.Create();
			return enterpriseServerContext.Device.Any((DeviceEntity x) => x.ItemID == orgItemId && x.IsRemoteAd == true && x.Deleted == false);
		}

		public void ClearIncompleteRegistrationDevices()
		{
			_taskManager.Write("ClearIncompleteRegistrationDevices started");
			try
			{
				_windowsAgentDataProvider.ClearIncompleteRegistrationDevices();
			}
			catch (Exception error)
			{
				_taskManager.WriteError(error, "ClearIncompleteRegistrationDevices");
			}
		}

		public Task<DefenderRecommendationInfo[]> GetDefenderRecommendations(int orgItemId, int count, int timeoutSeconds = 300)
		{
			_securityContext.CheckAccess(orgItemId);
			_taskManager.Write("GetDefenderRecommendations started");
			try
			{
				DefenderRecommendationInfo[] result = (from r in _dataProvider.GetDefenderTopRecommendations(orgItemId, count, timeoutSeconds)
					select new DefenderRecommendationInfo
					{
						ExposedMachinesCount = r.ExposedMachinesCount,
						ProductName = r.ProductName,
						ExposureImpact = r.ExposureImpact,
						SeverityScore = (double)r.Severity,
						RecommendationName = r.RecommendationName,
						TotalMachineCount = r.TotalMachineCount
					}).ToArray();
				_taskManager.Write("GetDefenderRecommendations finished");
				return Task.FromResult(result);
			}
			catch (SqlException ex) when (ex.Number == -2)
			{
				_taskManager.WriteWarning(ex, $"GetDefenderRecommendations timed out after {timeoutSeconds} seconds; no recommendations are returned");
			}
			catch (Exception error)
			{
				_taskManager.WriteError(error, "GetDefenderRecommendations");
			}
			return Task.FromResult(Array.Empty<DefenderRecommendationInfo>());
		}
	}
}
