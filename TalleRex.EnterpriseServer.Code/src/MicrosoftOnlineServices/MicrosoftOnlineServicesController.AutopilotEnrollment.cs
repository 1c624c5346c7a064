/*
 * Enrolls an organization's devices in Windows Autopilot and returns paged Intune ESP profiles.
 * Enrollment runs as a tracked task. It reads the organization's not-deleted devices that have no
 * Autopilot id, joined to their decrypted agent info. It filters them by the agent's Autopilot
 * setting, the operating system and the hardware hash, then enrolls them one at a time through one
 * shared service proxy and database context. The ESP profile query filters by organization and
 * display name, counts the matches, then sorts and pages them.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
		public async Task EnrollDevicesInWindowsAutopilot(int orgItemId)
		{
			using var t = this._taskManager.StartTask(MicrosoftOnlineServicesController.MicrosoftOnlineServices, "ENROLL_DEVICES_WINDOWS_AUTOPILOT", orgItemId);

			try
			{
				var proxy = this._microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);

				await using var ctx = this._dbContextFactory.Create();

				// The inner join keeps only devices whose info row still has no Autopilot id, so
				// devices that are already enrolled never reach the loop.
				var query = ctx.Device.AsNoTracking()
					.Where(d => d.ItemID == orgItemId && !d.Deleted)
					.Join(ctx.DeviceInfo.AsNoTracking()
						.Where(i => i.WindowsAutopilotId == null),
						d => d.ID,
						di => di.Id,
						(d, di) => new { Device = d, DeviceInfo = di, Info = EnterpriseServerContext.CYNEDEXDecryptBigString(di.Info) });

				// The query runs inside OpenCryptoKey, so the CYNEDEXDecryptBigString projection
				// is evaluated while that callback is active.
				var devicesWithDeviceInfo = ctx.OpenCryptoKey(() => query.ToArray());

				foreach (var deviceWithDeviceInfo in devicesWithDeviceInfo)
				{
					var agentSettings = this._windowsAgentController.Value.GetWinAgentSettingsByDeviceGuid(deviceWithDeviceInfo.Device.Guid, false);

					// A null settings object makes the comparison false, so the device is skipped;
					// only an explicit true proceeds.
					if (agentSettings?[WinAgentSettingsKey.EnrollMicrosoftAutopilot].BoolValue != true)
					{
						this._taskManager.Write($"Device with ID {deviceWithDeviceInfo.Device.ID} is not enabled for Windows Autopilot.");
						continue;
					}

					if (deviceWithDeviceInfo.DeviceInfo == null)
					{
						this._taskManager.Write($"Device with ID {deviceWithDeviceInfo.Device.ID} was not found in the DB.");
						continue;
					}

					if (deviceWithDeviceInfo.DeviceInfo.WindowsAutopilotId != null)
					{
						this._taskManager.Write($"Device with ID {deviceWithDeviceInfo.Device.ID} was already enrolled.");
						continue;
					}

					if (string.IsNullOrEmpty(deviceWithDeviceInfo.Info))
						continue;

					var deserialized = JsonConvert.DeserializeObject<AgentInfo>(deviceWithDeviceInfo.Info);
					// The OS caption must contain one of the supported names, ignoring case, and
					// the hardware hash must be non-empty; otherwise the device is skipped
					// silently.
					if (!this._supportedOperatingSystems.Any(s => deserialized.SystemInfo.OS.Caption.Contains(s,
						    StringComparison.InvariantCultureIgnoreCase)) || string.IsNullOrEmpty(deserialized.SystemInfo.System.HardwareHash))
						continue;

					// Enrollments are awaited one after another, reusing the same proxy, settings
					// and context.
					await this.EnrollDeviceInWindowsAutopilot(deserialized.SystemInfo.Bios.SerialNumber, deserialized.SystemInfo.System.HardwareHash,
						deviceWithDeviceInfo.Device.ID, settings, proxy, ctx);
				}
            }
			catch (Exception ex)
			{
				// Errors are logged to the task and not rethrown, so an exception ends processing
				// of any remaining devices.
				this._taskManager.WriteError(ex);
			}
		}

		public async Task<PagedData<IntuneEspProfile>> GetEspProfilesPagedAsync(int? orgItemId, string filterValue, string orderBy, int pageSize, int pageIndex)
        {
            await using var ctx = this._dbContextFactory.Create();

            var query = ctx.IntuneEspProfile.AsNoTracking()
				.Where(x => x.OrgItemId == orgItemId);

			if (!string.IsNullOrEmpty(filterValue))
				query = query.Where(x => x.DisplayName.Contains(filterValue));

            // The total is counted after filtering but before paging, so it reflects all matches.
            int totalRecords = await query.CountAsync();

            if (!string.IsNullOrEmpty(orderBy))
            {
                try
                {
                    // The dynamic sort string is parsed at runtime; if it cannot be parsed, the
                    // catch falls back to newest-first.
                    query = query.OrderBy(orderBy);
                }
                catch
                {
                    query = query.OrderByDescending(x => x.CreatedDate);
                }
            }
            else
            {
                query = query.OrderByDescending(x => x.CreatedDate);
            }

            // pageIndex is zero-based: pageSize 20 and pageIndex 2 skip 40 rows and take 20; a
            // pageSize of zero or less returns every match.
            if (pageSize > 0)
                query = query.Skip(pageIndex * pageSize).Take(pageSize);

            var result = await query.ToListAsync();

            return new PagedData<IntuneEspProfile>
            {
                Data = result.Select(Mapper.EsMapper.ToIntuneEspProfile).ToArray(),
                Total = totalRecords
            };
        }
    }
}
