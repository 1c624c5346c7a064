/*
 * Builds an organization password-policy report from the schedule's parameters, uploads it, and
 * emails it as an Excel attachment to the configured addresses. DoWorkAsync reads the parameters
 * from the top task and hands the numeric and boolean limits, with their "_IS_MORE" strings, to
 * the organization controller, which returns the report bytes. It then attempts a blob upload and
 * calls SendMessageWithAttachedReport with the same limits so the email template can show them.
 * Errors other than cancellation are logged and swallowed. When REMOVE_SCHEDULE_AFTER_EXECUTION is
 * set, the schedule is deleted in a finally block whether the run succeeded or not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class OrganizationMaxPasswordAgeReportTask : Base.Scheduling.SchedulerTask
    {
        /// <summary>
        /// _dataProvider and _securityContext are used only in the finally block of DoWorkAsync, to
        /// delete the schedule on behalf of the security context's user.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IReportBlobService> _reportBlobService;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;

        public OrganizationMaxPasswordAgeReportTask(
            SecurityContext securityContext,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController,
            ITaskManager taskManager,
            Defer<IMailHelper> mailHelper,
            IDataProvider dataProvider,
            Defer<IReportBlobService> reportBlobService)
        {
            _securityContext = securityContext;
            _packageController = packageController;
            _organizationController = organizationController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _dataProvider = dataProvider;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            // Declared outside the try so the finally block can read it. It stays false until
            // REMOVE_SCHEDULE_AFTER_EXECUTION is parsed below, so if reading any earlier parameter
            // throws, the schedule is kept even when the task asked for removal.
            bool removeScheduleAfterExecution = false;
            try
            {
                _taskManager.Write("Start OrganizationMaxPasswordAgeReportTask");

                var task = _taskManager.TopTask;

                // ToString is called on each raw parameter value, so if GetParamValue returns null
                // for one of them, a NullReferenceException is thrown here; the general catch logs
                // it and the run ends without a report.
                var email = task.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY").ToString();
                var minimumlength = EsCodeCommonUtils.ToInt32(task.GetParamValue("MINIMUM_LENGTH").ToString());
                var maximumlength = EsCodeCommonUtils.ToInt32(task.GetParamValue("MAXIMUM_LENGTH").ToString());
                var enforcePasswordHistory =
                    EsCodeCommonUtils.ToInt32(task.GetParamValue("ENFORCE_PASSWORD_HISTORY").ToString());
                var notificationDays = EsCodeCommonUtils.ToInt32(task.GetParamValue("NOTIFICATION_DAYS").ToString());
                var maxPasswordAge = EsCodeCommonUtils.ToInt32(task.GetParamValue("MAX_PASSWORD_AGE").ToString());
                var minPasswordAge = EsCodeCommonUtils.ToInt32(task.GetParamValue("MIN_PASSWORD_AGE").ToString());
                // Convert.ToBoolean on an object treats null as false and parses "True" or "false"
                // without regard to case. Any other text throws FormatException and ends the run
                // through the general catch.
                var sendPasswordChangeNotification =
                    Convert.ToBoolean(task.GetParamValue("SEND_PASSWORD_CHANGE_NOTIFICATION"));
                var enableLockoutSettings = Convert.ToBoolean(task.GetParamValue("ENABLE_LOCKOUT_SETTINGS"));
                var accountLockoutDuration = EsCodeCommonUtils.ToInt32(task.GetParamValue("ACCOUNT_LOCKOUT_DURATION").ToString());
                var accountLockoutThresholdParameter =
                    EsCodeCommonUtils.ToInt32(task.GetParamValue("ACCOUNT_LOCKOUT_THRESHOLD").ToString());
                var resetAccountLockoutCounterAfter =
                    EsCodeCommonUtils.ToInt32(task.GetParamValue("RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER").ToString());
                var enablePasswordComplexity = Convert.ToBoolean(task.GetParamValue("ENABLE_PASSWORD_COMPLEXITY"));
                var uppercaseLetters = EsCodeCommonUtils.ToInt32(task.GetParamValue("UPPERCASE_LETTERS").ToString());
                var numbers = EsCodeCommonUtils.ToInt32(task.GetParamValue("NUMBERS").ToString());
                var nonAlphanumericSymbols =
                    EsCodeCommonUtils.ToInt32(task.GetParamValue("NON_ALPHANUMERIC_SYMBOLS").ToString());
                // The "_IS_MORE" values stay raw strings and go only to the report query, never to
                // the email model.
                var minimumlengthIsMore = task.GetParamValue("MINIMUM_LENGTH_IS_MORE").ToString();
                var maximumlengthIsMore = task.GetParamValue("MAXIMUM_LENGTH_IS_MORE").ToString();
                var enforcePasswordHistoryIsMore = task.GetParamValue("ENFORCE_PASSWORD_HISTORY_IS_MORE").ToString();
                var notificationDaysIsMore = task.GetParamValue("NOTIFICATION_DAYS_IS_MORE").ToString();
                var maxPasswordAgeIsMore = task.GetParamValue("MAX_PASSWORD_AGE_IS_MORE").ToString();
                var minPasswordAgeIsMore = task.GetParamValue("MIN_PASSWORD_AGE_IS_MORE").ToString();
                var accountLockoutDurationIsMore = task.GetParamValue("ACCOUNT_LOCKOUT_DURATION_IS_MORE").ToString();
                var accountLockoutThresholdParameterIsMore = task.GetParamValue("ACCOUNT_LOCKOUT_THRESHOLD_IS_MORE").ToString();
                var resetAccountLockoutCounterAfterIsMore = task.GetParamValue("RESET_ACCOUNT_LOCKOUT_COUNTER_AFTER_IS_MORE").ToString();
                var uppercaseLettersIsMore = task.GetParamValue("UPPERCASE_LETTERS_IS_MORE").ToString();
                var numbersIsMore = task.GetParamValue("NUMBERS_IS_MORE").ToString();
                var nonAlphanumericSymbolsIsMore = task.GetParamValue("NON_ALPHANUMERIC_SYMBOLS_IS_MORE").ToString();

                removeScheduleAfterExecution = EsCodeCommonUtils.ParseBool(task.GetParamValue("REMOVE_SCHEDULE_AFTER_EXECUTION"), false);
                _taskManager.WriteParameter("email", email);

                // The package owner is the identity for the rest of the run: the upload is stored
                // under its UserId, and the mail template, HTML preference and CSS settings all
                // come from it.
                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var scheduleName = task.ItemName;

                // Arguments are positional, and many neighbours share a type (int or string). A
                // swapped pair would still compile and silently change the report.
                var reportData = _organizationController.Value.GetOrganizationsListFile(minimumlength, maximumlength,
                    enforcePasswordHistory, notificationDays, maxPasswordAge, minPasswordAge,
                    sendPasswordChangeNotification, enableLockoutSettings, accountLockoutDuration,
                    accountLockoutThresholdParameter, resetAccountLockoutCounterAfter, enablePasswordComplexity,
                    uppercaseLetters, numbers, nonAlphanumericSymbols, minimumlengthIsMore,
                    maximumlengthIsMore, enforcePasswordHistoryIsMore, notificationDaysIsMore, maxPasswordAgeIsMore,
                    minPasswordAgeIsMore, accountLockoutDurationIsMore, accountLockoutThresholdParameterIsMore,
                    resetAccountLockoutCounterAfterIsMore, uppercaseLettersIsMore, numbersIsMore,
                    nonAlphanumericSymbolsIsMore);

                scheduleName.SetItemName(_taskManager);

                // Awaited before sending, so the email goes out only after the upload attempt has
                // finished.
                await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportData,
                    "organization-max-password-age", "organization-max-password-age");

                SendMessageWithAttachedReport(user, email, reportData, "OrganizationsList",
                    minimumlength, maximumlength, enforcePasswordHistory, notificationDays, maxPasswordAge,
                    minPasswordAge, sendPasswordChangeNotification, enableLockoutSettings, accountLockoutDuration,
                    accountLockoutThresholdParameter, resetAccountLockoutCounterAfter, enablePasswordComplexity,
                    uppercaseLetters, numbers, nonAlphanumericSymbols);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than logged. The finally block still runs, so a
                // schedule marked for removal is deleted even on a cancelled run.
                throw;
            }
            catch (Exception ex)
            {
                // Other failures are logged and not rethrown, so the "End" line below is still
                // written and DoWorkAsync returns normally.
                _taskManager.WriteError(ex);
            }
            finally
            {
                if (removeScheduleAfterExecution)
                {
                    // Uses the security context's user rather than the package owner, and reads
                    // TopTask again because the local task variable is out of scope here.
                    _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
                }
            }

            _taskManager.Write("End OrganizationMaxPasswordAgeReportTask");
        }

        /// <summary>
        /// Wraps the caller's stream directly. The content type is the Office Open XML spreadsheet
        /// type, matching the ".xlsx" name the caller builds, e.g. "OrganizationsList" becomes
        /// "OrganizationsList.xlsx".
        /// </summary>
        private static void PrepareAttachment(string name, Stream stream, ICollection<Attachment> attachments)
        {
            const string fileType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            var attachment = new Attachment(stream, name, fileType);
            attachments.Add(attachment);
        }

        /// <summary>
        /// Builds and sends the report email. reportData becomes the attachment, while the fifteen
        /// policy values are only rendered into the template text.
        /// </summary>
        public void SendMessageWithAttachedReport(
            Base.Users.UserInfo user,
            string email,
            byte[] reportData,
            string reportName,
            int minimumlength,
            int maximumlength,
            int enforcePasswordHistory,
            int notificationDays,
            int maxPasswordAge,
            int minPasswordAge,
            bool sendPasswordChangeNotification,
            bool enableLockoutSettings,
            int accountLockoutDuration, 
            int accountLockoutThresholdParameter,
            int resetAccountLockoutCounterAfter,
            bool enablePasswordComplexity,
            int uppercaseLetters,
            int numbers,
            int nonAlphanumericSymbols)
        {
            _taskManager.Write("SendMessage");

            var attachments = new List<Attachment>();


            // An Attachment created from a stream reads that stream when the message is sent
            // rather than holding a copy. That is why the template work and the send all happen
            // inside this using block, before the stream is disposed.
            using (var mem = new MemoryStream(reportData))
            {
                // An empty report gives no attachment, but the email is still sent with the
                // template text.
                if (reportData != null && reportData.Length > 0)
                {
                    PrepareAttachment(reportName + ".xlsx", mem, attachments);
                }

                var messageTemplate = _userController.Value.GetMailTemplate(user.UserId, "OrganizationMaxPasswordAgeReportTaskLetter");

                var from = messageTemplate.From;
                var cc = messageTemplate.CC;
                var subject = messageTemplate.Subject;
                var priority = messageTemplate.Priority;
                var isHtml = user.HtmlMail;
                // The body variant follows the owner's HtmlMail setting, and the same isHtml flag
                // is passed to SendMessage so the declared format matches the chosen body.
                var body = isHtml ? messageTemplate.HtmlBody : messageTemplate.TextBody;


                // Every value becomes a string for the template: ints through ToString and bools
                // as "True" or "False". For example, maxPasswordAge 90 becomes "90" and
                // enablePasswordComplexity true becomes "True".
                var model = new OrganizationMaxPasswordAgeReportTaskLetter()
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
                };

                var replacementHashtable = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                // Subject and body are filled from the same replacement table, so a placeholder
                // resolves to the same value in both.
                subject = _packageController.Value.EvaluateTemplate(subject, replacementHashtable);
                body = _packageController.Value.EvaluateTemplate(body, replacementHashtable);

                _taskManager.WriteParameter("from", from);
                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("subject", subject);
                _taskManager.WriteParameter("body", body);

                var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(), messageTemplate.AipLabelId);

                // Only a zero result counts as success. Any other code is logged as an error but
                // not thrown, so DoWorkAsync still finishes normally.
                if (result == 0)
                {
                    _taskManager.Write("SendMessage OK");
                }
                else
                {
                    _taskManager.WriteError("SendMessage error ", "error code", result.ToString());
                }

                _taskManager.WriteParameter("", result);

                _taskManager.Write("End SendMessage");
            }
        }
    }
}
