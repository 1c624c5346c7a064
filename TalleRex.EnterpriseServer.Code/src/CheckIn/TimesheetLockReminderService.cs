/*
 * Sends the weekly timesheet lock reminders. The Monday of the current week is worked out first,
 * and the employees with unlocked weeks are loaded for it. Each distinct employee then gets a
 * personal reminder. Each manager gets a digest of their direct reports. Last, a summary goes to
 * the admin recipients who did not already get a digest, and to the schedule's notification
 * groups. The steps must run in this order, because the set of emailed managers returned by the
 * digest step is what filters the summary recipients. Every step logs through the shared task
 * manager inside nested tasks. Per-recipient send failures are logged and never stop the run.
 */
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.CheckIn.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class TimesheetLockReminderService : ITimesheetLockReminderService
{
    /// <summary>
    /// Collaborators are held in Defer wrappers and reached through Value at each use; the task
    /// manager is held directly because every step opens its nested tasks and writes its log
    /// entries through it.
    /// </summary>
    private Defer<IUserController> _userController;
    private Defer<IOrganizationController> _organizationController;
    private Defer<IPackageController> _packageController;
    private Defer<IMailHelper> _mailHelper;
    private Defer<IDbContextFactory> _dbContextFactory;
    private Defer<INotificationGroupProcessor> _notificationGroupProcessor;
    private Defer<ISystemController> _systemController;
    private ITaskManager _taskManager;
    private const int TIMESHEET_LOCK_SCAN_MONTHS = 4;
    /// <summary>
    /// ResolveFromAddress checks a template From for this same literal text to spot an unedited
    /// default sender.
    /// </summary>
    private const string DEFAULT_PLACEHOLDER_DOMAIN = "HostingCompany.com";

    /// <summary>
    /// Each dependency is stored as given, with no null checks, so a missing one only fails when a
    /// step first reaches it.
    /// </summary>
    public TimesheetLockReminderService(
      Defer<IUserController> userController,
      Defer<IOrganizationController> organizationController,
      Defer<IPackageController> packageController,
      Defer<IMailHelper> mailHelper,
      Defer<IDbContextFactory> dbContextFactory,
      Defer<INotificationGroupProcessor> notificationGroupProcessor,
      Defer<ISystemController> systemController,
      ITaskManager taskManager)
    {
        this._userController = userController;
        this._organizationController = organizationController;
        this._packageController = packageController;
        this._mailHelper = mailHelper;
        this._dbContextFactory = dbContextFactory;
        this._notificationGroupProcessor = notificationGroupProcessor;
        this._systemController = systemController;
        this._taskManager = taskManager;
    }

    /// <summary>
    /// Callers must pass a non-null recipients list, because Any is called on it. Exceptions from
    /// loading the employees, or from outside the per-recipient try blocks, are logged and then
    /// rethrown to the caller.
    /// </summary>
    public async Task ExecuteWeeklyReminderAsync(List<string> recipients, int scheduleId)
    {
        using RunningBackgroundTask mainTask = _taskManager.StartTask("CHECK_IN", "ExecuteWeeklyTimesheetLockReminder");
        try
        {
            DateTime today = DateTime.Today;
            // DayOfWeek counts Sunday as 0, so adding 6 modulo 7 makes Monday 0 and Sunday 6; on a
            // Wednesday (3) this gives 2, so the week start is today minus two days.
            int currentDayOfWeek = ((int)today.DayOfWeek + 6) % 7;
            DateTime currentWeekStart = today.AddDays(-currentDayOfWeek);
            _taskManager.Write($"Processing timesheet lock reminders for week starting: {currentWeekStart:yyyy-MM-dd}");

            List<EmployeeUnlockedWeeksInfo> employeesWithUnlockedWeeks = await GetEmployeesWithUnlockedWeeksAsync(currentWeekStart);
            // An empty result ends the run before any mail, so no summary and no notification
            // group message is sent either.
            if (!employeesWithUnlockedWeeks.Any())
            {
                _taskManager.Write("No employees with unlocked weeks found");
                return;
            }

            _taskManager.Write($"Found {employeesWithUnlockedWeeks.Count} employees with unlocked weeks");

            SendEmployeeReminders(employeesWithUnlockedWeeks);

            // The returned set holds only managers whose digest send reported success, and the
            // summary step uses it to avoid mailing them twice.
            HashSet<string> emailedManagers = SendManagerDigests(employeesWithUnlockedWeeks);

            // With no admin recipients, SendSummaryEmailAsync is never entered, so the
            // notification group send inside it is skipped as well.
            if (recipients.Any())
                await SendSummaryEmailAsync(employeesWithUnlockedWeeks, recipients, emailedManagers, scheduleId);
            else
                _taskManager.Write("No admin recipients configured - skipping summary email");

            _taskManager.Write("Weekly timesheet lock reminder completed successfully");
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error executing weekly timesheet lock reminder");
            // The bare throw keeps the original stack trace after the error has been written to
            // the task log.
            throw;
        }
    }

    /// <summary>
    /// Managers are keyed by UserPrincipalName with the default, case-sensitive comparer, and the
    /// first manager object seen for a key is the one kept. Employees with no manager, or whose
    /// manager has a blank principal name, fall into no group and appear in no digest.
    /// </summary>
    private static Dictionary<string, (OrganizationUser Manager, List<EmployeeUnlockedWeeksInfo> Employees)> GroupEmployeesByManager(List<EmployeeUnlockedWeeksInfo> employeesWithUnlockedWeeks)
    {
        Dictionary<string, (OrganizationUser Manager, List<EmployeeUnlockedWeeksInfo> Employees)> dictionary = new Dictionary<string, (OrganizationUser, List<EmployeeUnlockedWeeksInfo>)>();

        foreach (EmployeeUnlockedWeeksInfo weeksInfo in employeesWithUnlockedWeeks)
        {
            OrganizationUser manager = weeksInfo.Employee.Manager;
            if (manager != null && !string.IsNullOrWhiteSpace(manager.UserPrincipalName))
            {
                if (!dictionary.ContainsKey(manager.UserPrincipalName))
                    dictionary[manager.UserPrincipalName] = (manager, new List<EmployeeUnlockedWeeksInfo>());
                dictionary[manager.UserPrincipalName].Employees.Add(weeksInfo);
            }
        }

        return dictionary;
    }

    /// <summary>
    /// The template is looked up once, and its From is resolved once, for the whole batch; a
    /// missing or disabled template skips every reminder without counting any of them as skipped.
    /// </summary>
    private void SendEmployeeReminders(List<EmployeeUnlockedWeeksInfo> employeesWithUnlockedWeeks)
    {
        using (_taskManager.StartTask("CHECK_IN", "SendEmployeeReminders"))
        {
            MailTemplateItem template = _userController.Value.GetMailTemplate(1, "TimesheetLockReminderEmployee");
            if (template == null)
            {
                _taskManager.WriteWarning("Mail template 'TimesheetLockReminderEmployee' not found - skipping all employee reminders");
                return;
            }

            if (!template.Enable)
            {
                _taskManager.WriteWarning("Mail template 'TimesheetLockReminderEmployee' is disabled - skipping all employee reminders");
                return;
            }

            string templateFromAddress = ResolveFromAddress(template.From, "TimesheetLockReminderEmployee");

            _taskManager.Write($"Starting individual reminders processing for {employeesWithUnlockedWeeks.Count} candidates. From='{templateFromAddress}'");

            int sentCount = 0;
            int skippedCount = 0;
            // Addresses are lower-cased before being stored, so the same principal name in
            // different casing is mailed only once.
            HashSet<string> sentEmployeeEmails = new HashSet<string>();

            foreach (EmployeeUnlockedWeeksInfo employeesWithUnlockedWeek in employeesWithUnlockedWeeks)
            {
                string userPrincipalName = employeesWithUnlockedWeek.Employee.UserPrincipalName;
                _taskManager.Write($"Processing candidate: {employeesWithUnlockedWeek.Employee.DisplayName} ({userPrincipalName})");

                // A blank principal name counts as skipped, while a repeated address is only
                // logged and counted in neither total.
                if (string.IsNullOrWhiteSpace(userPrincipalName))
                {
                    _taskManager.WriteWarning("Employee " + employeesWithUnlockedWeek.Employee.DisplayName + " has no email address - skipping");
                    ++skippedCount;
                }
                else if (sentEmployeeEmails.Contains(userPrincipalName.ToLower()))
                {
                    _taskManager.Write("Email already sent to " + userPrincipalName + " - skipping duplicate");
                }
                else
                {
                    try
                    {
                        bool employeeReminderEmail = SendEmployeeReminderEmail(employeesWithUnlockedWeek, template, templateFromAddress);
                        // The address is recorded before the result is checked, so a send that
                        // returned false is not retried for a later duplicate entry.
                        sentEmployeeEmails.Add(userPrincipalName.ToLower());
                        if (employeeReminderEmail)
                        {
                            ++sentCount;
                            _taskManager.WriteParameter("Employee reminder sent to", userPrincipalName);
                        }
                        else
                        {
                            _taskManager.Write("Reminder NOT sent to " + userPrincipalName + " (SendEmployeeReminderEmail returned false)");
                            ++skippedCount;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A thrown send leaves the address unrecorded and uncounted, so a later
                        // duplicate entry for the same address is attempted again.
                        _taskManager.WriteError(ex, "Failed to send reminder to " + userPrincipalName);
                    }
                }
            }

            _taskManager.Write($"Employee reminders: Sent {sentCount}, Skipped {skippedCount} (template disabled/not found or no email)");
        }
    }

    private HashSet<string> SendManagerDigests(List<EmployeeUnlockedWeeksInfo> employeesWithUnlockedWeeks)
    {
        using (_taskManager.StartTask("CHECK_IN", "SendManagerDigests"))
        {
            MailTemplateItem template = _userController.Value.GetMailTemplate(1, "TimesheetLockSummaryWeekly");
            // The set compares case-insensitively, and it is returned empty when the template is
            // missing or disabled, in which case the summary filters out nobody.
            HashSet<string> emailedManagers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (template == null)
            {
                _taskManager.WriteWarning("Mail template 'TimesheetLockSummaryWeekly' not found - skipping all manager digests");
                return emailedManagers;
            }

            if (!template.Enable)
            {
                _taskManager.WriteWarning("Mail template 'TimesheetLockSummaryWeekly' is disabled - skipping all manager digests");
                return emailedManagers;
            }

            string fromAddress = ResolveFromAddress(template.From, "TimesheetLockSummaryWeekly");

            Dictionary<string, (OrganizationUser Manager, List<EmployeeUnlockedWeeksInfo> Employees)> managerGroups = GroupEmployeesByManager(employeesWithUnlockedWeeks);

            int sentCount = 0;
            int skippedCount = 0;

            // Each group's employee list keeps the order the employees had in the input list.
            foreach ((OrganizationUser manager, List<EmployeeUnlockedWeeksInfo> employees) in managerGroups.Values)
            {
                if (string.IsNullOrWhiteSpace(manager.UserPrincipalName))
                {
                    ++skippedCount;
                }
                else
                {
                    try
                    {
                        // Only a true result adds the manager to the returned set; a thrown
                        // exception is logged but counted as neither sent nor skipped.
                        if (SendManagerDigestEmail(manager, employees, template, fromAddress))
                        {
                            emailedManagers.Add(manager.UserPrincipalName);
                            ++sentCount;
                            _taskManager.WriteParameter("Manager digest sent to", manager.UserPrincipalName);
                        }
                        else
                        {
                            ++skippedCount;
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, "Failed to send manager digest to " + manager.UserPrincipalName);
                    }
                }
            }

            _taskManager.Write($"Manager digests: Sent {sentCount}, Skipped {skippedCount} (template disabled/not found or no email)");

            return emailedManagers;
        }
    }

    /// <summary>
    /// This uses the same TimesheetLockSummaryWeekly template as the manager digests, with
    /// "Administrator" as the greeting name. Every employee with unlocked weeks is listed in it,
    /// not just one manager's reports.
    /// </summary>
    private async Task SendSummaryEmailAsync(List<EmployeeUnlockedWeeksInfo> allEmployeesWithUnlockedWeeks, List<string> adminEmailRecipients, HashSet<string> excludeEmails, int scheduleId)
    {
        using RunningBackgroundTask task = _taskManager.StartTask("CHECK_IN", "SendSummaryEmail");
        MailTemplateItem template = _userController.Value.GetMailTemplate(1, "TimesheetLockSummaryWeekly");
        if (template == null)
        {
            _taskManager.WriteWarning("Mail template 'TimesheetLockSummaryWeekly' not found - skipping summary email");
        }
        else
        {
            if (!template.Enable)
            {
                _taskManager.WriteWarning("Mail template 'TimesheetLockSummaryWeekly' is disabled - skipping summary email");
            }
            else
            {
                // Null first and last names become empty strings, while the email and account name
                // are passed through unchanged.
                List<NotLockedWeekUserEntry> list = allEmployeesWithUnlockedWeeks.Select<EmployeeUnlockedWeeksInfo, NotLockedWeekUserEntry>(e => new NotLockedWeekUserEntry()
                {
                    User = new UserBasicInfo()
                    {
                        FirstName = (e.Employee.FirstName ?? string.Empty),
                        LastName = (e.Employee.LastName ?? string.Empty),
                        Email = e.Employee.UserPrincipalName,
                        UserName = e.Employee.AccountName
                    },
                    UnlockedWeeks = e.UnlockedWeeks
                }).ToList<NotLockedWeekUserEntry>();

                // Build template data once, shared between direct recipients and notification groups
                TemplateHashtable templateData = new TimesheetLockSummaryWeeklyLetter()
                {
                    User = new UserBasicInfo()
                    {
                        FirstName = "Administrator",
                        LastName = string.Empty,
                        Email = string.Empty
                    },
                    RunDate = DateTime.Now.ToString("MM/dd/yyyy"),
                    NotLockedWeekUsers = list,
                    HasUnlockedWeeks = list.Any<NotLockedWeekUserEntry>()
                }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                // Load page footer and set HTML footer in the template
                (string htmlFooter, string textFooter) = _userController.Value.GetUserGlobalMailFooterSettings(1);
                // The HTML footer is also placed in the template data so the template can embed
                // it, and both footers are passed to the send calls below as well.
                templateData["GlobalFooter"] = htmlFooter;

                string subject = _packageController.Value.EvaluateTemplate(template.Subject, templateData);
                string htmlBody = _packageController.Value.EvaluateTemplate(template.HtmlBody, templateData);

                // excludeEmails uses the case-insensitive comparer from SendManagerDigests, so an
                // admin address matching a mailed manager in any casing is dropped.
                List<string> filteredRecipients = adminEmailRecipients.Where<string>(email => !excludeEmails.Contains(email)).ToList<string>();

                // The From address is resolved even when no direct recipients remain, because the
                // notification group send below needs it too.
                string fromAddress = ResolveFromAddress(template.From, "TimesheetLockSummaryWeekly");

                if (filteredRecipients.Any<string>())
                {
                    string mailTo = string.Join(";", (IEnumerable<string>)filteredRecipients);
                    _taskManager.Write($"Preparing to send summary email to {mailTo} with From='{fromAddress}'");
                    // A return value of 0 is treated as success; any other value is logged as a
                    // warning with the code, and the run carries on.
                    int result = _mailHelper.Value.SendMessage(fromAddress, mailTo, template.CC, subject, htmlBody, string.Empty, template.Priority, true, (Attachment[])null, template.AipLabelId,
                        htmlFooter,  // htmlFooter
                        textFooter);    // textFooter

                    if (result != 0)
                    {
                        _taskManager.WriteWarning($"Failed to send summary email to {mailTo} (error code {result}). Verify that the From address '{fromAddress}' is a verified sender identity in your email provider.");
                    }
                    else
                    {
                        _taskManager.Write("Summary email sent to: " + mailTo);
                    }
                }
                else
                    _taskManager.Write("All direct recipients already received manager digest - skipping duplicate");

                // The notification groups are checked whether or not the direct send ran or
                // succeeded.
                if (await _notificationGroupProcessor.Value.HasNotificationGroups(scheduleId))
                {
                    try
                    {
                        // The direct recipients just mailed are passed along, or null when there
                        // were none. A failure here is logged as a warning plus an error and is
                        // not rethrown.
                        await _notificationGroupProcessor.Value.SendMessage(scheduleId, fromAddress, template.CC, string.Empty, subject, htmlBody, string.Empty, template.Priority, true, (Attachment[])null, template.AipLabelId,
                            filteredRecipients.Any<string>() ? filteredRecipients.ToArray() : null,
                            htmlFooter,   // htmlFooter
                            textFooter);  // textFooter
                        _taskManager.Write("Summary email sent to notification groups");
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteWarning("Failed to send summary email to notification groups. Verify that the From address '" + fromAddress + "' is a verified sender identity in your email provider.");
                        _taskManager.WriteError(ex, "Notification group send failed");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false only when the mail helper reports a nonzero code; exceptions from building or
    /// sending the message propagate to SendEmployeeReminders, which catches them.
    /// </summary>
    private bool SendEmployeeReminderEmail(EmployeeUnlockedWeeksInfo employeeInfo, MailTemplateItem template, string fromAddress)
    {
        string firstName = employeeInfo.Employee.FirstName ?? string.Empty;
        string lastName = employeeInfo.Employee.LastName ?? string.Empty;

        // The internal user record is consulted only when both names are blank and a PeerId is
        // present; if that lookup returns null, the blank names are kept.
        if (string.IsNullOrWhiteSpace(firstName) && string.IsNullOrWhiteSpace(lastName))
        {
            if (employeeInfo.Employee.PeerId.HasValue)
            {
                UserInfoInternal userInfoInternal = _userController.Value.GetUserInternally(employeeInfo.Employee.PeerId.Value);
                if (userInfoInternal != null)
                {
                    firstName = userInfoInternal.FirstName;
                    lastName = userInfoInternal.LastName;
                }
            }
        }

        TemplateHashtable templateData = new TimesheetLockReminderEmployeeLetter()
        {
            User = new UserBasicInfo()
            {
                FirstName = firstName,
                LastName = lastName,
                Email = employeeInfo.Employee.UserPrincipalName
            },
            UnlockedWeeks = employeeInfo.UnlockedWeeks
        }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

        // Load page footer and set HTML footer in the template
        (string htmlFooter, string textFooter) = _userController.Value.GetUserGlobalMailFooterSettings(1);
        templateData["GlobalFooter"] = htmlFooter;

        string evaluatedSubject = _packageController.Value.EvaluateTemplate(template.Subject, templateData);
        string evaluatedBody = _packageController.Value.EvaluateTemplate(template.HtmlBody, templateData);

        // The reminder goes to the principal name as its only To address, with the template's CC
        // and priority and no attachments.
        int result = _mailHelper.Value.SendMessage(fromAddress, employeeInfo.Employee.UserPrincipalName, template.CC, evaluatedSubject, evaluatedBody, string.Empty, template.Priority, true,
         (Attachment[])null, template.AipLabelId,
            htmlFooter,  // htmlFooter
            textFooter);    // textFooter

        if (result != 0)
        {
            _taskManager.WriteWarning($"Failed to send employee reminder to {employeeInfo.Employee.UserPrincipalName} (error code {result}). Verify that the From address '{fromAddress}' is a verified sender identity in your email provider.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the mail helper returns 0, and the caller relies on that result to
    /// decide which managers are excluded from the admin summary.
    /// </summary>
    private bool SendManagerDigestEmail(OrganizationUser manager, List<EmployeeUnlockedWeeksInfo> employees, MailTemplateItem template, string fromAddress)
    {
        List<NotLockedWeekUserEntry> list = employees.Select<EmployeeUnlockedWeeksInfo, NotLockedWeekUserEntry>(e => new NotLockedWeekUserEntry()
        {
            User = new UserBasicInfo()
            {
                FirstName = (e.Employee.FirstName ?? string.Empty),
                LastName = (e.Employee.LastName ?? string.Empty),
                Email = e.Employee.UserPrincipalName,
                UserName = e.Employee.AccountName
            },
            UnlockedWeeks = e.UnlockedWeeks
        }).ToList<NotLockedWeekUserEntry>();

        // RunDate is the local date in MM/dd/yyyy, and HasUnlockedWeeks is true whenever the group
        // has at least one employee, which every group built by GroupEmployeesByManager has.
        TemplateHashtable templateData = new TimesheetLockSummaryWeeklyLetter()
        {
            User = new UserBasicInfo()
            {
                FirstName = (manager.FirstName ?? string.Empty),
                LastName = (manager.LastName ?? string.Empty),
                Email = manager.UserPrincipalName
            },
            RunDate = DateTime.Now.ToString("MM/dd/yyyy"),
            NotLockedWeekUsers = list,
            HasUnlockedWeeks = list.Any<NotLockedWeekUserEntry>()
        }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

        // Load page footer and set HTML footer in the template
        (string htmlFooter, string textFooter) = _userController.Value.GetUserGlobalMailFooterSettings(1);
        templateData["GlobalFooter"] = htmlFooter;

        string evaluatedSubject = _packageController.Value.EvaluateTemplate(template.Subject, templateData);
        string evaluatedBody = _packageController.Value.EvaluateTemplate(template.HtmlBody, templateData);

        int result = _mailHelper.Value.SendMessage(fromAddress, manager.UserPrincipalName, template.CC, evaluatedSubject, evaluatedBody, string.Empty, template.Priority, true,
          (Attachment[])null, template.AipLabelId,
             htmlFooter,  // htmlFooter
             textFooter);    // textFooter

        if (result != 0)
        {
            _taskManager.WriteWarning($"Failed to send manager digest to {manager.UserPrincipalName} (error code {result}). Verify that the From address '{fromAddress}' is a verified sender identity in your email provider.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// The fallback runs in this order: a usable template From, then the SMTP system mailbox, then
    /// the placeholder From itself, and finally an empty string. Every fallback writes a warning
    /// naming the template.
    /// </summary>
    private string ResolveFromAddress(string templateFrom, string templateName)
    {
        if (!string.IsNullOrWhiteSpace(templateFrom) && !templateFrom.Contains("HostingCompany.com", StringComparison.OrdinalIgnoreCase))
            return templateFrom;

        // The SMTP mailbox address is read from the SmtpSettings system settings each time a
        // template needs a fallback.
        string systemMailboxAddress = _systemController.Value.GetSystemSettingsInternal("SmtpSettings", true)[SystemSettings.SmtpMailboxEmailAddress];
        if (!string.IsNullOrWhiteSpace(systemMailboxAddress))
        {
            _taskManager.WriteWarning($"Template '{templateName}' has From='{templateFrom}' which is empty or a default placeholder. " +
                             $"Falling back to SMTP system mailbox address '{systemMailboxAddress}'. " +
                             "Update the template From address in the Mail Templates settings to avoid this warning.");
            return systemMailboxAddress;
        }

        // A placeholder address is still returned rather than dropped, so the mail is attempted
        // with it.
        if (!string.IsNullOrWhiteSpace(templateFrom))
        {
            _taskManager.WriteWarning($"Template '{templateName}' has From='{templateFrom}' which appears to be a default placeholder, " +
                             "and no SMTP system mailbox address is configured. This will likely fail with email providers that require a verified sender identity (e.g. SendGrid).");
            return templateFrom;
        }

        _taskManager.WriteWarning("Template '" + templateName + "' has no From address configured and no SMTP system mailbox address is set. Email delivery will depend on the email provider's default behavior.");
        // An empty From is passed on to the mail helper as is.
        return string.Empty;
    }

    /// <summary>
    /// This returns midnight of the Monday on or before the date, with any time of day removed by
    /// Date.
    /// </summary>
    private static DateTime GetWeekStartFromDate(DateTime date)
    {
        // Return the first day of the week as Monday 
        int diff = (7 + ((int)date.DayOfWeek - 1)) % 7;
        return date.AddDays(-diff).Date;
    }

    /// <summary>
    /// Points are read in list order with no sorting. A type 0 point opens an interval, and a type
    /// 1 or 2 point closes it. For example, 0 at 09:00, 1 at 12:00, 0 at 13:00 and 2 at 17:00 give
    /// 3h + 4h = 7h. An interval still open at the end adds nothing.
    /// </summary>
    private static TimeSpan CalculateDuration(List<TimeEntryPointsEntity> points)
    {
        TimeSpan duration = TimeSpan.Zero;
        DateTimeOffset? startTime = null;
        foreach (TimeEntryPointsEntity point in points)
        {
            switch (point.Type)
            {
                case 0:
                    // A second type 0 point while an interval is open adds the time so far and
                    // starts a new interval from itself; for example, 0 at 09:00, 0 at 10:00 and 1
                    // at 11:00 give 2h.
                    if (startTime.HasValue)
                        duration += point.Date - startTime.Value;
                    startTime = point.Date;
                    continue;
                case 1:
                case 2:
                    // A closing point with no open interval is ignored, and so is any type other
                    // than 0, 1 or 2.
                    if (!startTime.HasValue)
                        continue;
                    break;
                default:
                    continue;
            }
            duration += point.Date - startTime.Value;
            // Clearing the start time makes a following close point a no-op until the next type 0
            // point.
            startTime = null;
        }
        return duration;
    }
}
