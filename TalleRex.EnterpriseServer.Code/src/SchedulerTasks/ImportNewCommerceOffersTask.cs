/*
 * Imports new-commerce offers through the Microsoft online services controller and can email the
 * outcome. DoWorkAsync reads the notification settings from the current top task, runs the import,
 * and in its finally block decides whether to call SendNotifyMessage. SendNotifyMessage fills a
 * mail template with the result and sends it. Cancellation is rethrown, while other exceptions are
 * logged and leave the result as a freshly constructed ResultObject.
 */
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class ImportNewCommerceOffersTask : SchedulerTask
	{
		private readonly SecurityContext _securityContext;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly IDataProvider _dataProvider;
		private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

		public ImportNewCommerceOffersTask(
			SecurityContext securityContext,
			Defer<IUserController> userController,
			Defer<IOrganizationController> organizationController,
			Defer<IPackageController> packageController,
			ITaskManager taskManager,
			Defer<IMailHelper> mailHelper,
			IDataProvider dataProvider,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController)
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

		public override async global::System.Threading.Tasks.Task DoWorkAsync()
		{
			// The body has no real awaits, so everything after this runs synchronously.
			await global::System.Threading.Tasks.Task.CompletedTask;
			var userId = _securityContext.User.UserId;
			// These defaults sit outside the try so the finally block can still read them if
			// reading the parameters throws; notifications stay off unless the parameters enable
			// them.
			var initiatorEmail = string.Empty;
			var result = new ResultObject();
			var notifyOnFail = false;
			var notifyOnSuccess = false;

			try
			{
				_taskManager.Write("Start ImportNewCommerceOffersTask");
				var taskInfo = _taskManager.TopTask;
				initiatorEmail = taskInfo.GetParamValue("NOTIFY_EMAIL")?.ToString();
				// A missing parameter falls back to "false". A value other than true or false
				// makes bool.Parse throw, which the general catch logs before the import runs.
				notifyOnFail = bool.Parse(taskInfo.GetParamValue("NOTIFY_ON_FAIL")?.ToString() ?? "false");
				notifyOnSuccess = bool.Parse(taskInfo.GetParamValue("NOTIFY_ON_SUCCESS")?.ToString() ?? "false");

				result = _microsoftOnlineServicesController.Value.ImportNewCommerceOffers();
			}
			catch (global::System.OperationCanceledException)
			{
				// The finally block still runs after this rethrow, so a cancelled task can still
				// send a notification.
				throw;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			finally
			{
				_taskManager.Write("End ImportNewCommerceOffersTask");

				var isFail = !result.IsSuccess;

				// Both flags set means mail on any outcome; otherwise the flag must match the
				// outcome. For example, notifyOnFail true, notifyOnSuccess false and IsSuccess
				// true sends nothing.
				if ((notifyOnFail && notifyOnSuccess) || (notifyOnFail && isFail) || (notifyOnSuccess && !isFail))
				{
					SendNotifyMessage(result, isFail, userId, initiatorEmail);
				}
			}
		}

		private void SendNotifyMessage(ResultObject result, bool isFail, int userId, string initiatorEmail)
		{
			// The recipient and the CSS settings come from the top task's user, while the template
			// is looked up for the security-context userId captured earlier; these two users may
			// differ.
			var user = _userController.Value.GetUser(_taskManager.TopTask.UserId);
			var htmlMail = user.HtmlMail;
			var letter = _userController.Value.GetMailTemplate(userId, "ImportNewCommerceOffersLetter");
			var from = letter.From;
			var cc = letter.CC;
			var subject = letter.Subject;
			var priority = letter.Priority;
			var body = htmlMail ? letter.HtmlBody : letter.TextBody;

			// ErrorMessage joins the error codes with commas, so codes "A" and "B" become "A,B",
			// and no codes give "".
			var templateParams = new TalleRex.EnterpriseServer.Base.MailTemplate.Models.TaskResultInformationLetter()
			{
				Result = isFail ? "Fail" : "Success",
				IsFail = isFail,
				ErrorMessage = result.ErrorCodes.Select(s => s + ',').Aggregate("", (s, s1) => s + s1).TrimEnd(','),
				InfoMessages = result.InfoMessages
			};

			// A NOTIFY_EMAIL value, when present, replaces the user's own address.
			var to = string.IsNullOrEmpty(initiatorEmail) ? user.Email : initiatorEmail;

			var templateHashtable = templateParams.GetTemplateHashtable(_userController.Value, _organizationController.Value);
			// The body and the subject are both evaluated against the same hashtable, so
			// placeholders resolve the same way in each.
			body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
			subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

			_taskManager.WriteParameter("to", to);
			_taskManager.WriteParameter("subject", subject);

			_mailHelper.Value.SendMessage(from,
				to,
				cc,
				subject,
				body,
				_userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
				priority,
				htmlMail);
		}
	}
}
