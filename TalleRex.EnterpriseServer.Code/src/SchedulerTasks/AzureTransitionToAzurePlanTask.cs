/*
 * One-shot scheduled job that moves an organization to the Azure plan. It reads the organization
 * item id and the id of the running user from the task parameters, then loads the organization,
 * its package owner and the running user's email. If the eligibility check passes, it runs the
 * upgrade. In every case it mails a result letter, including when an exception is caught after the
 * email is known. The finally block clears the organization's TransitionToAzurePlanPending flag
 * and deletes the task's schedule, so the job does not run again.
 */
using System;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
public class AzureTransitionToAzurePlanTask : SchedulerTask
{
	public const string ScheduleTaskId = "SCHEDULE_TASK_TRANSITION_TO_AZURE_PLAN";
	public const string ItemIdParameter = "ITEM_ID";
	public const string RunUserIdParameter = "RUN_USER_ID";

	private readonly Defer<IAzureSubscriptionsController> _azureSubscriptionsController;

	private readonly IDataProvider _dataProvider;
	private readonly Defer<IMailHelper> _mailHelper;

	private readonly Defer<IOrganizationController> _organizationController;

	private readonly Defer<IPackageController> _packageController;
	private readonly SecurityContext _securityContext;

	private readonly ITaskManager _taskManager;
	private readonly Defer<IUserController> _userController;

	public AzureTransitionToAzurePlanTask(ITaskManager taskManager,
		Defer<IOrganizationController> organizationController,
		SecurityContext securityContext,
		Defer<IPackageController> packageController,
		Defer<IAzureSubscriptionsController> azureSubscriptionsController,
		IDataProvider dataProvider,
		Defer<IUserController> userController,
		Defer<IMailHelper> mailHelper)
	{
		_taskManager = taskManager;
		_organizationController = organizationController;
		_packageController = packageController;
		_azureSubscriptionsController = azureSubscriptionsController;
		_dataProvider = dataProvider;
		_securityContext = securityContext;
		_userController = userController;
		_mailHelper = mailHelper;
	}

	public override async Task DoWorkAsync()
	{
		//force use of Task's asynchronous features
		await Task.CompletedTask;

		// These are declared outside the try block so that the catch and finally blocks can use
		// whatever was loaded before a failure.
		TalleRex.Providers.Base.HostedSolution.Organization org = null;
		string email = null;
		UserInfo customerUser = null;
		var itemId = 0;
		try
		{
			_taskManager.Write("Start AzureTransitionToAzurePlanTask");

			var taskParams = _taskManager.TopTask;
			itemId = int.Parse(taskParams.GetParamValue(ItemIdParameter).ToString());
			var runUserId = int.Parse(taskParams.GetParamValue(RunUserIdParameter).ToString());

			_taskManager.WriteParameter("itemId", itemId);

			org = _organizationController.Value.GetOrganization(itemId);

			customerUser = _packageController.Value.GetPackageOwner(org.PackageId);

			var internalUserInfo = _userController.Value.GetUserInternally(runUserId);
			email = internalUserInfo.Email;

			_taskManager.WriteParameter("taskUser", internalUserInfo.Username);
			_taskManager.WriteParameter("customer", customerUser.Username);

			var eligibility = _azureSubscriptionsController.Value.CheckAzureProductUpgradeEligibility(itemId);

			// Cancellation is checked after the eligibility query and before any change is
			// attempted.
			_taskManager.InterruptionPoint();

			bool upgradeResult;
			string errorMessage = null;

			// There are three outcomes. Eligible and upgraded leaves errorMessage null, which
			// sends a success letter. Eligible but failed, or not eligible, sets a message and
			// marks the letter as a warning; the ineligible message includes the reason returned
			// by the check.
			if (eligibility.IsEligible)
			{
				upgradeResult = _azureSubscriptionsController.Value.AzureProductUpgrade(itemId);
				if (!upgradeResult)
				{
					errorMessage = "The transition to Azure plan failed.";
					_taskManager.WriteError((Exception)null, errorMessage);
				}
			}
			else
			{
				upgradeResult = false;
				errorMessage = "The customer is not eligible for a transition to Azure plan. " + eligibility.Reason;
				_taskManager.WriteError((Exception)null, errorMessage);
			}

			var orgName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id);
			// isWarning is !upgradeResult, while the letter's success comes from errorMessage,
			// which is set whenever the upgrade did not succeed.
			SendMessage(customerUser, email, orgName, errorMessage, !upgradeResult);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception e)
		{
			_taskManager.WriteError(e);
			// A letter is sent only if the running user's email was already loaded. For example,
			// an exception from GetOrganization leaves email null, so nothing is mailed. Because
			// email is set after org, org is non-null here. Such a letter carries the exception
			// message and is not marked as a warning.
			if (!string.IsNullOrEmpty(email))
			{
				var orgName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id);
				SendMessage(customerUser, email, orgName, e.Message, false);
			}
		}
		finally
		{
			// This runs even after a failure. If the item id parameter could not be parsed, itemId
			// is still 0 here.
			var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

			//falsify the Pending flag
			o365Settings.OrganizationAzureSettings.TransitionToAzurePlanPending = false;

			_organizationController.Value.UpdateOrganizationO365Settings(itemId, o365Settings);

			_taskManager.Write("End AzureTransitionToAzurePlanTask");
			// Deleting the schedule makes this a single-run task; the deletion runs as the user in
			// the security context.
			_dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
		}
	}

	/// <summary>
	///     Sends email notification.
	/// </summary>
	/// <param name="user">A user receiving the message.</param>
	/// <param name="email">Email of the user to send notification to.</param>
	/// <param name="organizationName">Organization name.</param>
	/// <param name="errorMessage">Error message.</param>
	/// <param name="isWarning">Determines if the email is a warning.</param>
	private void SendMessage(UserInfo user, string email, string organizationName, string errorMessage, bool isWarning)
	{
		_taskManager.Write("SendMessage");

		var isHtml = user.HtmlMail;
		var templateName = "AzureTransitionToAzurePlanLetter";

		var template = _userController.Value.GetMailTemplate(user.UserId, templateName);

		var from = template.From;
		var cc = template.CC;
		var subject = template.Subject;

		var body = isHtml ? template.HtmlBody : template.TextBody;

		var model = new AzureTransitionToAzurePlanLetter
		{
			OrganizationName = organizationName,
			IsSuccess = string.IsNullOrEmpty(errorMessage),
			ErrorMessage = errorMessage,
			IsWarning = isWarning
		};

		// The suffix is added before template evaluation, so it becomes part of the evaluated
		// subject.
		if (!model.IsSuccess)
		{
			subject += " WITH " + "FAIL";
		}

		var hashTable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

		subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
		body = _packageController.Value.EvaluateTemplate(body, hashTable);

		var priority = template.Priority;

		_taskManager.WriteParameter("from", from);
		_taskManager.WriteParameter("email", email);
		_taskManager.WriteParameter("subject", subject);

		var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
			_userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);

		if (result == 0)
		{
			_taskManager.Write("SendMessage OK");
		}
		else
		{
			_taskManager.WriteError("SendMessage error ", new[] { "error code", result.ToString() });
		}

		// Records the mail helper's result code under an empty parameter name.
		_taskManager.WriteParameter("", result);

		_taskManager.Write("End SendMessage");
	}
}
}
