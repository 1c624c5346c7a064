/*
 * Builds a spreadsheet of consented application data for the organization item named in the
 * schedule parameters, stores it and mails it. DoWorkAsync reads the parameters and fetches the
 * report rows. SendNotifyMessage fills the "AzureAppsReportLetter" template for the package owner,
 * uploads the workbook and mails it to the configured address. It then passes a second workbook to
 * the schedule's notification group through SendNotificationGroupMessage. GenerateExcelReportData
 * supplies the columns for both workbooks, and the task manager's top task supplies the
 * parameters, package id and schedule id throughout the run.
 */
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline;

public class ConsentedAppsReportTask : SchedulerTask
{
	private readonly TalleRex.Base.Defer.Defer<IMailHelper> _mailHelper;
	private readonly ITaskManager _taskManager;
	private readonly TalleRex.Base.Defer.Defer<IUserController> _userController;
	private readonly TalleRex.Base.Defer.Defer<IPackageController> _packageController;
	private readonly TalleRex.Base.Defer.Defer<INotificationGroupProcessor> _notificationGroupProcessor;
	private readonly TalleRex.Base.Defer.Defer<IAzureApplicationsController> _azureApplicationsController;
	private readonly TalleRex.Base.Defer.Defer<IOrganizationController> _organizationController;
	private readonly TalleRex.Base.Defer.Defer<IReportBlobService> _reportBlobService;

	public ConsentedAppsReportTask(TalleRex.Base.Defer.Defer<IUserController> userController, ITaskManager taskManager, TalleRex.Base.Defer.Defer<IMailHelper> mailHelper, TalleRex.Base.Defer.Defer<IPackageController> packageController, TalleRex.Base.Defer.Defer<INotificationGroupProcessor> notificationGroupProcessor, TalleRex.Base.Defer.Defer<IAzureApplicationsController> azureApplicationsController, TalleRex.Base.Defer.Defer<IOrganizationController> organizationController, TalleRex.Base.Defer.Defer<IReportBlobService> reportBlobService)
	{
		_userController = userController;
		_taskManager = taskManager;
		_mailHelper = mailHelper;
		_packageController = packageController;
		_notificationGroupProcessor = notificationGroupProcessor;
		_azureApplicationsController = azureApplicationsController;
		_organizationController = organizationController;
		_reportBlobService = reportBlobService;
	}

	public override async Task DoWorkAsync()
	{
		// These defaults stay in place if the first block throws early, so the send step still
		// runs with an empty report. A blank address then skips the direct mail, and an id of 0
		// labels the letter for all organizations.
		var emailAddressToNotify = string.Empty;
		var orgItemId = 0;
		var reportItems = new List<ConsentedAppReportItem>();

		var topTask = _taskManager.TopTask;

		try
		{
			_taskManager.Write("Start ConsentedAppsReportTask");
			// A missing parameter falls back to an empty address, and a missing organization item
			// id falls back to 0.
			emailAddressToNotify = ScheduleTaskParametersHelper.GetStringParameter(topTask, "EMAIL_ADDRESS_TO_NOTIFY", 
				_taskManager, string.Empty);
			orgItemId = ScheduleTaskParametersHelper.GetIntParameter(topTask, "ORGANIZATION_ITEM_ID",
				_taskManager, 0);
			
			_taskManager.WriteParameter("mailTo", emailAddressToNotify);
			_taskManager.WriteParameter("orgItemId", orgItemId);
			
			// Any failure here is logged and swallowed, so the notification below is still
			// attempted with whatever was collected.
			reportItems = _azureApplicationsController.Value.GetConsentedAppsReportData(orgItemId);
			
			_taskManager.Write($"Report data items count: {reportItems.Count}");
		}
		catch (OperationCanceledException)
		{
			// Cancellation leaves the method before the second block, so no notification is sent
			// and the one-time schedule is not deleted.
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
		}

		_taskManager.Write("End ConsentedAppsReportTask");

		// Failures while sending are only logged, and the finally clause removes a one-time
		// schedule whether or not the message went out.
		try
		{
			_taskManager.Write("Sending Notification Message");
			await SendNotifyMessage(reportItems, emailAddressToNotify, orgItemId);
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
		}
		finally
		{
			// Delete one-time schedule
			_taskManager.TryDeleteOneTimeSchedule(topTask);
		}
	}

	private async Task SendNotifyMessage(List<ConsentedAppReportItem> reportItems, string mailTo, int orgItemId)
	{
		// The owner of the top task's package supplies the mail template, the HTML preference and
		// the CSS for every message built here.
		var userInfo = _packageController.Value.GetPackageOwner(_taskManager.TopTask.PackageId);

		var mailTemplate = _userController.Value.GetMailTemplate(userInfo.UserId, "AzureAppsReportLetter");

		var from = mailTemplate.From;
		var bcc = mailTemplate.CC;
		var subject = mailTemplate.Subject;
		var priority = mailTemplate.Priority;

		var isHtml = userInfo.HtmlMail;

		// The owner's HtmlMail setting picks both the template body and the isHtml flag passed to
		// the mailer, so the body format matches the declared type.
		var body = isHtml
			? mailTemplate.HtmlBody
			: mailTemplate.TextBody;

		// An organization item id of 0 or less uses a placeholder Organization named "All
		// Organizations" instead of a lookup; for example, the default id 0 yields that
		// placeholder.
		var notifyModel = new Base.MailTemplate.Models.InfoMessagesLetter
		{
			User = userInfo,
			InfoMessages = new List<string>(),
			ErrorMessagesCount = 0,
			Organization = orgItemId <= 0
				? new Providers.Base.HostedSolution.Organization { Name = "All Organizations" }
				: _organizationController.Value.GetOrganization(orgItemId)
		};

		var templateHashtable = notifyModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

		// Body and subject are both evaluated against the same hashtable built from the letter
		// model.
		body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
		subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

		var css = _userController.Value.GetUserGlobalMailCSSSettings(userInfo.UserId);

		// The workbook stream is disposed when this block ends, so the upload and the direct mail
		// must both finish inside it.
		using (var attachedFileData = ExcelAttachmentsHelper.GenerateExcelFileData(GenerateExcelReportData(reportItems), "Consented Apps Report"))
		{
			var attachments = ExcelAttachmentsHelper.PrepareExcelFileAttachments(attachedFileData, "AzureConsentedAppsReport.xlsx");

			_taskManager.WriteParameter("from", from);
			_taskManager.WriteParameter("to", mailTo);
			_taskManager.WriteParameter("subject", subject);

			// Persist the report to blob storage before it is emailed.
			if (attachedFileData != null && attachedFileData.Length > 0)
			{
				await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, userInfo.UserId, attachedFileData, "consented-apps", "consented-apps");
			}

			// A blank or whitespace address skips the direct mail, but the group message below is
			// still sent.
			if (!string.IsNullOrWhiteSpace(mailTo))
			{
				_mailHelper.Value.SendMessage(
                    from,
                    mailTo,
                    bcc,
                    subject,
                    body,
                    css,
                    priority,
                    isHtml,
                    attachments,
                    mailTemplate.AipLabelId);
			}
			
			var scheduleId = _taskManager.TopTask.ScheduleId;

			// A separate workbook is generated from the same rows for the group message, instead
			// of reusing the stream already handed to the upload and the direct mail.
			using (var attachedFileDataForGroup = ExcelAttachmentsHelper.GenerateExcelFileData(GenerateExcelReportData(reportItems), "Consented Apps Report"))
			{
				var attachmentsForGroup = ExcelAttachmentsHelper.PrepareExcelFileAttachments(attachedFileDataForGroup, "AzureConsentedAppsReport.xlsx").ToList();

				// mailTo is forwarded as extra manual recipients for the group send.
				await SendNotificationGroupMessage(scheduleId, from, bcc, subject, body, css, priority, isHtml, 
					attachmentsForGroup, mailTemplate.AipLabelId, mailTo);
			}
		}
	}

	/// <summary>
	/// Sends to the notification group of the given schedule. A non-blank manualEmails string is
	/// split into individual recipients and added, while a blank one yields null. Any exception is
	/// reduced to a warning with no details, so a group failure never reaches the caller.
	/// </summary>
	private async Task SendNotificationGroupMessage(int scheduleId, string from, string cc, string subject, string body,
		string css, MailPriority priority, bool isHtml, List<Attachment> attachments, string aipLabelId, string? manualEmails = null)
	{
		try
		{
			var manualEmailList = string.IsNullOrWhiteSpace(manualEmails)
				? null
				: ReportEmailHelper.SplitRecipients(manualEmails);
			await _notificationGroupProcessor.Value.SendMessage(scheduleId, from, cc, string.Empty, subject, body, css, priority,
				isHtml, attachments.ToArray(), aipLabelId, additionalManualEmails: manualEmailList);
		}
		catch (Exception)
		{
			_taskManager.WriteWarning("Error sending notification group message");
		}
	}

	/// <summary>
	/// Builds six parallel columns with one value per report item in list order, so row i of every
	/// column describes item i. Null text fields become empty cells and AdminConsented becomes
	/// "Yes" or "No". For example, an item with AdminConsented true and no Expiration gives "Yes"
	/// and an empty expiration cell. An empty list gives columns with no values.
	/// </summary>
	private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(List<ConsentedAppReportItem> reportItems)
	{
		var tenantNameColumn = new ExcelSheetColumn
		{
			Name = "Tenant/Customer",
			Width = 30,
			Values = new List<string>()
		};

		var applicationNameColumn = new ExcelSheetColumn
		{
			Name = "Application Name",
			Width = 40,
			Values = new List<string>()
		};

		var permissionsColumn = new ExcelSheetColumn
		{
			Name = "Permissions",
			Width = 50,
			Values = new List<string>()
		};

		var adminConsentedColumn = new ExcelSheetColumn
		{
			Name = "Admin Consented",
			Width = 15,
			Values = new List<string>()
		};

		var expirationColumn = new ExcelSheetColumn
		{
			Name = "Expiration",
			Width = 20,
			Values = new List<string>()
		};

		var justificationColumn = new ExcelSheetColumn
		{
			Name = "Justification",
			Width = 40,
			Values = new List<string>()
		};

		foreach (var item in reportItems)
		{
			tenantNameColumn.Values.Add(item.TenantName ?? string.Empty);
			applicationNameColumn.Values.Add(item.ApplicationName ?? string.Empty);
			permissionsColumn.Values.Add(item.Permissions ?? string.Empty);
			adminConsentedColumn.Values.Add(item.AdminConsented ? "Yes" : "No");
			expirationColumn.Values.Add(item.Expiration ?? string.Empty);
			justificationColumn.Values.Add(item.Justification ?? string.Empty);
		}

		return new List<ExcelSheetColumn>
		{
			tenantNameColumn,
			applicationNameColumn,
			permissionsColumn,
			adminConsentedColumn,
			expirationColumn,
			justificationColumn
		};
	}
}
