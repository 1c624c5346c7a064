/*
 * Refreshes the Azure plan utilization records for the task's package, then may mail the run's log
 * to a list of addresses. DoWork reads two boolean task parameters and builds a period string. It
 * calls AzureSubscriptionsController and logs any exception instead of rethrowing. It then asks
 * TaskManager whether the top task has errors and uses that flag and the two parameters to decide
 * whether to call SendNotifyMessage. SendNotifyMessage fills the
 * "AzurePlanUtilizationRecordsUpdateLetter" template from the log records and sends one message
 * for each address.
 */
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution;
using System;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class AzurePlanUtilizationRecordsUpdateTask : SchedulerTask
    {
        public override void DoWork()
        {
            TaskManager.Write("Start AzurePlanUtilizationRecordsUpdateTask");

            BackgroundTask task;

            // These start false and empty so they are defined after the try. If reading
            // NOTIFY_ON_FAIL throws, both flags stay false and no notification is sent.
            var notify_on_fail = false;
            var notify_on_success = false;
            var period = "";
            try
            {
                task = TaskManager.TopTask;

                notify_on_fail = bool.Parse(task.GetParamValue("NOTIFY_ON_FAIL").ToString());
                notify_on_success = bool.Parse(task.GetParamValue("NOTIFY_ON_SUCCESS").ToString());
                // The period runs from the first day of the previous month to the last day of the
                // current month. AddMonths(1).AddDays(-1) from the first of the month always lands
                // on that month's last day, whatever its length.
                var currentDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                var fromDate = currentDate.AddMonths(-1);
                var toDate = currentDate.AddMonths(1).AddDays(-1);
                period = string.Format("{0:yyyy-MM-dd}...{1:yyyy-MM-dd}", fromDate, toDate);
                AzureSubscriptionsController.UpdateAzurePlanUtilizationRecords(task.PackageId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End AzurePlanUtilizationRecordsUpdateTask");

            // The top task is read again here because the assignment inside the try is not
            // definitely reached. The hasErrors flag later becomes the isFail argument of the
            // letter.
            task = TaskManager.TopTask;
            // A message is sent when both flags are set, whatever the outcome. It is also sent
            // when only NOTIFY_ON_FAIL is set and errors exist, or when only NOTIFY_ON_SUCCESS is
            // set and there are none.
            var hasErrors = TaskManager.HasErrors(task);
            //Send notification
            if ((notify_on_fail && notify_on_success) ||
                (notify_on_fail && hasErrors)
                || (notify_on_success && !hasErrors))
            {
                // Failures while building or sending the notification are logged here and do not
                // propagate out of DoWork.
                try
                {
                    TaskManager.Write("Sending Notification Message");

                    //Get task full log
                    if (task != null)
                    {
                        // Only records from the task's start date are fetched, so the letter
                        // reflects this run's log.
                        var logRecords = TaskController.GetLogs(task, task.StartDate);

                        SendNotifyMessage(logRecords, hasErrors, period);
                    }
                }
                catch (Exception ex)
                {
                    TaskManager.WriteError(ex);
                }
            }
        }
        
        private void SendNotifyMessage(System.Collections.Generic.List<BackgroundTaskLogRecord> logRecords , bool isFail, string period)
        {
            
                var activeUser = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
                var isHtml = activeUser.HtmlMail;
                var template = UserController.GetMailTemplate(activeUser.UserId, "AzurePlanUtilizationRecordsUpdateLetter");

                // With no log records nothing is sent, even when the flags asked for a
                // notification.
                if (logRecords.Any())
                {
                    var body = isHtml ? template.HtmlBody : template.TextBody;
                    var subject = template.Subject;
                    var priority = template.Priority;

                    var strem = logRecords.GetModel(activeUser, isHtml);

                    strem.Period = period;
                    // This text is placed into the template as Result, together with the Period
                    // computed in DoWork.
                    strem.Result = isFail ? "with Fail" : "Success";

                    var tmpH = strem.GetTemplateHashtable();

                    subject = PackageController.EvaluateTemplate(subject, tmpH);
                    body = PackageController.EvaluateTemplate(body, tmpH);

                    var to = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
                    if (!string.IsNullOrEmpty(to?.ToString()))
                    {
                        // The parameter is split on ';' and each entry is trimmed, so "a@x; b@y"
                        // produces two separate sends. The recipient and subject are logged before
                        // each send.
                        Array.ForEach(to.ToString().Split(';').Select(m => m.Trim()).ToArray(), t =>
                        {
                            TaskManager.WriteParameter("to", t);
                            TaskManager.WriteParameter("subject", subject);
                            MailHelper.SendMessage(template.From, t, template.CC, subject, body, UserController.GetUserGlobalMailCSSSettings(activeUser.UserId), priority, isHtml);
                        });
                    }
                }
        }
    }
}
