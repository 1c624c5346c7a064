/*
 * Handles the server side of moving agent devices to a target Entra tenant: checking Autopilot
 * registration, running target-tenant setup under a tracked task, and recording status changes
 * reported by the agent. A status report updates every matching device row and writes a log entry
 * for each one. A Completed status then starts target-tenant setup in the background. The code
 * also lists the organizations that have live agent devices, limited to those the calling user may
 * see.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<bool> IsDeviceAutopilotRegistered(Guid deviceGuid, int? orgItemId = null)
        {
            // The orgItemId is forwarded unchanged, including null.
            return await _microsoftOnlineServicesController.Value.IsDeviceAutopilotRegistered(deviceGuid, orgItemId);
        }

        public async Task SetupTargetTenantDevice(Guid deviceGuid, int? orgItemId = null)
        {
            // The task is opened before the setup call so that the work is tracked under it. The
            // finally block closes it even when setup throws, and the null-conditional call covers
            // StartTask returning no task.
            var task = _taskManager.StartTask("WINDOWS_AGENT", "SETUP_TARGET_TENANT_DEVICE", deviceGuid);

            try
            {
                await _microsoftOnlineServicesController.Value.SetupTargetTenantDevice(deviceGuid, orgItemId);
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Records the agent-reported Entra migration status on every device row with this DeviceGuid in scope,
        /// writing a migration log entry per row. On MigrationSucceeded, starts SetupTargetTenantDevice fire-and-forget.
        /// </summary>
        public async Task SetAzureAdMigrationStatus(Guid deviceGuid, AzureAdMigrationStatus status, string description, int? orgItemId = null)
        {
            using var db = _dbContextFactory.Create();

            var q = db.Device.Where(x => x.Guid == deviceGuid);
            // A null, zero or negative orgItemId leaves the lookup spanning all organizations, so
            // several rows may share one Guid and all of them get updated.
            if (orgItemId.HasValue && orgItemId.Value > 0)
            {
                q = q.Where(x => x.ItemID == orgItemId);
            }

            var devices = await q.ToListAsync();
            // The throw happens before any log or status write, so an unknown device changes
            // nothing.
            if (devices.Count == 0)
            {
                throw new InvalidOperationException($"Device not found for Guid {deviceGuid}");
            }

            var statusInt = (int)status;
            foreach (var d in devices)
            {
                // OldStatus is read before the assignment below overwrites it; swapping the order
                // would log the new status as the old one.
                db.DeviceAzureAdMigrationLog.Add(new DeviceAzureAdMigrationLogEntity
                {
                    DeviceId = d.ID,
                    OldStatus = d.AzureAdMigrationStatus,
                    NewStatus = (int)status,
                    Source = 1,
                    Description = description,
                    Date = DateTime.UtcNow
                });
                d.AzureAdMigrationStatus = statusInt;
                d.AzureAdMigrationStatusDescription = description;
            }

            // A single save commits the log rows and status updates for all devices together.
            await db.SaveChangesAsync();

            if (status == AzureAdMigrationStatus.Completed)
            {
                // Setup starts only after the save and is not awaited, so the caller returns at
                // once. Its exceptions are caught and written as warnings because nothing else
                // observes this task.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await SetupTargetTenantDevice(deviceGuid, orgItemId);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning($"SetAzureAdMigrationStatus: post-migration SetupTargetTenantDevice failed for {deviceGuid}: {ex.Message}");
                    }
                });
            }
        }

        /// <summary>
        /// Distinct org items that own at least one gs_device. </summary>
        /// <param name="userId">Current Portal user; <see cref="OrgItemInfo.OrgItemId"/> filtered when not admin-scope (same rules as org list).</param>
        public OrgItemInfo[] GetOrgsWithAgentDevices(int userId)
        {
            // A zero or negative userId skips the per-user access check.
            if (userId > 0)
            {
                _securityContext.CheckAccessToUserId(userId);
            }

            using var db = _dbContextFactory.Create();

            var q = from d in db.Device
                    where !d.Deleted && d.ItemID != null
                    join si in db.ServiceItems on d.ItemID equals si.ItemID
                    select new { si.ItemID, si.ItemName };

            // A null scope means no restriction; otherwise only org items inside the scope are
            // kept.
            IQueryable<int> accessibleOrgItemIds = GetFleetWideOrgItemIdsScope(db, userId);

            if (accessibleOrgItemIds != null)
            {
                q = q.Where(o => accessibleOrgItemIds.Contains(o.ItemID));
            }

            // Distinct runs in the database. Mapping and sorting happen in memory, where a null
            // name becomes empty and sorts first.
            return q.Distinct()
                    .ToList()
                    .Select(o => new OrgItemInfo
                    {
                        OrgItemId = o.ItemID,
                        Name = o.ItemName ?? ""
                    })
                    .OrderBy(o => o.Name)
                    .ToArray();
        }
    }
}
