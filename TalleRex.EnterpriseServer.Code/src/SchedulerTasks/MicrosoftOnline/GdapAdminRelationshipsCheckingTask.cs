/*
 * Checks the GDAP admin relationships for the top task's effective user through the online
 * services controller, then turns the returned info messages into an Excel report that is uploaded
 * and mailed. DoWorkAsync reads the schedule parameters into fields and runs the check. Its
 * finally clause then builds and sends the report whether the check succeeded, failed or was
 * cancelled. The pipe-separated info messages feed the sheet columns, the letter's check items and
 * an action count summary. SendGdapNotification reads the shared _result and _notifyEmail fields,
 * so it depends on DoWorkAsync having filled them first.
 */
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline;

/// <summary>
/// Provides verification of Microsoft Graph Delegated Admin Relationships (GDAP)
/// and sends a report of the results.
/// </summary>
public class GdapAdminRelationshipsCheckingTask : SchedulerTask
{
	public GdapAdminRelationshipsCheckingTask(TalleRex.Base.Defer.Defer<IPackageController> packageController,
		TalleRex.Base.Defer.Defer<IOrganizationController> organizationController,
		IMicrosoftOnlineServicesController microsoftOnlineServicesController,
		ITaskManager taskManager,
		TalleRex.Base.Defer.Defer<IUserController> userController,
		TalleRex.Base.Defer.Defer<IMailHelper> mailHelper,
		IMicrosoftOnlineServiceUtils microsoftOnlineServiceUtils,
		TalleRex.Base.Defer.Defer<IReportBlobService> reportBlobService)
	{
		_packageController = packageController;
		_organizationController = organizationController;
		_microsoftOnlineServicesController = microsoftOnlineServicesController;
		_taskManager = taskManager;
		_userController = userController;
		_mailHelper = mailHelper;
		_microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
		_reportBlobService = reportBlobService;
	}

	private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
	private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineServiceUtils;
	private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
	private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
	private readonly ITaskManager _taskManager;
	private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;
	private readonly TalleRex.Base.Defer.Defer<IMailHelper> _mailHelper;

	/// <summary>
	/// Run state filled by DoWorkAsync and read later by the report step and SendGdapNotification.
	/// </summary>
	string _notifyEmail;
	int _daysBeforeExpiration;
	int _userId;
	/// <summary>
	/// Starts as a successful result so the report can still be built if an exception occurs before
	/// the check returns; the catch then records the error on it.
	/// </summary>
	ResultObject _result = new BoolResult { IsSuccess = true };
	private readonly TalleRex.Base.Defer.Defer<Code.Reports.IReportBlobService> _reportBlobService;

	/// <summary>
	/// Executes the scheduled task that checks all GDAP (Granular Delegated Admin Privileges) admin relationships
	/// and sends a notification letter with the detailed results.
	/// </summary>
	/// <remarks>
	/// <para>Parameters:</para>
	/// <para>NOTIFY_EMAIL — override email for sending the notification letter.</para>
	/// <para>DAYS_BEFORE_EXPIRATION_NOTIFY — number of days before expiration (default: 80).</para>
	/// <para>TEST_MODE — test mode flag passed to the relationships check.</para>
	/// <para>CREATE_CW_TICKET — ticket creation flag passed to the relationships check.</para>
	/// <para>NOT_ESCALATE_AFTER_HOURS — after-hours escalation flag passed to the relationships check.</para>
	/// </remarks>
	public override async Task DoWorkAsync()
	{
		try
		{
			_taskManager.Write("Start GdapAdminRelationshipsCheckingTask");

			//Getting parameters
			var taskInfo = _taskManager.TopTask;
			// An empty NOTIFY_EMAIL means the letter later goes to the user's own email address.
			_notifyEmail = ScheduleTaskParametersHelper.GetStringParameter(taskInfo, "NOTIFY_EMAIL", _taskManager, "");
			_daysBeforeExpiration = ScheduleTaskParametersHelper.GetIntParameter(taskInfo, "DAYS_BEFORE_EXPIRATION_NOTIFY", _taskManager, 80);
			var testMode = ScheduleTaskParametersHelper.GetBoolParameter(taskInfo, "TEST_MODE", _taskManager, false);
			var doNotCreateCWTicket = ScheduleTaskParametersHelper.GetBoolParameter(taskInfo, "CREATE_CW_TICKET", _taskManager, false);
			var notEscalateAfterHours = ScheduleTaskParametersHelper.GetBoolParameter(taskInfo, "NOT_ESCALATE_AFTER_HOURS", _taskManager, false);
			_taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", notEscalateAfterHours);

			//Execution of main work
			_userId = _taskManager.TopTask.EffectiveUserId;
			// The check runs for the top task's effective user, and the letter later loads that
			// same user's details.
			_result = _microsoftOnlineServicesController.CheckDelegatedAdminRelationships(
				_userId, _daysBeforeExpiration, testMode, doNotCreateCWTicket, _notifyEmail, notEscalateAfterHours);
		}
		catch (OperationCanceledException)
		{
			// Cancellation is rethrown, but the finally clause still builds, uploads and mails the
			// report from whatever _result holds.
			throw;
		}
		catch (Exception e)
		{
			// Other failures are logged and recorded on _result so the letter can report them.
			_taskManager.WriteError(e);
			_result.AddError("", e);
		}
		finally
		{
			_taskManager.Write("End GdapAdminRelationshipsCheckingTask");
			//preparing report
			var isFail = !_result.IsSuccess;
			// A single sheet named "Report" holds one row per info message.
			var excelGenerator = new ExcelReportGenerator(
			[
				new ExcelSheetReportData
				{
					Name = "Report",
					Columns = GenerateExcelReportData(_result.InfoMessages.ToArray())
				}
			]);

			// The stream is disposed after this block, so the upload and the synchronous send must
			// both complete inside it.
			using (var attachedFileData = excelGenerator.Generate())
			{
				await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, _userId, attachedFileData, "gdap-admin-relationships", "gdap-admin-relationships");

				var attachments = PrepareAttachments(attachedFileData);
				SendGdapNotification(isFail, attachments);
			}
		}
	}

	private void SendGdapNotification(bool isFail, Attachment[] attachments)
	{
		//preparing email
		var userInfo = _userController.Value.GetUserInternally(_taskManager.TopTask.EffectiveUserId);
		var isHtml = userInfo.HtmlMail;

		var mailTemplate = _userController.Value.GetMailTemplate(_userId, "AzureGdapAdminRelationshipsChecking");

		var from = mailTemplate.From;
		var bcc = mailTemplate.CC;
		var subject = mailTemplate.Subject;
		var priority = mailTemplate.Priority;

		// The user's HtmlMail setting picks both the template body and the isHtml flag given to
		// the mailer.
		var body = isHtml
			? mailTemplate.HtmlBody
			: mailTemplate.TextBody;

		// ErrorMessage joins every error code with a trailing newline; for example, codes "A" and
		// "B" give "A\nB\n". Each info message becomes a check item, and the action summary counts
		// field 3 of the messages.
		var notifyModel = new GdapAdminRelationshipsCheckingLetter
		{
			Result = isFail ? "Fail" : "Success",
			IsFail = isFail,
			ErrorMessage = _result.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "\n"),
			CheckItems = _result.InfoMessages.Select(GdapCheckItem.Parse).ToList(),
			ActionsQuantity = BuildActionsSummary(_result.InfoMessages, 3),
		};
		// A non-empty override address replaces the user's own email as the single recipient.
		var to = string.IsNullOrEmpty(_notifyEmail) ? userInfo.Email : _notifyEmail;

		//filling mail template with data
		var templateHashtable = notifyModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

		body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
		subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

		_taskManager.WriteParameter("to", to);
		_taskManager.WriteParameter("subject", subject);

		var css = _userController.Value.GetUserGlobalMailCSSSettings(userInfo.UserId);

		//sending mail
		_mailHelper.Value.SendMessage(
			from,
			to,
			bcc,
			subject,
			body,
			css,
			priority,
			isHtml,
			attachments,
            mailTemplate.AipLabelId);
	}

	/// <summary>
	/// Counts info messages by the trimmed field at index actionNameColumn of the '|' split, and
	/// messages with too few fields count under an empty name. For example, with index 3,
	/// "x|OrgA|R1|Expired" and "y|OrgB|R2| Expired " give one entry, Expired, with count 2.
	/// </summary>
	private static List<GdapActionSummary> BuildActionsSummary(List<string> infoMessages, int actionNameColumn)
	{
		var counts = new Dictionary<string, int>();
		foreach (var message in infoMessages)
		{
			var splits = message.Split('|');
			var name = splits.Length > actionNameColumn ? splits[actionNameColumn].Trim() : "";
			if (counts.ContainsKey(name))
				counts[name]++;
			else
				counts.Add(name, 1);
		}

		return counts.Select(a => new GdapActionSummary { Name = a.Key, Count = a.Value }).ToList();
	}

	/// <summary>
	/// Wraps the workbook stream as the single attachment with the Open XML spreadsheet content
	/// type; the caller's using block disposes the stream.
	/// </summary>
	private static Attachment[] PrepareAttachments(Stream stream)
	{
		return [new(stream, "GDAPAdminRelationshipsChecks.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")];
	}

	/// <summary>
	/// Maps each message to one row. Fields 1 to 3 give organization, admin relationship and
	/// comment, so every message needs at least four '|' fields. Fields 4 and 5 are optional and
	/// become empty cells when absent, and field 0 is not shown in the sheet.
	/// </summary>
	private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(string[] messages)
	{
		var customerColumn = new ExcelSheetColumn
		{
			Name = "Organization",
			Width = 20,
			Values = new List<string>()
		};

		var adminRelationshipColumn = new ExcelSheetColumn
		{
			Name = "Admin Relationship",
			Width = 100,
			Values = new List<string>()
		};

		var commentColumn = new ExcelSheetColumn
		{
			Name = "Comment",
			Width = 30,
			Values = new List<string>()
		};

		var dateColumn = new ExcelSheetColumn
		{
			Name = "Date",
			Width = 15,
			Values = new List<string>()
		};

		var cwColumn = new ExcelSheetColumn
		{
			Name = "CW Ticket number",
			Width = 20,
			Values = new List<string>()
		};

		foreach (var message in messages)
		{
			var splits = message.Split('|');

			customerColumn.Values.Add(splits[1].Trim());
			adminRelationshipColumn.Values.Add(splits[2].Trim());
			commentColumn.Values.Add(splits[3].Trim());
			// Date and ticket values carry the ExcelReportGenerator.RightAlign prefix. A message
			// such as "a|Org|Rel|Note" has no fields 4 or 5, so it gives empty date and ticket
			// cells with no prefix.
			dateColumn.Values.Add(splits.Length > 4 ? ExcelReportGenerator.RightAlign + splits[4].Trim() : string.Empty);
			cwColumn.Values.Add(splits.Length > 5 ? ExcelReportGenerator.RightAlign + splits[5].Trim() : string.Empty);
		}

		return
		[
			customerColumn,
			adminRelationshipColumn,
			commentColumn,
			dateColumn,
			cwColumn
		];
	}
}
