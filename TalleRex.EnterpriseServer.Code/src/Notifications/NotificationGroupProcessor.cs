/*
 * Turns notification group membership into email recipient lists and passes messages to every
 * registered group sender. Schedule-based sends get a schedule's group IDs from the scheduler
 * controller and each group's members from the user controller. They remove duplicates ignoring
 * case, drop addresses already sent elsewhere, and hand one comma-separated string to each sender
 * in turn. Single-group sends do the same for one group and report whether any sender returned
 * zero. Lookup and sender failures are written as warnings to the task manager and not rethrown,
 * so one failing sender does not stop the others.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Code.Notifications;

public class NotificationGroupProcessor : INotificationGroupProcessor
{
    /// <summary>
    /// Every send walks this whole sequence, in its enumeration order, and gives each sender the
    /// same recipient string and message.
    /// </summary>
    private readonly Defer<IEnumerable<INotificationGroupSender>> _notificationGroupSenders;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly ITaskManager _taskManager;

    /// <summary>
    ///     Initializes a new instance of the <see cref="NotificationGroupProcessor" />.
    /// </summary>
    /// <param name="notificationGroupSenders">Set of notification group senders, defined by <see cref="INotificationGroupSender" /> implementors.</param>
    /// <param name="userController">User controller.</param>
    /// <param name="schedulerController">Scheduler controller.</param>
    /// <param name="taskManager">Task manager.</param>
    public NotificationGroupProcessor(Defer<IEnumerable<INotificationGroupSender>> notificationGroupSenders, Defer<IUserController> userController, Defer<ISchedulerController> schedulerController, ITaskManager taskManager)
    {
        _notificationGroupSenders = notificationGroupSenders;
        _userController = userController;
        _schedulerController = schedulerController;
        _taskManager = taskManager;
    }

    public Task SendMessage(int scheduleId, string from, string cc, string bcc, string subject, string body, string css,
        MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect, string alreadySentEmails, string? htmlFooter = null, string? textFooter = null)
    {
        var alreadySentArray = string.IsNullOrWhiteSpace(alreadySentEmails)
            ? null
            : alreadySentEmails.Split(',')
                .Select(e => e.Trim())
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .ToArray();
        // This overload passes no extra manual addresses.
        return SendMessage(scheduleId, from, cc, bcc, subject, body, css, priority, isHtml, attachments, aipProtect, alreadySentArray, htmlFooter, textFooter);
    }

    public async Task SendMessage(int scheduleId, string from, string cc, string bcc, string subject, string body, string css,
        MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect, string[]? alreadySentEmails = null, string? htmlFooter = null, string? textFooter = null, string[]? additionalManualEmails = null)
    {
        _taskManager.Write($"Sending email to schedule ID: {scheduleId} notification groups");

        string recipients;

        try
        {
            // A failure while resolving any group aborts the whole send. The task still completes
            // normally, with only a warning written.
            recipients = await GetScheduledTaskRecipients(scheduleId, alreadySentEmails);
        }
        catch (Exception e)
        {
            _taskManager.WriteWarning($"Error retrieving recipients for schedule ID: {scheduleId}: {e.Message}");
            return;
        }

        // The caller's own addresses go along with the groups' recipients, each address once.
        if (additionalManualEmails is { Length: > 0 })
            recipients = string.Join(",", (recipients ?? "").Split(',').Concat(additionalManualEmails)
                .Where(e => !string.IsNullOrWhiteSpace(e)).Distinct(StringComparer.OrdinalIgnoreCase));

        // This is empty when the schedule has no groups and no manual addresses were given. It is
        // also empty when every group member was blank or already sent. No sender is called in
        // that case.
        if (string.IsNullOrWhiteSpace(recipients))
        {
            _taskManager.Write($"No notification group recipients for schedule ID: {scheduleId}, skipping");
            return;
        }

        // loop through each notification group sender and send the message
        foreach (var notificationGroupSender in _notificationGroupSenders.Value)
        {
            // Each sender has its own try, so an exception from one is logged and the loop moves
            // on. The sender's return value is ignored here, unlike in SendMessageToGroup.
            try
            {
                _taskManager.Write($"Sending message to notification groups using {notificationGroupSender.GetType().Name}");

                await notificationGroupSender.SendMessage(from, recipients, cc, bcc, subject, body, css,
                    priority, isHtml, attachments, aipProtect, htmlFooter, textFooter);
            }
            catch (Exception e)
            {
                _taskManager.WriteWarning($"Error sending message to notification groups using {notificationGroupSender.GetType().Name}: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Returns false only when recipient lookup throws, or when no sender returned zero. An empty
    /// group returns true. Unlike the schedule path, no already-sent addresses are excluded.
    /// </summary>
    public async Task<bool> SendMessageToGroup(int groupId, string from, string cc, string bcc, string subject, string body, string css,
        MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect, string? htmlFooter = null, string? textFooter = null)
    {
        _taskManager.Write($"Sending email to notification group ID: {groupId}");

        string recipients;

        try
        {
            var groupRecipients = await GetRecipients(groupId);
            recipients = string.Join(",", groupRecipients.Distinct(StringComparer.OrdinalIgnoreCase).Where(r => !string.IsNullOrWhiteSpace(r)));
        }
        catch (Exception e)
        {
            _taskManager.WriteWarning($"Error retrieving recipients for group ID {groupId}: {e.Message}");
            return false;
        }

        if (string.IsNullOrWhiteSpace(recipients))
        {
            _taskManager.Write($"No recipients for group ID: {groupId}, skipping");
            // Having nobody to send to counts as success, not failure.
            return true;
        }

        var delivered = false;

        foreach (var notificationGroupSender in _notificationGroupSenders.Value)
        {
            try
            {
                _taskManager.Write($"Sending message to group {groupId} using {notificationGroupSender.GetType().Name}");

                var result = await notificationGroupSender.SendMessage(from, recipients, cc, bcc, subject, body, css,
                    priority, isHtml, attachments, aipProtect, htmlFooter, textFooter);

                // Zero counts as a successful delivery; any other value is logged. One sender
                // returning zero is enough for the method to return true.
                if (result == 0)
                {
                    delivered = true;
                }
                else
                {
                    _taskManager.WriteWarning($"Sending to group {groupId} using {notificationGroupSender.GetType().Name} returned {result}");
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteWarning($"Error sending to group {groupId} using {notificationGroupSender.GetType().Name}: {e.Message}");
            }
        }

        // Stays false when no senders are registered, or when every sender threw or returned
        // non-zero.
        return delivered;
    }

    public async Task<bool> HasNotificationGroups(int scheduleId)
    {
        try
        {
            var groups = await _schedulerController.Value.GetScheduleNotificationGroups(scheduleId);
            // Errors and "no groups" both give false, so a caller can only tell them apart from
            // the warning in the task log.
            return groups is not null && groups.Any();
        }
        catch (Exception e)
        {
            _taskManager.WriteWarning($"Error checking notification groups for schedule ID {scheduleId}: {e.Message}");
            return false;
        }
    }

    /// <summary>
    /// Returns the full user entries, one per distinct email. Any exception gives an empty array.
    /// </summary>
    public async Task<NotificationGroupUserInfo[]> GetScheduleNotificationGroupRecipients(int scheduleId)
    {
        try
        {
            _taskManager.Write($"Retrieving notification group recipients for schedule ID: {scheduleId}");
            var notificationGroups = await _schedulerController.Value.GetScheduleNotificationGroups(scheduleId);

            if (notificationGroups == null || !notificationGroups.Any())
            {
                _taskManager.Write($"No notification groups found for schedule ID: {scheduleId}");
                return Array.Empty<NotificationGroupUserInfo>();
            }

            _taskManager.Write($"Found {notificationGroups.Length} notification groups for schedule ID: {scheduleId}");

            var allRecipients = new List<NotificationGroupUserInfo>();

            foreach (var groupId in notificationGroups)
            {
                // Groups are fetched one at a time. A group that comes back null, or has no
                // recipient array, is skipped without a log entry.
                var notificationGroup = await _userController.Value.GetNotificationGroup(groupId);

                if (notificationGroup?.Recipients != null)
                {
                    _taskManager.Write($"Notification group ID: {groupId}, Name: {notificationGroup.Name}, Recipients: {notificationGroup.Recipients.Length}");
                    foreach (var recipient in notificationGroup.Recipients)
                    {
                        _taskManager.Write($"  - Group {groupId} recipient: {recipient.Email} ({recipient.FirstName} {recipient.LastName})");
                    }

                    // Blank emails are removed before deduplication, so the Email.Trim() calls in
                    // the grouping keys below never run on null.
                    var valid = notificationGroup.Recipients.Where(r => !string.IsNullOrWhiteSpace(r.Email)).ToList();
                    var skipped = notificationGroup.Recipients.Length - valid.Count;
                    if (skipped > 0)
                    {
                        _taskManager.WriteWarning($"  - Skipped {skipped} recipients with empty or null email");
                    }

                    allRecipients.AddRange(valid);
                }
            }

            _taskManager.Write($"Total recipients before deduplication: {allRecipients.Count}");

            var duplicates = allRecipients
                .GroupBy(r => r.Email.Trim().ToLowerInvariant())
                .Where(g => g.Count() > 1)
                .SelectMany(g => g.Skip(1))
                .ToList();

            if (duplicates.Any())
            {
                _taskManager.Write($"Removing {duplicates.Count} duplicate recipients:");
                foreach (var dup in duplicates)
                {
                    _taskManager.Write($"  - Duplicate removed: {dup.Email} ({dup.FirstName} {dup.LastName})");
                }
            }

            // GroupBy keeps first-seen order, so the entry from the earliest group wins. Its Email
            // is returned as stored, untrimmed.
            var uniqueRecipients = allRecipients
                .GroupBy(r => r.Email.Trim().ToLowerInvariant())
                .Select(g => g.First())
                .ToArray();

            _taskManager.Write($"Total unique recipients from notification groups: {uniqueRecipients.Length}");

            return uniqueRecipients;
        }
        catch (Exception e)
        {
            _taskManager.WriteWarning($"Error retrieving notification group recipients for schedule ID {scheduleId}: {e.Message}");
            return Array.Empty<NotificationGroupUserInfo>();
        }
    }

    /// <summary>
    ///     Gets a comma-separated string of email recipients for a scheduled task.
    /// </summary>
    /// <param name="scheduleId">Scheduled task ID.</param>
    /// <param name="alreadySentEmails">Array of email addresses already sent via the manual notification email field.</param>
    /// <returns>Comma-separated string of email recipients, excluding already-sent addresses.</returns>
    private async Task<string> GetScheduledTaskRecipients(int scheduleId, string[]? alreadySentEmails = null)
    {
        _taskManager.Write($"Retrieving notification groups for schedule ID: {scheduleId}");
        // A null result from the scheduler is treated like an empty group list.
        var notificationGroups = await _schedulerController.Value.GetScheduleNotificationGroups(scheduleId) ?? Array.Empty<int>();

        if (!notificationGroups.Any())
        {
            _taskManager.Write($"No notification groups found for schedule ID: {scheduleId}");
            return string.Empty;
        }

        _taskManager.Write($"Found {notificationGroups.Length} notification groups for schedule ID: {scheduleId}");
        var recipients = new List<string>();

        // An exception from any group lookup propagates and ends recipient building; SendMessage
        // catches it.
        foreach (var group in notificationGroups)
        {
            var groupRecipients = await GetRecipients(group);
            _taskManager.Write($"Notification group ID: {group}, Recipients: {string.Join(", ", groupRecipients)}");
            recipients.AddRange(groupRecipients);
        }

        // Deduplication ignores case and runs before blanks are removed. The query is deferred, so
        // it is enumerated again by Count() below.
        var unique = recipients.Distinct(StringComparer.OrdinalIgnoreCase)
            .Where(r => !string.IsNullOrWhiteSpace(r));

        if (alreadySentEmails is not null && alreadySentEmails.Length > 0)
        {
            // Matching ignores case but not whitespace. The string overload of SendMessage trims
            // entries; array callers must trim their own.
            var excludeSet = new HashSet<string>(alreadySentEmails, StringComparer.OrdinalIgnoreCase);
            var filtered = unique.Where(r => !excludeSet.Contains(r)).ToList();
            // Example: unique is a, b, c and the exclusion set holds "B". Filtered is then a and
            // c, so skipped is 1.
            var skipped = unique.Count() - filtered.Count;
            if (skipped > 0)
            {
                _taskManager.Write($"Skipped {skipped} notification group recipients already sent via manual email field");
            }
            unique = filtered;
        }

        return string.Join(",", unique);
    }

    /// <summary>
    /// Returns an empty array for a missing group or a null member list; exceptions from the user
    /// controller are not caught here.
    /// </summary>
    private async Task<string[]> GetRecipients(int notificationGroupId)
    {
        _taskManager.Write($"Retrieving recipients for notification group ID: {notificationGroupId}");
        var notificationGroup = await _userController.Value.GetNotificationGroup(notificationGroupId);

        if (notificationGroup == null || notificationGroup.Recipients == null)
        {
            _taskManager.Write($"No recipients found for notification group ID: {notificationGroupId}");
            return Array.Empty<string>();
        }

        // Emails are trimmed, and a null email becomes an empty string that stays in the array.
        // The callers remove these blanks.
        return notificationGroup.Recipients.Select(r => r.Email?.Trim() ?? string.Empty).ToArray();
    }
}
