/*
 * Syncs Mailchimp members for the owner of the current background task's package, then mails one
 * report per enabled list. The top task's parameters supply the notification addresses and three
 * list slots, each made of an id, a name and a use flag. Members for all enabled lists are synced
 * in a single call. The combined result is then split by list id, one report per list. Any
 * exception, such as a non-boolean flag, is logged through WriteError, and the end message is
 * still written afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.Mailchimp;

namespace TalleRex.EnterpriseServer
{
	public class MailchimpSyncTask : SchedulerTask
	{
		private readonly Lazy<IPackageController> _packageController;
		private readonly Lazy<IMailchimpController> _mailchimpController;
		private readonly Lazy<ITaskManager> _taskManager;

		public MailchimpSyncTask(Lazy<IPackageController> packageController, Lazy<IMailchimpController> mailchimpController, Lazy<ITaskManager> taskManager)
		{
			_taskManager = taskManager;
			_packageController = packageController;
			_mailchimpController = mailchimpController;
		}

		public override void DoWork()
		{
			try
			{
				_taskManager.Value.Write("Start MailchimpSyncTask");

				var task = _taskManager.Value.TopTask;

				var emailAddressesToNotify = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

				var list1Id = task.GetParamValue("LIST1_ID").ToString();
				var list1Name = task.GetParamValue("LIST1_NAME").ToString();
				// Boolean.Parse accepts only "True" or "False" text, ignoring case and surrounding
				// whitespace; anything else throws, and the catch below logs it.
				var list1Use = Boolean.Parse(task.GetParamValue("LIST1_USE").ToString());

				var list2Id = task.GetParamValue("LIST2_ID").ToString();
				var list2Name = task.GetParamValue("LIST2_NAME").ToString();
				var list2Use = Boolean.Parse(task.GetParamValue("LIST2_USE").ToString());

				var list3Id = task.GetParamValue("LIST3_ID").ToString();
				var list3Name = task.GetParamValue("LIST3_NAME").ToString();
				var list3Use = Boolean.Parse(task.GetParamValue("LIST3_USE").ToString());

				var user = _packageController.Value.GetPackageOwner(task.PackageId);
				// All three ids are logged whether or not their slot is enabled.
				_taskManager.Value.WriteParameter("user", user.Username);
				
				_taskManager.Value.WriteParameter("list1Id", list1Id);
				_taskManager.Value.WriteParameter("list2Id", list2Id);
				_taskManager.Value.WriteParameter("list3Id", list3Id);

				// Holds only the enabled ids, in slot order; for example, slots 1 and 3 enabled
				// gives [list1Id, list3Id], and no slots enabled passes an empty array.
				var list = new List<string>();

				if (list1Use)
				{
					list.Add(list1Id);
				}
				if (list2Use)
				{
					list.Add(list2Id);
				}
				if (list3Use)
				{
					list.Add(list3Id);
				}

				// Each result item carries the ListId it belongs to, so each report below gets
				// only the items matching its own slot's id; two slots with the same id would
				// receive the same items.
				var result = _mailchimpController.Value.SyncMailchimpMembers(user.UserId, list.ToArray());
				if (list1Use)
				{
					_mailchimpController.Value.SendMailchimpSyncReport(user, result.Where(i => i.ListId == list1Id), emailAddressesToNotify, list1Name, list1Id);
				}
				if (list2Use)
				{
					_mailchimpController.Value.SendMailchimpSyncReport(user, result.Where(i => i.ListId == list2Id), emailAddressesToNotify, list2Name, list2Id);
				}
				if (list3Use)
				{
					_mailchimpController.Value.SendMailchimpSyncReport(user, result.Where(i => i.ListId == list3Id), emailAddressesToNotify, list3Name, list3Id);
				}
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
			}

			// Sits outside the try, so it is written after success and after a logged failure
			// alike.
			_taskManager.Value.Write("End MailchimpSyncTask");
		}
	}
}
