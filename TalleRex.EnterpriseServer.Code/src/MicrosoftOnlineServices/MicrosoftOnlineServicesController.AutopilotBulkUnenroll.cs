/*
 * Unenrolls an organization item's non-deleted devices that have a Windows Autopilot id, by
 * joining device rows to device info rows on the same id. The service client and its settings are
 * fetched once, then each device is unenrolled in turn through the shared context.
 */
#nullable disable
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.HostedSolution;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        public async Task DeviceAutopilotBulkUnenroll(int orgItemId)
        {
            await using var _context = _dbContextFactory.Create();

            // The inner join drops devices with no info row or a null Autopilot id. ToArray runs
            // the query before the loop, so the context is free for the unenroll calls.
            var devices = _context.Device.AsNoTracking()
                .Where(d => d.ItemID == orgItemId && !d.Deleted)
                .Join(
                    _context.DeviceInfo.AsNoTracking().Where(i => i.WindowsAutopilotId != null),
                    d => d.ID,
                    di => di.Id,
                    (d, di) => new { DeviceId = d.ID, di.AzureAdId }
                ).ToArray();

            // The organization settings come back through the out parameter and are reused for
            // every device.
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organizationSettings, orgItemId);

            foreach (var device in devices) 
            {
                try
                {
                    await UnenrollDeviceFromWindowsAutopilot(device.DeviceId, device.AzureAdId, organizationSettings, mos, _context);
                }
                catch (Exception ex)
                {
                    // A failing device is logged and skipped, so the rest still run and the method
                    // completes without throwing even if every device fails.
                    _taskManager.WriteError(ex);
                }
            }
        }
    }
}
