/*
 * Generates an aggregated Azure consumption report for one organization over a billing period and
 * mails it to a chosen user. DoWorkAsync parses the task parameters first, then builds the report
 * bytes inside ExecuteBehalf. Its finally block clears the organization's
 * NewCommerceMigrationInProcess flag, sends the mail and deletes the schedule whether or not
 * generation succeeded. SendMailNotificationAsync fills the template, attaches the report as an
 * xlsx file and uploads non-empty data to blob storage. It then sends one message per address in
 * the user's semicolon-separated email.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AzureAggregatedConsumptionReportTask : SchedulerTask
{
	private readonly Defer<IMailHelper> _mailHelper;

	private readonly Defer<IOffice365LicensesController> _office365LicensesController;

	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;

	private readonly Defer<IOrganizationController> _organizationController;

	private readonly Defer<IPackageController> _packageController;

	private readonly IDataProvider _dataProvider;

	private readonly Defer<IReportBlobService> _reportBlobService;

	private readonly SecurityContext _securityContext;

	private readonly ITaskManager _taskManager;

	private readonly Defer<IUserController> _userController;

	public AzureAggregatedConsumptionReportTask(SecurityContext securityContext, Defer<IUserController> userController, Defer<IPackageController> packageController, Defer<IOrganizationController> organizationController, Defer<IOffice365LicensesController> office365LicensesController, ITaskManager taskManager, Defer<IMailHelper> mailHelper, IDataProvider dataProvider, Defer<IAzureSubscriptionsController> azureSubscriptionsController, Defer<IReportBlobService> reportBlobService)
	{
		_securityContext = securityContext;
		_userController = userController;
		_packageController = packageController;
		_organizationController = organizationController;
		_office365LicensesController = office365LicensesController;
		_taskManager = taskManager;
		_mailHelper = mailHelper;
		_dataProvider = dataProvider;
		_azureSubscriptionsController = azureSubscriptionsController;
		_reportBlobService = reportBlobService;
	}

	public override async global::System.Threading.Tasks.Task DoWorkAsync()
	{
		BackgroundTask task = _taskManager.TopTask;
		// Starts as an empty array so the finally block still has something to attach when
		// generation fails.
		byte[] reportData = Array.Empty<byte>();
		int orgItemId;
		// A missing or non-numeric parameter leaves the value at 0; these parses sit outside the
		// try, so the finally block always sees settled values.
		int.TryParse((string)task.GetParamValue("ITEM_ID"), out orgItemId);
		int billingYearFrom;
		int.TryParse((string)task.GetParamValue("BILLING_YEAR_FROM"), out billingYearFrom);
		int billingMonthFrom;
		int.TryParse((string)task.GetParamValue("BILLING_MONTH_FROM"), out billingMonthFrom);
		int billingYearTo;
		int.TryParse((string)task.GetParamValue("BILLING_YEAR_TO"), out billingYearTo);
		int billingMonthTo;
		int.TryParse((string)task.GetParamValue("BILLING_MONTH_TO"), out billingMonthTo);
		int userForNotificationId;
		int.TryParse((string)task.GetParamValue("USER_FOR_NOTIFY_ID"), out userForNotificationId);
		try
		{
			_taskManager.Write("Start AzureAggregatedConsumptionReportTask");
			// The report is assigned inside the delegate, so if generation throws, reportData
			// stays the empty array.
			_securityContext.ExecuteBehalf(1, delegate
			{
				reportData = _azureSubscriptionsController.Value.GenerateAggregatedConsumptionReportData(orgItemId, billingYearFrom, billingMonthFrom, billingYearTo, billingMonthTo);
			});
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
		}
		finally
		{
			// Clears the migration-in-process flag even when report generation failed or was
			// cancelled.
			OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(orgItemId);
			organizationO365Settings.NewCommerceMigrationInProcess = false;
			_organizationController.Value.UpdateOrganizationO365Settings(orgItemId, organizationO365Settings);
			_taskManager.Write("End AzureAggregatedConsumptionReportTask");
			await SendMailNotificationAsync(reportData, userForNotificationId, orgItemId, billingYearFrom, billingMonthFrom, billingYearTo, billingMonthTo);
			// The schedule is deleted under the current security context user's id after the mail
			// step has finished.
			_dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
		}
	}

	private async global::System.Threading.Tasks.Task SendMailNotificationAsync(byte[] reportData, int userForNotificationId, int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo)
	{
		UserInfoInternal user = _userController.Value.GetUserInternally(userForNotificationId);
		bool isHtml = user.HtmlMail;
		MailTemplateItem mailTemplate = _userController.Value.GetMailTemplate(user.UserId, MailTemplateTypes.AzureAggregatedConsumptionReportLetter);
		string from = mailTemplate.From;
		string bcc = mailTemplate.CC;
		string subject = mailTemplate.Subject;
		MailPriority priority = mailTemplate.Priority;
		string body = (isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody);
		// Months are padded to two digits and years to four, so month 3 shows as "03" and the
		// string has the form "MM/YYYY-MM/YYYY".
		string period = $"{billingMonthFrom:00}/{billingYearFrom:0000}-{billingMonthTo:00}/{billingYearTo:0000}";
		var letter = new AzureAggregatedConsumptionReportLetter
		{
			Organization = _organizationController.Value.GetOrganization(itemId),
			Period = period
		};
		MailTemplate.TemplateHashtable templateHashtable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
		body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
		subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
		string mailTo = user.Email;
		List<Attachment> attachments = new List<Attachment>();
		// The attachment reads from this stream, so it must stay open until every message is sent
		// and is disposed only in the finally below.
		MemoryStream stream = new MemoryStream(reportData);
		try
		{
			// The attachment is added even when reportData is empty, which yields a zero-byte xlsx
			// file.
			PrepareAttachment($"AzureAggregatedConsumptionReport_{itemId}_{period}.xlsx", stream, attachments);
			// The pattern fails for both null and empty data, so only a real report is uploaded.
			if (reportData is { Length: > 0 })
			{
				await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportData, "azure-aggregated-consumption", "azure-aggregated-consumption");
			}
			if (!string.IsNullOrEmpty(mailTo))
			{
				// An address string like "a@x; b@y" is split on ';' and trimmed into two
				// recipients. Each gets its own message with the same attachments.
				Array.ForEach((from m in mailTo.Split(';')
					select m.Trim()).ToArray(), delegate(string t)
				{
					_taskManager.WriteParameter("to", t);
					_taskManager.WriteParameter("subject", subject);
					_mailHelper.Value.SendMessage(from, t, bcc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(), mailTemplate.AipLabelId, null, null);
				});
			}
		}
		finally
		{
			stream?.Dispose();
		}
	}

	/// <summary>
	/// Wraps the stream as an attachment with the Open XML spreadsheet MIME type, so mail clients
	/// treat it as an xlsx workbook.
	/// </summary>
	private static void PrepareAttachment(string name, Stream stream, ICollection<Attachment> attachments)
	{
		attachments.Add(new Attachment(stream, name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
	}
}
