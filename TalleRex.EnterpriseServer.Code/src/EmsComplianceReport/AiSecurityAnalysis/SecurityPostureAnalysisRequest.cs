namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	using global::System.Collections.Generic;

	/// <summary>
	/// Scope + data of one AI analysis run, gathered by the calling logic.
	/// </summary>
	public sealed class SecurityPostureAnalysisRequest
	{
		/// <summary>True for the customer-level report (one selected customer); false for the global portfolio summary.</summary>
		public bool IsCustomerLevel { get; set; }

		/// <summary>
		/// User whose settings supply the AI model and whose Blob reports are read.
		/// </summary>
		public int ReportOwnerUserId { get; set; }

		/// <summary>
		/// The prompt the admin configured in the policy, used as the **system** prompt. Blank means use the built-in
		/// default for the scope.
		/// </summary>
		public string ConfiguredPrompt { get; set; }

		/// <summary>Name the AI is told the user picked. Only meaningful when <see cref="IsCustomerLevel"/> is true.</summary>
		public string CustomerName { get; set; } = string.Empty;

		/// <summary>
		/// Every value the selected customer can appear under in the Blob User and Device reports.
		/// </summary>
		public IReadOnlyCollection<string> CustomerIdentifiers { get; set; } = global::System.Array.Empty<string>();

		/// <summary>
		/// Customers left out of the email report — kept out of the AI data too.
		/// </summary>
		public IReadOnlyCollection<string> ExcludedIdentifiers { get; set; } = global::System.Array.Empty<string>();

		/// <summary>Customers included in the email report, for the global portfolio summary.</summary>
		public IReadOnlyList<string> PortfolioCustomerNames { get; set; } = global::System.Array.Empty<string>();

		/// <summary>
		/// The attachment(s) the Security Compliance report stage produced this run.
		/// </summary>
		public IReadOnlyList<ReportFileContent> ComplianceFiles { get; set; } = global::System.Array.Empty<ReportFileContent>();
	}

	/// <summary>One file the AI analysis consumes, with its bytes loaded.</summary>
	public sealed class ReportFileContent
	{
		/// <summary>
		/// The bytes are held as given, and no copy is made here.
		/// </summary>
		public ReportFileContent(string fileName, byte[] content)
		{
			FileName = fileName;
			Content = content;
		}

		public string FileName { get; }
		public byte[] Content { get; }
	}
}
