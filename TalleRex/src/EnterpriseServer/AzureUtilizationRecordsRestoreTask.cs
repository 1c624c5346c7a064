/*
 * Runs a scheduled job that asks the subscriptions controller to restore missed hourly Azure
 * utilization records for one calendar month of the task's package, retrying when SQL Server
 * reports a deadlock. DoWork derives the month window from the MONTH_FROM_CURRENT parameter,
 * repeats the restore call on deadlocks, and logs any other failure on the task. Two notification
 * flags and the task's error state then decide whether SendNotifyMessage mails the task log, with
 * the restored period added to the template model.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using SerieType = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling.UtilizationGranularity;

namespace TalleRex.EnterpriseServer
{
    public class AzureUtilizationRecordsRestoreTask : SchedulerTask
    {
        private readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        private readonly Lazy<ITaskController> _taskController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOrganizationController> _organizationController;

        public AzureUtilizationRecordsRestoreTask(
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskController> taskController,
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<ITaskManager> taskManager,
            Lazy<IMailHelper> mailHelper,
            Lazy<IOrganizationController> organizationController
        )
        {
            _organizationController = organizationController;
            _mailHelper = mailHelper;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskController = taskController;
            _userController = userController;
            _packageController = packageController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write($"Start {nameof(AzureUtilizationRecordsRestoreTask)}");
            BackgroundTask topTask;
            bool notifyOnFail = false;
            bool notifyOnSuccess = false;
            // period is assigned only after the window is computed, so a failure while parsing
            // parameters leaves this initial value for the notification.
            string period = "";
            try
            {
                topTask = _taskManager.Value.TopTask;
                var monthFromCurrent = int.Parse(topTask.GetParamValue("MONTH_FROM_CURRENT").ToString());
                SerieType granularity = SerieType.Hourly;
                notifyOnFail = bool.Parse(topTask.GetParamValue("NOTIFY_ON_FAIL").ToString());
                notifyOnSuccess = bool.Parse(topTask.GetParamValue("NOTIFY_ON_SUCCESS").ToString());

                // The window is measured from two hours before the current local time; at 01:00 on
                // the first of a month this point lies in the previous month, so a
                // MONTH_FROM_CURRENT of 0 then targets that month.
                DateTime now = DateTime.Now.AddHours(-2);
                var dateFrom = now.AddMonths(-monthFromCurrent);
                dateFrom = new DateTime(dateFrom.Year, dateFrom.Month, 1, 0,0, 0);
                var dateTo = dateFrom.AddMonths(1);
                // The end is one month after the start, capped at the start of the hour of the
                // shifted time: 0 yields the current month up to that hour, 1 the whole previous
                // month, whose end is the first of the current month.
                dateTo = dateTo < now ? dateTo : new DateTime(now.Year, now.Month, now.Day, now.Hour, 0,0);
                // Date-only text for the notification, so the capped end's hour does not appear.
                period = $"{dateFrom:yyyy-MM-dd}...{dateTo:yyyy-MM-dd}";
                int successTries = 0;
                while (true)
                {
                    try
                    {
                        _azureSubscriptionsController.Value.RestoreMissedAzureUtilizationRecords(
                            topTask.PackageId,
                            dateFrom.ConvertToUtc(),
                            dateTo.ConvertToUtc(),
                            granularity);
                        break;
                    }
                    catch (SqlException sqlException)
                    {
                        // Only error number 1205, SQL Server's deadlock error, is retried; any
                        // other SqlException or exception type goes straight to the outer catch.
                        if (sqlException.Number != 1205)
                            throw;
                        // successTries counts deadlocks: the fifth is rethrown, so the call runs
                        // at most five times with a five-second pause before each retry.
                        if (++successTries >= 5)
                            throw;
                        _taskManager.Value.WriteWarning("Deadlock is occurred.");
                        Thread.Sleep(5000);
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write($"End {nameof(AzureUtilizationRecordsRestoreTask)}");
            // Re-reading TopTask gives topTask a definite value even when the try failed before
            // assigning it, and lets the error check see errors just logged.
            topTask = _taskManager.Value.TopTask;
            bool isFail = _taskManager.Value.HasErrors(topTask);
            // Both flags set means mail always, one flag means mail only on the matching outcome,
            // and neither means never; a parse failure leaves unparsed flags false.
            if (notifyOnFail && notifyOnSuccess || notifyOnFail && isFail || notifyOnSuccess && !isFail)
            {
                try
                {
                    _taskManager.Value.Write($"Sending Notification Message");
                    if (topTask != null)
                    {
                        List<BackgroundTaskLogRecord> logRecords = _taskController.Value.GetLogs(topTask, topTask.StartDate);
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
            var user = _userController.Value.GetUser(_taskManager.Value.TopTask.EffectiveUserId);
            var isHtml = user.HtmlMail;

            var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "AzureUtilizationRecordsRestoreLetter");

            string subject, body;
            MailPriority priority;
            // With no log records the method sends nothing.
            if (logRecords.Any())
            {
                body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
                subject = mailTemplate.Subject;
                priority = mailTemplate.Priority;

                var model = logRecords.GetModel(user, isHtml);
                model.Period = period;
                model.Result = isFail ? "with Fail" : "Success";

                TemplateHashtable templateHashHable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                subject = _packageController.Value.EvaluateTemplate(subject, templateHashHable);
                body = _packageController.Value.EvaluateTemplate(body, templateHashHable);

                object toEmail = _taskManager.Value.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");

                if (!string.IsNullOrEmpty(toEmail?.ToString()))
                {
                    // Each semicolon-separated entry is trimmed and gets its own message with the
                    // template's sender and CC; send results are not checked.
                    Array.ForEach(toEmail.ToString().Split(';').Select(m => m.Trim()).ToArray(), t =>
                    {
                        _taskManager.Value.WriteParameter("to", t);
                        _taskManager.Value.WriteParameter("subject", subject);
                        _mailHelper.Value.SendMessage(mailTemplate.From, t, mailTemplate.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, null);
                    });
                }
            }
        }
    }

}
