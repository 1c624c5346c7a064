/*
 * Runs the partner-relationship removal through the Microsoft Online Services controller as a
 * scheduled task, then may email a result letter. DoWorkAsync reads the notification settings from
 * the top task, makes the single controller call, and logs any failure into the task log and the
 * result. Its finally block then decides from the two notify flags and the result whether
 * SendNotifyMessage runs. SendNotifyMessage renders a mail template with a
 * TaskResultInformationLetter model and sends it through the mail helper.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class RemoveCustomersPartnerRelationshipTask : SchedulerTask
{
	private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

	private readonly SecurityContext _securityContext;
	private readonly Defer<IUserController> _userController;
	private readonly Defer<IOrganizationController> _organizationController;
	private readonly Defer<IPackageController> _packageController;
	private readonly ITaskManager _taskManager;
	private readonly Defer<IMailHelper> _mailHelper;
	private readonly IDataProvider _dataProvider;

	public RemoveCustomersPartnerRelationshipTask(SecurityContext securityContext, Defer<IUserController> userController,
		Defer<IOrganizationController> organizationController, Defer<IPackageController> packageController,
		ITaskManager taskManager, Defer<IMailHelper> mailHelper, IDataProvider dataProvider, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController)
	{
		_securityContext = securityContext;
		_userController = userController;
		_organizationController = organizationController;
		_packageController = packageController;
		_taskManager = taskManager;
		_mailHelper = mailHelper;
		_dataProvider = dataProvider;
		_microsoftOnlineServicesController = microsoftOnlineServicesController;
	}

	public override async Task DoWorkAsync()
	{
		// Nothing is awaited after this, so the rest of the method runs synchronously on the
		// caller's thread.
		await Task.CompletedTask;

		var effectiveUserId = _securityContext.User.UserId;
		// These defaults stay in force if reading parameters throws. For example, a non-boolean
		// NOTIFY_ON_FAIL value leaves both flags false, so no mail is sent.
		var initiatorEmail = "";

		// Starts as an empty result so the finally block always has an object to inspect, even
		// when the controller call is never reached.
		var result = new Providers.Base.ResultObjects.ResultObject();
		var notifyOnFail = false;
		var notifyOnSuccess = false;

		try
		{
			_taskManager.Write("Start RemoveCustomersPartnerRelationshipTask");

			var topTask = _taskManager.TopTask;

			initiatorEmail = topTask.GetParamValue("NOTIFY_EMAIL").ToString();

			// The ?? fallback only applies when ToString returns null. Any other non-boolean text
			// makes bool.Parse throw, and the general catch below handles it.
			notifyOnFail = bool.Parse(topTask.GetParamValue("NOTIFY_ON_FAIL").ToString() ?? "false");
			notifyOnSuccess = bool.Parse(topTask.GetParamValue("NOTIFY_ON_SUCCESS").ToString() ?? "false");

			result = _microsoftOnlineServicesController.Value.RemoveCustomersPartnerRelationship();
		}
		catch (OperationCanceledException) // service is stopping
		{
			// Cancellation is rethrown untouched so the scheduler sees it. The finally block still
			// runs and may still send a notification.
			throw;
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);

			// The exception text goes into InfoMessages, not ErrorCodes, so it shows in the
			// letter's message list rather than in ErrorMessage.
			result.InfoMessages.Add(ex.Message);
		}
		finally
		{
			_taskManager.Write("End RemoveCustomersPartnerRelationshipTask");

			bool hasErrors = !result.IsSuccess;

			// With both flags set, mail is always sent. With only notifyOnFail, mail is sent just
			// when hasErrors is true. With only notifyOnSuccess, it is sent just when hasErrors is
			// false. With neither flag, no mail is sent.
			if ((notifyOnFail && notifyOnSuccess) ||
				(notifyOnFail && hasErrors) ||
				(notifyOnSuccess && !hasErrors))
				SendNotifyMessage(result, hasErrors, effectiveUserId, initiatorEmail);
		}
	}

	private void SendNotifyMessage(Providers.Base.ResultObjects.ResultObject result, bool isFail, int userId, string initiatorEmail)
	{
		// The letter's user and recipient come from the top task's UserId. The template is looked
		// up for the security-context user passed in as userId.
		var user = _userController.Value.GetUser(_taskManager.TopTask.UserId);

		var isHtml = user.HtmlMail;

		var template = _userController.Value.GetMailTemplate(userId, "RemoveCustomersPartnerRelationshipLetter");

		var from = template.From;
		var cc = template.CC;
		var subject = template.Subject;
		var priority = template.Priority;
		var body = isHtml ? template.HtmlBody : template.TextBody;

		var model = new TaskResultInformationLetter
		{
			Result = isFail ? "Fail" : "Success",
			IsFail = isFail,
			ErrorMessage = result.ErrorCodes.Aggregate("", (s, s1) => s + s1 + ",").TrimEnd(','),
			InfoMessages = result.InfoMessages,
		};

		// An empty or null NOTIFY_EMAIL falls back to the task user's own address.
		var recipient = string.IsNullOrEmpty(initiatorEmail) ? user.Email : initiatorEmail;

		var templateHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
		body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
		subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

		_taskManager.WriteParameter("to", recipient);
		_taskManager.WriteParameter("subject", subject);

		_mailHelper.Value.SendMessage(
			from,
			recipient,
			cc,
			subject,
			body,
			_userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
			priority,
			isHtml);
	}
}
