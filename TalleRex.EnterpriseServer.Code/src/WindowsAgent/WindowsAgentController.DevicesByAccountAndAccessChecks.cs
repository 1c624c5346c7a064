/*
 * Looks up Windows agent devices, reports their cloud update status and queues device commands,
 * with the caller's security context deciding which devices are visible. Device reads open a
 * short-lived database context per call, project entities into lite or extended device models, and
 * then restrict them to accessible organizations. That restriction happens in one of three ways:
 * the delegate from CreateOrgAccessFilter filters results in memory, CheckDeviceAccess guards a
 * single result, and OfAccessibleOrganizations narrows a query before it runs. Commands and
 * updates record failures through the task manager before rethrowing.
 */
using System;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		public AutopatchDeviceStatus GetAutopatchDeviceStatus(int deviceId)
		{
			// The access check comes before the database is opened, so no device data is read for
			// a caller it rejects.
			_securityContext.CheckDeviceAccess(deviceId);

			using var db = _dbContextFactory.Create();
			var entity = db.Device.AsNoTracking().FirstOrDefault(d => d.ID == deviceId);
			if (entity == null)
			{
				throw new InvalidOperationException($"Device not found for Id {deviceId}");
			}

			// The DeviceInfo row may be missing, and only four columns are fetched; a null
			// diEntity leaves the matching status fields null below.
			var diEntity = db.DeviceInfo.AsNoTracking().Where(di => di.Id == deviceId)
				.Select(di => new
				{
					di.WuPolicyGpoManaged,
					di.ActualCloudUpdateMode,
					di.CloudUpdateTransitionStatus,
					di.CloudUpdateTransitionError,
				})
				.FirstOrDefault();

			var lite = GetDeviceLite(deviceId);
			var settings = GetWinAgentSettingsByDevice(lite);
			var updateMode = settings[WinAgentSettingsKey.CloudUpdateMode].Get<CloudUpdateModeEnum>();

			var readiness = (CloudUpdateReadiness)entity.CloudUpdateReadiness;
			// If no cloud update settings are stored, or they have no fallback, WindowsUpdate is
			// used as the fallback mode.
			var fallbackMode = settings[WinAgentSettingsKey.CloudUpdateSettings]
				.Get<CloudUpdateSettings>()?.FallbackMode ?? CloudUpdateFallbackModeEnum.WindowsUpdate;

			var effectiveMode = CloudUpdateModeResolver.GetEffectiveMode(updateMode, readiness, fallbackMode);
			// A ring counts as assigned only when the effective mode is Wufb and a ring object id
			// is present; a stored id under any other effective mode still gives false.
			var updateRingAssigned = effectiveMode == CloudUpdateModeEnum.Wufb
				&& !string.IsNullOrEmpty(settings[WinAgentSettingsKey.AzureWindowsUpdateRingObjectId].StringValue);

			return new AutopatchDeviceStatus
			{
				DeviceId = entity.ID,
				PrimaryUserPrincipalName = entity.PrimaryUserPrincipalName,
				CloudUpdateReadiness = (CloudUpdateReadiness)entity.CloudUpdateReadiness,
				CloudUpdateReadinessReasons = (CloudUpdateReadinessReasons)entity.CloudUpdateReadinessReasons,
				CloudUpdateReadinessEvaluatedUtc = entity.CloudUpdateReadinessEvaluatedUtc,
				CloudUpdateMode = updateMode,
				EffectiveCloudUpdateMode = effectiveMode,
				ActualCloudUpdateMode = diEntity?.ActualCloudUpdateMode is int actualMode
					? (CloudUpdateModeEnum)actualMode
					: null,
				CloudUpdateTransitionStatus = diEntity?.CloudUpdateTransitionStatus is int transitionStatus
					? (CloudUpdateTransitionStatus)transitionStatus
					: null,
				CloudUpdateTransitionError = diEntity?.CloudUpdateTransitionError,
				UpdateRingAssigned = updateRingAssigned,
				WuPolicyGpoManaged = diEntity?.WuPolicyGpoManaged,
				IntuneLastSyncUtc = entity.IntuneLastSyncUtc,
			};
		}

		public bool IsRemoteAdUser(int accountId)
		{
			return _windowsAgentDataProvider.IsRemoteAdUser(accountId);
		}

		public DeviceInfo[] GetDevicesByAccountId(int accountId)
		{
			using var db = _dbContextFactory.Create();
			// A device with no organization has ItemID null, which is mapped to 0 so it can be
			// passed to the access filter.
			var query = from du in db.DeviceUsers
						where du.AccountID == accountId && du.Device != null && !du.Device.Deleted
						select new
						{
							Id = du.Device.ID,
							ItemId = du.Device.ItemID ?? 0
						};

			// Distinct removes repeats when the account is linked to the same device more than
			// once. Each remaining device then costs one further GetDevice lookup.
			var candidates = query.Distinct().ToList();
			var canAccess = CreateOrgAccessFilter();

			return candidates
				.Where(device => canAccess(device.ItemId))
				.Select(device => GetDevice(device.Id))
				.ToArray();
		}

		public DeviceInfoLiteExt[] GetDevicesByRemoteAccessAccountId(int accountId)
		{
			using var db = _dbContextFactory.Create();
			var canAccess = CreateOrgAccessFilter();

			// The access filter is a delegate, so it runs only after ToArray has materialized the
			// projected rows.
			return db.DeviceRemoteAccessUsers
				.Include(x => x.Device.DeviceInfo)
				.Where(x => x.AccountId == accountId)
				.Select(x => x.Device)
				.AsNoTracking()
				.Select(MapDeviceInfoLiteExt())
				.ToArray()
				.Where(d => canAccess(d.ItemId))
				.ToArray();
		}

		public DeviceInfo[] GetMyDevices(int accountId)
		{
			using var db = _dbContextFactory.Create();
			// The projection must be materialized inside the OpenCryptoKey callback, which is why
			// ToArray is called there and not afterwards.
			var candidates = db.OpenCryptoKey(ctx => ctx.DeviceUsers
				.Where(du => du.AccountID == accountId && du.Device != null && !du.Device.Deleted)
				.Select(du => du.Device)
				.AsNoTracking()
				.Select(MapDeviceInfoExt(accountId))
				.ToArray());

			var canAccess = CreateOrgAccessFilter();
			return candidates
				.Where(device => canAccess(device.ItemId))
				.ToArray();
		}

		public int ResetAipSettings(int deviceId)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", "RESET_AIP", deviceId))
			{
				try
				{
					return AddDeviceCommand(deviceId, new ResetAipSettingsCommand());
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		public DeviceRenamedResult DeviceRenamed(Guid deviceGuid, string name, int? orgItemId = null)
		{
			var lite = GetDeviceLiteOrgAware(deviceGuid, orgItemId);
			return _azureIoTController.Value.DeviceRenamed(lite.Id, name);
		}

		public void UpdateDeviceIpGeolocationDataId(int deviceId, int? ipGeolocationDataId)
		{
			try
			{
				_windowsAgentDataProvider.UpdateDeviceIpGeolocationDataId(deviceId, ipGeolocationDataId);
			}
			catch (Exception ex)
			{
				// A task is started only on failure, so that the error can be recorded before it
				// is rethrown.
				using (_taskManager.StartTask("DEVICE", "UPDATE_IP_GEOLOCATION_DATA_ID", deviceId))
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		private bool CheckDeviceQuota(int orgId, Guid deviceGuid, Guid userGuid)
		{
			// A device or user that already exists is approved without consuming quota. With no
			// device guid, the user guid is used to identify the registration.
			if (deviceGuid == Guid.Empty)
			{
				if (GetDeviceUser(userGuid) != null)
				{
					return true;
				}
			}
			else
			{
				if (GetDeviceLiteForOrg(deviceGuid, orgId) != null)
				{
					return true;
				}
			}

			var stats = _organizationController.Value.OrganizationStatisticsSelectively(orgId, false, false, true);

			// An AllocatedDevices value of -1 means unlimited. Otherwise, with 10 allocated, 9
			// created passes and 10 created fails.
			return stats.AllocatedDevices == -1 || stats.CreatedDevices < stats.AllocatedDevices;
		}

		public DeviceInfoLite GetDeviceLite(Guid guid)
		{
			return GetDeviceLite(guid, false);
		}

		public DeviceInfoLite GetDeviceLite(Guid guid, bool? deleted)
		{
			using var db = _dbContextFactory.Create();
			var device = db.Device.Where(x => x.Guid == guid);

			// A null deleted flag matches both deleted and live devices.
			if (deleted != null)
			{
				device = device.Where(x => x.Deleted == deleted);
			}

			// When several rows share the guid, the one with the latest heartbeat is returned.
			return CheckDeviceAccess(OfAccessibleOrganizations(device)
				.OrderByDescending(x => x.LastHeartbeat)
				.AsNoTracking()
				.Select(MapDeviceInfoLite())
				.FirstOrDefault());
		}

		public DeviceInfoLite GetDeviceLiteForOrg(Guid guid, int orgItemId)
		{
			using var db = _dbContextFactory.Create();
			return CheckDeviceAccess(db.Device
				.Where(x => x.Guid == guid && x.ItemID == orgItemId && !x.Deleted)
				.AsNoTracking()
				.Select(MapDeviceInfoLite())
				.FirstOrDefault());
		}

		public bool IsDeviceDeletedInOrg(Guid guid, int orgItemId)
		{
			_securityContext.CheckDeviceOrganizationAccess(orgItemId);

			using var db = _dbContextFactory.Create();
			return db.Device.Any(x => x.Guid == guid && x.ItemID == orgItemId && x.Deleted);
		}

		/// <summary>
		/// A null device is returned as it is, so callers can still treat "not found" separately
		/// from "denied".
		/// </summary>
		private T CheckDeviceAccess<T>(T device) where T : DeviceInfoLite
		{
			if (device != null)
			{
				_securityContext.CheckDeviceOrganizationAccess(device.ItemId);
			}

			return device;
		}

		private IQueryable<DeviceEntity> OfAccessibleOrganizations(IQueryable<DeviceEntity> query)
		{
			// Administrators skip filtering; other callers trigger an extra query for the distinct
			// organization ids.
			if (_securityContext.IsAdministrator)
			{
				return query;
			}

			var orgIds = query.Select(x => x.ItemID ?? 0).Distinct().ToList();
			// No ids means the query matches nothing anyway, so it is returned without an access
			// check.
			if (orgIds.Count == 0)
			{
				return query;
			}

			// Organization 0 stands for a missing ItemID and is never counted as accessible. For
			// example, with orgs {0, 5, 7} and access only to 7, only org 7 devices remain; with
			// access to none, an exception is thrown.
			var accessible = orgIds.Where(itemId => itemId != 0 && CanAccessOrg(itemId)).ToList();
			if (accessible.Count == 0)
			{
				throw new UnauthorizedAccessException("Access to the device is denied.");
			}

			return query.Where(x => x.ItemID.HasValue && accessible.Contains(x.ItemID.Value));
		}

		private bool CanAccessOrg(int itemId)
		{
			return _securityContext.HasAccessToOrganization(itemId);
		}
	}
}
