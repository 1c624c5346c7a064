using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    // The tickets raised and noted for device diagnoses, as DeviceDiagnosisTicketService keeps them.
    public interface IDeviceDiagnosisTicketService
    {
        Task EnsureTicketForAnalysisAsync(DeviceDiagnosticAnalysisInfo analysis);
        Task NoteExclusionAsync(int deviceId, string exclusionDescription);
        Task<bool> NoteRequestingTicketAsync(int bundleId, DeviceDiagnosticAnalysisInfo? analysis);
    }
}
