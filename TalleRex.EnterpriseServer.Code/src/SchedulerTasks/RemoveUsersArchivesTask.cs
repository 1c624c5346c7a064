/*
 * Runs archive maintenance for an organization as a scheduled task, then emails a report of what
 * was done. DoWorkAsync parses the task parameters into ArchiveMaintenanceOptions, logs them, and
 * calls ArchiveMaintenance on the organization controller. It then reads the task's log records
 * and passes them to SendNotifyMessageAsync. That method builds a letter model from the logs,
 * generates a one-sheet Excel report, uploads it through the report blob service, attaches it and
 * sends the templated mail. Errors in the maintenance step and in the notification step are caught
 * and logged separately, so a maintenance failure still produces a notification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class RemoveUsersArchivesTask : SchedulerTask
	{
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<ITaskController> _taskController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IReportBlobService> _reportBlobService;

		public RemoveUsersArchivesTask(Defer<IOrganizationController> organizationController,
			Defer<ITaskController> taskController,
			Defer<IUserController> userController,
			Defer<IPackageController> packageController,
			ITaskManager taskManager,
			Defer<IMailHelper> mailHelper,
			Defer<IReportBlobService> reportBlobService)
		{
			_organizationController = organizationController;
			_taskController = taskController;
			_userController = userController;
			_packageController = packageController;
			_taskManager = taskManager;
			_mailHelper = mailHelper;
			_reportBlobService = reportBlobService;
		}

		public override async Task DoWorkAsync()
		{
			var mailTo = string.Empty;
			// Defaults to true, so if parameter parsing fails before TEST_MODE is read, the
			// notification is labelled as test mode.
			var isTestMode = true;

			try
			{
				_taskManager.Write("Start ArchiveMaintenanceTask");

				var topTask = _taskManager.TopTask;

				// Each ?? default only applies when ToString returns null. Unparseable text
				// throws, and the general catch below logs it, so ArchiveMaintenance is skipped.
				var removeEmptyArchives = bool.Parse(topTask.GetParamValue("REMOVE_EMPTY_ARCHIVES").ToString() ?? "false");
				var removeArchivesOlderThan = bool.Parse(topTask.GetParamValue("REMOVE_ARCHIVES_OLDER_THAN").ToString() ?? "false");
				var importArchivesFromBlob = bool.Parse(topTask.GetParamValue("IMPORT_ARCHIVER_FROM_BLOB").ToString() ?? "false");
				var importArchivesFromStore = bool.Parse(topTask.GetParamValue("IMPORT_ARCHIVER_FROM_STORE").ToString() ?? "false");
				var removeProcessingArchives = bool.Parse(topTask.GetParamValue("REMOVE_PROCESSING_ARCHIVES").ToString() ?? "false");
				// The 30-day default applies only when the parameter's ToString is null. It is
				// passed through unchanged, and zero or negative values are not checked here.
				var removeProcessingArchivesOlderThanDays = int.Parse(topTask.GetParamValue("REMOVE_PROCESSING_ARCHIVES_OLDER_THAN_DAYS").ToString() ?? "30");
				isTestMode = bool.Parse(topTask.GetParamValue("TEST_MODE").ToString() ?? "true");
				// Read before the options are built, so a bad value in ORGANIZATION_ID below still
				// leaves mailTo set for the notification.
				mailTo = _taskManager.TopTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();
				var organizationId = int.Parse(topTask.GetParamValue("ORGANIZATION_ID").ToString() ?? "0");

				var archiveMaintenanceOptions = new ArchiveMaintenanceOptions
				{
					RemoveEmptyArchives = removeEmptyArchives,
					RemoveArchivesOlderThan = removeArchivesOlderThan,
					ImportArchivesFromBlob = importArchivesFromBlob,
					ImportArchivesFromStorage = importArchivesFromStore,
					RemoveProcessingArchives = removeProcessingArchives,
					RemoveProcessingArchivesOlderThanDays = removeProcessingArchivesOlderThanDays
				};

				// Records the effective settings in the task log. Those log records later feed the
				// letter model and report.
				_taskManager.WriteParameter("removeEmptyArchives", removeEmptyArchives);
				_taskManager.WriteParameter("removeArchivesOlderThen", removeArchivesOlderThan);
				_taskManager.WriteParameter("importArchivesFromBlob", importArchivesFromBlob);
				_taskManager.WriteParameter("importArchivesFromStore", importArchivesFromStore);
				_taskManager.WriteParameter("removeProcessingArchives", removeProcessingArchives);
				_taskManager.WriteParameter("removeProcessingOlderThanDays", removeProcessingArchivesOlderThanDays);
				_taskManager.WriteParameter("isTestMode", isTestMode);
				_taskManager.WriteParameter("orgItemId", organizationId);

				// isTestMode and organizationId are passed alongside the options rather than
				// inside them.
				_organizationController.Value.ArchiveMaintenance(archiveMaintenanceOptions, isTestMode, organizationId);
			}
			catch (OperationCanceledException)
			{
				// Cancellation during maintenance propagates, and no notification is sent.
				throw;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}

			// Reached both after success and after a logged exception, so the notification step
			// always runs unless the task was cancelled.
			_taskManager.Write("End ArchiveMaintenanceTask");

			var currentTask = _taskManager.TopTask;
			// Success or failure comes from the task manager's error state rather than from the
			// catch above. Errors logged by the controller itself therefore also count.
			var hasErrors = _taskManager.HasErrors(currentTask);

			// A separate try means a failure while building or sending the mail is only logged.
			// This catch has no cancellation clause, so a cancellation raised here is logged too.
			try
			{
				_taskManager.Write("Sending Notification Message");

				if (currentTask != null)
				{
					// Only log records from the current task's start date onward are read. Those
					// records are what the letter model is built from.
					var logRecords = _taskController.Value.GetLogs(currentTask, currentTask.StartDate);

					await SendNotifyMessageAsync(logRecords, hasErrors, mailTo, isTestMode);
				}
			}
			catch (Exception ex) 
			{
				_taskManager.WriteError(ex);
			}
		}

		private async Task SendNotifyMessageAsync(List<Base.Tasks.BackgroundTaskLogRecord> logRecords, bool isFail, string mailTo, bool isTestMode)
		{
			var templateModel = RemoveUsersArchivesLetterExtension.GetModel(
				_taskManager.TopTask.EffectiveUserId,
				logRecords,
				result: isFail ? "Fail" : "Success",
				_userController);

			templateModel.IsTestMode = isTestMode;
			
			// An empty or null EMAIL_ADDRESS_TO_NOTIFY falls back to the model user's own address.
			mailTo = mailTo.IsNullOrEmpty() ? templateModel.User.Email : mailTo;

			var mailTemplate = _userController.Value.GetMailTemplate(templateModel.User.UserId, "RemoveUsersArchivesLetter");

			var from = mailTemplate.From;
			// The template's CC value is passed as the third argument to SendMessage.
			var bcc = mailTemplate.CC;
			// The suffix is added before template evaluation, so it appears in the final subject
			// whatever the placeholders expand to.
			var subject = mailTemplate.Subject + (isTestMode ? " (TEST MODE)" : "");
			var priority = mailTemplate.Priority;
			var isHtml = templateModel.User.HtmlMail;

			var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

			// Builds one sheet named Report, whose columns come from GenerateExcelReportData.
			var expiredArchivesReport = new ExcelReportGenerator(
			[
				new ExcelSheetReportData
				{
					Name = "Report",
					Columns = GenerateExcelReportData(templateModel)
				}
			]);

			// The generated stream is disposed when this method returns, after SendMessage has
			// been called with it as the attachment.
			using var attachedFileData = expiredArchivesReport.Generate();
			await ReportBlobUploadHelper.TryUploadAsync(
				_reportBlobService.Value,
				templateModel.User.UserId,
				attachedFileData,
				reportType: "archive-maintenance",
				reportName: "archive-maintenance");

			// The attachment wraps the same stream that was uploaded, not a copy.
			var attachments = PrepareAttachments(attachedFileData);

			var templateHashtable = templateModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
			subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
			body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

			_taskManager.WriteParameter("from", from);
			_taskManager.WriteParameter("to", mailTo);
			_taskManager.WriteParameter("subject", subject);

			_mailHelper.Value.SendMessage(from, mailTo, bcc, subject, body,
				_userController.Value.GetUserGlobalMailCSSSettings(templateModel.User.UserId), priority, isHtml, attachments, mailTemplate.AipLabelId);
		}

		/// <summary>
		/// Wraps the given stream in a single .xlsx attachment with the spreadsheet MIME type. The
		/// caller keeps ownership of the stream.
		/// </summary>
		private static Attachment[] PrepareAttachments(Stream stream)
		{
			var attachments = new[]
			{
				new Attachment(stream, "ArchiveMaintenance.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
			};

			return attachments;
		}

		/// <summary>
		/// Builds five parallel columns. Every archive entry adds one value to each column, so row
		/// n lines up across all of them. Each entry is split on '|', and fields 1 to 4 are used as
		/// path, organization, user and user type; field 0 is not used. For example,
		/// "x|p.pst|OrgA|u1|Mailbox" gives the row OrgA, p.pst, rule, u1, Mailbox. An entry with
		/// fewer than five fields throws IndexOutOfRangeException, which the notification catch in
		/// DoWorkAsync logs.
		/// </summary>
		private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(Base.MailTemplate.Models.RemoveUsersArchivesLetter reportData)
		{
			var orgColumn = new ExcelSheetColumn
			{
				Name = "Organization",
				Width = 20,
				Values = new List<string>()
			};

			var archivePathColumn = new ExcelSheetColumn
			{
				Name = "Archive Path",
				Width = 160,
				Values = new List<string>()
			};

			var ruleColumn = new ExcelSheetColumn
			{
				Name = "Rule",
				Width = 30,
				Values = new List<string>()
			};

			var userColumn = new ExcelSheetColumn
			{
				Name = "User",
				Width = 30,
				Values = new List<string>()
			};

			var userTypeColumn = new ExcelSheetColumn
			{
				Name = "User type",
				Width = 30,
				Values = new List<string>()
			};

			// The five lists are written in a fixed order, so rows group by rule: expired,
			// missing, imported, unmatched, then removed-processing archives.
			foreach (var removedArchive in reportData.RemovedArchives)
			{
				var metadata = removedArchive.Split('|');
				orgColumn.Values.Add(metadata[2]);
				archivePathColumn.Values.Add(metadata[1]);
				userColumn.Values.Add(metadata[3]);
				userTypeColumn.Values.Add(metadata[4]);
				// The rule text is fixed per loop rather than taken from the entry.
				ruleColumn.Values.Add("Expired archive");
			}

			foreach (var notFoundArchive in reportData.NotFoundArchives)
			{
				var metadata = notFoundArchive.Split('|');
				orgColumn.Values.Add(metadata[2]);
				archivePathColumn.Values.Add(metadata[1]);
				userColumn.Values.Add(metadata[3]);
				userTypeColumn.Values.Add(metadata[4]);
				ruleColumn.Values.Add("Missing from storage");
			}

			foreach (var importedArchive in reportData.ImportedArchives)
			{
				var metadata = importedArchive.Split('|');
				orgColumn.Values.Add(metadata[2]);
				archivePathColumn.Values.Add(metadata[1]);
				userColumn.Values.Add(metadata[3]);
				userTypeColumn.Values.Add(metadata[4]);
				ruleColumn.Values.Add("Imported archive");
			}

			foreach (var unmatchedArchives in reportData.UnmatchedArchives)
			{
				var metadata = unmatchedArchives.Split('|');
				orgColumn.Values.Add(metadata[2]);
				archivePathColumn.Values.Add(metadata[1]);
				userColumn.Values.Add(metadata[3]);
				userTypeColumn.Values.Add(metadata[4]);
				ruleColumn.Values.Add("Unmatched archive");
			}

			foreach (var removedProcessArchive in reportData.RemovedProcessArchives)
			{
				var metadata = removedProcessArchive.Split('|');
				orgColumn.Values.Add(metadata[2]);
				archivePathColumn.Values.Add(metadata[1]);
				userColumn.Values.Add(metadata[3]);
				userTypeColumn.Values.Add(metadata[4]);
				ruleColumn.Values.Add("Removed process archive");
			}

			// Sheet column order is Organization, Archive Path, Rule, User, User type, independent
			// of the order values were added.
			var columns = new List<ExcelSheetColumn>
			{
				orgColumn,
				archivePathColumn,
				ruleColumn,
				userColumn,
				userTypeColumn
			};

			return columns;
		}
	}
}
