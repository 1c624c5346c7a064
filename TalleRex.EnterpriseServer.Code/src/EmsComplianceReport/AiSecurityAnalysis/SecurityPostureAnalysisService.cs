namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport.AiSecurityAnalysis
{
	using System;
	using global::System.Collections.Generic;
	using global::System.IO;
	using global::System.Linq;
	using global::System.Threading;
	using global::System.Threading.Tasks;
	using TalleRex.EnterpriseServer.Code.Reports;
	using TalleRex.EnterpriseServer.Code.Tasks;
	using NodaTime;

	/// <summary>
	/// Runs the AI Security Report stage of Security Compliance: assembles the latest User and Device report from the Blob
	/// storage plus the report files this run produced, asks Claude for the structured deliverable (the admin's system
	/// prompt + a per-run user prompt) and renders the answer to a PDF.
	///
	/// Best-effort by design: apart from cancellation it does not throw — any failure is logged to the task run and
	/// null is returned, so the caller sends the report email without the PDF attachment.
	/// </summary>
	public sealed class SecurityPostureAnalysisService : ISecurityPostureAnalysisService
	{
		public const string UserReportBlobType = "hosted-solution";

		public const string UserReportBlobName = "hosted-solution-users";

		public const string DeviceReportBlobType = "devices";

		public const string DeviceReportBlobName = "devices";

		/// <summary>
		/// Soft cap on the spreadsheet text put into the prompt. Past it the largest sheets are cut before the prompt is
		/// sent.
		/// </summary>
		public const int MaxInputCharacters = 450_000;

		/// <summary>Output token ceiling of one run.</summary>
		public const int MaxOutputTokens = 32_000;

		private readonly IReportBlobService _reportBlobService;
		private readonly IClaudeReportModelClient _modelClient;
		private readonly ITaskManager _taskManager;
		private readonly IClock _clock;

		public SecurityPostureAnalysisService(IReportBlobService reportBlobService, IClaudeReportModelClient modelClient,
			ITaskManager taskManager, IClock clock)
		{
			_reportBlobService = reportBlobService;
			_modelClient = modelClient;
			_taskManager = taskManager;
			_clock = clock;
		}

		public async Task<SecurityPostureAnalysisPdf> GenerateAsync(SecurityPostureAnalysisRequest request, CancellationToken cancellationToken = default)
		{
			string label = request.IsCustomerLevel
				? $"AI Security Posture Analysis for '{request.CustomerName}'"
				: "AI Security Portfolio Summary";

			try
			{
				bool usedDefaultPrompt;
				var systemPrompt = SecurityPostureAnalysisPrompts.BuildSystemPrompt(
					request.ConfiguredPrompt, request.IsCustomerLevel, out usedDefaultPrompt);

				_taskManager.Write($"{label}: using the {(request.IsCustomerLevel ? "Customer AI Security Posture Analysis" : "Global AI Security Portfolio Summary")} prompt" +
					(usedDefaultPrompt ? " (policy prompt is blank: built-in default)." : " from the Security Compliance Policy."));

				// Both reports are always attached; they are filtered to the request's scope below.
				var userReport = await _reportBlobService.GetLatestReportAsync(request.ReportOwnerUserId, UserReportBlobType, UserReportBlobName);
				var deviceReport = await _reportBlobService.GetLatestReportAsync(request.ReportOwnerUserId, DeviceReportBlobType, DeviceReportBlobName);

				_taskManager.Write($"{label}: latest User Report in Blob: " + (userReport == null ? "NOT FOUND" :
					$"{userReport.BlobName} (generated {userReport.GeneratedUtc:yyyy-MM-dd HH:mm} UTC)") + ".");
				_taskManager.Write($"{label}: latest Device Report in Blob: " + (deviceReport == null ? "NOT FOUND" :
					$"{deviceReport.BlobName} (generated {deviceReport.GeneratedUtc:yyyy-MM-dd HH:mm} UTC)") + ".");

				// Both Blob reports are required. If either is missing the run returns null and no
				// partial PDF is built.
				if (userReport == null || deviceReport == null)
				{
					_taskManager.WriteError($"{label} not generated: the latest " +
						(userReport == null ? "User Report" : "Device Report") +
						(userReport == null && deviceReport == null ? " and Device Report were" : " was") +
						" not found in the AI Reporting blob storage (container 'reports'). " +
						"The Security Compliance report is still sent without the AI PDF.");

					return null;
				}

				if (request.ComplianceFiles.Count == 0)
				{
					_taskManager.WriteError($"{label} not generated: this run produced no Security Compliance report files. The report is still sent without the AI PDF.");

					return null;
				}

				var files = BuildPackage(request, userReport, deviceReport);

				_taskManager.Write($"{label}: AI package: " + string.Join("; ", files.Select(f =>
					$"{f.FileName} ({f.KeptRows} of {f.TotalRows} rows{(f.Truncated ? ", truncated" : string.Empty)}" +
					(f.UnfilteredSheets.Count > 0 ? ", rows left out of sheets with no organization column: " + string.Join(", ", f.UnfilteredSheets) : string.Empty) + ")")) + ".");
				// The report date is the server's local time, so the date in the file name and the
				// prompt follows the server's time zone, not UTC.
				var reportDate = _clock.GetCurrentInstant().ToDateTimeUtc().ToLocalTime();
				var userPrompt = SecurityPostureAnalysisPrompts.BuildUserPrompt(request, files, reportDate);
				var answer = await _modelClient.AskAsync(request.ReportOwnerUserId, systemPrompt, userPrompt, MaxOutputTokens, cancellationToken);

				// A model failure returns null and is logged, keeping the service's no-throw
				// contract for everything except cancellation.
				if (!answer.Succeeded)
				{
					_taskManager.WriteError($"{label}: Claude request failed ({answer.ModelName ?? "no model"}): {answer.FailureReason?.TrimEnd('.', ' ')}. The report is still sent without the AI PDF.");

					return null;
				}

				_taskManager.Write($"{label}: Claude request succeeded (model {answer.ModelName}, {answer.InputTokens} input / {answer.OutputTokens} output tokens).");

				byte[] pdfBytes;
				string fileName;

				try
				{
					pdfBytes = SecurityPostureReportRenderer.RenderPdf(request, answer.Text, reportDate);
				}
				catch (Exception renderException)
				{
					_taskManager.WriteError(renderException, "{0}: PDF generation failed. The report is still sent without the AI PDF.", label);

					return null;
				}

				fileName = BuildFileName(request, reportDate);

				_taskManager.Write($"{label}: PDF generated: {fileName} ({pdfBytes.Length:N0} bytes).");

				return new SecurityPostureAnalysisPdf(fileName, pdfBytes);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "{0} failed. The report is still sent without the AI PDF.", label);

				return null;
			}
		}

		public static string BuildFileName(SecurityPostureAnalysisRequest request, DateTime reportDate)
		{
			// The date format here uses the current culture, unlike the invariant date in the
			// prompt.
			var date = reportDate.ToString("yyyy-MM-dd");

			if (!request.IsCustomerLevel)
			{
				return $"Security Portfolio Summary - {date}.pdf";
			}

			var invalid = Path.GetInvalidFileNameChars();
			// Each character that is invalid in a file name becomes '_', for example "A/B Ltd"
			// becomes "A_B Ltd".
			var safeName = new string(request.CustomerName.Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim();

			return $"Security Posture Analysis - {safeName} - {date}.pdf";
		}

		private List<SpreadsheetText> BuildPackage(SecurityPostureAnalysisRequest request, ReportBlobFile userReport, ReportBlobFile deviceReport)
		{
			Func<string, bool> includes;

			if (request.IsCustomerLevel)
			{
				var names = request.CustomerIdentifiers;
				includes = (string value) => names.Contains(value, global::System.StringComparer.OrdinalIgnoreCase);
			}
			else
			{
				// Global: keep every customer except the excluded ones. A row is excluded when its value equals an
				// excluded name or contains it in single quotes.
				var excluded = request.ExcludedIdentifiers;

				// A value such as "x 'Contoso' y" is excluded when "Contoso" is on the excluded
				// list, as is an exact match, ignoring case.
				includes = (string value) => !excluded.Any(e =>
					string.Equals(value, e, global::System.StringComparison.OrdinalIgnoreCase) ||
					value.IndexOf("'" + e + "'", global::System.StringComparison.OrdinalIgnoreCase) >= 0);
			}

			bool filterNeeded = request.IsCustomerLevel || request.ExcludedIdentifiers.Count > 0;

			// A null filter passes every row. Compliance files are never filtered because they
			// come from this run's already scoped stage.
			var passRows = filterNeeded ? includes : null;
			var files = request.ComplianceFiles.Select(f => SpreadsheetTextConverter.Convert(f.FileName, f.Content)).ToList();

			files.Add(SpreadsheetTextConverter.Convert("UserReport - " + userReport.FileName, userReport.Content, passRows));
			files.Add(SpreadsheetTextConverter.Convert("DeviceReport - " + deviceReport.FileName, deviceReport.Content, passRows));

			return FitToBudget(files, MaxInputCharacters);
		}

		/// <summary>
		/// Shrinks the sheets so the whole package stays under <paramref name="budget"/>: each sheet is capped with an
		/// even share of what is left, smallest first, so a few large sheets cannot crowd out every small one.
		/// </summary>
		public static List<SpreadsheetText> FitToBudget(List<SpreadsheetText> files, int budget)
		{
			// When the package already fits, the same list is returned and no sheet is truncated.
			if (files.Sum(f => f.Text.Length) <= budget)
			{
				return files;
			}

			var limits = new Dictionary<SpreadsheetText, int>();
			var ordered = files.OrderBy(f => f.Text.Length).ToList();
			int remaining = budget;

			while (ordered.Count > 0)
			{
				// Integer division; for example a budget of 100 and sheet sizes 10, 50 and 80 give
				// the 10 in full, then a share of 45 each for the other two.
				int share = remaining / ordered.Count;
				var smallest = ordered[0];

				// Once the smallest remaining sheet is over its even share, every remaining sheet
				// gets that same share and the loop stops.
				if (smallest.Text.Length > share)
				{
					foreach (var f in ordered)
					{
						limits[f] = share;
					}

					break;
				}

				limits[smallest] = smallest.Text.Length;
				remaining -= smallest.Text.Length;
				ordered.RemoveAt(0);
			}

			// Every file has a limit here, because the loop either records each sheet's length or
			// gives all the rest the final share.
			return files.Select(f => f.Truncate(limits[f])).ToList();
		}
	}
}
