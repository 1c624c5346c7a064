namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	using global::System.Threading;
	using global::System.Threading.Tasks;
	using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

	/// <summary>
	/// Thin seam over the Claude Messages API for the AI Security Report, so the orchestration is unit-testable
	/// without a live endpoint.
	/// </summary>
	public interface IClaudeReportModelClient
	{
		/// <param name="userId">User whose Agent Model settings supply the credentials.</param>
		/// <param name="systemPrompt">The system prompt of the run.</param>
		/// <param name="userPrompt">The report data and scope for this run.</param>
		/// <param name="maxOutputTokens">Output ceiling for the response.</param>
		Task<DiagnosisModelAnswer> AskAsync(int userId, string systemPrompt, string userPrompt, int maxOutputTokens, CancellationToken cancellationToken);
	}
}
