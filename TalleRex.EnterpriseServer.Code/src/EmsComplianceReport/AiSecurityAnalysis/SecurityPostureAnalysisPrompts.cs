namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	using System;
	using global::System.Collections.Generic;
	using global::System.Globalization;
	using global::System.Linq;
	using global::System.Text;
	using TalleRex.EnterpriseServer.Base.Users;

	/// <summary>
	/// The two built-in prompts of the AI Security Report and the builder of the per-run user prompt.
	///
	/// The admin prompt stored in the policy is used as the **system** prompt. The scope block, the report date and
	/// the report files go into the **user** prompt.
	/// </summary>
	public static class SecurityPostureAnalysisPrompts
	{
		/// <summary>System prompt used when the admin leaves the policy prompt blank (customer scope).</summary>
		public static readonly string DefaultCustomerPrompt = UserSettings.SecurityCompliancePolicy_AiCustomerPostureAnalysisPrompt_DefaultValue;

		/// <summary>System prompt used when the admin leaves the policy prompt blank (global scope).</summary>
		public static readonly string DefaultGlobalPrompt = UserSettings.SecurityCompliancePolicy_AiGlobalPortfolioSummaryPrompt_DefaultValue;

		/// <summary>
		/// The fixed output contract appended to every system prompt. Keeps the page structure deterministic for
		/// `SecurityPostureReportRenderer` no matter what the admin's prompt says.
		/// </summary>
		public const string OutputContract = "OUTPUT FORMAT (mandatory):\r\n" +
			"- Reply with the report body only, in GitHub-flavored Markdown. No preamble, no closing remarks, no code fences.\r\n" +
			"- Use \"## \" for numbered section headings (for example \"## 1. Executive summary\"), \"### \" for sub-headings, and \"## Appendix A - Source data\" style headings for appendices. Do not write a report title or cover page; they are added for you.\r\n" +
			"- Use pipe tables for scores, findings, scorecards and roadmaps. Name a severity or risk column \"Severity\" or \"Risk\" and fill it with exactly one of: Critical, High, Medium, Low.\r\n" +
			"- No HTML, no images, no links to external resources.";

		/// <summary>
		/// A blank or whitespace-only configured prompt falls back to the scope's default. The
		/// output contract is always appended last, after one blank line, so an admin prompt cannot
		/// remove it.
		/// </summary>
		public static string BuildSystemPrompt(string configuredPrompt, bool isCustomerLevel, out bool usedDefault)
		{
			usedDefault = string.IsNullOrWhiteSpace(configuredPrompt);

			var body = usedDefault
				? (isCustomerLevel ? DefaultCustomerPrompt : DefaultGlobalPrompt)
				: configuredPrompt.Trim();

			return body + Environment.NewLine + Environment.NewLine + OutputContract;
		}

		public static string BuildUserPrompt(SecurityPostureAnalysisRequest request, IReadOnlyList<SpreadsheetText> files, DateTime reportDate)
		{
			var sb = new StringBuilder();

			if (request.IsCustomerLevel)
			{
				sb.AppendLine("Report type: customer-level Security Posture Analysis.");
				sb.AppendLine($"Selected customer: {request.CustomerName}");

				// With no identifiers, no "ignore every other customer" line is written and the
				// model gets only the customer name.
				if (request.CustomerIdentifiers.Count > 0)
				{
					sb.AppendLine("In the User Report and Device Report the selected customer appears as: " +
						string.Join(", ", request.CustomerIdentifiers.Select(n => "\"" + n + "\"")) + ". Ignore every other customer.");
				}
			}
			else
			{
				sb.AppendLine("Report type: global Security Portfolio Summary across all customers.");
				sb.AppendLine($"Customers in scope ({request.PortfolioCustomerNames.Count}): {string.Join(", ", request.PortfolioCustomerNames)}");
			}

			// The invariant culture keeps the month name in English whatever the server locale is,
			// for example "March 5, 2025".
			sb.AppendLine($"Report date: {reportDate.ToString("MMMM d, yyyy", CultureInfo.InvariantCulture)}");
			sb.AppendLine();
			sb.AppendLine("Source files (each sheet: a header line, then one line per row, cells separated by \" | \"):");

			// The file summary is listed before the file bodies, and the two loops use the same
			// order so the list matches the text that follows.
			foreach (var f in files)
			{
				sb.AppendLine($"- {f.FileName}: {f.KeptRows} rows");
			}

			sb.AppendLine();

			foreach (var f in files)
			{
				sb.AppendLine(f.Text);
			}

			return sb.ToString();
		}
	}
}
