/*
 * Contract for sending a system prompt and user prompt, on behalf of a user id, to a model with an
 * output-token cap and cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis;

public interface IClaudeReportModelClient
{
    Task<DiagnosisModelAnswer> AskAsync(int userId, string systemPrompt, string userPrompt, int maxOutputTokens,
        CancellationToken cancellationToken);
}
