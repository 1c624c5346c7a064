/*
 * Scheduled job that synchronizes up to three Mailchimp lists for the package owner and mails one
 * report per list. For each of three list slots it reads an id, a name and a use flag from the top
 * task, plus a notification address. It collects the ids of enabled slots and runs one sync call
 * for all of them. The results are then filtered by list id into a separate report for each
 * enabled slot. Exceptions are logged and swallowed, and the end marker is always written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Common;
using Newtonsoft.Json;

using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Mailchimp;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Mailchimp synchronize task.
    /// </summary>
    public class MailchimpSyncTask : SchedulerTask
    {
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start MailchimpSyncTask");
                
                // task context
                var task = TaskManager.TopTask;
                
                var notifyAddress = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                var list1Id = task.GetParamValue("LIST1_ID").ToString();
                var list1Name = task.GetParamValue("LIST1_NAME").ToString();
                // bool.Parse accepts only "True" or "False", in any letter case; any other value
                // throws into the catch and skips the whole sync.
                var list1Use = bool.Parse(task.GetParamValue("LIST1_USE").ToString());

                var list2Id = task.GetParamValue("LIST2_ID").ToString();
                var list2Name = task.GetParamValue("LIST2_NAME").ToString();
                var list2Use = bool.Parse(task.GetParamValue("LIST2_USE").ToString());

                var list3Id = task.GetParamValue("LIST3_ID").ToString();
                var list3Name = task.GetParamValue("LIST3_NAME").ToString();
                var list3Use = bool.Parse(task.GetParamValue("LIST3_USE").ToString());

                var packageOwner = PackageController.GetPackageOwner(task.PackageId);

                TaskManager.WriteParameter("user", packageOwner.Username);
                TaskManager.WriteParameter("list1Id", list1Id);
                TaskManager.WriteParameter("list2Id", list2Id);
                TaskManager.WriteParameter("list3Id", list3Id);

                // With no slot enabled, an empty array is still passed to SyncMailchimpMembers.
                var listIdsToSync = new List<string>();
                
                if (list1Use)
                {
                    listIdsToSync.Add(list1Id);        
                }

                if (list2Use)
                {
                    listIdsToSync.Add(list2Id);
                }

                if (list3Use)
                {
                    listIdsToSync.Add(list3Id);
                }

                // One call covers all enabled lists; its results are split by ListId for the
                // reports below.
                var syncResults = Singleton<MailchimpController>.Inst.SyncMailchimpMembers(packageOwner.UserId, listIdsToSync.ToArray());

                if (list1Use)
                {
                    // Matching is by list id only, so two enabled slots with the same id would
                    // each report the results for both.
                    Singleton<MailchimpController>.Inst.SendMailchimpSyncReport(packageOwner,
                        syncResults.Where(i => i.ListId == list1Id), notifyAddress, list1Name, list1Id);
                }

                if (list2Use)
                {
                    Singleton<MailchimpController>.Inst.SendMailchimpSyncReport(packageOwner,
                        syncResults.Where(i => i.ListId == list2Id), notifyAddress, list2Name, list2Id);
                }

                if (list3Use)
                {
                    Singleton<MailchimpController>.Inst.SendMailchimpSyncReport(packageOwner,
                        syncResults.Where(i => i.ListId == list3Id), notifyAddress, list3Name, list3Id);
                }
            }
            catch (Exception ex)
            {
                // An exception in the sync or in any report stops the reports after it.
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End MailchimpSyncTask");
        }
    }
}
