using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Sends the skillset self-assessment reminder and overdue report:
    /// - an invitation to every active Server Admin peer who is overdue;
    /// - one overdue report for the managers - and nothing at all when nobody is overdue.
    /// 
    /// Peer statuses and the overdue set come through the skillset definitions controller.
    /// Manager recipients are the skillset update authorizers, the "Email For Send" address
    /// and the schedule's Notification Group.
    /// 
    /// Warnings vs errors: a warning is deliberate (the Reassessment window is not set, a peer
    /// has no email, no recipients), an error is a thrown failure that belongs in the failure
    /// list.
    /// </summary>
    public class SkillsetSelfAssessmentReminderTask : SchedulerTask
    {
        private readonly Defer<ISkillsetDefinitionsController> skillsetDefinitionsController;
        private readonly Defer<IUserController> userController;
        private readonly Defer<INotificationGroupProcessor> notificationGroupProcessor;

        private readonly ITaskManager taskManager;

        private const string NeverCompleted = "Never";
        private const string NeverCompletedDaysOverdue = "Has never completed a self-assessment";

        public SkillsetSelfAssessmentReminderTask(
            Defer<ISkillsetDefinitionsController> skillsetDefinitionsController,
            Defer<IUserController> userController,
            Defer<INotificationGroupProcessor> notificationGroupProcessor,
            ITaskManager taskManager)
        {
            this.skillsetDefinitionsController = skillsetDefinitionsController;
            this.userController = userController;
            this.notificationGroupProcessor = notificationGroupProcessor;
            this.taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            // Opening the task scope before anything else means every later Write, WriteWarning
            // and WriteError, including the early returns, is logged under this task until the
            // using block disposes it.
            using var task = taskManager.StartTask("SKILLSET", "SKILLSET_SELF_ASSESSMENT_REMINDER");

            try
            {
                int? reassessmentWindowDays = skillsetDefinitionsController.Value.GetReassessmentWindowDays();
                // No window means no peer can be judged overdue, so this returns before any peer
                // or recipient is read; it is a warning, not an error, and nothing is thrown.
                if (!reassessmentWindowDays.HasValue)
                {
                    taskManager.WriteWarning("The Reassessment window is not set on the Skillset Definitions Policy - nobody is overdue, nothing sent.");
                    return;
                }

                taskManager.Write($"Reassessment window: {reassessmentWindowDays} days");

                var overduePeers = await GetOverduePeersAsync();
                // An empty overdue set ends the run here, so managers never receive an empty
                // report.
                if (overduePeers.Count == 0)
                {
                    taskManager.Write("No Server Admin peer is overdue - no reminder and no report sent.");
                    return;
                }

                // Invitations go first and the report second, both over the same filtered list, so
                // the report names exactly the peers the invitation step tried to reach.
                SendInvitations(overduePeers);
                await SendOverdueReportAsync(overduePeers, taskManager.TopTask.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Logged and then rethrown, so the scheduler still sees the run as failed.
                taskManager.WriteError(exception, "Skillset Self-Assessment Reminder failed");
                throw;
            }
        }

        /// <summary>
        /// The overdue Server Admin peers, each paired with a sendable account. Everything
        /// the invitation step was not going to send, the report is not allowed to list.
        /// </summary>
        private async Task<List<(UserInfo Peer, PeerSelfAssessmentStatus Status)>> GetOverduePeersAsync()
        {
            // Keyed by UserId so each overdue status can be matched to its account; ToDictionary
            // throws if GetUserPeers returns the same UserId twice.
            var peers = userController.Value.GetUserPeers(1)
                .Where(peer => peer.IsPeer)
                .ToDictionary(peer => peer.UserId);

            var statuses = await skillsetDefinitionsController.Value.GetPeerSelfAssessmentStatusesAsync(1);
            // Counts are taken over every status before filtering, so "overdue" here can exceed
            // the number of peers actually invited.
            taskManager.Write($"Server Admin peers: {peers.Count}, tracked: {statuses.Count(s => s.IsTracked)}, overdue: {statuses.Count(s => s.IsOverdue)}, included: {statuses.Count(s => s.IsIncluded)}");

            var overduePeers = new List<(UserInfo Peer, PeerSelfAssessmentStatus Status)>();

            foreach (var status in statuses.Where(s => s.IsOverdue))
            {
                if (!peers.TryGetValue(status.PeerId, out var peer))
                {
                    // The overdue peer is not in the Server Admin peer list - nothing to send
                    // and nothing to name.
                    continue;
                }

                // Only Active accounts stay in the list; any other status is skipped with a plain
                // log line rather than a warning.
                if (peer.Status != UserStatus.Active)
                {
                    taskManager.Write($"Skipping {peer.Username}: account is {peer.Status}");
                    continue;
                }

                // A peer with no address is dropped from the report as well as the invitations,
                // and this is logged as a warning because it needs attention.
                if (string.IsNullOrWhiteSpace(peer.Email))
                {
                    taskManager.WriteWarning("Skipping " + peer.Username + ": no email address");
                    continue;
                }

                overduePeers.Add((peer, status));
            }

            // Case-insensitive ordering by display name fixes the row order of the report; names
            // that fall back to Username sort among the full names.
            return overduePeers.OrderBy(item => GetFullName(item.Peer), StringComparer.OrdinalIgnoreCase).ToList();
        }

        private void SendInvitations(List<(UserInfo Peer, PeerSelfAssessmentStatus Status)> overduePeers)
        {
            int sentCount = 0;

            foreach (var (peer, status) in overduePeers)
            {
                try
                {
                    // Used only in log lines; a peer with no recorded self-assessment shows as
                    // "never".
                    string lastSelfAssessment = status.LastSelfAssessmentDateUtc?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "never";

                    // A false return is logged as a warning and not counted; only a thrown
                    // exception is logged as an error.
                    if (skillsetDefinitionsController.Value.SendSelfAssessmentInvitation(peer))
                    {
                        sentCount++;
                        taskManager.Write($"Invitation sent to {peer.Email} (last self-assessment: {lastSelfAssessment})");
                    }
                    else
                    {
                        taskManager.WriteWarning($"Invitation not sent to {peer.Email} (last self-assessment: {lastSelfAssessment})");
                    }
                }
                catch (Exception exception)
                {
                    // A mailbox that refuses the invitation does not stop the rest: the
                    // manager report still goes out and the next peers are still asked.
                    taskManager.WriteError(exception, "Failed to send the skillset self-assessment invitation to " + peer.Email);
                }
            }

            taskManager.Write($"Invitations sent: {sentCount} of {overduePeers.Count}");
        }

        // ========================================================
        // OVERDUE REPORT
        // ========================================================

        private async Task SendOverdueReportAsync(
            List<(UserInfo Peer, PeerSelfAssessmentStatus Status)> overduePeers,
            int scheduleId)
        {
            // Recipients are gathered only after invitations have gone out, so a failure to read
            // recipients cannot stop the invitations.
            var recipients = await GetReportRecipientsAsync(scheduleId);

            if (recipients.Count == 0)
            {
                taskManager.WriteWarning("No Skillset Update Authorizer, Email For Send address or Notification Group member - no overdue report sent.");
                return;
            }

            // The rows are built once and shared by every letter. Name and email are HTML-encoded
            // here because they go into an HTML mail body; a null LastSelfAssessmentDateUtc shows
            // NeverCompleted and a null DaysOverdue shows NeverCompletedDaysOverdue, e.g. a date
            // of 2024-03-05 renders as "3/5/2024".
            var overduePeerRows = overduePeers
                .Select(item => new SkillsetSelfAssessmentOverduePeer
                {
                    PeerFullName = WebUtility.HtmlEncode(GetFullName(item.Peer)),
                    PeerEmail = WebUtility.HtmlEncode(item.Peer.Email),
                    LastSelfAssessment = item.Status.LastSelfAssessmentDateUtc?.ToString("M/d/yyyy", CultureInfo.InvariantCulture) ?? NeverCompleted,
                    DaysOverdue = item.Status.DaysOverdue?.ToString(CultureInfo.InvariantCulture) ?? NeverCompletedDaysOverdue
                })
                .ToList();

            int sentCount = 0;

            foreach (var recipient in recipients)
            {
                try
                {
                    var letter = new SkillsetSelfAssessmentOverdueReportLetter
                    {
                        RecipientFirstName = recipient.Value,
                        OverdueCount = overduePeerRows.Count,
                        OverduePeers = overduePeerRows
                    };

                    if (skillsetDefinitionsController.Value.SendSelfAssessmentOverdueReport(recipient.Key, letter))
                    {
                        sentCount++;
                        taskManager.Write($"Overdue report sent to {recipient.Key}");
                    }
                    else
                    {
                        taskManager.WriteWarning($"Overdue report not sent to {recipient.Key}");
                    }
                }
                catch (Exception exception)
                {
                    // One refused mailbox does not leave the other managers without the
                    // report - the failure list holds the refused one at the end.
                    taskManager.WriteError(exception, "Failed to send the skillset self-assessment overdue report to " + recipient.Key);
                }
            }

            taskManager.Write($"Overdue reports sent: {sentCount} of {recipients.Count}");
        }

        /// <summary>
        /// The managers who get the report: the skillset update authorizers, the "Email For Send"
        /// address from the task and the schedule's Notification Group. One entry per email
        /// address.
        /// </summary>
        private async Task<Dictionary<string, string>> GetReportRecipientsAsync(int scheduleId)
        {
            var recipients = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (var authorizer in skillsetDefinitionsController.Value.GetSkillsetUpdateAuthorizers(1))
            {
                AddRecipient(recipients, authorizer.Email, authorizer.FirstName);
            }

            string mailToAddresses = ScheduleTaskParametersHelper.GetStringParameter(taskManager.TopTask, "EMAIL_FOR_SEND", taskManager, "");
            foreach (string address in ScheduleHelper.ParseEmailAddresses(mailToAddresses, taskManager))
            {
                // The check skips the name lookup for addresses already known, so an authorizer's
                // own first name wins.
                if (!recipients.ContainsKey(address))
                {
                    AddRecipient(recipients, address, await userController.Value.GetUserFirstNameByEmailAsync(address));
                }
            }

            try
            {
                // A failure here leaves the other recipients with the report; the miss goes
                // to the failure list.
                var notificationGroupRecipients = await notificationGroupProcessor.Value.GetScheduleNotificationGroupRecipients(scheduleId);
                foreach (var member in notificationGroupRecipients)
                {
                    AddRecipient(recipients, member.Email, member.FirstName);
                }
            }
            catch (Exception exception)
            {
                // Authorizers and Email For Send addresses already collected are kept and still
                // receive the report.
                taskManager.WriteError(exception, "Failed to read the Notification Group members - the overdue report goes to the other recipients only");
            }

            taskManager.Write("Overdue report recipients: " + string.Join(", ", recipients.Keys));

            return recipients;
        }

        private static void AddRecipient(Dictionary<string, string> recipients, string email, string firstName)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return;
            }

            email = email.Trim();
            // Keys are trimmed, but the ContainsKey check above uses the untrimmed parsed address.
            // TryAdd keeps the first name for a duplicate address.
            recipients.TryAdd(email, string.IsNullOrWhiteSpace(firstName) ? email : firstName);
        }

        private static string GetFullName(UserInfo peer)
        {
            string fullName = (peer.FirstName + " " + peer.LastName).Trim();
            // Falls back to Username when both name parts are empty, and to an empty string when
            // that is null too.
            return string.IsNullOrEmpty(fullName) ? (peer.Username ?? string.Empty) : fullName;
        }
    }
}
