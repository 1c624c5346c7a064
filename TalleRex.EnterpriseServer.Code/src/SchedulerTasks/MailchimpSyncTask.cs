/*
 * Syncs Mailchimp members for up to three configured lists and emails one sync report per enabled
 * list. Task parameters give each list's ID, name and use flag, plus the address to notify. The
 * IDs of the enabled lists go to a single sync call, whose combined results are then split by
 * ListId, one report per list. Cancellation is rethrown; any other error is logged and the run
 * ends normally.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Mailchimp;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class MailchimpSyncTask : SchedulerTask
    {
        readonly Defer<IMailchimpController> _mailchimpController;
        readonly Defer<IPackageController> _packageController;
        readonly ITaskManager _taskManager;

        public MailchimpSyncTask(Defer<IPackageController> packageController,
            Defer<IMailchimpController> mailchimpController,
            ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _mailchimpController = mailchimpController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            try
            {
                _taskManager.Write("Start MailchimpSyncTask");

                var topTask = _taskManager.TopTask;

                // The email address, list IDs and names must be present. ToString on a missing
                // value throws, and the general catch below logs it and skips the whole sync.
                var email = topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                var list1Id = topTask.GetParamValue("LIST1_ID").ToString();
                var list1Name = topTask.GetParamValue("LIST1_NAME").ToString();
                // A missing use flag counts as false. bool.Parse accepts only "true" or "false",
                // in any letter case, so other text throws and is logged like any other error.
                var list1Use = bool.Parse(topTask.GetParamValue("LIST1_USE")?.ToString() ?? "false");

                var list2Id = topTask.GetParamValue("LIST2_ID").ToString();
                var list2Name = topTask.GetParamValue("LIST2_NAME").ToString();
                var list2Use = bool.Parse(topTask.GetParamValue("LIST2_USE")?.ToString() ?? "false");

                var list3Id = topTask.GetParamValue("LIST3_ID").ToString();
                var list3Name = topTask.GetParamValue("LIST3_NAME").ToString();
                var list3Use = bool.Parse(topTask.GetParamValue("LIST3_USE")?.ToString() ?? "false");

                var owner = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.WriteParameter("user", owner.Username);
                _taskManager.WriteParameter("list1Id", list1Id);
                _taskManager.WriteParameter("list1 use", list1Use);
                _taskManager.WriteParameter("list2Id", list2Id);
                _taskManager.WriteParameter("list2 use", list2Use);
                _taskManager.WriteParameter("list3Id", list3Id);
                _taskManager.WriteParameter("list3 use", list3Use);
                // IDs are added in list order 1, 2, 3, so with only lists 1 and 3 enabled the sync
                // receives two IDs.
                var listIds = new List<string>();
                if (list1Use) listIds.Add(list1Id);
                if (list2Use) listIds.Add(list2Id);
                if (list3Use) listIds.Add(list3Id);

                // One sync call covers all enabled lists, so each report below filters the same
                // result set. The report for list 2, for example, gets only results whose ListId
                // equals list2Id.
                var allSyncResults = _mailchimpController.Value.SyncMailchimpMembers(owner.UserId, listIds.ToArray());
                if (list1Use) _mailchimpController.Value.SendMailchimpSyncReport(owner, allSyncResults.Where(i => i.ListId == list1Id), email, list1Name, list1Id);
                if (list2Use) _mailchimpController.Value.SendMailchimpSyncReport(owner, allSyncResults.Where(i => i.ListId == list2Id), email, list2Name, list2Id);
                if (list3Use) _mailchimpController.Value.SendMailchimpSyncReport(owner, allSyncResults.Where(i => i.ListId == list3Id), email, list3Name, list3Id);
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller, and the closing log line after this block
                // is not written in that case.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End MailchimpSyncTask");
        }
    }
}
