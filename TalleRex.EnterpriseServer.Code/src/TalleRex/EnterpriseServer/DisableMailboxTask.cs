/*
 * Turns off a mailbox account as a one-time scheduled job. It optionally exports the mailbox
 * first, then downgrades the Exchange account and applies the forwarding settings passed in as
 * serialized XML. Whatever happens inside the try, the account's deleted-mailbox flag is cleared
 * and the task's schedule is deleted.
 */
using System;
using TalleRex.EnterpriseServer.Base.Scheduling;
using System.Collections.Generic;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common.Controllers;
using TalleRex.EnterpriseServer.Code.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class DisableMailboxTask : SchedulerTask
    {
        public override void DoWork()
        {
            int accountId = Convert.ToInt32(TaskManager.TopTask.GetParamValue("ACCOUNT_ID"));
            int itemId = Convert.ToInt32(TaskManager.TopTask.GetParamValue("ITEM_ID"));
            bool archive = Convert.ToBoolean(TaskManager.TopTask.GetParamValue("ARCHIVE"));
            // These lookups and the parameter reads sit outside the try, so an exception here
            // bypasses the finally block and leaves the flag and the schedule as they were.
            Organization org = ExchangeServerController.GetOrganization(itemId, true);
            ExchangeAccount ea = ExchangeServerController.GetAccount(itemId, accountId, true);
            List<ExchangeMailForwarding> forwardsToDisable = ObjectUtils.Deserialize<List<ExchangeMailForwarding>>(TaskManager.TopTask.GetParamValue("EMAIL_FORWARDINGS_XML").ToString());

            try
            {
                if (archive)
                {
                    try
                    {
                        string status = OrganizationController.ExportMailbox(org, ea, itemId);
                        // A null status from ExportMailbox counts as a failed export; throwing
                        // here skips the downgrade and forwarding steps.
                        if (status == null)
                        {
                            DataProvider.SetDeletedExchangeMailbox(ea.AccountId, false);
                            throw new Exception("Error acquired on mailbox archiving");
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }

                ExchangeServerController.DowngradeExchangeAccount(itemId, accountId);
                ExchangeServerController.SetEmailForwardings(itemId, forwardsToDisable, ea, org);
            }
            finally
            {
                DataProvider.SetDeletedExchangeMailbox(accountId, false);
                SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
            }
        }
    }
}
