/*
 * Restores missed daily Azure utilization records for one calendar month of the task's package,
 * retrying on deadlocks, and optionally emails the task log. MONTH_FROM_CURRENT picks the month.
 * NOTIFY_ON_FAIL and NOTIFY_ON_SUCCESS decide whether mail goes out, depending on whether the task
 * logged errors. SendNotifyMessage builds the letter from the task's log records and sends it to
 * each address in EMAIL_ADDRESSES_TO_NOTIFY.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
	public class AzureUtilizationRecordsRestoreTask : SchedulerTask
	{
		public override void DoWork()
		{
			TaskManager.Write("Start AzureUtilizationRecordsRestoreTask");
			// Kept outside the try so the notification step can read them; if parsing fails, both
			// flags stay false and no mail is sent.
			var notifyOnFailValue = false;
			var notifyOnSuccessValue = false;
			var periodText = "";
			try
			{
				var task = TaskManager.TopTask;

			    int periodMonthsNumber = Int32.Parse(task.GetParamValue("MONTH_FROM_CURRENT").ToString());
                UtilizationGranularity utilizationGranularity = UtilizationGranularity.Daily;
                notifyOnFailValue = Boolean.Parse(task.GetParamValue("NOTIFY_ON_FAIL").ToString());
				notifyOnSuccessValue = Boolean.Parse(task.GetParamValue("NOTIFY_ON_SUCCESS").ToString());

                // Two hours before now; the end of the period is capped at this moment.
                var currentDateTime = DateTime.Now.AddHours(-2);
                // The start is the first day of the month that lies MONTH_FROM_CURRENT months
                // back, at midnight, and the end is one month later. If that end is not earlier
                // than currentDateTime, it is cut to currentDateTime truncated to the hour.
                // Example: on the 15th at 10:30 with the value 0, the start is the 1st of this
                // month. The first of next month is later than 08:30 today, so the end becomes
                // today at 08:00.
                var startDateTime = DateTime.Now.AddMonths(-periodMonthsNumber);
                startDateTime = new DateTime(startDateTime.Year, startDateTime.Month, 1, 0, 0, 0);
                var endDateTime = startDateTime.AddMonths(1);
			    endDateTime = endDateTime < currentDateTime ? endDateTime : new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, currentDateTime.Hour, 0, 0);

                periodText = $"{startDateTime:yyyy-MM-dd}...{endDateTime:yyyy-MM-dd}";

                var retriesCount = 0;
                while (true)
                {
                    try
                    {
                        AzureSubscriptionsController.RestoreMissedAzureUtilizationRecords(task.PackageId, startDateTime.ConvertToUtc(), endDateTime.ConvertToUtc(), utilizationGranularity);
                        break;
                    }
                    catch (SqlException ex)
                    {
                        // Only SQL error 1205, which the warning calls a deadlock, is retried, and
                        // any other SqlException is rethrown at once. retriesCount is incremented
                        // before the comparison. Failures 1 to 4 each wait and retry, and the 5th
                        // failure rethrows, so the restore is called at most five times.
                        if (ex.Number != 1205 || ++retriesCount >= 5)
                            throw;

                        TaskManager.WriteWarning("Deadlock is occurred.");
                        // Waits five seconds before the next attempt.
                        System.Threading.Thread.Sleep(5 * 1000);
                    }
                }
            }
			catch (Exception ex)
			{
				// The error is logged, not thrown, so the notification step still runs and
				// HasErrors reports the failure.
				TaskManager.WriteError(ex);
			}
			
			TaskManager.Write("End AzureUtilizationRecordsRestoreTask");
		    var task1 = TaskManager.TopTask;
            bool isSuccess = TaskManager.HasErrors(task1) ? false : true;
            // With both flags set, mail is always sent; with only NOTIFY_ON_FAIL set, only when
            // errors were logged; with only NOTIFY_ON_SUCCESS set, only when none were.
            if (notifyOnFailValue && notifyOnSuccessValue || notifyOnFailValue && !isSuccess || notifyOnSuccessValue && isSuccess)
            {
                try
                {
                    TaskManager.Write("Sending Notification Message");

                    var task = TaskManager.TopTask;
                    if (task != null)
                    {
                        List<BackgroundTaskLogRecord> logRecords = TaskController.GetLogs(task, task.StartDate);
                        SendNotifyMessage(logRecords, TaskManager.HasErrors(task), periodText);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while sending are logged and do not propagate out of DoWork.
                    TaskManager.WriteError(ex);
                }
            }
		}

	    /// <summary>
	    /// The letter goes out under the task's effective user, whose HtmlMail setting chooses the
	    /// body format; nothing is sent when the log has no records.
	    /// </summary>
	    private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, string period)
        {
            var user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
            bool isHtml = user.HtmlMail;

            //load mail template
            var mailTemplate = UserController.GetMailTemplate(user.UserId, "AzureUtilizationRecordsRestoreLetter");

            if (logRecords.Any())
            {
                var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
                var subject = mailTemplate.Subject;

                var priority = mailTemplate.Priority;

                var listModel = AzureUtilizationRecordsCollectorLetterExtension.GetModel(logRecords, user, isHtml);
                listModel.Period = period;
                // Fills the template's Result text: "with Fail" when the task logged errors,
                // otherwise "Success".
                listModel.Result = isFail ? "with Fail" : "Success";
                var items = listModel.GetTemplateHashtable();

                subject = PackageController.EvaluateTemplate(subject, items);
                body = PackageController.EvaluateTemplate(body, items);

                var addressesString = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");
                // Addresses are split on ';' and trimmed; a missing or empty parameter gives an
                // empty array, so no mail is sent.
                var addressStrings = !String.IsNullOrEmpty(addressesString?.ToString()) ?
                    addressesString.ToString().Split(';').Select(m=> m.Trim()).ToArray()
                    : new string[]{};
                Array.ForEach(addressStrings, to =>
                {
                    TaskManager.WriteParameter("to", to);
                    TaskManager.WriteParameter("subject", subject);
                    MailHelper.SendMessage(
                        mailTemplate.From, to,
                        mailTemplate.CC,
                        subject,
                        body,
                        UserController.GetUserGlobalMailCSSSettings(user.UserId),
                        priority,
                        isHtml);
                });
            }
        }
	}
}
