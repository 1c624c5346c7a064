using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>Reads the crash dumps of a diagnostic bundle before the diagnosis is asked for (MinidumpTriage).</summary>
    public interface IMinidumpTriage
    {
        Task<MinidumpTriageOutcome> TriageAsync(int bundleId, int? orgItemId, CancellationToken cancellationToken);
    }
}
