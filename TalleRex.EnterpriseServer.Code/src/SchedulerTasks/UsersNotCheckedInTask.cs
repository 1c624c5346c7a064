/*
 * Runs a scheduled check for users who have not checked in by a configured local time and reports
 * them by email and by Teams message. DoWorkAsync reads the schedule's parameters, stops early
 * when there are neither direct addresses nor notification groups, and builds today's deadline.
 * FindUsersNotCheckedInAndSendEmail then asks the check-in service for the missing users. The
 * report goes out in a fixed order: direct recipients, then each affected manager with only their
 * own staff, then notification group members. All three stages share one case-insensitive set of
 * successfully emailed addresses, and a later stage skips any address already in it. After the
 * emails, the missing users are sent Teams messages through the bot controller, one batch per
 * Azure tenant.
 */
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduler task that checks for users who haven't checked in and sends email notifications to the configured recipients
    /// </summary>
    public class UsersNotCheckedInTask : SchedulerTask
    {
        /// <summary>
        /// Collaborators wrapped in Defer are reached through Value at each use; template, CSS and
        /// settings lookups, organization queries, mail sending, the database context and bot calls
        /// all go through these.
        /// </summary>
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IDbContextFactory> _dbContextFactory;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly Defer<IBotController> _botController;
        /// <summary>
        /// Supplies the list of users who missed the deadline; it is queried once per run.
        /// </summary>
        private readonly ICheckInService _checkInService;
        /// <summary>
        /// Task log and parameter source: StartTask opens a nested log scope, TopTask supplies the
        /// schedule id and parameters, and Write, WriteWarning and WriteError record progress.
        /// </summary>
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Its user id selects the mail template, the global mail CSS and the check-in policy
        /// settings, and it is passed as the sender id for bot messages.
        /// </summary>
        private readonly SecurityContext _securityContext;
        #region Constructor
        public UsersNotCheckedInTask(
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IMailHelper> mailHelper,
            Defer<IDbContextFactory> dbContextFactory,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            Defer<IBotController> botController,
            ICheckInService checkInService,
            ITaskManager taskManager,
            SecurityContext securityContext)
        {
            // Only stores the dependencies; no lookups happen until DoWorkAsync runs.
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _mailHelper = mailHelper;
            _dbContextFactory = dbContextFactory;
            _notificationGroupProcessor = notificationGroupProcessor;
            _botController = botController;
            _checkInService = checkInService;
            _taskManager = taskManager;
            _securityContext = securityContext;
        }
        #endregion

        #region SchedulerTask Implementation
        /// <summary>
        /// Entry point called by the scheduler. A failure is logged and rethrown so the scheduler
        /// sees the run as failed; cancellation is logged separately and also rethrown.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            // Opens the outer log scope; the helpers open nested scopes under it, and it is
            // disposed when the method returns or throws.
            using var task = _taskManager.StartTask("CHECK_IN", "USERS_NOT_CHECKED_IN");

            try
            {
                // This schedule id keys both the notification group check here and the group
                // recipient lookup later in SendNotificationGroupMessage.
                int scheduleId = _taskManager.TopTask.ScheduleId;

                // First check if notification groups are configured
                bool hasNotificationGroups = await HasNotificationGroupsConfigured(scheduleId);

                // Get task parameters
                var emailForSend = ScheduleTaskParametersHelper.GetStringParameter(_taskManager.TopTask, "EMAIL_FOR_SEND", _taskManager, "");

                // Create email recipient list from EMAIL_FOR_SEND
                var emailRecipients = GetEmailAddresses(emailForSend, _taskManager);

                // Exit early if no direct email recipients AND no notification groups configured
                if (!emailRecipients.Any() && !hasNotificationGroups)
                {
                    // No one could receive the report, so the check-in query is not run at all. A
                    // failed notification group check counts as no groups here.
                    _taskManager.Write("No recipients configured — summary email skipped.");
                    _taskManager.Write($"Task completed successfully at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                    return;
                }

                // Parse check time parameter — this is the user's LOCAL time.
                var checkTimeLocal = ScheduleTaskParametersHelper.GetDateTimeParameter(
                    _taskManager.TopTask, "CHECK_TIME",
                    new DateTime(2000, 1, 1, 8, 45, 0), _taskManager);

                // Only the hour, minute and second are kept below, so the default's year 2000 date
                // has no effect. A MinValue result aborts the run through the generic catch, which
                // logs and rethrows.
                if (checkTimeLocal == DateTime.MinValue)
                {
                    throw new InvalidOperationException("CHECK_TIME parameter is required but not provided");
                }

                // Extract time in user's local timezone
                var checkTimeSpanLocal = new TimeSpan(checkTimeLocal.Hour, checkTimeLocal.Minute, checkTimeLocal.Second);

                // These lines only log. The backslash-escaped colon in hh\\:mm is needed because
                // custom TimeSpan format strings reject an unescaped colon.
                _taskManager.Write($"CHECK_TIME processing: User set {checkTimeLocal:HH:mm} local time -> will check at {checkTimeSpanLocal:hh\\:mm} local time");
                _taskManager.Write("Task parameters:");
                _taskManager.Write($"  - CHECK_TIME: {checkTimeSpanLocal:hh\\:mm}");
                _taskManager.Write("  - EMAIL_FOR_SEND: '" + emailForSend + "'");
                _taskManager.Write($"  - Has Notification Groups: {hasNotificationGroups}");
                _taskManager.Write($"  - Number of Email Recipients: {emailRecipients.Count}");
                _taskManager.Write($"Processing started at {DateTime.Now:yyyy-MM-dd HH:mm:ss} (Local Time)");
                // The server zone is logged because the deadline is built from the server's local
                // date and clock, so it decides which instant is compared.
                _taskManager.Write("Server timezone: " + TimeZoneInfo.Local.DisplayName);

                // Validate time range
                if (checkTimeSpanLocal < TimeSpan.Zero || checkTimeSpanLocal > TimeSpan.FromHours(24))
                {
                    _taskManager.WriteWarning($"Invalid CHECK_TIME value ({checkTimeSpanLocal}), using default: 8:45 AM");
                    checkTimeSpanLocal = new TimeSpan(8, 45, 0);
                }

                // Build the final check deadline timestamp using the user's LOCAL time directly.
                var checkDateTime = DateTime.Today + checkTimeSpanLocal;

                // The deadline is today's local date plus the time of day. For example, CHECK_TIME
                // 09:30 gives today at 09:30 server time. Passing this Local-kind DateTime to the
                // DateTimeOffset parameter attaches the server's current UTC offset.
                _taskManager.Write($"Checking for users who haven't checked in by {checkDateTime:yyyy-MM-dd HH:mm:ss}");

                // Find users who haven't checked in
                await FindUsersNotCheckedInAndSendEmail(emailRecipients, checkDateTime, hasNotificationGroups);

                _taskManager.Write($"Task completed successfully at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            }
            catch (OperationCanceledException)
            {
                // Cancellation is kept apart from the generic handler so it is logged as a cancel
                // rather than an error, then rethrown unchanged.
                _taskManager.Write("Task was cancelled");
                throw;
            }
            catch (Exception ex)
            {
                // Report failures arrive here already wrapped by SendNotCheckedInReportEmail and
                // already logged by FindUsersNotCheckedInAndSendEmail; they are logged again at
                // this level and rethrown to the scheduler.
                _taskManager.WriteError(ex, "Failed to execute UsersNotCheckedInTask");
                throw;
            }
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// Queries missed check-ins for the deadline and, when any exist, sends the email report
        /// before the Teams notifications. The report method rethrows on failure, for example when
        /// its template is missing, and the Teams notifications are then not sent for that run.
        /// </summary>
        private async Task FindUsersNotCheckedInAndSendEmail(List<string> emailRecipients, DateTimeOffset checkDateTime, bool hasNotificationGroups)
        {
            // Nested log scope, closed when this method exits.
            using var task = _taskManager.StartTask("CHECK_IN", "FindUsersNotCheckedIn");

            try
            {
                _taskManager.Write($"Querying for users not checked in by {checkDateTime:yyyy-MM-dd HH:mm:ss}");

                // Get users who haven't checked in
                var notCheckedInUsers = await _checkInService.GetUsersNotCheckedIn(checkDateTime);

                _taskManager.Write($"Found {notCheckedInUsers.Count} users who haven't checked in");

                // Log detailed information about users not checked in
                if (notCheckedInUsers.Any())
                {
                    _taskManager.Write("Users not checked in:");
                    foreach (var userInfo in notCheckedInUsers)
                    {
                        _taskManager.Write($"  - {userInfo.User.UserName} ({userInfo.User.Email}) - {userInfo.User.GetFullName()}");
                    }
                }

                // With an empty list nothing is sent to anyone, not even a report saying all users
                // checked in.
                if (notCheckedInUsers.Any())
                {
                    // Send email report to configured recipients and notification groups
                    await SendNotCheckedInReportEmail(emailRecipients, notCheckedInUsers, _taskManager.TopTask.ScheduleId, hasNotificationGroups);

                    // Send TelriVan notifications to each user who hasn't checked in
                    await SendTelriVanNotifications(notCheckedInUsers, checkDateTime);
                }
                else
                {
                    _taskManager.Write("All scheduled users have checked in - no report needed");
                }

                _taskManager.Write($"Processing completed successfully");
                // The direct recipient count is the parsed list size, so it includes addresses
                // whose send failed.
                _taskManager.Write($"Summary: {notCheckedInUsers.Count} users not checked in, {emailRecipients.Count} direct email recipients, notification groups: {hasNotificationGroups}");
            }
            catch (Exception ex)
            {
                // Logged here and again by DoWorkAsync after rethrowing, so one failure can appear
                // at two levels of the task log.
                _taskManager.WriteError(ex, "Failed to find users not checked in");
                throw;
            }
        }

        /// <summary>
        /// Sends the report in three stages that share sentEmails: direct recipients, then manager
        /// digests, then notification groups. Only sends that return zero are recorded, so an
        /// address that failed in one stage can still be tried in a later one. An exception that
        /// escapes, such as a missing template, is rewrapped with the original kept as the inner
        /// exception.
        /// </summary>
        private async Task SendNotCheckedInReportEmail(List<string> emailRecipients, List<UsersNotCheckedInReportLetter> notCheckedInUsers, int scheduleId, bool hasNotificationGroups)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "SendNotCheckedInReportEmail");

            try
            {
                _taskManager.Write($"Preparing report email for {notCheckedInUsers.Count} users who haven't checked in");

                // The template and CSS are looked up for the security context user, not per
                // recipient, and the same template and CC list serve all three stages.
                var template = _userController.Value.GetMailTemplate(_securityContext.User.UserId, "UsersNotCheckedInReport");
                if (template == null)
                {
                    // A missing template stops all three stages, since they all render this
                    // template.
                    throw new InvalidOperationException("Mail template 'UsersNotCheckedInReport' not found");
                }

                // A null or blank CC becomes an empty string, so SendMessage never receives null
                // for it.
                string ccEmailList = string.IsNullOrWhiteSpace(template.CC) ? string.Empty : template.CC;
                var globalCss = _userController.Value.GetUserGlobalMailCSSSettings(_securityContext.User.UserId);

                var sentEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Send to all configured recipients (EMAIL_FOR_SEND)
                if (emailRecipients.Any())
                {
                    // Distinct uses the same comparer, so an address repeated in EMAIL_FOR_SEND in
                    // any casing gets a single email.
                    foreach (var recipientEmail in emailRecipients.Distinct(StringComparer.OrdinalIgnoreCase))
                    {
                        if (sentEmails.Contains(recipientEmail)) continue;
                        try
                        {
                            // Falls back to the address itself as the greeting name when the
                            // lookup returns null.
                            var userFirstName = await _userController.Value.GetUserFirstNameByEmailAsync(recipientEmail) ?? recipientEmail;
                            // Each direct recipient gets the full list of users who missed the
                            // deadline, not only their own staff.
                            var reportData = new UsersNotCheckedInReportLetter
                            {
                                User = new Base.Users.UserInfo
                                {
                                    FirstName = userFirstName,
                                    Email = recipientEmail
                                },
                                NotCheckedInUsers = notCheckedInUsers.Select(u => new NotCheckedInUser
                                {
                                    UserName = u.User.UserName,
                                    Email = u.User.Email,
                                    FullName = u.User.GetFullName()
                                }).ToList(),
                                GenerationTime = DateTimeOffset.Now,
                                TotalNotCheckedIn = notCheckedInUsers.Count,
                                HasNotCheckedInUsers = notCheckedInUsers.Count > 0
                            };

                            // The hashtable exposes the letter's fields to the template engine;
                            // the subject and the body are both rendered from it.
                            var templateHashtable = reportData.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                            string processedSubject = _packageController.Value.EvaluateTemplate(template.Subject, templateHashtable);
                            string processedBody = _packageController.Value.EvaluateTemplate(template.HtmlBody, templateHashtable);

                            _taskManager.Write($"Sending report email to: {recipientEmail}, CC: {ccEmailList}, Subject: {processedSubject}");

                            // Returns an int status; zero is treated as success, and any other
                            // value is logged with its code.
                            var result = _mailHelper.Value.SendMessage(
                                template.From,
                                recipientEmail,
                                ccEmailList,
                                processedSubject,
                                processedBody,
                                globalCss,
                                template.Priority,
                                true);  // isBodyHtml

                            if (result == 0)
                            {
                                _taskManager.Write($"Report email sent successfully to {recipientEmail}");
                                // Recorded only after a successful send, so the manager and group
                                // stages skip this address.
                                sentEmails.Add(recipientEmail);
                            }
                            else
                            {
                                _taskManager.WriteError($"Failed to send report email to {recipientEmail}. Error code: {result}");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure for one address is logged, and the loop continues with the
                            // next one.
                            _taskManager.WriteError(ex, $"Failed to send report email to {recipientEmail}");
                        }
                    }
                }

                // Send to managers who have staff not checked in
                await SendManagerDigestEmails(template, notCheckedInUsers, globalCss, sentEmails);

                // Send to notification groups
                if (hasNotificationGroups)
                {
                    // Runs last, so group members already reached directly or as managers are
                    // skipped.
                    await SendNotificationGroupMessage(scheduleId, template, notCheckedInUsers, globalCss, sentEmails);
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the InnerException; the caller logs and
                // rethrows this wrapper.
                throw new Exception($"Failed to send not checked in report email: {ex.Message}", ex);
            }
        }
        /// <summary>
        /// Sends each manager a digest listing only the users under them who missed the deadline.
        /// Errors in grouping or setup are logged as a warning and swallowed, so a failure here
        /// does not stop the notification group stage or the Teams notifications.
        /// </summary>
        private async Task SendManagerDigestEmails(
            MailTemplateItem template,
            List<UsersNotCheckedInReportLetter> notCheckedInUsers,
            string globalCss,
            HashSet<string> sentEmails)
        {
            using var task = _taskManager.StartTask("CHECK_IN", "SendManagerDigestEmails");
            try
            {
                // Group not-checked-in users by their manager UPN
                var byManager = GroupUsersByManager(notCheckedInUsers);

                // The grouping drops users without a manager UPN, so this is empty when none of
                // the missing users has one.
                if (!byManager.Any())
                {
                    _taskManager.Write("No users have managers configured - skipping manager digest emails");
                    return;
                }

                _taskManager.Write($"Found {byManager.Count} managers with subordinates who haven't checked in");
                _taskManager.Write("Manager digest recipients:");
                foreach (var managerEntry in byManager)
                {
                    // Each KeyValuePair deconstructs into the manager UPN key and that manager's
                    // list of missing users.
                    var (managerUpn, managerStaff) = managerEntry;
                    _taskManager.Write($"  - {managerUpn} (manages {managerStaff.Count} employees not checked in)");
                }

                var ccEmailList = string.IsNullOrWhiteSpace(template.CC)
                    ? string.Empty
                    : template.CC;

                int successCount = 0;
                foreach (var managerEntry in byManager)
                {
                    var (managerUpn, managerStaff) = managerEntry;
                    // Compared case-insensitively against addresses already emailed; a manager
                    // listed in EMAIL_FOR_SEND who already got the full report receives no digest.
                    if (sentEmails.Contains(managerUpn))
                    {
                        _taskManager.Write($"Skipping manager digest for {managerUpn} as they have already received a report.");
                        continue;
                    }

                    try
                    {
                        // Use the first entry's Manager for display, fall back to UPN
                        var managerInfo = managerStaff.First().Manager;
                        // Every list from GroupUsersByManager holds at least one user with a
                        // non-null Manager, so First returns an entry. When that Manager has no
                        // first name, the UPN is used as the greeting.
                        var managerFirstName = managerInfo?.FirstName ?? managerUpn;
                        var managerLastName = managerInfo?.LastName ?? string.Empty;

                        // Create a personalized report letter with only this manager's subordinates
                        var managerReportData = new UsersNotCheckedInReportLetter
                        {
                            User = new Base.Users.UserInfo
                            {
                                FirstName = managerFirstName,
                                LastName = managerLastName,
                                Email = managerUpn
                            },
                            NotCheckedInUsers = managerStaff.Select(u => new NotCheckedInUser
                            {
                                UserName = u.User.UserName,
                                Email = u.User.Email,
                                FullName = u.User.GetFullName(),
                                Manager = u.Manager
                            }).ToList(),
                            GenerationTime = DateTimeOffset.Now,
                            TotalNotCheckedIn = managerStaff.Count,
                            HasNotCheckedInUsers = managerStaff.Count > 0
                        };

                        // The letter built above counts only this manager's staff. For example,
                        // with five users missing overall and two under this manager,
                        // TotalNotCheckedIn is 2. Its rows also carry each user's Manager, which
                        // the other stages leave out.
                        var managerTemplateHashtable = managerReportData.GetTemplateHashtable(
                            _userController.Value, _organizationController.Value);

                        string processedSubject = _packageController.Value.EvaluateTemplate(template.Subject, managerTemplateHashtable);
                        string processedBody = _packageController.Value.EvaluateTemplate(template.HtmlBody, managerTemplateHashtable);

                        _taskManager.Write($"Sending manager digest email to: {managerUpn} ({managerFirstName} {managerLastName}), Subject: {processedSubject}");

                        // The UPN is used as the To address, with the same template, CC list and
                        // CSS as the direct report.
                        var result = _mailHelper.Value.SendMessage(
                            template.From,
                            managerUpn,
                            ccEmailList,
                            processedSubject,
                            processedBody,
                            globalCss,
                            template.Priority,
                            true);

                        if (result == 0)
                        {
                            _taskManager.Write($"Manager digest email sent successfully to {managerUpn} ({managerFirstName} {managerLastName})");
                            // Adding the UPN lets the notification group stage skip this manager.
                            sentEmails.Add(managerUpn);
                            successCount++;
                        }
                        else
                        {
                            _taskManager.WriteError($"Failed to send manager digest email to {managerUpn}. Error code: {result}");
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Failed to send manager digest email to {managerUpn}");
                    }
                }

                // Counts only sends that returned zero.
                _taskManager.Write($"Sent {successCount} manager digest emails");
            }
            catch (Exception ex)
            {
                // Logged as a warning, not an error, and not rethrown.
                _taskManager.WriteWarning("Error sending manager digest emails: " + ex.Message);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Groups not-checked-in users by their manager's email/UPN.
        /// Users without a configured manager are excluded from manager digest delivery.
        /// </summary>
        private static Dictionary<string, List<UsersNotCheckedInReportLetter>> GroupUsersByManager(
            List<UsersNotCheckedInReportLetter> notCheckedInUsers)
        {
            var result = new Dictionary<string, List<UsersNotCheckedInReportLetter>>(StringComparer.OrdinalIgnoreCase);
            foreach (var user in notCheckedInUsers)
            {
                var manager = user.Manager;
                // Skips users with no manager or a blank UPN, since the UPN is the address the
                // digest is sent to.
                if (manager == null || string.IsNullOrWhiteSpace(manager.UserPrincipalName))
                    continue;

                var managerKey = manager.UserPrincipalName;
                if (!result.ContainsKey(managerKey))
                    result[managerKey] = new List<UsersNotCheckedInReportLetter>();

                result[managerKey].Add(user);
            }
            return result;
        }

        /// <summary>
        /// Emails each member of the schedule's notification groups the full report, personalized
        /// with their own name. Failures, including the recipient lookup, are logged as warnings
        /// and not rethrown.
        /// </summary>
        private async Task SendNotificationGroupMessage(
            int scheduleId,
            MailTemplateItem template,
            List<UsersNotCheckedInReportLetter> notCheckedInUsers,
            string globalCss,
            HashSet<string> sentEmails)
        {
            try
            {
                // Recipients come from the groups linked to this schedule id, so groups can exist
                // and still yield no one.
                var notificationRecipients = await _notificationGroupProcessor.Value.GetScheduleNotificationGroupRecipients(scheduleId);

                if (!notificationRecipients.Any())
                {
                    _taskManager.Write("No recipients found in notification groups");
                    return;
                }

                var ccEmailList = string.IsNullOrWhiteSpace(template.CC)
                    ? string.Empty
                    : template.CC;

                _taskManager.Write($"Sending personalized emails to {notificationRecipients.Length} notification group recipients");
                _taskManager.Write("Notification group recipients:");
                foreach (var recipient in notificationRecipients)
                {
                    _taskManager.Write($"  - {recipient.Email} ({recipient.FirstName} {recipient.LastName})");
                }

                foreach (var recipient in notificationRecipients)
                {
                    // A recipient without an email is not checked against sentEmails and is still
                    // attempted. Anyone already reached directly or as a manager is skipped.
                    if (!string.IsNullOrEmpty(recipient.Email) && sentEmails.Contains(recipient.Email))
                    {
                        _taskManager.Write($"Skipping notification group email for {recipient.Email} as they have already received a report.");
                        continue;
                    }
                    try
                    {
                        // Generate personalized report for each recipient
                        var userReportData = new UsersNotCheckedInReportLetter
                        {
                            User = new Base.Users.UserInfo
                            {
                                FirstName = recipient.FirstName ?? recipient.Email,
                                LastName = recipient.LastName ?? string.Empty,
                                Email = recipient.Email
                            },
                            NotCheckedInUsers = notCheckedInUsers.Select(u => new NotCheckedInUser
                            {
                                UserName = u.User.UserName,
                                Email = u.User.Email,
                                FullName = u.User.GetFullName()
                            }).ToList(),
                            GenerationTime = DateTimeOffset.Now,
                            TotalNotCheckedIn = notCheckedInUsers.Count,
                            HasNotCheckedInUsers = notCheckedInUsers.Count > 0
                        };

                        // Generate template dictionary for this user
                        var userTemplateHashtable = userReportData.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                        // Process template with user-specific data
                        string processedSubject = _packageController.Value.EvaluateTemplate(template.Subject, userTemplateHashtable);
                        string processedBody = _packageController.Value.EvaluateTemplate(template.HtmlBody, userTemplateHashtable);

                        // Send personalized email
                        var result = _mailHelper.Value.SendMessage(
                            template.From,
                            recipient.Email,
                            ccEmailList,
                            processedSubject,
                            processedBody,
                            globalCss,
                            template.Priority,
                            true);  // isBodyHtml

                        if (result == 0)
                        {
                            _taskManager.Write($"Notification group email sent successfully to {recipient.Email} ({recipient.FirstName} {recipient.LastName})");
                            // Empty addresses are never added, so the set holds only real
                            // addresses.
                            if (!string.IsNullOrEmpty(recipient.Email)) sentEmails.Add(recipient.Email);
                        }
                        else
                        {
                            _taskManager.WriteError($"Failed to send notification group email to {recipient.Email}. Error code: {result}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // One recipient's failure is logged, and the loop moves on.
                        _taskManager.WriteError(ex, $"Failed to send notification group email to {recipient.Email}");
                    }
                }

                // Reached even if every send failed; it marks the end of the loop, not success.
                _taskManager.Write("All notification group emails processed");
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Error sending notification group messages: {ex.Message}");
            }
        }

        /// <summary>
        /// Parses the email recipient list.
        /// Returns an empty list when none are configured (notification groups may still be used instead).
        /// </summary>
        private static List<string> GetEmailAddresses(string emailForSend, ITaskManager taskManager)
        {
            // A null, empty or whitespace-only value yields an empty list without calling the
            // parser, and the caller then depends on notification groups.
            if (!string.IsNullOrWhiteSpace(emailForSend))
            {
                var recipients = ScheduleHelper.ParseEmailAddresses(emailForSend, taskManager);
                taskManager.Write($"Configured email recipients: {string.Join(", ", recipients)}");
                return recipients;
            }

            taskManager.Write("No direct email recipients configured");
            return new List<string>();
        }

        /// <summary>
        /// Checks if notification groups are configured for this schedule
        /// </summary>
        private async Task<bool> HasNotificationGroupsConfigured(int scheduleId)
        {
            try
            {
                return await _notificationGroupProcessor.Value.HasNotificationGroups(scheduleId);
            }
            catch (Exception ex)
            {
                // Any exception from the processor becomes a warning and counts as no groups. In
                // DoWorkAsync this ends the run early when there are also no direct addresses.
                _taskManager.WriteWarning($"Error checking notification groups configuration: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Sends TelriVan notifications to users who haven't checked in
        /// </summary>
        /// <param name="notCheckedInUsers">List of users who haven't checked in</param>
        /// <param name="checkDateTime">The check deadline time</param>
        private async Task SendTelriVanNotifications(List<UsersNotCheckedInReportLetter> notCheckedInUsers, DateTimeOffset checkDateTime)
        {
            // The using block closes this log scope when the method exits, including on early
            // return.
            using (_taskManager.StartTask("CHECK_IN", "SendTelriVanNotifications"))
            {
                try
                {
                    // Check if TelriVan notifications are enabled
                    UserSettings? userSettings = _userController.Value.GetUserSettings(_securityContext.User.UserId, UserSettings.CHECK_IN_POLICY);
                    // Notifications go out only when the policy value parses as true. A missing
                    // settings object, a missing value or text such as yes turns them off.
                    if (userSettings == null || !bool.TryParse(userSettings[UserSettings.CHECK_IN_POLICY_ENABLE_MISSED_CHECK_IN_NOTIFICATION], out bool isEnabled) || !isEnabled)
                    {
                        _taskManager.Write("TelriVan notifications for missed check-in are disabled - skipping");
                        return;
                    }

                    // Get TelriVan settings from UserSettings
                    bool allowEmojiReaction = false;
                    // Emoji reactions stay off unless the value parses as a boolean true.
                    if (userSettings != null && bool.TryParse(userSettings[UserSettings.CHECK_IN_POLICY_ALLOW_EMOJI_REACTION_AS_RESPONSE], out bool emojiParsed))
                    {
                        allowEmojiReaction = emojiParsed;
                    }
                    // Falls back to 30 when the value is missing or not an integer.
                    int responseWaitMinutes = (userSettings != null && int.TryParse(userSettings[UserSettings.CHECK_IN_POLICY_CHECK_IN_REMINDER_RESPONSE_WAIT_TIME_MINUTES], out int waitMins)) ? waitMins : 30;
                    // Read as a TimeSpan string such as 00:15:00, defaulting to 15 minutes when
                    // absent. A value TimeSpan.Parse rejects throws, and the outer catch then
                    // skips all notifications for this run.
                    TimeSpan escalationDelayTimeSpan = userSettings != null ? TimeSpan.Parse(userSettings[UserSettings.CHECK_IN_POLICY_ESCALATION_DELAY_MINUTES] ?? "00:15:00") : TimeSpan.FromMinutes(15);

                    _taskManager.Write($"TelriVan notifications enabled - pre-validating {notCheckedInUsers.Count} users");
                    _taskManager.Write("TelriVan Settings:");
                    _taskManager.Write($"  - Escalation Delay: {escalationDelayTimeSpan.TotalMinutes} minutes");
                    _taskManager.Write($"  - Response Wait Time: {responseWaitMinutes} minutes");
                    _taskManager.Write($"  - Allow Emoji Reaction: {allowEmojiReaction}");

                    // One database context serves every user lookup and is disposed asynchronously
                    // after the sends finish.
                    await using (EnterpriseServerContext context = _dbContextFactory.Value.Create())
                    {
                        // Pre-validate users and create list of valid recipients with their Azure info
                        var validRecipients = new List<(UsersNotCheckedInReportLetter userInfo, string azureObjectId, string azureTenant)>();

                        _taskManager.Write("Validating users for TelriVan notifications...");
                        foreach (var userInfo in notCheckedInUsers)
                        {
                            try
                            {
                                // Finds the user's Exchange account with a non-null PeerId,
                                // running the query on the decrypted view through OpenCryptoKey;
                                // FirstOrDefault yields null when there is none.
                                var mailboxItem = context.OpenCryptoKey(() => context.ExchangeAccountsDecrypted
                                .FirstOrDefault(x => x.AccountID == userInfo.User.Id && x.PeerId != null));
                                // The account's Azure AD object id is what the bot batch call
                                // receives per user. A null account or any lookup failure throws,
                                // is caught below, and only that user is left out.
                                var azureObjectId = _organizationController.Value.GetAccount(mailboxItem.ItemID, mailboxItem.AccountID, false)?.AzureObjectId;
                                if (string.IsNullOrWhiteSpace(azureObjectId))
                                {
                                    _taskManager.WriteWarning($"User {userInfo.User.Email} does not have Azure AD account configured - skipping TelriVan notification");
                                    continue;
                                }

                                // Get tenant ID from user's organization
                                var azureTenant = _organizationController.Value.GetOrganizationO365Settings(mailboxItem.ItemID).TenantId?.ToString("D");
                                // TenantId is formatted with D, the hyphenated GUID form; a null
                                // TenantId yields null, and the user is skipped.
                                if (string.IsNullOrWhiteSpace(azureTenant))
                                {
                                    _taskManager.WriteWarning($"User {userInfo.User.Email} organization does not have Azure Tenant configured - skipping TelriVan notification");
                                    continue;
                                }

                                // User is valid - add to final list
                                validRecipients.Add((userInfo, azureObjectId, azureTenant));
                                _taskManager.Write($"User {userInfo.User.Email} validated successfully for TelriVan notification");
                            }
                            catch (Exception ex)
                            {
                                // Logged per user, so the remaining users are still validated.
                                _taskManager.WriteError(ex, $"Error validating user {userInfo.User.Email} for TelriVan notification");
                            }
                        }

                        _taskManager.Write($"Validated {validRecipients.Count} users out of {notCheckedInUsers.Count} for TelriVan notifications");

                        // Validated users are sent one batch call per tenant, so a single false
                        // result or exception means none of them are logged as sent.
                        if (validRecipients.Any())
                        {
                            // Send to the validated users, one batch per tenant
                            try
                            {
                                // Create custom message for missed check-in
                                string notificationMessage = $"Hi, I noticed you haven't checked in yet today. " +
                                                           $"The check-in deadline was {checkDateTime:h:mm tt}. " +
                                                           $"Are you working today? Please let me know.";

                                _taskManager.Write($"Sending TelriVan message to {validRecipients.Count} validated users");
                                _taskManager.Write("Message: " + notificationMessage);
                                // The round-trip format o keeps date, time and offset for the bot
                                // call, while the message text shows the deadline as h:mm tt, for
                                // example 8:45 AM.
                                var variables = new Dictionary<string, string> { { "checkDateTime", checkDateTime.ToString("o") } };

                                bool success = true;
                                // success starts true and is ANDed with each tenant's result.
                                // Because &= does not short-circuit, later tenants are still sent
                                // after one returns false. For example, users a and b in tenant T1
                                // and c in T2 give two calls: [a, b] for T1 and [c] for T2.
                                foreach (var tenantGroup in validRecipients.GroupBy(r => r.azureTenant))
                                {
                                    success &= await _botController.Value.SendTeamsMessagesBatchAsync(
                                        _securityContext.User.UserId,
                                        tenantGroup.Key,
                                        tenantGroup.Select(s => s.azureObjectId).ToList(),
                                        notificationMessage,
                                        true,
                                        allowEmojiReaction,
                                        TelriVanMessageType.MissedCheckIn,
                                        variables);
                                }

                                if (success)
                                {
                                    _taskManager.Write($"TelriVan notifications sent successfully to {validRecipients.Count} users");
                                    foreach (var (userInfo, _, _) in validRecipients)
                                    {
                                        _taskManager.Write("  - Sent to: " + userInfo.User.Email);
                                    }
                                }
                                else
                                {
                                    // No per-tenant detail is logged; one false result marks the
                                    // whole run's notifications as failed.
                                    _taskManager.WriteWarning("Failed to send TelriVan notifications");
                                }
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteError(ex, $"Error sending TelriVan notification");
                            }
                        }

                        _taskManager.Write("TelriVan notifications processing completed");
                    }
                }
                catch (Exception ex)
                {
                    // Catches settings parse errors and database context failures; they are logged
                    // and not rethrown, so the run still completes.
                    _taskManager.WriteError(ex, "Failed to send TelriVan notifications");
                }
            }
        }

        #endregion
    }
}
