/*
 * Refreshes Azure rate cards for the task's package and can mail a summary of the run's log.
 * DoWork reads two notification flags from the task parameters and runs the update. It then asks
 * TaskManager.HasErrors whether the top task recorded errors, and uses the answer with the flags
 * to decide whether to send mail. SendNotifyMessage fills the "AzureRateCardCollectorLetter"
 * template from the log records and sends one message to each address listed in
 * EMAIL_ADDRESSES_TO_NOTIFY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class AzureRateCardsUpdateTask : SchedulerTask
    {
        private static readonly string NOTIFY_ON_FAIL = "NOTIFY_ON_FAIL";
        private static readonly string NOTIFY_ON_SUCCESS = "NOTIFY_ON_SUCCESS";

        public const string TaskId = "SCHEDULE_TASK_AZURE_RATECARDS_COLLECT";

        public override void DoWork()
        {
            var topTask = TaskManager.TopTask;
            bool notifyOnFail = false;
            bool notifyOnSuccess = false;

            TaskManager.Write("Start AzureRateCardsUpdateTask");
            try
            {
                // bool.Parse accepts only "true" or "false", ignoring case. A parameter that is
                // missing or holds any other value throws here. In that case the rate card update
                // below is skipped, and any flag not yet parsed stays false.
                notifyOnFail = bool.Parse((topTask.GetParamValue(NOTIFY_ON_FAIL)).ToString());
                notifyOnSuccess = bool.Parse((topTask.GetParamValue(NOTIFY_ON_SUCCESS)).ToString());

                AzureSubscriptionsController.UpdateAzureRateCards(topTask.PackageId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End AzureRateCardsUpdateTask");

            // The top task is read again after the update so that the error check and the log read
            // use its current state.
            topTask = TaskManager.TopTask;
            var hasError = TaskManager.HasErrors(topTask);
            // With both flags set, mail is always sent. With only the fail flag, mail goes out
            // only when there were errors; with only the success flag, only when there were none.
            // With neither flag, no mail is sent. For example, notifyOnFail=true,
            // notifyOnSuccess=false and hasError=false sends nothing.
            if ((notifyOnFail && notifyOnSuccess) || (notifyOnFail && hasError) || (notifyOnSuccess && !hasError))
            {
                try
                {
                    TaskManager.Write("Sending Notification Message");
                    if (topTask != null)
                    {
                        // Only the log records written since the task's start date are collected
                        // for the letter.
                        var logRecords = TaskController.GetLogs(topTask, topTask.StartDate);
                        SendNotifyMessage(logRecords, hasError);
                    }
                }
                catch (Exception ex)
                {
                    TaskManager.WriteError(ex);
                }
            }

        }

        /// <summary>
        /// isFail chooses the Result text in the letter. The template's From value is the sender,
        /// and its CC value is passed on as the bcc argument of every send.
        /// </summary>
        private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail)
        {
            string subject;
            string body;
            MailPriority priority;
            UserInfoInternal user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
            bool isHtml = user.HtmlMail;

            TalleRex.EnterpriseServer.MailTemplate.MailTemplateItem customMessage = UserController.GetMailTemplate(user.UserId, "AzureRateCardCollectorLetter");
            string from = customMessage.From;
            string bcc = customMessage.CC;

            // When there are no log records, nothing is built and no mail is sent.
            if (logRecords.Any())
            {
                // The HTML or text body is chosen by the mail preference of the user the task runs
                // as.
                body = isHtml ? customMessage.HtmlBody : customMessage.TextBody;
                subject = customMessage.Subject;
                priority = customMessage.Priority;

                var model = AzureUtilizationRecordsCollectorLetterExtension.GetModel(logRecords, user, isHtml);
                // The date uses the short date pattern of the current culture.
                model.Date = DateTime.Today.ToString("d");
                model.Result = isFail ? "with Fail" : "Success";
                var ht = model.GetTemplateHashtable();
                // Placeholders in both the subject and the body are replaced from the same
                // hashtable built from the model.
                subject = PackageController.EvaluateTemplate(subject, ht);
                body = PackageController.EvaluateTemplate(body, ht);

                var emails = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
                if (!string.IsNullOrEmpty(emails?.ToString()))
                {
                    // The address list is split on ';' and each part is trimmed, so "first;
                    // second" produces two separate sends with the same subject and body.
                    Array.ForEach(emails.ToString().Split(';').Select(m => m.Trim()).ToArray(), t =>
                    {
                        TaskManager.WriteParameter("to", t);
                        TaskManager.WriteParameter("subject", subject);
                        MailHelper.SendMessage(from, t, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, null, null);
                    });
                }

            }
        }

    }
}
