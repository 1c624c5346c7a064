using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

// What CheckInApprovalService.2's two daily notifications call and this generation held under no name.
public partial class CheckInApprovalService
{
    /// <summary>The organization's time zone: no 018 column holds one, so none is known and dates stay as stored (UTC).</summary>
    private static string OrganizationTimeZone(ExchangeAccountsEntity account) => null;

    /// <summary>The date shifted into the given time zone (a system time zone id).</summary>
    private static DateTimeOffset ToAccountTimeZone(DateTimeOffset date, string timeZone) =>
        TimeZoneInfo.ConvertTime(date, TimeZoneInfo.FindSystemTimeZoneById(timeZone));

    /// <summary>
    /// Mails one recipient the grouped daily approval request (template DailyChangeRequestApprovalEmail): per employee the
    /// pending dates of the given head requests with their original and new total hours, and a link to the approve screen
    /// filtered to that employee's head requests. The week, count and organization are not in the template.
    /// </summary>
    private void SendGroupedApprovalEmailToRecipient(int recipientId, int requesterUserId, int[] headRequestIds,
        DateTime weekStart, DateTime weekEnd, int count, int organizationId, EnterpriseServerContext db)
    {
        var template = userController.GetMailTemplate((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, "DailyChangeRequestApprovalEmail")
            ?? throw new InvalidOperationException("Daily Change Request Approval mail template not found");
        if (!template.Enable) return;

        var recipient = db.OpenCryptoKey(() => db.UsersDecrypted.AsNoTracking().FirstOrDefault(x => x.UserID == recipientId));
        if (string.IsNullOrEmpty(recipient?.Email)) return;

        var entries = new Dictionary<int, DailyApprovalUserEntry>();
        foreach (var headRequestId in headRequestIds)
        {
            var first = db.OpenCryptoKey(() => GetGroupRequests(db, headRequestId).FirstOrDefault());
            var head = db.CheckInApprovalRequests.AsNoTracking().FirstOrDefault(x => x.Id == headRequestId);
            if (first.Account == null || head == null) continue;

            var (originalHours, newHours) = checkInHoursCalculationService.CalculateHoursRange(db, head);
            if (!entries.TryGetValue(first.Account.AccountID, out var entry))
            {
                entry = new DailyApprovalUserEntry
                {
                    FullName = first.DecryptedDisplayName, Email = first.DecryptedEmail ?? string.Empty, AccountId = first.Account.AccountID,
                    Dates = new List<DailyDateEntry>(), HeadRequestIds = new List<int>(), CheckIns = new List<CheckInEntryInfo>()
                };
                entries[first.Account.AccountID] = entry;
            }
            entry.HeadRequestIds.Add(headRequestId);
            entry.Dates.Add(new DailyDateEntry
            {
                DateForApproval = first.TimeEntry.StartDate.ToString("MM/dd/yyyy"),
                OriginalTotalHours = originalHours.GetValueOrDefault().ToString("F2"),
                NewTotalHours = (newHours ?? originalHours.GetValueOrDefault()).ToString("F2"),
                LinkToApproveTime = $"{GetPortalUrl()}/checkin/current?id={headRequestId}",
                HeadRequestId = headRequestId
            });
        }
        if (entries.Count == 0) return;
        foreach (var entry in entries.Values)
            entry.LinkToApproveTime = $"{GetPortalUrl()}/checkin/current?ids={string.Join(",", entry.HeadRequestIds)}";

        var letter = new ApprovalNotificationLetter { User = new UserInfo { FirstName = recipient.FirstName }, DailyEntries = entries.Values.ToList() };
        SendMessage(letter.GetTemplateHashtable(userController, _organizationController), template.Subject, template.HtmlBody,
            template.From, recipient.Email, template.Priority);
    }

    /// <summary>
    /// The daily approval result mail to the requester (template DailyChangeRequestApprovalEmailForUser): refused. The
    /// template shows one request's date, original/final hours and check-ins (#RequestUser.DateForApproval#,
    /// #DayEntry.CheckIns#), which this call is not handed (only the week, a count and the status) and 010's
    /// ApprovalRequestUserInfo does not hold; nothing calls SendDailyApprovalResultForUserAsync in this generation.
    /// </summary>
    private void SendApprovalResultEmailToUser(int userId, string status, DateTime weekStart, DateTime weekEnd, int count,
        string updatedBy, int organizationId, EnterpriseServerContext db) =>
        throw new NotSupportedException("DailyChangeRequestApprovalEmailForUser: the request's date, hours and check-ins the template shows are not handed to this call; the " + status + " result for account " + userId + " was not sent.");

    /// <summary>The notifications' logger over the task log (this host hands the class no ILogger).</summary>
    private sealed class TaskManagerLogger(ITaskManager taskManager) : ILogger<CheckInApprovalService>
    {
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var text = formatter(state, exception);
            if (logLevel >= LogLevel.Error) { if (exception != null) taskManager.WriteError(exception, text); else taskManager.WriteError(text); }
            else if (logLevel == LogLevel.Warning) taskManager.WriteWarning(text);
            else taskManager.Write(text);
        }
    }
}
