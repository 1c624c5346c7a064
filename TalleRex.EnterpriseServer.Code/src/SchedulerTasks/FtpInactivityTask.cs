/*
 * Disables FTP accounts in a hosting package that have gone unused for longer than a per-user
 * policy allows, then mails a report listing the accounts it disabled. DoWorkAsync reads the task
 * parameters and the effective user's policy, then chooses the package either from the task or
 * from an organization parameter. ProcessFtpAccounts checks each account through
 * ProcessFtpAccount, which adds every account it disables to a list they share. When that list is
 * not empty, SendReport fills a mail template from it and sends it through the mail helper.
 * Failures are logged rather than rethrown, except cancellation, and a one-time schedule is
 * deleted once the run ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.FTP;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class FtpInactivityTask : SchedulerTask
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<ISchedulerController> _schedulerController;

        private readonly Defer<IFtpServerController> _ftpController;
        private readonly Defer<IUserController> _userController;

        public FtpInactivityTask(
            ITaskManager taskManager,
            Defer<IFtpServerController> ftpController,
            Defer<IOrganizationController> orgnizationController,
            Defer<ISchedulerController> schedulerController,
            Defer<IPackageController> packageController,
            Defer<IUserController> userController,
            Defer<IMailHelper> mailHelper)
        {
            _taskManager = taskManager;
            _organizationController = orgnizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _schedulerController = schedulerController;
            _ftpController = ftpController;
            _userController = userController;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;

            _taskManager.Write("Start FtpInactivityTask");

            // Read before the try block because the finally block needs it to decide whether to
            // delete the schedule.
            var schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

            try
            {
                var task = _taskManager.TopTask;
                var organizationId = task.GetParamValue(ScheduleTaskParamters.CustomerSnapshotReportTask.OrganizationID);
                var emailAddressesString = task.GetParamValue("EMAIL_ADDRESS_TO_NOTIFY")?.ToString();
                var recipients = emailAddressesString?.Split(',').Select(s => s.Trim()) ?? [];
                var user = _userController.Value.GetUser(task.EffectiveUserId);

                // A result of 0 means no limit is configured, and ProcessFtpAccounts then returns
                // without touching any account.
                var maxInactiveDays = GetMaxDaysUntilDeactivation(user.UserId);
                _taskManager.Write($"Max Inactive Days: {maxInactiveDays}");

                List<FtpInfo> disabledAccounts;
                // With no organization parameter the task's own package is processed; otherwise
                // the package of the named organization is processed.
                if (organizationId == null || string.IsNullOrEmpty(organizationId.ToString()))
                {
                    disabledAccounts = await ProcessFtpAccounts(task.PackageId, maxInactiveDays);
                }
                else
                {
                    var organization = _organizationController.Value.GetOrganizationById(organizationId.ToString());
                    disabledAccounts = await ProcessFtpAccounts(organization.PackageId, maxInactiveDays);
                }

                if (disabledAccounts != null && disabledAccounts.Any())
                {
                    var model = new FtpInactivityReportLetter
                    {
                        FtpAccounts = disabledAccounts,
                        MaxDaysUntilDeactivation = maxInactiveDays.ToString(CultureInfo.InvariantCulture),
                    };

                    SendReport(model, user, recipients.ToArray());
                }
                else
                {
                    _taskManager.Write("Expired ftp accounts were not found.");
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the task can still be stopped, while every other
                // exception is only logged.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            finally
            {
                // One-time schedules are removed after the run whether it succeeded or failed.
                if (schedule.ScheduleType == ScheduleType.OneTime)
                {
                    _schedulerController.Value.DeleteSchedule(schedule.ScheduleId);
                }

                _taskManager.Write("End FtpInactivityTask");
            }
        }

        /// <summary>
        /// Returns a new list that stays empty when the limit is 0 or the package has no accounts.
        /// Accounts are awaited one after another, and each one may append to the same list.
        /// </summary>
        private async Task<List<FtpInfo>> ProcessFtpAccounts(int packageId, int maxInactiveDays)
        {
            _taskManager.Write($"PackageId: {packageId}");
            var disabledAccounts = new List<FtpInfo>();
            if (maxInactiveDays == 0)
            {
                return disabledAccounts;
            }

            var accounts = _ftpController.Value.GetFtpAccounts(packageId, true);
            if (accounts == null || !accounts.Any())
            {
                _taskManager.Write("FTP Accounts were not found");
            }
            else
            {
                _taskManager.Write("FTP Accounts: " + string.Join(", ", accounts.Select(a => a.Name).ToArray()));

                foreach (var account in accounts)
                {
                    await ProcessFtpAccount(account, maxInactiveDays, disabledAccounts);
                }
            }

            return disabledAccounts;
        }

        /// <summary>
        /// Re-reads the account by Id and skips it if it is missing or already disabled. An error
        /// during that read is logged as a warning and skips only this account. The outer catch
        /// logs any later error so the remaining accounts are still processed.
        /// </summary>
        private async Task ProcessFtpAccount(FtpAccount account, int maxInactiveDays, List<FtpInfo> disabledAccounts)
        {
            try
            {
                try 
                {
                    var accountState = _ftpController.Value.GetFtpAccount(account.Id);
                    if(accountState == null || !accountState.Enabled)
                    {
                        return;
                    }
                }
                catch(Exception e) {
                    _taskManager.WriteWarning($"{account.Id}: {e.Message}");
                    return;
                }

                _taskManager.Write("FTP Account: " + account.Name);
                var lastLogonTime = await _ftpController.Value.GetUserLastLogonDate(account);

                // An account with no known logon date is logged and left enabled.
                if (lastLogonTime == null)
                {
                    _taskManager.Write("FTP Account: " + account.Name + ", last logon date was not found");
                }

                if (lastLogonTime != null)
                {
                    // Both the time since the last logon and the account's age must reach the
                    // limit, in whole days. With a limit of 30, an account last used 40 days ago
                    // but created 20 days ago stays enabled. Likewise, 29 days and 23 hours counts
                    // as 29 days.
                    if ((DateTimeOffset.UtcNow - lastLogonTime).Value.Days >= maxInactiveDays && (DateTimeOffset.UtcNow - account.CreatedDate).Days >= maxInactiveDays)
                    {
                        _taskManager.Write($"FTP Account: {account.Name}, last logon: {lastLogonTime}");

                        // The account object from the package listing is the one modified and
                        // written back, not the re-read state.
                        account.Enabled = false;
                        _ftpController.Value.UpdateFtpAccount(account);

                        // Logon dates earlier than this cutoff are reported as "Never" instead of
                        // as a date.
                        var time = new DateTimeOffset(new DateTime(2000, 1, 1));

                        // The customer name comes from the owner of the account's package and
                        // becomes empty when no user is returned.
                        var user = _userController.Value.GetUser(_packageController.Value.GetPackage(account.PackageId).UserId);

                        disabledAccounts.Add(new FtpInfo
                        {
                            CreatedDate = account.CreatedDate.ToString(CultureInfo.InvariantCulture),
                            LastLogon = lastLogonTime < time ? "Never" : lastLogonTime.Value.ToString(CultureInfo.InvariantCulture),
                            Name = account.Name,
                            Customer = user?.Username ?? string.Empty,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Returns the configured limit, or 0 when the settings or the value are missing. A value
        /// that is not numeric makes Convert.ToInt32 throw, and DoWorkAsync then logs the error and
        /// disables nothing.
        /// </summary>
        private int GetMaxDaysUntilDeactivation(int userId)
        {
            var settings = _userController.Value.GetUserSettingsBehalfOfUser(userId, UserSettings.FTP_POLICY);
            if (settings != null)
            {
                string maxInactiveDaysUntilDeactivation = settings[UserSettings.FTP_POLICY_MAX_INACTIVE_DAYS_UNTIL_DEACTIVATION];
                if (!string.IsNullOrWhiteSpace(maxInactiveDaysUntilDeactivation))
                {
                    return Convert.ToInt32(maxInactiveDaysUntilDeactivation, CultureInfo.InvariantCulture);
                }
            }

            return 0;
        }

        /// <summary>
        /// Builds template tags from the model and the user's logo, then evaluates the template
        /// body and subject against those tags. It then sends one message addressed to all
        /// recipients joined by commas. A send failure is logged, and the final message is written
        /// even then.
        /// </summary>
        private void SendReport(FtpInactivityReportLetter model, UserInfo user, string[] recipients)
        {
            var tags = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            tags.AddLogoUrl(user.Id);

            var template = _userController.Value.GetMailTemplate(user.UserId, "FtpInactivityReportDefaultTemplate");

            _taskManager.Write("Model: " + JsonConvert.SerializeObject(model));

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;

            string body = template.HtmlBody;
            _taskManager.Write("Template: " + body);
            body = _packageController.Value.EvaluateTemplate(body, tags);
            _taskManager.Write("Evaluated: " + body);

            subject = _packageController.Value.EvaluateTemplate(subject, tags);

            var recipient = string.Join(",", recipients);

            try
            {
                _taskManager.Write("Sending report: " + string.Join(", ", model.FtpAccounts.Select(f => f.Name)) + ", recipient: " + recipient);
                SendReport(from, recipient, subject, body, cc, user, template.AipLabelId);
                _taskManager.Write("Report has been sent: " + string.Join(", ", model.FtpAccounts.Select(f => f.Name)) + ", recipient: " + recipient);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("Reports have been sent");
        }

        /// <summary>
        /// The mail helper's result is treated as success only when it is 0; any other value is
        /// logged as an error code.
        /// </summary>
        private void SendReport(string from, string email, string subject, string body, string cc, UserInfo user, string aipLabelId)
        {
            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), MailPriority.Normal, true, [], aipLabelId, null, null);
            if (result == 0)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", result.ToString(CultureInfo.InvariantCulture));
            }

            _taskManager.WriteParameter(string.Empty, result);
            _taskManager.Write("End SendMessage");
        }
    }
}
