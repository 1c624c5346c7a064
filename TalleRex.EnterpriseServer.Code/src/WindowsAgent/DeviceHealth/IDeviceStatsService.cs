using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    // The device telemetry rollups, as DeviceStatsService serves them to the controller and the scheduler tasks.
    public interface IDeviceStatsService
    {
        Task<int> AggregateFleetAsync(IReadOnlyCollection<int> orgItemIds, DateTime windowStartUtc, DateTime windowEndUtc,
            ITaskManager taskManager, CancellationToken cancellationToken = default);
        Task<DeviceStatsRollup> GetLatestAsync(Guid deviceGuid);
        Task<DeviceStatsYearlySummary> GetYearlyAsync(Guid deviceGuid);
        Task<int> DeleteAllForDeviceAsync(Guid deviceGuid);
    }
}
