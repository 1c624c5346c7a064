/*
 * Scheduled job that refreshes Azure plan utilization records for the task's package and can mail
 * the task log to a list of addresses. Task parameters choose the algorithm version and whether to
 * notify on failure, success or both; after the work, the task's error state decides whether a
 * message goes out. SendNotifyMessage fills the user's AzurePlanUtilizationRecordsUpdateLetter
 * template from the log records, the period string and a result text, then sends one message per
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class AzurePlanUtilizationRecordsUpdateTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;
	private readonly Defer<IMailHelper> _mailHelper;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IPackageController> _packageController;
	private readonly Defer<ITaskController> _taskController;
	private readonly ITaskManager _taskManager;
	private readonly Defer<IUserController> _userController;

	public AzurePlanUtilizationRecordsUpdateTask(
		ITaskManager taskManager,
		Defer<IAzureSubscriptionsController> azureSubscriptionsController,
		Defer<IUserController> userController,
		Defer<IMailHelper> mailHelper,
		Defer<IPackageController> packageController,
		Defer<IOrganizationController> organizationController,
		Defer<ITaskController> taskController)
	{
		_mailHelper = mailHelper;
		_userController = userController;
		_azureSubscriptionsController = azureSubscriptionsController;
		_taskController = taskController;
		_packageController = packageController;
		_organizationController = organizationController;
		_taskManager = taskManager;
	}

	public override async Task DoWorkAsync()
	{
		await Task.CompletedTask;
		_taskManager.Write("Start AzurePlanUtilizationRecordsUpdateTask");
		BackgroundTask task;
		var notifyOnFail = false;
		var notifyOnSuccess = false;
		var period = "";
		// Defaults when parameters are missing: notify on failure only, algorithm version 2; each
		// keeps its default if parsing throws before it is reached.
		var algorithmVersion = 2;

		try
		{
			task = _taskManager.TopTask;
			// bool.Parse accepts only True or False in any letter case; other text throws into the
			// general catch.
			notifyOnFail = bool.Parse(task.GetParamValue("NOTIFY_ON_FAIL")?.ToString() ?? "True");
			notifyOnSuccess = bool.Parse(task.GetParamValue("NOTIFY_ON_SUCCESS")?.ToString() ?? "False");
			algorithmVersion = int.Parse(task.GetParamValue("ALGO_VERSION")?.ToString() ?? "2");
			_taskManager.WriteParameter("algorithmVersion", algorithmVersion);

			// The reported period runs from the first day of the previous month to the last day of
			// the current one, so a run in month M covers all of M-1 and M.
			var current = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
			var from = current.AddMonths(-1);
			var to = current.AddMonths(1).AddDays(-1);
			period = $"{@from:yyyy-MM-dd}...{to:yyyy-MM-dd}";

			// Version 1 selects the older update with its flag set to false; every other value,
			// not only 2, selects V2.
			if (algorithmVersion == 1)
			{
				_azureSubscriptionsController.Value.UpdateAzurePlanUtilizationRecords(task.PackageId, false);
			}
			else
			{
				_azureSubscriptionsController.Value.UpdateAzurePlanUtilizationRecordsV2(task.PackageId);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
		}

		_taskManager.Write("End AzurePlanUtilizationRecordsUpdateTask");
		// Read again after the work so HasErrors sees errors written during it.
		task = _taskManager.TopTask;
		var isFail = _taskManager.HasErrors(task);
		// Notifies when both flags are set, on failure when notifyOnFail is set, or on success
		// when notifyOnSuccess is set; with the defaults (true, false) a message goes out only
		// when the task has errors.
		if (notifyOnFail && notifyOnSuccess || notifyOnFail && isFail || notifyOnSuccess && !isFail)
		{
			try
			{
				_taskManager.Write("Sending Notification Message");
				if (task != null)
				{
					var logRecords = _taskController.Value.GetLogs(task, task.StartDate);
					SendNotifyMessage(logRecords, isFail, period);
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
			}
		}
	}

	private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, string period)
	{
		string subject;
		string body;
		MailPriority priority;
		var user = _userController.Value.GetUser(_taskManager.TopTask.EffectiveUserId);
		var isHtml = user.HtmlMail;
		var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "AzurePlanUtilizationRecordsUpdateLetter");

		// With no log records nothing is sent, even when notification was requested.
		if (logRecords.Any())
		{
			// The user's HtmlMail setting picks the HTML or text body and is also passed to
			// SendMessage.
			body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
			subject = mailTemplate.Subject;
			priority = mailTemplate.Priority;

			var model = logRecords.GetModel(user, isHtml);
			model.Period = period;
			model.Result = isFail ? "with Fail" : "Success";

			// Subject and body placeholders are filled from a hashtable built from the model.
			var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
			subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
			body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
			var toStr = _taskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
			// Addresses are split on ';' and trimmed, so 'first; second' yields two recipients,
			// each getting a separate message with the same subject and body.
			if (!string.IsNullOrEmpty(toStr?.ToString()))
			{
				Array.ForEach(toStr.ToString().Split(';').Select(m => m.Trim()).ToArray(), t =>
				{
					_taskManager.WriteParameter("to", t);
					_taskManager.WriteParameter("subject", subject);
					// Sender and CC come from the template; each send carries the user's global
					// mail CSS settings.
					_mailHelper.Value.SendMessage(mailTemplate.From, t, mailTemplate.CC, subject, body,
						_userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
				});
			}
		}
	}
}
