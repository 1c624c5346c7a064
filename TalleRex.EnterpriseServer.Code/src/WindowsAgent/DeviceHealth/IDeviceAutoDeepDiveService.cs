using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    // Automatic deep-dive collections on a worsening experience band, as DeviceAutoDeepDiveService decides them.
    public interface IDeviceAutoDeepDiveService
    {
        void OnBandRecorded(int deviceId, DexBand? previousBand, DexScoreResult score);
        DeviceAutoDeepDivePolicy GetEffectivePolicy(int deviceId);
        bool IsServiceLevelCovered(int? orgItemId);
        void ReportCappedRun(DateTime runStartedUtc);
    }
}
