using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    // Links that reach a diagnostic bundle without an account, as DiagnosticBundlePublicLinkService issues and redeems them.
    public interface IDiagnosticBundlePublicLinkService
    {
        DiagnosticBundleAssistantLink CreateAssistantLink(DeviceDiagnosticBundleInfo bundle, int orgItemId, int userId, string issuedTo);
        Task<DiagnosticBundleRedemption> RedeemAsync(string linkCode, string ipAddress);
    }
}
