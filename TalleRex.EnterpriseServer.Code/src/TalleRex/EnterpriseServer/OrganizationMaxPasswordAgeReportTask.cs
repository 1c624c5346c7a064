/*
 * Reads password policy thresholds, plus an "_IS_MORE" string for most of them, from task
 * parameters. It asks OrganizationController for a spreadsheet listing matching organizations and
 * mails it to the given addresses. The letter template is filled with the threshold values only,
 * not the "_IS_MORE" strings. An empty report yields a letter without an attachment. The task
 * deletes its schedule only when REMOVE_SCHEDULE_AFTER_EXECUTION is true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class OrganizationMaxPasswordAgeReportTask : SchedulerTask
    {
        public override void DoWork()
        {
            // Stays false if reading parameters fails first, so the schedule is then kept.
            bool removeScheduleTask = false;
            try
            {
                TaskManager.Write("Start OrganizationMaxPasswordAgeReportTask");
                BackgroundTask topTask = TaskManager.TopTask;
                string mailTo = topTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY").ToString();
                int minimumLength = Utils.ToInt32(topTask.GetParamValue("MINIMUM_LENGTH").ToString());
                int maximumLength = Utils.ToInt32(topTask.GetParamValue("MAXIMUM_LENGTH").ToString());
                int enforcePasswordHistory = Utils.ToInt32(topTask.GetParamValue("ENFORCE_PASSWORD_HISTORY").ToString());
                int notificationDays = Utils.ToInt32(topTask.GetParamValue("NOTIFICATION_DAYS").ToString());
                int maxPasswordAge = Utils.ToInt32(topTask.GetParamValue("MAX_PASSWORD_AGE").ToString());
                int minPasswordAge = Utils.ToInt32(topTask.GetParamValue("MIN_PASSWORD_AGE").ToString());
                // Convert.ToBoolean on an object gives false for null and throws for a string
                // other than "True" or "False".
                bool sendPasswordChangeNotification = Convert.ToBoolean(topTask.GetParamValue("SEND_PASSWORD_CHANGE_NOTIFICATION"));
                bool enableLockoutSettingsParameter = Convert.ToBoolean(topTask.GetParamValue("ENABLE_LOCKOUT_SETTINGS"));
                int accountLockoutDurationParameter = Utils.ToInt32(topTask.GetParamValue("ACCOUNT_LOCKOUT_DURATION").ToString());
                int accountLockoutThresholdParameter = Utils.ToInt32(topTask.GetParamValue("ACCOUNT_LOCKOUT_THRESHOLD").ToString());
                int resetAccountLockoutCounterAfter = Utils.ToInt32(topTask.GetParamValue("RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER").ToString());
                bool enablePasswordComplexity = Convert.ToBoolean(topTask.GetParamValue("ENABLE_PASSWORD_COMPLEXITY"));
                int uppercaseLetters = Utils.ToInt32(topTask.GetParamValue("UPPERCASE_LETTERS").ToString());
                int numbers = Utils.ToInt32(topTask.GetParamValue("NUMBERS").ToString());
                int nonAlphanumericSymbols = Utils.ToInt32(topTask.GetParamValue("NON_ALPHANUMERIC_SYMBOLS").ToString());
                // The "_IS_MORE" values stay raw strings and go only to the report query, not to
                // the letter.
                string isMinimumLength = topTask.GetParamValue("MINIMUM_LENGTH_IS_MORE").ToString();
                string isMaximumLength = topTask.GetParamValue("MAXIMUM_LENGTH_IS_MORE").ToString();
                string isEnforcePasswordHistory = topTask.GetParamValue("ENFORCE_PASSWORD_HISTORY_IS_MORE").ToString();
                string isNotificationDays = topTask.GetParamValue("NOTIFICATION_DAYS_IS_MORE").ToString();
                string isMaxPasswordAge = topTask.GetParamValue("MAX_PASSWORD_AGE_IS_MORE").ToString();
                string isMinPasswordAge = topTask.GetParamValue("MIN_PASSWORD_AGE_IS_MORE").ToString();
                string isAccountLockoutDuration = topTask.GetParamValue("ACCOUNT_LOCKOUT_DURATION_IS_MORE").ToString();
                string isAccountLockoutThreshold = topTask.GetParamValue("ACCOUNT_LOCKOUT_THRESHOLD_IS_MORE").ToString();
                string isResetAccountLockoutCounterAfter = topTask.GetParamValue("RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER_IS_MORE").ToString();
                string isUppercaseLetters = topTask.GetParamValue("UPPERCASE_LETTERS_IS_MORE").ToString();
                string isNumbers = topTask.GetParamValue("NUMBERS_IS_MORE").ToString();
                string isNonAlphanumericSymbols = topTask.GetParamValue("NON_ALPHANUMERIC_SYMBOLS_IS_MORE").ToString();
                // ParseBool falls back to false when the parameter cannot be read as a boolean.
                removeScheduleTask = Utils.ParseBool(topTask.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);

                TaskManager.WriteParameter("email", mailTo);

                // The package owner supplies the mail template, HTML preference and CSS settings
                // used in SendMessageWithAttachedReport.
                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                string name = topTask.ItemName;

                // Arguments are positional: 15 numeric and boolean thresholds, then 12 "_IS_MORE"
                // strings. The three boolean settings have no matching string, so adding a
                // parameter means keeping both lists aligned.
                byte[] file = OrganizationController.GetOrganizationsListFile(minimumLength, maximumLength, enforcePasswordHistory, notificationDays, maxPasswordAge, minPasswordAge, sendPasswordChangeNotification, enableLockoutSettingsParameter, accountLockoutDurationParameter, accountLockoutThresholdParameter, resetAccountLockoutCounterAfter, enablePasswordComplexity, uppercaseLetters, numbers, nonAlphanumericSymbols, isMinimumLength, isMaximumLength, isEnforcePasswordHistory, isNotificationDays, isMaxPasswordAge, isMinPasswordAge, isAccountLockoutDuration, isAccountLockoutThreshold, isResetAccountLockoutCounterAfter, isUppercaseLetters, isNumbers, isNonAlphanumericSymbols);

                LogExtension.SetItemName(name);
                // The report name "OrganizationsList" becomes the attachment name
                // "OrganizationsList.xlsx".
                SendMessageWithAttachedReport(user, mailTo, file, "OrganizationsList", minimumLength, maximumLength, enforcePasswordHistory, notificationDays, maxPasswordAge, minPasswordAge, sendPasswordChangeNotification, enableLockoutSettingsParameter, accountLockoutDurationParameter, accountLockoutThresholdParameter, resetAccountLockoutCounterAfter, enablePasswordComplexity, uppercaseLetters, numbers, nonAlphanumericSymbols);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                // Runs after an exception too, as long as the flag was read before it.
                if (removeScheduleTask)
                {
                    DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
                }
            }
            // Written only after the finally block has run.
            TaskManager.Write("End OrganizationMaxPasswordAgeReportTask");
        }

        /// <summary>
        /// Adds the bytes as a spreadsheet attachment backed by a MemoryStream. Zero-length data
        /// adds nothing, and null data throws on the Length check.
        /// </summary>
        private static void PrepareAttachment(string name, byte[] fileData, List<Attachment> attachments)
        {
            if (fileData.Length > 0)
            {
                Attachment attachment = new Attachment(new MemoryStream(fileData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                attachments.Add(attachment);
            }
        }

        /// <summary>
        /// Internal and static, so other code in the assembly can send this report. It fills the
        /// template from the threshold values, sends the message and logs the error code rather
        /// than throwing on a failed send.
        /// </summary>
        internal static void SendMessageWithAttachedReport(UserInfo user, string email, byte[] reportData, string reportName, int minimumlength, int maximumlength, int enforcePasswordHistory, int notificationDays, int maxPasswordAge, int minPasswordAge, bool sendPasswordChangeNotification, bool enableLockoutSettings, int accountLockoutDuration, int accountLockoutThresholdParameter, int resetAccountLockoutCounterAfter, bool enablePasswordComplexity, int uppercaseLetters, int numbers, int nonAlphanumericSymbols)
        {
            TaskManager.Write("SendMessage");

            List<Attachment> attachments = new List<Attachment>();
            PrepareAttachment(reportName + ".xlsx", reportData, attachments);

            MailTemplate.MailTemplateItem mailTemplate = UserController.GetMailTemplate(user.UserId, "OrganizationMaxPasswordAgeReportTaskLetter");

            string from = mailTemplate.From;
            string cc = mailTemplate.CC;
            string subject = mailTemplate.Subject;
            var priority = mailTemplate.Priority;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            // Every value is turned into text with ToString, so booleans appear as "True" or
            // "False" in the letter.
            Common.MailTemplate.TemplateHashtable hashtable = new MailTemplate.Models.OrganizationMaxPasswordAgeReportTaskLetter()
            {
                Minimumlength = minimumlength.ToString(),
                Maximumlength = maximumlength.ToString(),
                EnforcePasswordHistory = enforcePasswordHistory.ToString(),
                NotificationDays = notificationDays.ToString(),
                MaxPasswordAge = maxPasswordAge.ToString(),
                MinPasswordAge = minPasswordAge.ToString(),
                SendPasswordChangeNotification = sendPasswordChangeNotification.ToString(),
                EnableLockoutSettings = enableLockoutSettings.ToString(),
                AccountLockoutDuration = accountLockoutDuration.ToString(),
                AccountLockoutThreshold = accountLockoutThresholdParameter.ToString(),
                ResetAccountLockoutCounterAfter = resetAccountLockoutCounterAfter.ToString(),
                EnablePasswordComplexity = enablePasswordComplexity.ToString(),
                UppercaseLetters = uppercaseLetters.ToString(),
                Numbers = numbers.ToString(),
                NonAlphanumericSymbols = nonAlphanumericSymbols.ToString()
            }.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject, hashtable);
            body = PackageController.EvaluateTemplate(body, hashtable);

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("body", body);

            int errorCode = MailHelper.SendMessage(from, email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(), mailTemplate.AipLabelId);
            // A return code of 0 counts as success; any other code is logged as an error and the
            // method still returns normally.
            if (errorCode == 0)
                TaskManager.Write("SendMessage OK");
            else
                TaskManager.WriteError("SendMessage error ", "error code", errorCode.ToString());

            // The code is also written as a parameter with an empty name.
            TaskManager.WriteParameter("", errorCode);
            TaskManager.Write("End SendMessage");
        }
    }
}
