/*
 * Runs every connector health check and the SSO checks through the health service and merges both
 * into one failure list. When that list is empty, the run logs a message and stops. Otherwise, if
 * CREATE_CW_TICKET is set, it asks the ConnectWise controller for one ticket per organization. It
 * then builds a one-sheet Excel report from the same list, uploads it for the package owner, and
 * emails it as an attachment using the owner's mail template. A ticket error for one organization
 * is logged without stopping the rest.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Connectors;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	/// <summary>
	/// Scheduled task that proactively monitors all package connector connections (RMM, EDR,
	/// SIEM, SSO, ...) for authentication failures and general connection/integration issues by
	/// running each connector's lightweight health check on a schedule, without waiting for
	/// a sync to notice. When failures are found, they are reported in a single email to the
	/// package owner (or an override recipient from the task's parameters), so MSPs can fix
	/// broken connections before syncs fail.
	/// When the "CREATE_CW_TICKET" parameter is true, the task also creates (or reuses) one
	/// ConnectWise ticket per organization with failing connections, via
	/// <see cref="IConnectWiseController"/>'s connector-auth-failure ticket logic.
	/// </summary>
	public class ConnectorAuthHealthMonitorTask : SchedulerTask
	{
		private readonly Defer<IConnectorAuthHealthService> _authHealthService;
		private readonly Defer<IConnectWiseController> _connectWiseController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<IReportBlobService> _reportBlobService;
		private readonly ITaskManager _taskManager;

		public ConnectorAuthHealthMonitorTask(
			Defer<IConnectorAuthHealthService> authHealthService,
			Defer<IConnectWiseController> connectWiseController,
			Defer<IPackageController> packageController,
			Defer<IUserController> userController,
			Defer<IMailHelper> mailHelper,
			Defer<IReportBlobService> reportBlobService,
			ITaskManager taskManager)
		{
			_authHealthService = authHealthService;
			_connectWiseController = connectWiseController;
			_packageController = packageController;
			_userController = userController;
			_mailHelper = mailHelper;
			_reportBlobService = reportBlobService;
			_taskManager = taskManager;
		}

		public override async Task DoWorkAsync()
		{
			_taskManager.Write("Start ConnectorAuthHealthMonitorTask");

			try
			{
				var topTask = _taskManager.TopTask;
				// When NOTIFY_EMAIL is missing or empty, the email goes to the package owner's
				// address instead.
				var notifyEmail = ScheduleTaskParametersHelper.GetStringParameter(topTask, "NOTIFY_EMAIL", _taskManager);
				var createCwTicket = ScheduleTaskParametersHelper.GetBoolParameter(topTask, "CREATE_CW_TICKET", _taskManager);

				var failures = await _authHealthService.Value.CheckAllAsync();
				// SSO health isn't "connection auth" per se, but it surfaces the same kind of broken-tenant issue in
				// the same report.
				var ssoIssues = _authHealthService.Value.CheckSsoIssues();
				// ssoIssues is kept as its own list so its count can be subtracted below; for
				// example, 5 merged entries with 2 SSO issues are logged as 3 authentication
				// failures and 2 SSO issues.
				failures = failures.Concat(ssoIssues).ToList();

				_taskManager.Write($"Connector health check complete: {failures.Count - ssoIssues.Count} authentication failure(s), {ssoIssues.Count} SSO issue(s).");

				// Returning here skips tickets, the report and the email; the finally block still
				// logs the End line.
				if (failures.Count == 0)
				{
					_taskManager.Write("All connector connections are authenticating successfully and SSO is healthy; nothing to report.");
					return;
				}

				if (createCwTicket)
				{
					// Groups by OrgItemId; for example, failures for organizations 10, 10 and 12
					// give two calls, one with two entries and one with a single entry.
					foreach (var orgFailures in failures.GroupBy(f => f.OrgItemId))
					{
						try
						{
							await _connectWiseController.Value.EnsureConnectorAuthFailureTicketAsync(orgFailures.Key, orgFailures);
						}
						catch (Exception ex)
						{
							// The error is logged and the loop moves on, so the remaining
							// organizations still get tickets and the email is still sent.
							_taskManager.WriteError(ex, $"Failed to create/verify ConnectWise ticket for organization {orgFailures.Key}.");
						}
					}
				}

				var user = _packageController.Value.GetPackageOwner(topTask.PackageId);

				var reportGenerator = new ExcelReportGenerator(new List<ExcelSheetReportData>
				{
					new ExcelSheetReportData
					{
						Name = "Report",
						Columns = GenerateExcelReportData(failures)
					}
				});

				// The stream is disposed only when the try block ends, after SendMessage, because
				// the attachment reads from this same stream.
				using var attachedFileData = reportGenerator.Generate();
				await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, attachedFileData, "connector-auth-health-monitor", "connector-auth-health-monitor");
				var htmlMail = user.HtmlMail;
				var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "ConnectorAuthHealthMonitorLetter");
				var from = mailTemplate.From;
				var cc = mailTemplate.CC;
				var subject = mailTemplate.Subject;
				var priorityValue = mailTemplate.Priority;
				var mail = htmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;
				// For example, with NOTIFY_EMAIL empty the owner's Email is used; with it set,
				// only that address receives the mail.
				var to = string.IsNullOrEmpty(notifyEmail) ? user.Email : notifyEmail;

				// Each failure becomes a line such as "- [Category] Org | Connector (Connection):
				// message"; these lines are written only to the task log, not into the mail body.
				var failureLines = string.Join(Environment.NewLine, failures.Select(f => $"- [{f.Category}] {f.OrganizationName} | {f.ConnectorDisplayName} ({f.ConnectionDisplayName}): {f.ErrorMessage}"));

				_taskManager.Write($"Email recipient: {to}");
				_taskManager.Write($"Email subject: {subject}");
				_taskManager.Write($"Email content (failing connections):{Environment.NewLine}{failureLines}");

				var attachments = PrepareAttachments(attachedFileData);
				_mailHelper.Value.SendMessage(from, to, cc, subject, mail, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priorityValue, htmlMail, attachments, mailTemplate.AipLabelId);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			finally
			{
				_taskManager.Write("End ConnectorAuthHealthMonitorTask");
			}
		}

		/// <summary>
		/// The attachment wraps the given stream rather than a copy, so the caller must keep the
		/// stream open until the message is sent.
		/// </summary>
		private static Attachment[] PrepareAttachments(MemoryStream stream)
		{
			var attachment = new Attachment(stream, "ConnectorAuthHealthMonitor.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

			return [attachment];
		}

		/// <summary>
		/// Builds five parallel columns where row i of each column comes from failure i; a new
		/// column needs both a definition here and an Add call in the loop to keep the rows
		/// aligned.
		/// </summary>
		private static IEnumerable<ExcelSheetColumn> GenerateExcelReportData(IReadOnlyList<ConnectorAuthFailure> failures)
		{
			var columnCategory = new ExcelSheetColumn { Name = "Category", Width = 15, Values = new List<string>() };
			var columnOrganization = new ExcelSheetColumn { Name = "Organization", Width = 30, Values = new List<string>() };
			var columnConnector = new ExcelSheetColumn { Name = "Connector", Width = 20, Values = new List<string>() };
			var columnConnection = new ExcelSheetColumn { Name = "Connection", Width = 30, Values = new List<string>() };
			var columnErrorMessage = new ExcelSheetColumn { Name = "Error", Width = 80, Values = new List<string>() };

			foreach (var failure in failures)
			{
				columnCategory.Values.Add(failure.Category);
				columnOrganization.Values.Add(failure.OrganizationName);
				columnConnector.Values.Add(failure.ConnectorDisplayName);
				columnConnection.Values.Add(failure.ConnectionDisplayName);
				columnErrorMessage.Values.Add(failure.ErrorMessage);
			}

			return new List<ExcelSheetColumn>
			{
				columnCategory,
				columnOrganization,
				columnConnector,
				columnConnection,
				columnErrorMessage
			};
		}
	}
}
