/*
 * Scheduled job that warns administrators when Azure spending for the current billing period has
 * passed a warning share of the cost limit but is still below the limit. It reads the package
 * owner's Azure billing policy and the package's systemwide spend quota, and combines them into
 * one cost limit. It then sums the consumed-cost reports from the subscriptions controller. When
 * the total falls inside the warning window, it renders the warning letter template and mails it
 * separately to each address in the ADMIN_EMAIL_ADDRESSES_TO_NOTIFY parameter. Failures other than
 * cancellation are logged and not rethrown.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
public class AzureSystemwideLimitWarningTask : SchedulerTask
{
	private static readonly string ADMIN_EMAIL_ADDRESSES_TO_NOTIFY = "ADMIN_EMAIL_ADDRESSES_TO_NOTIFY";
	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
	private readonly Defer<IMailHelper> _mailHelper;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IPackageController> _packageController;
	private readonly ITaskManager _taskManager;
	private readonly Defer<IUserController> _userController;

	public AzureSystemwideLimitWarningTask(Defer<IPackageController> packageController,
		Defer<IUserController> userController,
		Defer<IMailHelper> mailHelper,
		Defer<IAzureSubscriptionsController> azureSubscriptionsController,
		ITaskManager taskManager,
		Defer<IOrganizationController> organizationController)
	{
		_mailHelper = mailHelper;
		_packageController = packageController;
		_userController = userController;
		_azureSubscriptionsController = azureSubscriptionsController;
		_taskManager = taskManager;
		_organizationController = organizationController;
	}

	public override async Task DoWorkAsync()
	{
		//force use of Task's asynchronous features
		await Task.CompletedTask;

		try
		{
			_taskManager.Write("Start AzureSystemwideLimitWarningTask");

			var taskParams = _taskManager.TopTask;

			var adminEmails = taskParams.GetParamValue(ADMIN_EMAIL_ADDRESSES_TO_NOTIFY).ToString();
			_taskManager.WriteParameter("adminEmails", adminEmails);

			var user = _packageController.Value.GetPackageOwner(taskParams.PackageId);
			_taskManager.WriteParameter("user", user.Username);

			var userSettings = _userController.Value.GetUserSettings(user.UserId, UserSettings.AZURE_POLICY);

			// The start day, the maximum consumption and the warning percentage are fields 0, 3
			// and 4 of the semicolon-separated AZURE_BILLING_POLICY setting.
			var azureBillingPeriodStartDay = userSettings.GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 0);
			double maxConsumptionPerBillingPeriod = userSettings.GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 3);
			var systemwideConsumptionLimit = _packageController.Value.GetPackageQuota(taskParams.PackageId, "Mos.AzureMaxSystemwideSpend").QuotaAllocatedValue;
			// A quota of -1 leaves the policy maximum as the limit; otherwise the smaller value
			// wins. For example, a policy of 1000 and a quota of 800 give 800, while a quota of -1
			// gives 1000.
			var costLimit = systemwideConsumptionLimit == -1 ? maxConsumptionPerBillingPeriod : Math.Min(maxConsumptionPerBillingPeriod, systemwideConsumptionLimit);
			double warningPercentage = userSettings.GetIntArrayElementOrZero(UserSettings.AZURE_BILLING_POLICY, ';', 4);
			// Customer item 0 is passed, and reports with zero or negative cost are dropped before
			// summing.
			var reports = GenerateReports(azureBillingPeriodStartDay, user, taskParams.PackageId, 0).Where(r => r.ConsumedCostForProvider > 0).ToArray();
			var totalConsumption = reports.Sum(r => r.ConsumedCostForProvider);

			// The window is open at both ends. For example, with a limit of 800 and 75 percent,
			// the threshold is 600: a total of 650 sends a warning, while 600 or 800 does not. If
			// the warning percentage is 0, any positive total below the limit sends a warning. A
			// limit of 0 never sends one.
			if (totalConsumption > (costLimit * (warningPercentage / 100.0)) && totalConsumption < costLimit)
			{
				SendMessage(user, adminEmails, reports, warningPercentage, costLimit);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
		}

		_taskManager.Write("End AzureSystemwideLimitWarningTask");
	}

	/// <summary>
	/// Builds the reports from the current local year and month plus the billing start day; how
	/// these map to a period is left to GetAzureConsumedReports.
	/// </summary>
	protected global::System.Collections.Generic.List<ConsumedReport> GenerateReports(int azureBillingPeriodStartDay,
		UserInfo user,
		int packageId,
		int customerItemId)
	{
		var date = DateTime.Now;
		var curYear = date.Year;
		var curMonth = date.Month;
		var startDay = azureBillingPeriodStartDay;

		return _azureSubscriptionsController.Value.GetAzureConsumedReports(curYear, curMonth, startDay, packageId, customerItemId);
	}

	/// <summary>
	/// Renders the template once, then sends one message per address. The body is HTML or text
	/// according to the user's HtmlMail flag, and placeholders in both the body and the subject are
	/// filled from the model's hashtable. A failed send is logged with its error code, and the loop
	/// moves on to the next address.
	/// </summary>
	protected void SendMessage(UserInfo user, string adminEmails, ConsumedReport[] reports, double warningPercentage, double consumptionLimit)
	{
		_taskManager.Write("SendMessage");

		var template = _userController.Value.GetMailTemplate(user.UserId, "AzureSystemwideLimitWarningLetter");
		var subject = template.Subject;
		var isHtml = user.HtmlMail;
		var body = isHtml ? template.HtmlBody : template.TextBody;

		var model = AzureSystemwideLimitWarningLetterExtension.GetModel(user.UserId, reports, warningPercentage, consumptionLimit, _userController);
		var hashTable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

		body = _packageController.Value.EvaluateTemplate(body, hashTable);
		subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
		var from = template.From;
		var cc = template.CC;
		var priority = template.Priority;

		_taskManager.WriteParameter("toEmails", adminEmails);

		// Empty entries are removed, so "a@x;;b@x;" sends two messages, and an empty parameter
		// sends none.
		var splittedAdminEmails = adminEmails.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (var adminEmail in splittedAdminEmails)
		{
			_taskManager.WriteParameter("from", from);
			_taskManager.WriteParameter("email", adminEmail);
			_taskManager.WriteParameter("subject", subject);

			var result = _mailHelper.Value.SendMessage(from, adminEmail, cc, subject, body,
				_userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);

			if (result == 0)
			{
				_taskManager.Write("SendMessage OK");
			}
			else
			{
				_taskManager.WriteError("SendMessage error ", new[] { "error code", result.ToString() });
			}
		}

		_taskManager.Write("End SendMessage");
	}
}
}
