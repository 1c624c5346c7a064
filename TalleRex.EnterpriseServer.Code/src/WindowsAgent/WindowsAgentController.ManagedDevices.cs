/*
 * Adds managed-device operations to the Windows agent controller. These are a devices template
 * report handed to a manager, a CSV export of hardware hashes read from each device's stored agent
 * JSON, lookups of managed device records by name or organization, and removal of unmanaged
 * devices both remotely and from the database. Each lookup and delete creates its own database
 * context and disposes it asynchronously. Organization-scoped methods call CheckAccess before
 * reading data. The by-name lookup instead narrows its results with an organization access filter
 * when the caller is not an administrator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Managers;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
	public partial class WindowsAgentController : IWindowsAgentController
	{
		public async Task<byte[]> GetDevicesTemplateReportData(int templateId, int orgItemId)
		{
			DevicesTemplateReportManager templateReportManager = new DevicesTemplateReportManager(this, _taskManager);
			return await templateReportManager.GetReportData(templateId, orgItemId);
			
		}


		#region Devices

		public async Task<string> ExportHardwareHash(int orgItemId)
		{
			// The rest of the method is synchronous, and this await only lets it be declared
			// async.
			await Task.CompletedTask;
			try
			{
				// Starting at 0 with a size of int.MaxValue returns every matching device of the
				// organization in a single page.
				var result = GetDevicesPaged(orgItemId, string.Empty, string.Empty, string.Empty, 
					0, 
					int.MaxValue, 
					false, 
					-1, 
					null, 
					true);

				StringBuilder sb = new StringBuilder();

				// The Windows Product ID column is always left empty in the rows below, which is
				// why they contain two adjacent commas.
				sb.AppendLine("Device Serial Number,Windows Product ID,Hardware Hash");

				if (result is { Items: not null })
				{
					foreach (DeviceInfo device in result.Items)
					{
						// Info holds the agent's JSON. Devices whose JSON yields null, or that
						// lack System or Bios sections or a hardware hash, produce no row.
						AgentInfo agentInfo = JsonConvert.DeserializeObject<AgentInfo>(device.Info);
						if(agentInfo != null && agentInfo.SystemInfo is { System: not null, Bios: not null })
						{
							if (!string.IsNullOrEmpty(agentInfo.SystemInfo.System.HardwareHash))
							{
								sb.AppendLine($"{agentInfo.SystemInfo.Bios.SerialNumber},,{agentInfo.SystemInfo.System.HardwareHash}");
							}
						}
					}
				}

				return sb.ToString();
				
			}
			catch (Exception e)
			{
				// Any failure is logged inside a new task scope, and the caller gets null instead
				// of a partial CSV.
				using (_taskManager.StartTask("DEVICES_REPORT", "GenerateMissingUpdatesReportFile"))
				{
					_taskManager.WriteError(e);
					return null;
				}
			}
		}

		#endregion
		
		public async Task<ManagedDeviceInfo> GetManagedDevice(string deviceName)
		{
			using (_taskManager.StartTask("WINDOWS_AGENT", nameof(GetManagedDevice), deviceName))
			{
				EnterpriseServerContext dbContext = _dbContextFactory.Create();
				await using (dbContext)
				{
					var query = dbContext.ManagedDevice
						.Where(d => d.DisplayName == deviceName);

					// For non-administrators this runs a first query for the distinct
					// organizations of the matching devices. It keeps those the access filter
					// accepts and restricts the main query to them.
					if (!_securityContext.IsAdministrator)
					{
						Func<int, bool> canAccess = CreateOrgAccessFilter();
						var orgIds = await query.Select(d => d.OrgItemId).Distinct().ToListAsync();
						var accessibleOrgs = orgIds.Where(canAccess).ToList();
						query = query.Where(d => accessibleOrgs.Contains(d.OrgItemId));
					}

					// Several records can share a display name. The one with the latest Activity
					// wins, and records with no Activity sort as MinValue, so they are only picked
					// when nothing newer exists.
					ManagedDeviceEntity device = await query
						.OrderByDescending(d => d.Activity ?? DateTimeOffset.MinValue)
						.FirstOrDefaultAsync();

					_taskManager.Write(JsonConvert.SerializeObject(device));

					return device.ToManagedDeviceInfo();
				}
			}
		}

		public async Task<ManagedDeviceInfo[]> GetManagedDevicesByOrg(int orgItemId)
		{
			_securityContext.CheckAccess(orgItemId);
			
			using (_taskManager.StartTask("WINDOWS_AGENT", nameof(GetManagedDevicesByOrg), orgItemId))
			{
				EnterpriseServerContext dbContext = _dbContextFactory.Create();
				await using (dbContext)
				{
					var devices = await dbContext.ManagedDevice
						.Where(d => d.OrgItemId == orgItemId)
						.ToListAsync();

					// Records sharing a DeviceId collapse to the first one returned by the query.
					return devices
						.DistinctBy(d => d.DeviceId)
						.Select(d => d.ToManagedDeviceInfo())
						.ToArray();
				}
			}
		}

		public async Task<ManagedDeviceInfo> GetManagedDeviceByOrg(int orgItemId, string deviceName)
		{
			_securityContext.CheckAccess(orgItemId);

			using (_taskManager.StartTask("WINDOWS_AGENT", nameof(GetManagedDeviceByOrg), deviceName))
			{
				EnterpriseServerContext dbContext = _dbContextFactory.Create();
				await using (dbContext)
				{
					ManagedDeviceEntity device = await dbContext.ManagedDevice
						.Where(d => d.OrgItemId == orgItemId && d.DisplayName == deviceName)
						.OrderByDescending(d => d.Activity ?? DateTimeOffset.MinValue)
						.FirstOrDefaultAsync();

					_taskManager.Write(JsonConvert.SerializeObject(device));

					return device.ToManagedDeviceInfo();
				}
			}
		}

        public Task<DeviceInfo> GetDeviceByManagedDeviceId(Guid deviceId) =>
            GetDeviceByManagedDeviceId(deviceId, null);

        /// <summary>
        /// Access to the organization is checked before delegating, whereas the overload above
        /// passes null for the organization.
        /// </summary>
        public Task<DeviceInfo> GetDeviceByManagedDeviceIdForOrg(Guid deviceId, int orgItemId)
        {
            _securityContext.CheckAccess(orgItemId);
            return GetDeviceByManagedDeviceId(deviceId, orgItemId);
        }

        public async Task DeleteUnmanagedDevices(int orgItemId, string[] devicesIds)
		{
			_securityContext.CheckAccess(orgItemId);

			EnterpriseServerContext dbContext = _dbContextFactory.Create();
			await using (dbContext)
			{
				var devices = await dbContext.ManagedDevice
					.Where(d => d.OrgItemId == orgItemId)
					.ToListAsync();

				// Grouping first keeps only one entity per ObjectId, so duplicate ObjectIds cannot
				// make ToDictionary throw.
				var byObjectId = devices.GroupBy(d => d.ObjectId).ToDictionary(g => g.Key, g => g.First());
				
				foreach(string objectId in devicesIds)
				{
					try
					{
						// Ids that are not valid GUIDs or match no device in this organization are
						// skipped silently.
						if(!Guid.TryParse(objectId, out Guid id) || !byObjectId.TryGetValue(id, out var device))
						{
							continue;
						}

						// The remote deletion runs first. If it throws, the local record is not
						// removed, the error is logged and the loop moves on to the next id.
						await _microsoftOnlineServicesController.Value
							.DeleteUnmanagedDevice(orgItemId, device.DeviceId.ToString(), objectId);

						dbContext.Remove(device);
						// Saving after each device means deletions already done stay persisted
						// even if a later id fails.
						await dbContext.SaveChangesAsync();
						device = null;
					}
					catch(Exception e)
					{
						_taskManager.WriteError(e);
					}

				}
			}
		}
	}
}
