/*
 * Runs as a scheduled background job that turns Office 365 synchronization on or off for a list of
 * accounts in one organization, then mails the per-user outcome. DoWorkAsync reads its inputs from
 * the top task's parameters, resolves the customer who owns the organization's package and calls
 * the sync controller. The controller returns a list of (user principal name, error text) pairs,
 * and that list is shared with SendNotifyMessage. In its finally block, DoWorkAsync clears the
 * organization's pending batch-sync flag, sends the notification and deletes the schedule that
 * started it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
	public class SyncUsersWithO365Task : SchedulerTask
	{
		/// <summary>
		/// Parameter names that the scheduler sets on the top task; DoWorkAsync reads each one with
		/// ToString and Parse, so a value that does not parse throws inside the try and is only
		/// logged.
		/// </summary>
		public const string ScheduleTaskId = "SCHEDULE_TASK_SYNC_USERS_WITH_O365";
		public const string ItemIDParameter = "ITEM_ID";
		public const string AccountIdsSerializedParameter = "ACCOUNT_IDS_SERIALIZED";
		public const string SyncStatusParameter = "SYNC_STATUS";
		public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

		/// <summary>
		/// The controllers are held as Defer and reached through Value only at the point of use.
		/// </summary>
		private readonly IDataProvider _dataProvider;
		private readonly Defer<IMailHelper> _mailHelper;
		private readonly Defer<IOffice365SyncController> _office365SyncController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly SecurityContext _securityContext;
		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		public SyncUsersWithO365Task(SecurityContext securityContext, Defer<IOrganizationController> organizationController,
			Defer<IPackageController> packageController, Defer<IUserController> userController, ITaskManager taskManager,
			Defer<IMailHelper> mailHelper, IDataProvider dataProvider, Defer<IOffice365SyncController> office365SyncController)
		{
			_securityContext = securityContext;
			_organizationController = organizationController;
			_packageController = packageController;
			_userController = userController;
			_taskManager = taskManager;
			_mailHelper = mailHelper;
			_dataProvider = dataProvider;
			_office365SyncController = office365SyncController;
		}

		public override async Task DoWorkAsync()
		{
			await Task.CompletedTask;
			// These are declared before the try so the finally block can use them; if reading
			// parameters fails early, the finally runs with item id 0, a null customer and an
			// empty result list.
			UserInfo customer = null;
			int itemId = 0;
			string initiatorEmail = "";
			List<Tuple<string, string>> assignLicenseResult = new List<Tuple<string, string>>();
			try
			{
				_taskManager.Write("Start SyncUsersWithO365Task");
				BackgroundTask topTask = _taskManager.TopTask;
				itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
				string accountIdsSerialized = topTask.GetParamValue(AccountIdsSerializedParameter).ToString();
				bool syncStatus = bool.Parse(topTask.GetParamValue(SyncStatusParameter).ToString());
				initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();

				// The account ids arrive as a JSON array, for example [12,15], and are logged as
				// "12;15": each id gets a trailing semicolon and the last one is trimmed.
				int[] accountIds = JsonConvert.DeserializeObject<int[]>(accountIdsSerialized);
				_taskManager.WriteParameter("itemId", itemId);
				_taskManager.WriteParameter("accountIdsSerialized", accountIds.Aggregate("", (ids, id) => ids + id.ToString() + ";").TrimEnd(';'));

				Organization org = _organizationController.Value.GetOrganization(itemId);
				// The package owner is the customer whose mail template and details are used for
				// the notification.
				customer = _packageController.Value.GetPackageOwner(org.PackageId);

				// Each returned pair is (user principal name, error text); an empty error text
				// means that user succeeded.
				assignLicenseResult = _office365SyncController
					.Value.SetUsersSynchronizationWithO365(itemId, accountIds, syncStatus);
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			finally
			{
				// The pending flag is cleared even after a failed sync, so the organization is not
				// left marked as having a batch sync in progress.
				OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				settings.BatchSyncUsersWithO365Pending = false;
				_organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
				_taskManager.Write("End SyncUsersWithO365Task");

				// A single pair with non-empty error text marks the whole run as failed.
				bool isFail = assignLicenseResult.Any(item => !String.IsNullOrEmpty(item.Item2));
				SendNotifyMessage(assignLicenseResult, isFail, customer, initiatorEmail);

				// Removes the schedule behind this task, acting as the current security-context
				// user.
				_dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
			}
		}

		/// <summary>
		/// The receiver is the user who owns the top task, and that user's HtmlMail setting chooses
		/// between the HTML and text bodies of the customer's SyncUsersWithO365Letter template.
		/// Subject and body are evaluated against a hashtable built from the customer and one line
		/// per user, with empty error text shown as "Success". The mail goes to initiatorEmail when
		/// it is set, otherwise to the receiver's own address.
		/// </summary>
		private void SendNotifyMessage(List<Tuple<string, string>> assignLicenseResult, bool isFail, UserInfo customer, string initiatorEmail)
		{
			UserInfoInternal notificationReceiver = _userController.Value.GetUser(_taskManager.TopTask.UserId);
			bool isHtmlNotificationReceiver = notificationReceiver.HtmlMail;

			MailTemplateItem tpl = _userController.Value.GetMailTemplate(customer.UserId, "SyncUsersWithO365Letter");

			string from = tpl.From;
			string cc = tpl.CC;
			string subject = tpl.Subject;
			global::System.Net.Mail.MailPriority priority = tpl.Priority;
			string body = (isHtmlNotificationReceiver) ? tpl.HtmlBody : tpl.TextBody;

			var item = new UsersLogInfoLetter
			{
				Customer = customer,
				UsersLogInfo = assignLicenseResult.Select(r => new UsersLogInfoLetter.UserLogInfo
				{
					UserPrincipalName = r.Item1,
					Text = r.Item2.IsNullOrEmpty() ? "Success" : r.Item2
				}).ToList()
			};

			TemplateHashtable hashtable = item.GetTemplateHashtable(_userController.Value, _organizationController.Value);

			subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
			body = _packageController.Value.EvaluateTemplate(body, hashtable);

			string to = string.IsNullOrEmpty(initiatorEmail) ? notificationReceiver.Email : initiatorEmail;


			_taskManager.WriteParameter("to", to);
			_taskManager.WriteParameter("subject", subject);

			int result = _mailHelper.Value.SendMessage(from, to, cc, subject, body,
				_userController.Value.GetUserGlobalMailCSSSettings(notificationReceiver.UserId),
				priority, isHtmlNotificationReceiver, null, null);
		}
	}
}
