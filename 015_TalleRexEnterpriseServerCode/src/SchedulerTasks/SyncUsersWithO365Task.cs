using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Email;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// One-shot task: applies an O365 sync status to the given accounts, clears the organization's
	/// pending flag, mails the per-user outcome, then deletes its own schedule.
	/// </summary>
	public class SyncUsersWithO365Task : SchedulerTask
	{
		public const string ScheduleTaskId = "SCHEDULE_TASK_SYNC_USERS_WITH_O365";
		public const string ItemIDParameter = "ITEM_ID";
		public const string AccountIdsSerializedParameter = "ACCOUNT_IDS_SERIALIZED";
		public const string SyncStatusParameter = "SYNC_STATUS";
		public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

		public override void DoWork()
		{
			// These are declared outside the try so the finally block can use them. After an early
			// failure they stay at itemId 0, a null customer and an empty result list.
			UserInfo customer = null;
			int itemId = 0;
			string initiatorEmail = "";
			List<Tuple<string, string>> assignLicenseResult = new List<Tuple<string, string>>();
			try
			{
				TaskManager.Write("Start SyncUsersWithO365Task");
				BackgroundTask topTask = TaskManager.TopTask;
				// int.Parse and bool.Parse throw on bad values, which lands in the catch and then
				// the finally.
				itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
				string accountIdsSerialized = topTask.GetParamValue(AccountIdsSerializedParameter).ToString();
				bool syncStatus = bool.Parse(topTask.GetParamValue(SyncStatusParameter).ToString());
				initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();

				// Expects a JSON int array. For example, "[12,15]" is logged as "12;15".
				int[] accountIds = JsonConvert.DeserializeObject<int[]>(accountIdsSerialized);
				TaskManager.WriteParameter("itemId", itemId);
				TaskManager.WriteParameter("accountIdsSerialized", accountIds.Aggregate("", (ids, id) => ids + id.ToString() + ";").TrimEnd(';'));

				Organization org = OrganizationController.GetOrganization(itemId);
				customer = PackageController.GetPackageOwner(org.PackageId);

				// Each tuple is (user principal name, error text). A null or empty error means
				// success.
				assignLicenseResult = Singleton<Office365SyncController>
					.Inst.SetUsersSynchronizationWithO365(itemId, accountIds, syncStatus);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				// The pending flag is cleared even when the sync throws.
				OrganizationO365Settings settings = OrganizationController.GetOrganizationO365Settings(itemId);
				settings.BatchSyncUsersWithO365Pending = false;
				OrganizationController.UpdateOrganizationO365Settings(itemId, settings);
				TaskManager.Write("End SyncUsersWithO365Task");

				bool isFail = assignLicenseResult.Any(item => !String.IsNullOrEmpty(item.Item2));
				SendNotifyMessage(assignLicenseResult, isFail, customer, initiatorEmail);

				// Removing the schedule keeps this task from running again.
				DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
			}
		}

		private void SendNotifyMessage(List<Tuple<string, string>> assignLicenseResult, bool isFail, UserInfo customer, string initiatorEmail)
		{
			UserInfoInternal notificationReceiver = UserController.GetUser(TaskManager.TopTask.UserId);
			bool isHtmlNotificationReceiver = notificationReceiver.HtmlMail;

			// The template comes from the customer, while HTML versus text follows the
			// notification receiver.
			MailTemplateItem tpl = UserController.GetMailTemplate(customer.UserId, "SyncUsersWithO365Letter");

			string from = tpl.From;
			string cc = tpl.CC;
			string subject = tpl.Subject;
			System.Net.Mail.MailPriority priority = tpl.Priority;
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

			TemplateHashtable hashtable = item.GetTemplateHashtable();

			subject = PackageController.EvaluateTemplate(subject, hashtable);
			body = PackageController.EvaluateTemplate(body, hashtable);

			// The initiator's address takes precedence. Otherwise the mail goes to the user who
			// owns the task.
			string to = string.IsNullOrEmpty(initiatorEmail) ? notificationReceiver.Email : initiatorEmail;


			TaskManager.WriteParameter("to", to);
			TaskManager.WriteParameter("subject", subject);

			int result = MailHelper.SendMessage(from, to, cc, subject, body,
				UserController.GetUserGlobalMailCSSSettings(notificationReceiver.UserId),
				priority, isHtmlNotificationReceiver, null, null);
		}
	}
}
