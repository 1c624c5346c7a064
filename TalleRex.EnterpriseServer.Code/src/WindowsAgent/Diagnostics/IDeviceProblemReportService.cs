using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    // Problems reported from a device, as DeviceProblemReportService files them.
    public interface IDeviceProblemReportService
    {
        Task<DeviceProblemReportResult> ReportAsync(Guid deviceGuid, int orgItemId, string? reporterEmail, string description);
    }
}
