namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	using global::System.Threading;
	using global::System.Threading.Tasks;

	/// <summary>
	/// Generates the admin-facing AI Security Report of the Security Compliance stage. A report that cannot be produced by an unavailable
	/// dependency (AI model, Blob storage, renderer) is omitted rather than failing the email run.
	/// </summary>
	public interface ISecurityPostureAnalysisService
	{
		/// <summary>
		/// A failure returns null rather than throwing, except for cancellation.
		/// </summary>
		Task<SecurityPostureAnalysisPdf> GenerateAsync(SecurityPostureAnalysisRequest request, CancellationToken cancellationToken = default);
	}
}
