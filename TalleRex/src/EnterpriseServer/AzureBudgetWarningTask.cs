/*
 * Emails a budget-warning letter, with an Excel consumption report attached, for each organization
 * whose Azure spend has passed its warning percentage but not yet its budget. DoWork reads the
 * task parameters and the package owner's AzurePolicy setting. GenerateReports then fetches the
 * current period's consumed reports and renders one spreadsheet per organization. The results are
 * filtered by the cost threshold and by SendReportPolicy, and each remaining report fills the
 * owner's mail template before SendMessage sends it to every recipient. An exception anywhere in
 * DoWork is logged and ends the run, so later organizations are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Core.Common.Enums;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
	public class AzureBudgetWarningTask : SchedulerTask
	{
		/// <summary>
		/// Names of the scheduler task parameters read at the start of DoWork.
		/// </summary>
		private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
		private static readonly string CUSTOMER_ITEM_ID = "CUSTOMER_ITEM_ID";
		private static readonly string NOTIFY_ON_ADMIN = "NOTIFY_ON_ADMIN";

		/// <summary>
		/// Each dependency is wrapped in Lazy, so it is only created on its first Value access.
		/// </summary>
		Lazy<IPackageController> _packageController;
		Lazy<IUserController> _userController;
		Lazy<IOrganizationController> _organizationController;
		Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
		Lazy<ITaskManager> _taskManager;
		Lazy<IMailHelper> _mailHelper;

		public AzureBudgetWarningTask(Lazy<IPackageController> packageController,
			Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController,
			Lazy<IAzureSubscriptionsController> azureSubscriptionsController, Lazy<ITaskManager> taskManager,
			Lazy<IMailHelper> mailHelper)
		{
			_packageController = packageController;
			_userController = userController;
			_organizationController = organizationController;
			_azureSubscriptionsController = azureSubscriptionsController;
			_taskManager = taskManager;
			_mailHelper = mailHelper;
		}

		public override void DoWork()
		{
			try
			{
				_taskManager.Value.Write("Start AzureBudgetWarningTask");

				var task = _taskManager.Value.TopTask;
				// A parameter value that int.Parse or bool.Parse rejects throws, and the outer
				// catch logs it and ends the run.
				var emailForNotifications = task.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
				var customerItemId = int.Parse(task.GetParamValue(CUSTOMER_ITEM_ID).ToString());
				var notifyOnAdministrators = bool.Parse(task.GetParamValue(NOTIFY_ON_ADMIN).ToString());

				_taskManager.Value.WriteParameter("adminEmails", emailForNotifications);
				_taskManager.Value.WriteParameter("customerItemId", customerItemId);
				_taskManager.Value.WriteParameter("notifyToAdmin", notifyOnAdministrators);

				var owner = _packageController.Value.GetPackageOwner(task.PackageId);
				_taskManager.Value.WriteParameter("user", owner.Username);
				// AzureBillingPolicy is a semicolon-separated string: field 0 is the billing
				// period start day, and field 7 is read by SendReportPolicy.
				var userSetting =
					_userController.Value.GetUserSettings(owner.UserId, "AzurePolicy")["AzureBillingPolicy"];
				var azureBillingPeriodStartDay = int.Parse(userSetting.Split(';')[0]);

				// Threshold example: Budget 1000, WarningPercentage 80 and ConsumedCost 850 pass
				// because 800 < 850 < 1000. A cost of exactly 800, or of 1000 or more, is
				// excluded. Dividing by 100d keeps the percentage fractional.
				var users = GenerateReports(
						azureBillingPeriodStartDay,
						task.PackageId,
						customerItemId)
					.Where(r => r.Item1.Budget * (r.Item1.WarningPercentage / 100d) < r.Item1.ConsumedCost && r.Item1.Budget > r.Item1.ConsumedCost)
					.Where(r => SendReportPolicy(r.Item1.OrganizationItemId, userSetting))
					.ToArray();

				foreach (var user in users)
				{
					var mailTemplate = _userController.Value.GetMailTemplate(owner.UserId, "AzureBudgetWarningLetter");
					var isHtml = owner.HtmlMail;
					var model = user.Item1.GetModel("AzureBudgetWarningLetter");
					var subject = mailTemplate.Subject;
					var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
					// The attachment file name is built from the model's organization name and
					// period.
					var attachmentName = $"Report_{model.OrganizationName}_{model.Period}.xlsx";

					var hashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

					// The subject and body are both filled from the same hashtable built from this
					// report's model.
					subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
					body = _packageController.Value.EvaluateTemplate(body, hashtable);

					SendMessage(owner, subject, body, isHtml, notifyOnAdministrators, emailForNotifications, user.Item1, attachmentName, user.Item2, mailTemplate);
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
			}

			_taskManager.Value.Write("End AzureBudgetWarningTask");
		}

		/// <summary>
		/// When the organization's alert setting defers to organization settings, the answer comes
		/// from the owner's policy string. It returns true if the string has seven or fewer fields
		/// or its eighth field is "1", so eight fields ending in "0" give false. Otherwise, only
		/// AlertSetting.On allows sending.
		/// </summary>
		private bool SendReportPolicy(int organizationItemId, string userAzurePolicySetting)
		{
			OrganizationO365Settings organizationSettings = _organizationController.Value.GetOrganizationO365Settings(organizationItemId);

			if (organizationSettings.OrganizationAzureSettings.SendBudgetWarningAlert == AlertSetting.OgranizationSettings)
			{
				var azurePolicy = userAzurePolicySetting.Split(';');

				return azurePolicy.Length <= 7 || azurePolicy[7] == "1";
			}

			return organizationSettings.OrganizationAzureSettings.SendBudgetWarningAlert == AlertSetting.On;
		}

		/// <summary>
		/// Queries the consumed reports for today's year and month using the billing start day. It
		/// pairs each report with an Excel file built from a one-item list, so each spreadsheet
		/// holds only that organization.
		/// </summary>
		protected List<Tuple<ConsumedReport, byte[]>> GenerateReports(int azureBillingPeriodStartDay, int packageId, int customerItemId)
		{
			var reports = new List<Tuple<ConsumedReport, byte[]>>();

			var now = DateTime.Today;

			var usedDataYear = now.Year;

			var usedDataMonth = now.Month;

			var azureDay = azureBillingPeriodStartDay;

			var organizationReports = _azureSubscriptionsController.Value.GetAzureConsumedReports(
				usedDataYear,
				usedDataMonth,
				azureDay,
				packageId,
				customerItemId);

			foreach (var organizationReport in organizationReports)
			{
				var report = new List<ConsumedReport>() { organizationReport };

				var memoryStream = _azureSubscriptionsController.Value.GetOrganizationsAzureConsumedReportExcelData(false, report);

				reports.Add(new Tuple<ConsumedReport, byte[]>(organizationReport, memoryStream.ToArray()));
			}

			return reports;
		}

		/// <summary>
		/// Builds the recipient list from the report and the optional admin addresses, then sends
		/// one message per address, logging each outcome.
		/// </summary>
		protected void SendMessage(UserInfo user, string subject, string body, bool isHtml, bool notifyToAdmin, string adminEmails,
			ConsumedReport report, string fileName, byte[] reportData, MailTemplate.MailTemplateItem mailTemplate)
		{
			_taskManager.Value.Write($"SendMessage: {report.OrganizationName}");
			_taskManager.Value.WriteParameter("WarningPercentage", report.WarningPercentage);
			_taskManager.Value.WriteParameter("SuspendPercentage", report.SuspendPercentage);

			var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(report.OrganizationItemId);

			var from = mailTemplate.From;
			var cc = mailTemplate.CC;
			var priority = mailTemplate.Priority;

			// DisableBudgetNotifications clears only the organization's own addresses; admin
			// addresses may still be appended below.
			var toEmails = organizationSettings.OrganizationAzureSettings.DisableBudgetNotifications ? string.Empty : report.EmailForNotifications ?? string.Empty;

			if (notifyToAdmin && !string.IsNullOrEmpty(adminEmails))
			{
				// If toEmails was empty this yields ";admins", and the split below drops the empty
				// leading entry. For example, "a@x" plus admins "c@x" gives "a@x;c@x".
				toEmails += $";{adminEmails}";
			}

			_taskManager.Value.WriteParameter("toEmails", toEmails);

			foreach (var email in toEmails.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				// A fresh Attachment over its own MemoryStream of the same bytes is built for each
				// recipient rather than shared.
				var attachment = PrepareAttachment(fileName, reportData);

				_taskManager.Value.WriteParameter("from", from);
				_taskManager.Value.WriteParameter("email", email);
				_taskManager.Value.WriteParameter("subject", subject);

				int result = _mailHelper.Value.SendMessage(
					from,
					email,
					cc,
					subject, body,
					_userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
					priority,
					isHtml,
					new[] { attachment },
					mailTemplate.AipLabelId);

				// Zero counts as success; any other code is logged as an error and the loop moves
				// on to the next address.
				if (result == 0)
				{
					_taskManager.Value.Write("SendMessage OK");
				}
				else
				{
					_taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
				}
			}

			_taskManager.Value.Write("End SendMessage");
		}

		private Attachment PrepareAttachment(string name, byte[] fileData)
		{
			// The content type is the Office Open XML spreadsheet MIME type used for .xlsx files.
			return new Attachment(new System.IO.MemoryStream(fileData), name, @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
		}
	}
}
