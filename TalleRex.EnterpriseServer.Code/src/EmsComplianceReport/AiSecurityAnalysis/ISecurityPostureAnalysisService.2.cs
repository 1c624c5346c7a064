/*
 * Contract for turning a security posture analysis request into a PDF result asynchronously;
 * callers may omit cancellation, which then defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis;

public interface ISecurityPostureAnalysisService
{
    Task<SecurityPostureAnalysisPdf> GenerateAsync(SecurityPostureAnalysisRequest request,
        CancellationToken cancellationToken = default);
}
