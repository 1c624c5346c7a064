/*
 * Runs a scheduled check that finds accounts whose time entries started today add up to at least a
 * threshold of hours while one entry is still open, then sends each of them a check-out reminder
 * by email and, if the policy allows, by Teams message. DoWorkAsync reads and checks the schedule
 * parameters, then FindUsersCheckedInOverThresholdAndSendEmail does the query, the per-user
 * filtering and the reminders. It collects one summary row per reminded user and hands the list to
 * SendSummaryEmail. An in-memory cache entry per account and day stores the threshold last
 * notified, so later runs that same day skip users already reminded at that threshold or a higher
 * one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
/// Scheduler task; all of its work starts from DoWorkAsync, and every step opens its own CHECK_IN
/// task scope for logging.
/// </summary>
public class UsersCheckedInOver8HoursTask : SchedulerTask
{
    /// <summary>
    /// Only stores the injected collaborators; nothing is resolved or queried until DoWorkAsync
    /// runs.
    /// </summary>
    public UsersCheckedInOver8HoursTask(
        Defer<IUserController> userController,
        Defer<IOrganizationController> organizationController,
        Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper,
        Defer<IDbContextFactory> dbContextFactory,
        Defer<INotificationGroupProcessor> notificationGroupProcessor,
        Defer<IBotController> botController,
        IMemoryCache memoryCache,
        ITaskManager taskManager,
        SecurityContext securityContext)
    {
        this.userController = userController;
        this.organizationController = organizationController;
        this.packageController = packageController;
        this.mailHelper = mailHelper;
        this.dbContextFactory = dbContextFactory;
        this.notificationGroupProcessor = notificationGroupProcessor;
        this.botController = botController;
        this.memoryCache = memoryCache;
        this.taskManager = taskManager;
        this.securityContext = securityContext;
    }

    public override async Task DoWorkAsync()
    {
        // The task scope stays open for the whole method and is disposed when it returns or
        // throws.
        using var task = taskManager.StartTask("CHECK_IN", "CHECKED_IN_OVER_8_HOURS");

        try
        {
            // Get parameters
            var scheduleId = taskManager.TopTask.ScheduleId;

            // Diagnostic logging for ALL_HOURS issue
            var rawWorkModeValue = taskManager.TopTask.GetParamValue("WORK_MODE");
            // Logs the stored value and its runtime type before parsing, so the log keeps the raw
            // input even when the enum parse below falls back to its default.
            taskManager.Write($"Raw WORK_MODE parameter value: '{rawWorkModeValue}' (type: {rawWorkModeValue?.GetType().Name ?? "null"})");

            // Each helper reads a named schedule parameter with a fallback: the email list
            // defaults to empty, the threshold to 8, and the work mode to RateType.All.
            var summaryEmailList = ScheduleTaskParametersHelper.GetStringParameter(taskManager.TopTask, "SUMMARY_EMAIL_LIST", taskManager, defaultValueIfError: "");
            var hoursThreshold = ScheduleTaskParametersHelper.GetIntParameter(taskManager.TopTask, "HOURS_THRESHOLD", taskManager, defaultValueIfError: 8);
            var workMode = ScheduleTaskParametersHelper.GetEnumParameter(taskManager.TopTask, "WORK_MODE", RateType.All, taskManager);
            // Looked up once here and passed down, so the summary step knows whether to fetch
            // notification group recipients.
            var hasNotificationGroups = await notificationGroupProcessor.Value.HasNotificationGroups(scheduleId);

            taskManager.Write($"Task parameters - ScheduleId: {scheduleId}, HOURS_THRESHOLD: {hoursThreshold}, WORK_MODE: {workMode}, SUMMARY_EMAIL_LIST: '{summaryEmailList}', HAS_NOTIFICATION_GROUPS: {hasNotificationGroups}");
            taskManager.Write($"Processing started at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");

            // Validate parameters
            if (hoursThreshold <= 0 || hoursThreshold > 24)
            {
                // Only 1 to 24 is accepted; for example 0 or 25 is logged and replaced with 8.
                taskManager.WriteWarning($"Invalid HOURS_THRESHOLD value ({hoursThreshold}), using default: 8 hours");
                hoursThreshold = 8;
            }

            taskManager.Write($"Starting check for users checked in over {hoursThreshold} hours, work mode filter: {workMode}");

            // All querying, reminders, caching and the summary email happen inside this call.
            await FindUsersCheckedInOverThresholdAndSendEmail(scheduleId, summaryEmailList, hasNotificationGroups, hoursThreshold, workMode);

            taskManager.Write($"Task completed successfully at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
        }
        catch (OperationCanceledException)
        {
            // Cancellation is logged as a plain message rather than an error, then rethrown so the
            // scheduler still sees it.
            taskManager.Write("Task was cancelled");
            throw;
        }
        catch (Exception ex)
        {
            // Any other failure is logged with the exception and rethrown, so the run is reported
            // as failed.
            taskManager.WriteError(ex, "Failed to execute UsersCheckedInOver8HoursTask");
            throw;
        }
    }

    /// <summary>
    /// The result list collects one summary row per user whose reminder email step finished without
    /// throwing; it is empty if nobody qualifies.
    /// </summary>
    private async Task FindUsersCheckedInOverThresholdAndSendEmail(
        int scheduleId,
        string summaryEmailList,
        bool hasNotificationGroups,
        int hoursThreshold,
        RateType workMode)
    {
        // Nested task scope so the log groups these steps under their own entry.
        using var task = taskManager.StartTask("CHECK_IN", "FindUsersCheckedInOverThreshold");
        var usersCheckedInOverThreshold = new List<UserNoCheckoutInfo>();

        try
        {
            EnterpriseServerContext db;
            // The context stays open for the whole block, because the per-user account lookups
            // below also run against it.
            await using (db = dbContextFactory.Value.Create())
            {
                // Get users with time entries today
                var usersWithTimeEntriesToday = await db.TimeEntries.Where(t => t.StartDate >= DateTime.Today && t.StartDate < DateTime.Today.AddDays(1)).GroupBy(t => t.AccountId).ToDictionaryAsync(x => x.Key, x => x.ToList());

                // Only entries that started between midnight today and midnight tomorrow are
                // loaded, grouped by account ID, so an entry started before midnight is not
                // counted.
                taskManager.Write($"Found {usersWithTimeEntriesToday.Count} users with time entries today");

                // Filter users who have been checked in over threshold hours
                var usersCheckedInOverThresholds = usersWithTimeEntriesToday
                    .Where(te => te.Value.Any() && te.Value.LastOrDefault(t => !t.EndDate.HasValue) != null)
                    .Where(te => te.Value.Sum(t => ((t.EndDate ?? DateTimeOffset.Now) - t.StartDate).TotalHours) >= hoursThreshold
                        && (!memoryCache.TryGetValue<int>($"checkin_notification_{te.Key}_{DateTime.Today:yyyyMMdd}", out var notifiedThreshold) || hoursThreshold > notifiedThreshold))
                    .ToDictionary(te => te.Key, te => te.Value);

                // A user counts when at least one entry is open and the summed hours reach the
                // threshold, open entries measured up to now; e.g. 08:00 to 12:00 (4 h) plus an
                // open entry from 13:00 at 18:00 (5 h) gives 9 h, which passes a threshold of 8.
                // The user is dropped if the cache already holds today's notified threshold equal
                // to or above the current one.
                taskManager.Write($"Found {usersCheckedInOverThresholds.Count} users checked in over {hoursThreshold} hours");

                // Get check-in policy settings
                var checkInPolicySettings = userController.Value.GetUserSettings(securityContext.User.UserId, UserSettings.CHECK_IN_POLICY);
                // True only when the setting exists, parses as a boolean and is true; a missing or
                // unparsable value leaves the Teams reminder off. The policy comes from the
                // running security context user, not from each checked-in user.
                var enableCheckOutReminder = checkInPolicySettings != null
                    && bool.TryParse(checkInPolicySettings[UserSettings.CHECK_IN_POLICY_ENABLE_CHECKOUT_REMINDER], out var enableCheckOut)
                    && enableCheckOut;
                // Same parsing rule as above; the value is only passed through to the Teams
                // message.
                var allowEmojiReaction = checkInPolicySettings != null
                    && bool.TryParse(checkInPolicySettings[UserSettings.CHECK_IN_POLICY_ALLOW_EMOJI_REACTION_AS_RESPONSE], out var allowEmoji)
                    && allowEmoji;

                // Process users and send check-out reminder emails (grouped by user to avoid duplicates)
                foreach (var userTimeEntries in usersCheckedInOverThresholds)
                {
                    // Each user has its own try block, so one failure is logged as a warning and
                    // the loop goes on; that user gets no cache entry and is checked again on the
                    // next run.
                    try
                    {
                        var userEntries = userTimeEntries.Value;
                        // Recomputed with a later current time than the filter used, so for an
                        // open entry it can be slightly higher than the value that passed the
                        // threshold.
                        var totalHours = userEntries.Sum(te => ((te.EndDate ?? DateTimeOffset.Now) - te.StartDate).TotalHours);

                        taskManager.Write($"Processing user {userTimeEntries.Key}, total hours: {totalHours:F2}");

                        // Get user's exchange account for email
                        var exchangeAccount = db.OpenCryptoKey(() => db.ExchangeAccountsDecrypted.FirstOrDefault(x => x.AccountID == userTimeEntries.Key && x.PeerId.HasValue));
                        // The lookup above only matches accounts that have a PeerId; a missing
                        // account or blank principal name skips the user without caching.
                        if (exchangeAccount == null || string.IsNullOrWhiteSpace(exchangeAccount.UserPrincipalName))
                        {
                            taskManager.WriteWarning($"No exchange account or email found for user {userTimeEntries.Key}");
                            continue;
                        }

                        // Check work mode filter
                        if (!ShouldProcessUserByWorkMode(exchangeAccount.PeerId!.Value, workMode))
                        {
                            // The PeerId, not the account ID, is the user ID whose rate type
                            // setting the filter reads.
                            taskManager.Write($"User {userTimeEntries.Key} (PeerId: {exchangeAccount.PeerId!.Value}) skipped due to work mode filter ({workMode})");
                            continue;
                        }

                        // Get user info for first name and name
                        var userInfo = userController.Value.GetUser(exchangeAccount.PeerId.Value);
                        // Trimming turns a missing first or last name into a single clean name,
                        // e.g. "Ann" with an empty last name gives "Ann"; if both are blank the
                        // display name is used, then the principal name.
                        var userFullName = $"{userInfo.FirstName} {userInfo.LastName}".Trim();
                        if (string.IsNullOrWhiteSpace(userFullName))
                        {
                            userFullName = exchangeAccount.DisplayName ?? exchangeAccount.UserPrincipalName;
                        }

                        // Send check-out reminder email
                        await SendCheckOutReminderEmail(
                            exchangeAccount.UserPrincipalName,
                            userInfo.FirstName ?? exchangeAccount.DisplayName,
                            hoursThreshold);

                        // Send check-out reminder via Teams or Slack if policy is enabled
                        if (enableCheckOutReminder && !string.IsNullOrWhiteSpace(exchangeAccount.AzureObjectId))
                        {
                            // Both lookups use the account's ItemID; the Teams message is
                            // addressed with the AzureObjectId from the organization account, not
                            // from the exchange account.
                            var organization = organizationController.Value.GetOrganizationO365Settings(exchangeAccount.ItemID);
                            var organizationUser = organizationController.Value.GetAccount(exchangeAccount.ItemID, exchangeAccount.AccountID);
                            // The "D" format writes the GUID as 32 hyphenated hex digits; a
                            // missing tenant ID gives null here.
                            var tenantId = organization.TenantId?.ToString("D");

                            // Without a tenant ID the Teams message is skipped with a warning, but
                            // the email has already gone and the user is still added to the
                            // summary and cached.
                            if (tenantId != null && !string.IsNullOrWhiteSpace(tenantId))
                            {
                                var sent = await botController.Value.SendTeamsMessageAsync(
                                    securityContext.User.UserId,
                                    tenantId,
                                    organizationUser.AzureObjectId,
                                    "You've been checked in for more than your allowed hours today. Are you still working or would you like me to check you out?",
                                    allowEmojiReaction: allowEmojiReaction,
                                    messageType: TelriVanMessageType.Checkout);

                                // A false result is only logged; it does not stop the user from
                                // being added to the summary or cached.
                                if (sent)
                                {
                                    taskManager.Write("Teams check-out reminder sent to " + exchangeAccount.UserPrincipalName);
                                }
                                else
                                {
                                    taskManager.WriteWarning("Failed to send Teams message to " + exchangeAccount.UserPrincipalName);
                                }
                            }
                            else
                            {
                                taskManager.WriteWarning($"TenantId not found for ItemID {exchangeAccount.ItemID}, Teams message skipped");
                            }
                        }

                        // Add to summary list (one entry per user with their total hours)
                        var oldestEntry = userEntries
                            .Where(te => !te.EndDate.HasValue)
                            .OrderByDescending(te => te.StartDate)
                            .FirstOrDefault();

                        // CheckInTime comes from the open entry with the latest start, in 12-hour
                        // format, or "Unknown" if none is found; hours are shown with one decimal,
                        // e.g. 9.04 becomes "9.0".
                        usersCheckedInOverThreshold.Add(new UserNoCheckoutInfo
                        {
                            FullName = userFullName,
                            Email = exchangeAccount.UserPrincipalName,
                            CheckInTime = oldestEntry?.StartDate.ToString("MM/dd/yyyy hh:mm tt") ?? "Unknown",
                            HoursCheckedIn = $"{totalHours:F1}"
                        });

                        // Save notification date to cache for this user
                        var cacheKey = $"checkin_notification_{userTimeEntries.Key}_{DateTime.Today:yyyyMMdd}";
                        // The key holds the account ID and today's date, so a new day starts
                        // without cache entries; the 12-hour expiry also clears an entry within
                        // the same day.
                        var cacheOptions = new MemoryCacheEntryOptions
                        {
                            AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(12)
                        };
                        // Storing the threshold, not a flag, lets a later run with a higher
                        // threshold notify the same user again, e.g. cached 8 and current 10
                        // passes the filter, while cached 8 and current 8 does not.
                        memoryCache.Set(cacheKey, hoursThreshold, cacheOptions);
                    }
                    catch (Exception ex)
                    {
                        taskManager.WriteWarning($"Failed to process user {userTimeEntries.Key}: {ex.Message}");
                    }
                }

                // Send summary email if there are any users checked in over threshold
                if (usersCheckedInOverThreshold.Any())
                {
                    // Send to notification groups and summary email list
                    if (hasNotificationGroups || !string.IsNullOrWhiteSpace(summaryEmailList))
                    {
                        // The summary is sent only when at least one user was processed and at
                        // least one recipient source, notification groups or the email list, is
                        // configured.
                        await SendSummaryEmail(scheduleId, usersCheckedInOverThreshold, summaryEmailList, hasNotificationGroups, hoursThreshold, workMode);
                    }
                    else
                    {
                        taskManager.Write("No summary email recipients configured (notification groups or email list)");
                    }
                }
                else
                {
                    taskManager.Write("No users found for summary email");
                }

                taskManager.Write("Processing completed successfully");
            }
        }
        catch (Exception ex)
        {
            // Reached for failures outside the per-user block, such as the query or the policy
            // settings lookup; the error is logged here, rethrown and logged again by DoWorkAsync.
            taskManager.WriteError(ex, "Failed to retrieve time entries");
            throw;
        }
    }

    /// <summary>
    /// A missing template or any exception while building or sending is wrapped and rethrown, which
    /// the per-user catch above turns into a warning; a nonzero send result is only logged.
    /// </summary>
    private async Task SendCheckOutReminderEmail(string recipientEmail, string? recipientFirstName, int hoursThreshold)
    {
        using (var task = taskManager.StartTask("CHECK_IN", "SendCheckOutReminderEmails"))
        {
            await Task.CompletedTask;
            try
            {
                taskManager.Write($"Preparing email for {recipientEmail} ({recipientFirstName}) with {hoursThreshold} hours threshold");

                // Get the mail template
                var template = userController.Value.GetMailTemplate(
                    securityContext.User.UserId,
                    "CheckOutReminderOver8Hours"
                );

                if (template == null)
                {
                    // The template is looked up by name under the running security context user.
                    throw new InvalidOperationException("Mail template 'CheckOutReminderOver8Hours' not found");
                }

                // The model carries the recipient's first name, email and threshold into the
                // template context that is built from it below.
                var model = new TalleRex.EnterpriseServer.Base.MailTemplate.Models.CheckOutReminderOver8HoursLetter
                {
                    User = new UserInfo
                    {
                        FirstName = recipientFirstName,
                        Email = recipientEmail
                    },
                    HoursThreshold = hoursThreshold
                };

                // Build template context
                var templateContext = model.GetTemplateHashtable(userController.Value, organizationController.Value);

                // Evaluate template
                var evaluatedSubject = packageController.Value.EvaluateTemplate(template.Subject, templateContext);
                // Subject and HTML body are evaluated against the same context built from the
                // model.
                var evaluatedBody = packageController.Value.EvaluateTemplate(template.HtmlBody, templateContext);
                var globalCss = userController.Value.GetUserGlobalMailCSSSettings(securityContext.User.UserId);

                taskManager.Write("Sending email to: " + recipientEmail + ", Subject: " + evaluatedSubject);
                var result = mailHelper.Value.SendMessage(template.From, recipientEmail, template.CC, evaluatedSubject, evaluatedBody, globalCss, template.Priority, true);

                // A return value of 0 is treated as success; any other value is logged as an error
                // code and not thrown.
                if (result == 0)
                {
                    taskManager.Write("Email sent successfully to " + recipientEmail);
                }
                else
                {
                    taskManager.WriteError($"Failed to send email to {recipientEmail}. Error code: {result}");
                }
            }
            catch (Exception ex)
            {
                // The new message includes the inner message, and the original exception is kept
                // as the inner exception.
                throw new Exception("Failed to send check-out reminder emails: " + ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// Renders one subject and body from the full user list and sends that same message to every
    /// notification group recipient and then to every address in the email list.
    /// </summary>
    private async Task SendSummaryEmail(int scheduleId, List<UserNoCheckoutInfo> users, string summaryEmailList, bool hasNotificationGroups, int hoursThreshold, RateType workMode)
    {
        using (var task = taskManager.StartTask("CHECK_IN", "SendSummaryEmail"))
        {
            try
            {
                taskManager.Write($"Preparing summary email for {users.Count} users");

                // Get summary template
                var template = userController.Value.GetMailTemplate(
                    securityContext.User.UserId,
                    "NoCheckoutSummaryOverNHours"
                );

                if (template == null)
                {
                    // A missing template throws, which the outer catch logs and rethrows to the
                    // caller.
                    throw new InvalidOperationException("Mail template 'NoCheckoutSummaryOverNHours' not found");
                }

                // Both run dates use the local time at send time, and the work mode is passed as
                // the enum name.
                var model = new NoCheckoutSummaryLetter
                {
                    Users = users,
                    HoursThreshold = hoursThreshold,
                    RunDate = DateTime.Now.ToString("MM/dd/yyyy"),
                    RunDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"),
                    WorkMode = workMode.ToString()
                };

                var templateContext = model.GetTemplateHashtable(userController.Value, organizationController.Value);
                var evaluatedSubject = packageController.Value.EvaluateTemplate(template.Subject, templateContext);
                var evaluatedBody = packageController.Value.EvaluateTemplate(template.HtmlBody, templateContext);
                // The template is evaluated once here, so each recipient below gets the same
                // subject and body.
                var globalCss = userController.Value.GetUserGlobalMailCSSSettings(securityContext.User.UserId);

                // Send to notification groups if configured
                if (hasNotificationGroups)
                {
                    taskManager.Write("Sending summary email to notification groups");
                    // Errors from fetching or sending to notification groups are caught here, so
                    // the extra email list below is still processed.
                    try
                    {
                        var notificationGroupRecipients = await notificationGroupProcessor.Value.GetScheduleNotificationGroupRecipients(scheduleId);
                        if (notificationGroupRecipients.Any())
                        {
                            taskManager.Write($"Sending personalized emails to {notificationGroupRecipients.Length} notification group recipients");
                            foreach (var recipient in notificationGroupRecipients)
                            {
                                // One failed recipient is logged and the loop goes on to the next.
                                try
                                {
                                    var result = mailHelper.Value.SendMessage(template.From, recipient.Email, template.CC, evaluatedSubject, evaluatedBody, globalCss, template.Priority, true);
                                    if (result == 0)
                                    {
                                        taskManager.Write("Summary email sent successfully to notification group recipient " + recipient.Email);
                                    }
                                    else
                                    {
                                        taskManager.WriteError($"Failed to send summary email to notification group recipient {recipient.Email}. Error code: {result}");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    taskManager.WriteWarning("Failed to send summary email to notification group recipient " + recipient.Email + ": " + ex.Message);
                                }
                            }
                        }
                        else
                        {
                            taskManager.Write("No notification group recipients found");
                        }
                    }
                    catch (Exception ex)
                    {
                        taskManager.WriteError(ex, "Failed to send summary email to notification groups");
                    }
                }

                // Send to additional email list if configured
                if (!string.IsNullOrWhiteSpace(summaryEmailList))
                {
                    // The comma-free text of the parameter is split into addresses by the helper,
                    // which also receives the task manager for logging.
                    var recipients = ScheduleHelper.ParseEmailAddresses(summaryEmailList, taskManager);
                    taskManager.Write("Sending summary email to additional recipients: " + string.Join(", ", recipients));

                    foreach (var recipient in recipients)
                    {
                        // As with the groups, one failing address does not stop the rest.
                        try
                        {
                            var result = mailHelper.Value.SendMessage(template.From, recipient, template.CC, evaluatedSubject, evaluatedBody, globalCss, template.Priority, true);
                            if (result == 0)
                            {
                                taskManager.Write("Summary email sent successfully to " + recipient);
                            }
                            else
                            {
                                taskManager.WriteError($"Failed to send summary email to {recipient}. Error code: {result}");
                            }
                        }
                        catch (Exception ex)
                        {
                            taskManager.WriteWarning("Failed to send summary email to " + recipient + ": " + ex.Message);
                        }
                    }
                }

                taskManager.Write("Summary email processing completed");
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex, "Failed to send summary email");
                // Only failures before the sending sections, such as a missing template or
                // template evaluation, reach this handler.
                throw;
            }
        }
    }

    /// <summary>
    /// Returns whether a user's rate type setting matches the work mode filter; any exception
    /// returns false, so the user is skipped rather than notified.
    /// </summary>
    private bool ShouldProcessUserByWorkMode(int userId, RateType workMode)
    {
        using (var task = taskManager.StartTask("CHECK_IN", nameof(ShouldProcessUserByWorkMode)))
        {
            try
            {
                // With the All filter no setting is read and every user passes.
                if (workMode == RateType.All)
                {
                    taskManager.Write($"Work mode filter is 'All', processing user {userId}");
                    return true;
                }

                var userSettings = userController.Value.GetUserSettings(userId, UserSettings.RATE_TYPE);
                var hasRateTypeSetting = userSettings?.SettingsArray != null && userSettings.SettingsArray.Length > 0;
                // A missing or empty setting is treated as "Hourly"; e.g. with the Salary filter a
                // user who has no rate type setting is skipped.
                var rateType = hasRateTypeSetting ? userSettings?[UserSettings.RATE_TYPE] ?? "Hourly" : "Hourly";

                taskManager.Write($"User {userId} has rate type: '{rateType}' (setting exists: {hasRateTypeSetting}), work mode filter: {workMode}");

                // The comparison ignores case, so "salary" matches the Salary filter; any other
                // filter value lets every user through.
                var shouldProcess = workMode switch
                {
                    RateType.Hourly => rateType.Equals("Hourly", StringComparison.OrdinalIgnoreCase),
                    RateType.Salary => rateType.Equals("Salary", StringComparison.OrdinalIgnoreCase),
                    _ => true // RateType.ALL_HOURS or any other value
                };

                if (!shouldProcess)
                {
                    taskManager.Write($"User {userId} with rate type '{rateType}' does not match work mode filter '{workMode}', skipping");
                }

                return shouldProcess;
            }
            catch (Exception ex)
            {
                taskManager.WriteError(ex, $"Failed to check work mode for user {userId}. Skipping user to prevent incorrect notifications.");
                return false;
            }
        }
    }

    /// <summary>
    /// Each collaborator below is reached through its Value property at the point of use.
    /// </summary>
    private Defer<IUserController> userController;
    private Defer<IOrganizationController> organizationController;
    private Defer<IPackageController> packageController;
    private Defer<IMailHelper> mailHelper;
    private Defer<IDbContextFactory> dbContextFactory;
    private Defer<INotificationGroupProcessor> notificationGroupProcessor;
    private Defer<IBotController> botController;
    /// <summary>
    /// Shared across runs in the process, it holds the per-account, per-day threshold that was last
    /// notified.
    /// </summary>
    private IMemoryCache memoryCache;
    private ITaskManager taskManager;
    private SecurityContext securityContext;
}
