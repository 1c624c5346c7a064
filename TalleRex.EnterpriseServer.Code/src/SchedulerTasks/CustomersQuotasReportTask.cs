/*
 * Builds the customers quotas report, orders its rows by customer username, turns them into Excel
 * bytes and hands them to SendReportAsync. That method uploads the bytes through the blob upload
 * helper, fills the letter template for the task's effective user and mails the workbook to each
 * address in the EMAIL_ADDRESSES_TO_NOTIFY parameter. Cancellation is rethrown and any other
 * failure is logged. When the REMOVE_SCHEDULE_AFTER_EXECUTION parameter parses as true, the
 * schedule is deleted in the finally block.
 */
using System;
using System.IO;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using System.Net.Mail;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class CustomersQuotasReportTask : SchedulerTask
	{
		private const string ReportName = "CustomersQuotasReport.xlsx";

		private readonly Defer<ICustomersQuotasReport> _customersQuotasReport;
		private readonly IDataProvider _dataProvider;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IReportBlobService> _reportBlobService;
		private readonly SecurityContext _securityContext;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		public CustomersQuotasReportTask(
			SecurityContext securityContext,
			Defer<ICustomersQuotasReport> customersQuotasReport,
			Defer<IUserController> userController,
			Defer<IPackageController> packageController,
			ITaskManager taskManager,
			Defer<IMailHelper> mailHelper,
			Defer<IOrganizationController> organizationController,
			IDataProvider dataProvider,
			Defer<IReportBlobService> reportBlobService)
		{
			_dataProvider = dataProvider;
			_securityContext = securityContext;
			_customersQuotasReport = customersQuotasReport;
			_userController = userController;
			_packageController = packageController;
			_taskManager = taskManager;
			_mailHelper = mailHelper;
			_organizationController = organizationController;
			_reportBlobService = reportBlobService;
		}

		public override async Task DoWorkAsync()
		{
			// Declared outside the try so the finally block can read it; if reading the parameter
			// throws, it stays false and the schedule is kept.
			var removeScheduleAfterExecution = false;
			try
			{
				_taskManager.Write("Start CustomersQuotasReportTask");

				var task = this._taskManager.TopTask;
				removeScheduleAfterExecution = EsCodeCommonUtils.ParseBool(task.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"));

				var report = _customersQuotasReport.Value.ReportGenerate();
				// Rows are sorted by the customer's username before conversion, so each row needs
				// a non-null Customer.
				var data = _customersQuotasReport.Value.GetReportExcelData(report.OrderBy(r => r.Customer.Username).ToList());

				await SendReportAsync(data);
			}
			catch (OperationCanceledException)
			{
				// Cancellation propagates to the caller, but the finally block still runs first.
				throw;
			}
			catch (Exception ex)
			{
				// Other failures are only logged, so the End line below is still written.
				_taskManager.WriteError(ex);
			}
			finally
			{
				// The schedule is deleted as the security context user, while the report and mail
				// use the task's effective user.
				if (removeScheduleAfterExecution)
					_dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
			}

			_taskManager.Write("End CustomersQuotasReportTask");
		}

		private async Task SendReportAsync(byte[] reportData)
		{
			// The HTML preference, mail template, CSS settings and blob owner all come from this
			// effective user.
			var user = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);

			var isHtml = user.HtmlMail;
			var settings = _userController.Value.GetMailTemplate(user.UserId, "CustomersQuotasReportLetter");
			var from = settings.From;
			// The template's CC value is passed in the bcc position of SendMessage.
			var bcc = settings.CC;
			var subject = settings.Subject;
			var priority = settings.Priority;
			var body = isHtml ? settings.HtmlBody : settings.TextBody;

			var statement = new CustomersQuotasReportLetter { User = user };

			var templateHashtable = statement.GetTemplateHashtable(_userController.Value, _organizationController.Value);
			// Placeholders are filled once, before the loop, so every address gets the same
			// subject and body.
			body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
			subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

			var mailTo = _taskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
			// The upload happens before the address check, so it runs even when no one is to be
			// mailed.
			await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportData, "customers-quotas", "customers-quotas");


			if (!string.IsNullOrEmpty(mailTo?.ToString()))
			{
				foreach (var address in mailTo.ToString().Split(';').Select(m => m.Trim()).ToArray())
				{
					_taskManager.WriteParameter("to", address);
					_taskManager.WriteParameter("subject", subject);

					// A new stream for each address starts at position zero and is disposed at the
					// end of that iteration.
					using var stream = new MemoryStream(reportData);

					var attachment = new Attachment[]
					{
						new(stream, ReportName,
							"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
					};

					_mailHelper.Value.SendMessage(from, address, bcc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachment, settings.AipLabelId);
				}
			}
		}
	}
}
