/*
 * Runs a scheduled job that refreshes Azure rate cards for the task's package and may then email
 * the task's log to a list of addresses. DoWork parses two notification flags, calls the
 * subscriptions controller, and records any exception on the current background task instead of
 * letting it escape. Afterwards it checks the task for logged errors and, depending on the flags,
 * passes the task's log records to SendNotifyMessage. That method fills a mail template using the
 * effective user's settings and sends one message per configured recipient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    public class AzureRateCardsUpdateTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_AZURE_RATECARDS_COLLECT";

        private static readonly string NOTIFY_ON_FAIL = "NOTIFY_ON_FAIL";
        private static readonly string NOTIFY_ON_SUCCESS = "NOTIFY_ON_SUCCESS";

        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<ITaskController> _taskController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMailHelper> _mailHelper;

        public AzureRateCardsUpdateTask(
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskController> taskController,
            Lazy<IMailHelper> mailHelper,
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<ITaskManager> taskManager,
            Lazy<IOrganizationController> organizationController)
        {
            _mailHelper = mailHelper;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskController = taskController;
            _userController = userController;
            _packageController = packageController;
            _taskManager = taskManager;
            _organizationController = organizationController;
        }

        public override void DoWork()
        {
            BackgroundTask topTask = _taskManager.Value.TopTask;

            bool notifyOnFail = false;
            bool notifyOnSuccess = false;
            _taskManager.Value.Write($"Start {nameof(AzureRateCardsUpdateTask)}");
            try
            {
                // Both flags are parsed before the update runs, so a non-boolean value skips the
                // update and logs the error; a flag not yet parsed stays false, so a valid
                // NOTIFY_ON_FAIL of true with a bad NOTIFY_ON_SUCCESS still gives a failure mail.
                notifyOnFail = bool.Parse(topTask.GetParamValue(NOTIFY_ON_FAIL).ToString());
                notifyOnSuccess = bool.Parse(topTask.GetParamValue(NOTIFY_ON_SUCCESS).ToString());
                _azureSubscriptionsController.Value.UpdateAzureRateCards(topTask.PackageId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write($"End {nameof(AzureRateCardsUpdateTask)}");
            // TopTask is read again so the error check and log query see the task as it stands
            // after the work and any logged error.
            topTask = _taskManager.Value.TopTask;
            bool isFail = _taskManager.Value.HasErrors(topTask);
            // Since && binds tighter than ||, both flags set means mail always, one flag means
            // mail only on the matching outcome, and neither means never.
            if (notifyOnFail && notifyOnSuccess || notifyOnFail && isFail || notifyOnSuccess && !isFail)
            {
                try
                {
                    _taskManager.Value.Write($"Sending Notification Message");
                    if (topTask != null)
                    {
                        // Only records from the task's start date onward are collected; a send
                        // failure is logged but does not change isFail, which was computed
                        // earlier.
                        List<BackgroundTaskLogRecord> logRecords = _taskController.Value.GetLogs(topTask, topTask.StartDate);
                        SendNotifyMessage(logRecords, isFail);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
            }
        }

        private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail)
        {
            // The HTML choice, template and CSS settings all come from the task's effective user.
            UserInfoInternal user = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);
            bool isHtml = user.HtmlMail;
            var mailTempate = _userController.Value.GetMailTemplate(user.UserId, "AzureRateCardCollectorLetter");

            string from = mailTempate.From;
            string bcc = mailTempate.CC;
            string subject, body;
            MailPriority priority;
            // With no log records nothing is sent.
            if (logRecords.Any())
            {
                body = isHtml ? mailTempate.HtmlBody : mailTempate.TextBody;
                subject = mailTempate.Subject;
                priority = mailTempate.Priority;
            
                var mailModel = logRecords.GetModel(user, isHtml);
                // Today's date in the current culture's short format and the result text go into
                // the model that fills placeholders in subject and body.
                mailModel.Date = DateTime.Today.ToString("d");
                mailModel.Result = isFail ? "with Fail" : "Success";

                TemplateHashtable templateHashHable = mailModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                subject = _packageController.Value.EvaluateTemplate(subject, templateHashHable);
                body = _packageController.Value.EvaluateTemplate(body, templateHashHable);

                object toEmail = _taskManager.Value.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");

                if (!string.IsNullOrEmpty(toEmail?.ToString()))
                {
                    // Each semicolon-separated entry is trimmed, so "first; second" yields two
                    // recipients; each gets its own message after the address and subject are
                    // logged, and the send result is not checked.
                    Array.ForEach(toEmail.ToString().Split(';').Select(m=>m.Trim()).ToArray(), t=>
                    {
                        _taskManager.Value.WriteParameter("to", t);
                        _taskManager.Value.WriteParameter("subject", subject);
                        _mailHelper.Value.SendMessage(from, t, bcc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, null);
                    });
                }
            }
        }
    }
}
