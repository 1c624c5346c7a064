using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    // The AI analyses of diagnostic bundles and their feedback, as DeviceDiagnosticAnalysisService serves them.
    public interface IDeviceDiagnosticAnalysisService
    {
        Task<DeviceDiagnosticAnalysisInfo> AnalyseAsync(int bundleId, int? orgItemId, int? requestedByUserId,
            string complaint, CancellationToken cancellationToken);
        Task<DeviceDiagnosticAnalysisInfo[]> GetForBundleAsync(int bundleId, int? orgItemId);
        Task<DeviceDiagnosticAnalysisInfo> GetLatestForBundleAsync(int bundleId, int? orgItemId);
        Task<DeviceDiagnosticTimelineInfo> GetLatestTimelineForBundleAsync(int bundleId, int? orgItemId);
        Task<DeviceDiagnosticAnalysisInfo> GetAsync(int analysisId, int? orgItemId);
        Task<bool> DeleteAsync(int analysisId, int? orgItemId);
        Task<DiagnosticAnalysisFeedback> SubmitFeedbackAsync(int analysisId, int? orgItemId, int? userId,
            DiagnosisFeedbackVerdict verdict, string actualCause);
        Task<DiagnosticAnalysisFeedback[]> GetFeedbackAsync(int analysisId, int? orgItemId);
    }
}
