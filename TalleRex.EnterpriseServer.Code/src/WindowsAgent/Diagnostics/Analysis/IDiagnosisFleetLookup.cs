using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    // How often other devices reported the same finding signatures, as DiagnosisFleetLookup counts them.
    public interface IDiagnosisFleetLookup
    {
        Task<IReadOnlyList<DiagnosisFleetSignatureStats>> GetAsync(IReadOnlyCollection<string> signatures, int deviceId,
            int? orgItemId, DateTime nowUtc, CancellationToken cancellationToken);
    }
}
