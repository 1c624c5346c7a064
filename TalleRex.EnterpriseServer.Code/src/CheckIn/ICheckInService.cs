/*
 * Declares the check-in service. It reads time entries and totals for a period, handles check-in,
 * check-out and the adding, editing and deleting of entries and points, and lists customers,
 * employees and tickets. It also sends notifications, locks and unlocks weeks for employees or
 * oneself, and produces tracking history and Excel reports, plus updates that take ConnectWise
 * members. Most members are asynchronous; GetStatus, GetLunchTime and GetTickets are synchronous
 * summaries over a list of entries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ICheckInService
    {
        Task<CheckInPeriod> GetTimeEntries(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate);
        Task<TimeEntry> GetTimeEntryById(int id);
        Task<CheckInPeriodTotal> GetTotalTimeEntries(DateTimeOffset startDate, DateTimeOffset endDate);
        /// <summary>
        /// Both bounds default to null; ITimeEntryService.GetTimeEntriesByPeriodAsync has the same
        /// shape.
        /// </summary>
        Task<Dictionary<string, List<TimeEntry>>> GetTotalTimeEntriesByPeriod(DateTimeOffset? startDate = null, DateTimeOffset? endDate = null);
        Task<ConnectWiseApiTicketTimeEntry[]> GetPtoTimeEntriesForMember(string identifier, DateTimeOffset startDate, DateTimeOffset endDate);
        Task<ConnectWiseApiTicketTimeEntry[]> GetTicketTimeEntriesForMember(string identifier, DateTimeOffset startDate, DateTimeOffset endDate);
        Task<bool> CanCheckIn();
        Task<TimeEntry> GetCheckIn(int? accountId);
        Task<TimeEntry> CheckIn(int? accountId, AddCheckIn checkIn);
        Task<int> AddTimeEntry(TimeEntry timeEntry);
        Task<int> EditTimeEntry(TimeEntry timeEntry);
        Task<int> AddTimeEntryPoint(TimeEntryPoint timeEntryPoint);
        Task<int> EditTimeEntryPoint(TimeEntryPoint timeEntryPoint);
        Task DeleteTimeEntry(int id);
        Task DeleteTimeEntryPoint(int id);
        /// <summary>
        /// checkOutTime defaults to null, so a one-argument call supplies no explicit time.
        /// </summary>
        Task<TimeEntry> CheckOut(int? accountId, DateTimeOffset? checkOutTime = null);
        Task<List<CheckInCustomer>> GetCustomers();
        Task<List<Employee>> GetEmployees();
        Task<List<CheckInTicket>> GetTicketsAsync(int customerId);
        /// <summary>
        /// Two overloads: one takes the AddCheckIn request, the other an existing TimeEntryPoint.
        /// </summary>
        Task SendCheckInNotificationMessageAsync(int? accountId, AddCheckIn checkIn);
        Task SendCheckInNotificationMessageAsync(int? accountId, TimeEntryPoint timeEntryPoint);
        Task SendCheckOutNotificationMessageAsync(int? accountId, int timeEntryPointId);
        Task SendLunchNotificationMessageAsync(int timeEntryPointId);
        Task UpdateTicketStatusToInProgress(AddCheckIn checkIn);
        /// <summary>
        /// These three are synchronous and work from an IList of entries the caller passes in.
        /// </summary>
        string GetStatus(IList<TimeEntry> timeEntries);
        string GetLunchTime(IList<TimeEntry> timeEntries);
        string[] GetTickets(IList<TimeEntry> timeEntries);
        Task LockWeekForEmployees(int[] employeeIds, DateTime weekDate);
        /// <summary>
        /// The locked-status and approval-info reads take a startOfWeekDay that the lock and unlock
        /// calls do not.
        /// </summary>
        Task<bool[]> GetLockedWeekStatusForEmployees(int[] accountIds, DateTime weekDate, DayOfWeek startOfWeekDay);
        Task<Dictionary<int, WeekApprovalInfo>> GetWeekApprovalInfoForEmployees(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay);
        Task UnlockWeekForEmployees(int[] employeeIds, DateTime weekDate);
        Task LockMyWeekAsync(LockWeekRequest request);
        Task UnlockMyWeekAsync(DateTime weekDate);
        /// <summary>
        /// Both parameters are optional; weekDate defaults to default(DateTime), which is
        /// DateTime.MinValue, not today.
        /// </summary>
        Task<bool> CheckIfWeekIsUnlocked(int? accountId = null, DateTime weekDate = default);
        /// <summary>
        /// excludeWeekStart likewise defaults to DateTime.MinValue.
        /// </summary>
        Task<int> GetPastDueUnlockedWeeksCountAsync(int? accountId = null, DateTime excludeWeekStart = default);
        Task<PagedData<CheckInTrackingHistory>> GetCheckInTrackingHistory(DataQueryOptions queryOptions);
        Task<byte[]> GetCheckInTrackingHistoryExcelReport();
        Task<byte[]> GetTotalModelExcelReport(DateTimeOffset startDate, DateTimeOffset endDate);
        Task<TimeEntry> GetDefaultTimeEntry(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate);
        /// <summary>
        /// owner defaults to null; UpdateUR takes the same members and range without it.
        /// </summary>
        Task UpdateTicketCounts(IEnumerable<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSystemMember> members, DateTimeOffset dateFrom, DateTimeOffset dateTo, string owner = null);
        Task UpdateUR(IEnumerable<TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSystemMember> members, DateTimeOffset dateFrom, DateTimeOffset dateTo);
        Task<List<TalleRex.EnterpriseServer.Base.MailTemplate.Models.UsersNotCheckedInReportLetter>> GetUsersNotCheckedIn(DateTimeOffset checkDateTime);
        Task<TimeEntry> GetEffectiveCheckIn(int accountId);
        Task<List<DateTimeOffset>> GetMissedCheckoutDates(int? accountId = null);
    }
}
