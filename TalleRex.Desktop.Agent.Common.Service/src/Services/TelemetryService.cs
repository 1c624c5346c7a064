using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using DeviceSettings = TalleRex.Desktop.Agent.Common.Service.Setting.DeviceSettings;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Takes a telemetry sample (drives, location) on each IoT heartbeat while TelemetryEnabled is
    /// set, and sends the samples to Azure IoT in batches of TelemetryBatchSize (1 when unset).
    /// FlushForShutdown sends what is still held.
    /// </summary>
    public class TelemetryService : Singleton<TelemetryService>
    {
        private readonly List<TelemetryInfo> _pending = new List<TelemetryInfo>();
        private readonly object _lock = new object();

        private TelemetryService()
        {
        }

        public void SendTelemetry()
        {
            if (!DeviceSettingsHelper.Get<bool>(DeviceSettings.Inst, DeviceSettingKeys.TelemetryEnabled))
                return;

            int batchSize = Math.Max(1, DeviceSettingsHelper.Get<int>(DeviceSettings.Inst, DeviceSettingKeys.TelemetryBatchSize));
            lock (_lock)
            {
                _pending.Add(Telemetry.TelemetrySample.Take());
                if (_pending.Count >= batchSize)
                    Flush();
            }
        }

        public void FlushForShutdown()
        {
            lock (_lock)
            {
                if (_pending.Count > 0)
                    Flush();
            }
        }

        private void Flush()
        {
            if (AzureIoTService.Inst.SendTelemetryBatch(_pending.ToArray()))
                _pending.Clear();
            else
                Log.Warn($"Telemetry batch of {_pending.Count} not sent; kept for the next heartbeat.");
        }
    }
}

namespace TalleRex.Desktop.Agent.Common.Service.Services.Telemetry
{
    /// <summary>
    /// One telemetry sample of this device: its fixed drives and its location.
    /// </summary>
    public static class TelemetrySample
    {
        public static TelemetryInfo Take()
        {
            return new TelemetryInfo
            {
                Date = DateTime.UtcNow,
                Drive = DriveInfo.GetDrives().Where(d => d.IsReady && d.DriveType == DriveType.Fixed)
                    .Select(d => new TelemetryInfo.DriveInfo
                    {
                        Name = d.Name,
                        TotalMb = d.TotalSize / (1024m * 1024m),
                        InUseMb = (d.TotalSize - d.TotalFreeSpace) / (1024m * 1024m)
                    }).ToArray(),
                Location = GeolocationService.Inst.Location
            };
        }
    }
}
