/*
 * Runs as a scheduled task that removes expired Azure guest users through the shared
 * GuestUsersController instance, then mails a report of the removed items for the package owner to
 * the address in the EMAIL_ADDRESS_TO_NOTIFY parameter. Any exception, including a null parameter
 * value, is logged and ends the work early, but the end message is still written.
 */
using System;
using System.Net.Mail;
using System.Timers;

using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer
{
    public class AzureRemoveExpiredGuestUsersTask : SchedulerTask
    {
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start AzureRemoveExpiredGuestUsersTask");

                BackgroundTask topTask = TaskManager.TopTask;

                string email = ((string)topTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY")).ToString();
                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                var parsedItems = Singleton<GuestUsersController>.Inst.RemoveExpiredAzureGuestUsers();
                Singleton<GuestUsersController>.Inst.SendRemoveExpiredAzureGuestUsersReport(user, parsedItems, email);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End AzureRemoveExpiredGuestUsersTask");
        }
    }
}
