/*
 * Removes user archives using two flags from the task parameters. A separate try block then mails
 * a notification built from the task's log records since its start date. The letter says "Fail"
 * when TaskManager.HasErrors finds errors, including one logged by the first catch block, so a
 * failed removal still sends a notification.
 */
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer
{
    public class RemoveUsersArchivesTask : SchedulerTask
    {
        public override void DoWork()
        {
            // Assigned again after the first try block, because the assignment inside it is not
            // definitely reached.
            BackgroundTask topTask;
            // Stays empty if parameter reading fails, and SendNotifyMessage then mails the model
            // user's own address.
            string mailTo = string.Empty;
            bool hasErrors;
            try
            {
                TaskManager.Write("Start RemoveUsersArchivesTask");

                topTask = TaskManager.TopTask;
                // bool.Parse accepts only "True" or "False", ignoring case; any other value throws
                // into the catch block.
                bool removeEmptyArchives = bool.Parse(topTask.GetParamValue("REMOVE_EMPTY_ARCHIVES").ToString());
                bool removeArchivesOlderThen = bool.Parse(topTask.GetParamValue("REMOVE_ARCHIVES_OLDER_THAN").ToString());
                mailTo = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY").ToString();

                TaskManager.WriteParameter("removeEmptyArchives", removeEmptyArchives);
                TaskManager.WriteParameter("removeArchivesOlderThen", removeArchivesOlderThen);

                OrganizationController.RemoveArchives(removeEmptyArchives, removeArchivesOlderThen);

            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            TaskManager.Write("End RemoveUsersArchivesTask");

            topTask = TaskManager.TopTask;
            // Checked after the removal step, so an error logged by the catch above makes the
            // letter report "Fail".
            hasErrors = TaskManager.HasErrors(topTask);

            try
            {
                TaskManager.Write("Sending Notification Message");

                if (topTask != null)
                {
                    // Collects only the log records written since this task started.
                    List<BackgroundTaskLogRecord> logRecords = TaskController.GetLogs(topTask, topTask.StartDate);
                    SendNotifyMessage(logRecords, hasErrors, mailTo);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

        }

        private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, string mailTo)
        {
            // The model is built for the task's effective user, whose record supplies the
            // template, the HTML flag, the CSS settings and the fallback recipient.
            RemoveUsersArchivesLetter model = RemoveUsersArchivesLetterExtension.GetModel(TaskManager.TopTask.EffectiveUserId, logRecords, isFail ? "Fail" : "Success");

            mailTo = StringExtensions.IsNullOrEmpty(mailTo) ? model.User.Email : mailTo;

            MailTemplateItem mailTemplate = UserController.GetMailTemplate(model.User.UserId, "RemoveUsersArchivesLetter");

            string from = mailTemplate.From;
            string cc = mailTemplate.CC;
            string subject = mailTemplate.Subject;
            var priority = mailTemplate.Priority;
            bool isHtml = model.User.HtmlMail;
            string body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            Common.MailTemplate.TemplateHashtable hashtable = model.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, hashtable);
            body = PackageController.EvaluateTemplate(body, hashtable);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("to", mailTo);
            TaskManager.WriteParameter("subject", subject);

            MailHelper.SendMessage(from, mailTo, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(model.User.UserId), priority, isHtml);
        }
    }
}
