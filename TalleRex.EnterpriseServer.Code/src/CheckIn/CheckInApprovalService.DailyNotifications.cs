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

// The helpers CheckInApprovalService.HeadRequestsAndDailyMails's two daily notifications call.
public partial class CheckInApprovalService
{
    /// <summary>The organization's time zone: no TalleRex.EnterpriseServer.DataBase column holds one, so none is known and dates stay as stored (UTC).</summary>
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
    /// The daily approval result mail (template DailyChangeRequestApprovalEmailForUser) for the account's daily head requests
    /// of the week that have the status, the count last decided, one per head request to the e-mail of the account whose
    /// check-ins it holds, as CheckInApprovalService.18 words it: the request's date, its original and new total hours and
    /// its check-ins, who decided and whether it was approved. The organization is not in the template.
    /// </summary>
    private void SendApprovalResultEmailToUser(int userId, string status, DateTime weekStart, DateTime weekEnd, int count,
        string updatedBy, int organizationId, EnterpriseServerContext db)
    {
        var template = userController.GetMailTemplate((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, "DailyChangeRequestApprovalEmailForUser")
            ?? throw new InvalidOperationException("Daily Change Request Approval Email For User template not found");
        if (!template.Enable) return;

        var heads = db.CheckInApprovalRequests.AsNoTracking()
            .Where(x => x.TimeEntryPointId == null && x.RequestType == 0 && x.AccountId == userId && x.Status == status
                && x.CreatedAt >= weekStart.Date && x.CreatedAt < weekEnd.Date.AddDays(1))
            .OrderByDescending(x => x.UpdatedAt).Take(count).ToList();
        foreach (var head in heads)
        {
            var children = GetDecryptedChildRequests(db, db.CheckInApprovalRequests.Where(x => x.DailyGroupId == head.Id && x.TimeEntryPointId != null).OrderBy(x => x.CreatedAt));
            var letter = ApprovalResultLetter(head, children, checkInHoursCalculationService.CalculateHoursRange(db, head), updatedBy, GetPortalUrl(), db);
            if (!string.IsNullOrEmpty(letter?.RequestUser.Email))
                SendMessage(letter.GetTemplateHashtable(userController, _organizationController), template.Subject, template.HtmlBody,
                    template.From, letter.RequestUser.Email, global::System.Net.Mail.MailPriority.High);
        }
    }

    /// <summary>The result letter of one head request; null when none of its check-ins names an account.</summary>
    internal static ApprovalNotificationLetter ApprovalResultLetter(CheckInApprovalRequestsEntity head, List<CheckInApprovalRequestsEntity> children,
        (double? Before, double? After) hours, string updatedBy, string portalUrl, EnterpriseServerContext db)
    {
        var account = children.Select(x => x.TimeEntryPoint?.TimeEntry?.Account).FirstOrDefault(a => a != null);
        return account == null ? null : new ApprovalNotificationLetter
        {
            User = new UserInfo { FirstName = account.DisplayName },
            RequestUser = new ApprovalRequestUserInfo
            {
                FullName = account.DisplayName,
                Email = account.PrimaryEmailAddress,
                DateForApproval = head.CreatedAt.ToString("M/dd/yyyy", global::System.Globalization.CultureInfo.InvariantCulture),
                OriginalTotalHours = hours.Before?.ToString("0.#", global::System.Globalization.CultureInfo.InvariantCulture) ?? "0",
                NewTotalHours = hours.After?.ToString("0.#", global::System.Globalization.CultureInfo.InvariantCulture) ?? "0",
                LinkToApproveTime = $"{portalUrl}/checkin/current?id={head.Id}"
            },
            AuthorizerUser = new ApprovalRequestUserInfo { FullName = updatedBy },
            DayEntry = new DayEntryApprovalInfo { CheckIns = ApprovalEmailHelper.CheckIns(db, children) },
            IsApproved = head.Status == "Approved"
        };
    }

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
