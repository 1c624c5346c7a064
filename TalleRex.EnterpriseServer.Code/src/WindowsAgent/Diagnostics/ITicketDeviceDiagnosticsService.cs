using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    // Diagnostic collections asked for from a ticket, as TicketDeviceDiagnosticsService queues them.
    public interface ITicketDeviceDiagnosticsService
    {
        Task<TicketDeviceDiagnosticsResult> RequestAsync(int ticketId, TicketDiagnosticsLevel level, string requestedBy);
        Task<TicketDeviceDiagnosticsResult> RequestOnDeviceAsync(int ticketId, int deviceId, int orgItemId, string deviceName,
            TicketDiagnosticsLevel level, string requestedBy, string complaint);
    }
}
