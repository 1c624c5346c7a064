using System;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>Reads a device's DEX events and telemetry of the days before an incident (DiagnosisDexContextReader).</summary>
    public interface IDiagnosisDexContextReader
    {
        DiagnosisDexContext Read(int deviceId, DateTime windowEndUtc);
    }
}
