/*
 * Reconciles the stored managed-device rows of one organisation with the device list that the
 * online services controller reports, and offboards a single device from MDE. SyncManagedDevices
 * matches records on the pair of DeviceId and ObjectId. It adds pairs that are new, removes rows
 * whose pair is no longer reported, and overwrites changed fields, all through one database
 * context saved once. OffboardMdeDevice resolves a device by Guid to its item id and Azure AD id
 * before calling the controller.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
	public async Task SyncManagedDevices(int orgItemId)
	{
		// This call sits outside the try block, so an exception here reaches the caller instead of
		// being logged.
		var aadDevices = _microsoftOnlineServicesController.Value.GetManagedDevices(orgItemId);
		await using var dbContext = _dbContextFactory.Create();
		try
		{
			var existingDevices = await dbContext.ManagedDevice
				.Where(d => d.OrgItemId == orgItemId)
				.ToListAsync();

			// Build lookup dictionaries keyed by (DeviceId, ObjectId)
			var existingByKey = new Dictionary<(Guid DeviceId, Guid ObjectId), ManagedDeviceEntity>();
			foreach (var device in existingDevices)
			{
				// If two stored rows share a pair, the later one is the one looked up, but both
				// stay in existingDevices.
				existingByKey[(device.DeviceId, device.ObjectId)] = device;
			}
			var graphByKey = new Dictionary<(Guid DeviceId, Guid ObjectId), ManagedDeviceInfo>();
			foreach (var aad in aadDevices)
			{
				// Reported devices whose ids do not parse as Guids are skipped, so a stored row
				// matching them is later removed as stale. For duplicate pairs, the last reported
				// device wins.
				if (Guid.TryParse(aad.DeviceId, out var deviceId) && Guid.TryParse(aad.ObjectId, out var objectId))
				{
					// The serial is normalised before the comparison below, so it is compared
					// against the stored value in the same form.
					aad.SerialNumber = HardwareSerial.Normalize(aad.SerialNumber);
					graphByKey[(deviceId, objectId)] = aad;
				}
			}

			// Set by any add, remove or update so that SaveChangesAsync runs only when there is
			// work to persist.
			var changed = false;

			// Add new devices
			foreach (var kvp in graphByKey)
			{
				if (!existingByKey.ContainsKey(kvp.Key))
				{
					var entity = EsMapper.ToManagedDeviceEntity(kvp.Value);
					entity.OrgItemId = orgItemId;
					dbContext.ManagedDevice.Add(entity);
					changed = true;
				}
			}

			// Remove stale devices
			foreach (var existing in existingDevices)
			{
				if (!graphByKey.ContainsKey((existing.DeviceId, existing.ObjectId)))
				{
					dbContext.ManagedDevice.Remove(existing);
					changed = true;
				}
			}

			// Update changed devices
			foreach (var kvp in graphByKey)
			{
				if (existingByKey.TryGetValue(kvp.Key, out var existing))
				{
					var aad = kvp.Value;
					if (existing.Enabled != aad.Enabled
						|| existing.Version != aad.Version
						|| existing.Activity != aad.Activity
						|| existing.DisplayName != aad.DisplayName
						|| existing.Groups != aad.Groups
						|| existing.IsCompliant != aad.IsCompliant
						|| existing.JoinType != aad.JoinType
						|| existing.ManagementAgent != aad.ManagementAgent
						|| existing.OperatingSystem != aad.OperatingSystem
						|| existing.Owner != aad.Owner
						|| existing.UserPrincipalName != aad.UserPrincipalName
						|| existing.SerialNumber != aad.SerialNumber)
					{
						existing.Version = aad.Version;
						existing.Activity = aad.Activity;
						existing.DisplayName = aad.DisplayName;
						existing.Groups = aad.Groups;
						existing.IsCompliant = aad.IsCompliant;
						existing.JoinType = aad.JoinType;
						existing.ManagementAgent = aad.ManagementAgent;
						existing.OperatingSystem = aad.OperatingSystem;
						existing.Owner = aad.Owner;
						existing.UserPrincipalName = aad.UserPrincipalName;
						existing.Enabled = aad.Enabled;
						existing.Ownership = aad.Ownership;
						existing.SerialNumber = aad.SerialNumber;
						changed = true;
					}
				}
			}

			// Adds, removals and updates are committed together in this single save.
			if (changed)
				await dbContext.SaveChangesAsync();
		}
		catch (Exception ex)
		{
			// Errors are logged and swallowed, and nothing is persisted if the failure comes
			// before the save.
			_taskManager.WriteError(ex);
		}
	}

    public async Task UpdateApplications(DeviceInfo_App[] applications, EnterpriseServerContext dbContext, Dictionary<string, int> settingsKeysLookup)
	{
		var existingApps = await dbContext.Applications.OrderBy(x => x.Id).ToListAsync();
	}

	public async Task OffboardMdeDevice(Guid deviceGuid, int? orgItemId)
	{
		_taskManager.Write($"OffboardMdeDevice: Starting for device {deviceGuid}");
		await using var dbContext = _dbContextFactory.Create();

		var query = dbContext.Device
			.Where(x => x.Guid == deviceGuid);
		// A null or non-positive orgItemId means the lookup is not limited to one organisation.
		if (orgItemId.HasValue && orgItemId.Value > 0)
			query = query.Where(x => x.ItemID == orgItemId);

		// When several rows share the Guid, the one with the latest heartbeat is used.
		var device = await query
			.OrderByDescending(x => x.LastHeartbeat)
			.FirstOrDefaultAsync();

		if (device == null)
		{
			_taskManager.WriteWarning($"OffboardMdeDevice: Device {deviceGuid} not found.");
			return;
		}

		// A null ItemID is passed on to the controller as 0.
		var deviceId = device.ItemID ?? 0;

		var deviceInfo = await dbContext.DeviceInfo
			.Where(x => x.Id == device.ID)
			.FirstOrDefaultAsync();

		// A missing DeviceInfo row and a null AzureAdId both give an empty id, which ends the
		// method below.
		var azureId = deviceInfo?.AzureAdId?.ToString();

		if (string.IsNullOrEmpty(azureId))
		{
			_taskManager.WriteWarning($"OffboardMdeDevice: No AzureAdId found for device {deviceGuid}, skipping MDE offboard.");
			return;
		}

		try
		{
			await _microsoftOnlineServicesController.Value.OffboardMdeDevice(deviceId, azureId);
			_taskManager.Write($"OffboardMdeDevice: Successfully offboarded device {deviceGuid} (AzureAdId={azureId})");
		}
		catch (Exception ex)
		{
			// Only the exception message is logged, as a warning, and the caller sees no failure.
			_taskManager.WriteWarning($"OffboardMdeDevice: Failed for device {deviceGuid}: {ex.Message}");
		}
	}
}
