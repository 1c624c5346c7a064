using System;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

// What CheckInApprovalService.2's two daily notifications call and this generation holds under no name (s16chk2).
public partial class CheckInApprovalService
{
    /// <summary>The organization's time zone: no 018 column holds one, so none is known and dates stay as stored (UTC).</summary>
    private static string OrganizationTimeZone(ExchangeAccountsEntity account) => null;

    /// <summary>The date shifted into the given time zone (a system time zone id).</summary>
    private static DateTimeOffset ToAccountTimeZone(DateTimeOffset date, string timeZone) =>
        TimeZoneInfo.ConvertTime(date, TimeZoneInfo.FindSystemTimeZoneById(timeZone));

    /// <summary>
    /// The grouped daily approval request mail (template DailyChangeRequestApprovalEmail): refused, as its #DailyEntries#
    /// model (per requester: FullName, Email, Dates, LinkToApproveTime; per date: DateForApproval, Original/NewTotalHours)
    /// is built nowhere in this generation.
    /// </summary>
    private void SendGroupedApprovalEmailToRecipient(int recipientId, int requesterUserId, int[] headRequestIds,
        DateTime weekStart, DateTime weekEnd, int count, int organizationId, EnterpriseServerContext db) =>
        throw new NotSupportedException("DailyChangeRequestApprovalEmail: no builder of its DailyEntries model exists in this generation; the mail to user " + recipientId + " was not sent.");

    /// <summary>
    /// The daily approval result mail to the requester (template DailyChangeRequestApprovalEmailForUser): refused, as its
    /// RequestUser/DayEntry model is built nowhere in this generation.
    /// </summary>
    private void SendApprovalResultEmailToUser(int userId, string status, DateTime weekStart, DateTime weekEnd, int count,
        string updatedBy, int organizationId, EnterpriseServerContext db) =>
        throw new NotSupportedException("DailyChangeRequestApprovalEmailForUser: no builder of its RequestUser/DayEntry model exists in this generation; the " + status + " result for account " + userId + " was not sent.");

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
