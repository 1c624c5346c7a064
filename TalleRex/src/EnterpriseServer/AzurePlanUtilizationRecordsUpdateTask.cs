/*
 * Runs a scheduled job that updates Azure plan utilization records for the top task's package and
 * can then e-mail the task log. DoWork reads the NOTIFY_ON_FAIL and NOTIFY_ON_SUCCESS flags,
 * builds a period label and calls UpdateAzurePlanUtilizationRecords. Afterwards it decides from
 * the task's error state whether to notify. SendNotifyMessage renders the
 * "AzurePlanUtilizationRecordsUpdateLetter" template from the log records and sends one message
 * per address in EMAIL_ADDRESSES_TO_NOTIFY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    public class AzurePlanUtilizationRecordsUpdateTask : SchedulerTask
    {
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskController> _taskController;

        public AzurePlanUtilizationRecordsUpdateTask(
            Lazy<ITaskManager> taskManager,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<IUserController> userController,
             Lazy<IMailHelper> mailHelper,
             Lazy<IPackageController> packageController,
             Lazy<IOrganizationController> organizationController,
             Lazy<ITaskController> taskController)
        {
            _mailHelper = mailHelper;
            _userController = userController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskController = taskController;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start AzurePlanUtilizationRecordsUpdateTask");

            // Both flags start false, so if parsing them throws, the error is logged and no
            // notification is sent.
            var notyfyOnFail = false;
            var notyfyOnSuccess = false;
            var period = "";

            try
            {
                var topTask = _taskManager.Value.TopTask;

                notyfyOnFail = bool.Parse(topTask.GetParamValue("NOTIFY_ON_FAIL").ToString());
                notyfyOnSuccess = bool.Parse(topTask.GetParamValue("NOTIFY_ON_SUCCESS").ToString());

                var today = DateTime.Today;
                // The label runs from the first day of the previous month to the last day of the
                // current month. For a run in a 30-day month, it spans the first of the month
                // before through the 30th of this month. It appears only in the letter, not in the
                // update call.
                var periodStart = new DateTime(today.Year, today.Month, 1);
                var previousMonthStart = periodStart.AddMonths(-1);
                var currentMonthEnd = periodStart.AddMonths(1).AddDays(-1);
                period = string.Format("{0:yyyy-MM-dd}...{1:yyyy-MM-dd}", previousMonthStart, currentMonthEnd);
                _azureSubscriptionsController.Value.UpdateAzurePlanUtilizationRecords(topTask.PackageId, false);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            // Notification is decided outside the try, so a failed update can still be reported.
            // HasErrors presumably sees the error just written above.
            _taskManager.Value.Write("End AzurePlanUtilizationRecordsUpdateTask");

            var task = _taskManager.Value.TopTask;
            var isFail = _taskManager.Value.HasErrors(task);
            // && binds tighter than ||. Both flags set means always notify; only the fail flag
            // means notify when errors exist; only the success flag means notify when none exist.
            if (notyfyOnFail && notyfyOnSuccess || notyfyOnFail && isFail || notyfyOnSuccess && !isFail)
            {
                try
                {
                    _taskManager.Value.Write("Sending Notification Message");
                    if (task != null)
                    {
                        // Reads the log entries written since the task started, including the
                        // start and end markers, and passes them to SendNotifyMessage.
                        var logRecords = _taskController.Value.GetLogs(task, task.StartDate);
                        SendNotifyMessage(logRecords, isFail, period);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.Value.WriteError(ex);
                }
            }
        }

        private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, string period)
        {
            // The letter's template and CSS settings come from the task's effective user, not from
            // the package owner.
            UserInfoInternal user = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);

            var isHtml = user.HtmlMail;
            var mailTemplate = _userController.Value.GetMailTemplate(user.UserId,
                "AzurePlanUtilizationRecordsUpdateLetter");

            // With no log records, nothing is rendered or sent.
            if (logRecords.Any())
            {
                var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
                var subject = mailTemplate.Subject;
                var priority = mailTemplate.Priority;

                var model = logRecords.GetModel(user, isHtml);
                model.Period = period;
                model.Result = isFail ? "with Fail" : "Success";
                var hTable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                subject = _packageController.Value.EvaluateTemplate(subject, hTable);
                body = _packageController.Value.EvaluateTemplate(body, hTable);

                string notyfyEmails = _taskManager.Value.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY")?.ToString();

                if (!string.IsNullOrEmpty(notyfyEmails))
                {
                    // Addresses are separated by semicolons and trimmed. For example, "a@x; b@y"
                    // yields two separate sends with the same subject and body.
                    Array.ForEach(notyfyEmails.Split(';').Select(m => m.Trim()).ToArray(), t =>
                    {
                        _taskManager.Value.WriteParameter("to", t);
                        _taskManager.Value.WriteParameter("subject", subject);

                        _mailHelper.Value.SendMessage(
                            mailTemplate.From,
                            t,
                            mailTemplate.CC,
                            subject,
                            body,
                            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                            priority,
                            isHtml);
                    });
                }
            }
        }
    }
}
