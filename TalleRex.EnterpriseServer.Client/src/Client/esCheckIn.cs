/*
 * Wraps each check-in, time-entry, week-lock, lunch-reserve, approval and leave-request operation
 * of a remote service as a typed client call, every one posted through the inherited
 * SendPostRequestAsync to a route built by EnviromentHelper.GetUri from an "esCheckIn/..." path.
 * Operations come in pairs: the Async method awaits the request, and its synchronous twin posts
 * the same route and body through AsyncHelpers.RunSync and uses the result object it returns.
 * Every method follows one path: build the body, post it, throw the exception from GetException
 * when IsSuccess is false, and otherwise return Data or nothing. The class declares no fields of
 * its own, so no method depends on another having been called first.
 */
using System;
using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Each public operation appears twice, sync and Async, and the two must keep the same route
    /// string and body shape, since nothing ties them together but matching text. A request body is
    /// either a single value posted as is or a C# anonymous object whose property names come from
    /// the parameter names, so renaming a parameter also renames the property that is sent.
    /// </summary>
    public class esCheckIn : ServiceProxy
    {
        /// <summary>
        /// Posts accountId, startDate and endDate as one object to GetTimeEntries and returns the
        /// period the server sends back. A null accountId is still posted, as a property holding
        /// null.
        /// </summary>
        public CheckInPeriod GetTimeEntries(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // RunSync takes the async lambda and hands back its result object, so this method can
            // be called from code that cannot await.
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<CheckInPeriod, object>(EnviromentHelper.GetUri("esCheckIn/GetTimeEntries"), new { accountId, startDate, endDate }));
            // The failure check runs before Data is read, so on a failed request the caller gets
            // the exception from GetException and never sees a partial payload.
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            // The null-forgiving operator only silences the compiler's nullable warning; no check
            // runs, so a null payload would still reach the caller as null.
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetTimeEntries with the same route and the same three-property body.
        /// </summary>
        public async Task<CheckInPeriod> GetTimeEntriesAsync(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = await SendPostRequestAsync<CheckInPeriod, object>(EnviromentHelper.GetUri("esCheckIn/GetTimeEntries"), new { accountId, startDate, endDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Same body as GetTimeEntries but posted to GetDefaultTimeEntry. The return type is
        /// nullable and Data is passed through without the null-forgiving operator, so callers must
        /// handle a null result.
        /// </summary>
        public TimeEntry? GetDefaultTimeEntry(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<TimeEntry?, object>(EnviromentHelper.GetUri("esCheckIn/GetDefaultTimeEntry"), new { accountId, startDate, endDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetDefaultTimeEntry; a null Data is returned as null.
        /// </summary>
        public async Task<TimeEntry?> GetDefaultTimeEntryAsync(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = await SendPostRequestAsync<TimeEntry?, object>(EnviromentHelper.GetUri("esCheckIn/GetDefaultTimeEntry"), new { accountId, startDate, endDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// The body is the bare id value, not an object with an id property, so the posted content
        /// is just the number. The result may be null and is returned as is.
        /// </summary>
        public TimeEntry? GetTimeEntryById(int id)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<TimeEntry?, object>(EnviromentHelper.GetUri("esCheckIn/GetTimeEntryById"), id));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetTimeEntryById, also posting the bare id.
        /// </summary>
        public async Task<TimeEntry?> GetTimeEntryByIdAsync(int id)
        {
            var resultObject = await SendPostRequestAsync<TimeEntry?, object>(EnviromentHelper.GetUri("esCheckIn/GetTimeEntryById"), id);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Unlike GetTimeEntries, no accountId is posted: the body carries only startDate and
        /// endDate.
        /// </summary>
        public CheckInPeriodTotal GetTotalTimeEntries(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<CheckInPeriodTotal, object>(EnviromentHelper.GetUri("esCheckIn/GetTotalTimeEntries"), new { startDate, endDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetTotalTimeEntries.
        /// </summary>
        public async Task<CheckInPeriodTotal> GetTotalTimeEntriesAsync(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = await SendPostRequestAsync<CheckInPeriodTotal, object>(EnviromentHelper.GetUri("esCheckIn/GetTotalTimeEntries"), new { startDate, endDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts identifier, startTime and endTime. These are DateTime values with no offset, and
        /// the property names are startTime and endTime, unlike the startDate and endDate used by
        /// GetTicketTimeEntriesForMember.
        /// </summary>
        public ConnectWiseApiTicketTimeEntry[] GetPtoTimeEntriesForMember(string identifier, DateTime startTime, DateTime endTime)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ConnectWiseApiTicketTimeEntry[], object>(EnviromentHelper.GetUri("esCheckIn/GetPtoTimeEntriesForMember"), new { identifier, startTime, endTime }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetPtoTimeEntriesForMember; keep the DateTime parameter types and the
        /// startTime/endTime names matching the sync version.
        /// </summary>
        public async Task<ConnectWiseApiTicketTimeEntry[]> GetPtoTimeEntriesForMemberAsync(string identifier, DateTime startTime, DateTime endTime)
        {
            var resultObject = await SendPostRequestAsync<ConnectWiseApiTicketTimeEntry[], object>(EnviromentHelper.GetUri("esCheckIn/GetPtoTimeEntriesForMember"), new { identifier, startTime, endTime });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Same identifier-plus-range shape as GetPtoTimeEntriesForMember, but the range is
        /// DateTimeOffset and the properties are startDate and endDate, so the two bodies are not
        /// interchangeable.
        /// </summary>
        public ConnectWiseApiTicketTimeEntry[] GetTicketTimeEntriesForMember(string identifier, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ConnectWiseApiTicketTimeEntry[], object>(EnviromentHelper.GetUri("esCheckIn/GetTicketTimeEntriesForMember"), new { identifier, startDate, endDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetTicketTimeEntriesForMember.
        /// </summary>
        public async Task<ConnectWiseApiTicketTimeEntry[]> GetTicketTimeEntriesForMemberAsync(string identifier, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = await SendPostRequestAsync<ConnectWiseApiTicketTimeEntry[], object>(EnviromentHelper.GetUri("esCheckIn/GetTicketTimeEntriesForMember"), new { identifier, startDate, endDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts an empty anonymous object, as the call needs no input, and returns the bool Data
        /// directly.
        /// </summary>
        public bool CanCheckIn()
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/CanCheckIn"), new { }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of CanCheckIn with the same empty body.
        /// </summary>
        public async Task<bool> CanCheckInAsync()
        {
            var resultObject = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/CanCheckIn"), new { });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts the nullable accountId as the whole body, so a null accountId sends a null value
        /// rather than an object. The nullable TimeEntry result is returned unchanged.
        /// </summary>
        public TimeEntry? GetCheckIn(int? accountId)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<TimeEntry?, object>(EnviromentHelper.GetUri("esCheckIn/GetCheckIn"), accountId));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetCheckIn; the body is again the bare accountId.
        /// </summary>
        public async Task<TimeEntry?> GetCheckInAsync(int? accountId)
        {
            var resultObject = await SendPostRequestAsync<TimeEntry?, object>(EnviromentHelper.GetUri("esCheckIn/GetCheckIn"), accountId);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Wraps accountId and the AddCheckIn model in one object under the properties accountId
        /// and checkIn. The declared return type is non-nullable, yet Data is returned with no
        /// null-forgiving operator and no check.
        /// </summary>
        public TimeEntry CheckIn(int? accountId, AddCheckIn checkIn)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<TimeEntry, object>(EnviromentHelper.GetUri("esCheckIn/CheckIn"), new { accountId, checkIn }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of CheckIn with the same two-property body.
        /// </summary>
        public async Task<TimeEntry> CheckInAsync(int? accountId, AddCheckIn checkIn)
        {
            var resultObject = await SendPostRequestAsync<TimeEntry, object>(EnviromentHelper.GetUri("esCheckIn/CheckIn"), new { accountId, checkIn });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// The TimeEntry itself is the whole body, with no wrapper object. The int in Data is
        /// returned to the caller.
        /// </summary>
        public int AddTimeEntry(TimeEntry timeEntry)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/AddTimeEntry"), timeEntry));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of AddTimeEntry.
        /// </summary>
        public async Task<int> AddTimeEntryAsync(TimeEntry timeEntry)
        {
            var resultObject = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/AddTimeEntry"), timeEntry);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Same body type and int result as AddTimeEntry; only the route differs, so a swapped
        /// route string would still compile.
        /// </summary>
        public int EditTimeEntry(TimeEntry timeEntry)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/EditTimeEntry"), timeEntry));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of EditTimeEntry.
        /// </summary>
        public async Task<int> EditTimeEntryAsync(TimeEntry timeEntry)
        {
            var resultObject = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/EditTimeEntry"), timeEntry);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts the TimeEntryPoint as the whole body and returns the int in Data.
        /// </summary>
        public int AddTimeEntryPoint(TimeEntryPoint timeEntryPoint)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/AddTimeEntryPoint"), timeEntryPoint));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of AddTimeEntryPoint.
        /// </summary>
        public async Task<int> AddTimeEntryPointAsync(TimeEntryPoint timeEntryPoint)
        {
            var resultObject = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/AddTimeEntryPoint"), timeEntryPoint);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Mirrors AddTimeEntryPoint in body and result; only the route tells the two apart.
        /// </summary>
        public int EditTimeEntryPoint(TimeEntryPoint timeEntryPoint)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/EditTimeEntryPoint"), timeEntryPoint));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of EditTimeEntryPoint.
        /// </summary>
        public async Task<int> EditTimeEntryPointAsync(TimeEntryPoint timeEntryPoint)
        {
            var resultObject = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/EditTimeEntryPoint"), timeEntryPoint);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Uses the overload with a single type argument and posts the bare id. Only IsSuccess is
        /// checked; no Data is read, so the method returns nothing and signals failure only by
        /// throwing.
        /// </summary>
        public void DeleteTimeEntry(int id)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esCheckIn/DeleteTimeEntry"), id));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of DeleteTimeEntry; the returned Task completes when the success check
        /// passes.
        /// </summary>
        public async Task DeleteTimeEntryAsync(int id)
        {
            var resultObject = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esCheckIn/DeleteTimeEntry"), id);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Same pattern as DeleteTimeEntry but for a time entry point: bare id body, success check
        /// only.
        /// </summary>
        public void DeleteTimeEntryPoint(int id)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esCheckIn/DeleteTimeEntryPoint"), id));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of DeleteTimeEntryPoint.
        /// </summary>
        public async Task DeleteTimeEntryPointAsync(int id)
        {
            var resultObject = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esCheckIn/DeleteTimeEntryPoint"), id);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// checkOutTime is optional. When it is omitted, the anonymous object still carries a
        /// checkOutTime property set to null next to accountId.
        /// </summary>
        public TimeEntry CheckOut(int? accountId, DateTimeOffset? checkOutTime = null)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<TimeEntry, object>(EnviromentHelper.GetUri("esCheckIn/CheckOut"), new { accountId, checkOutTime }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of CheckOut with the same optional checkOutTime.
        /// </summary>
        public async Task<TimeEntry> CheckOutAsync(int? accountId, DateTimeOffset? checkOutTime = null)
        {
            var resultObject = await SendPostRequestAsync<TimeEntry, object>(EnviromentHelper.GetUri("esCheckIn/CheckOut"), new { accountId, checkOutTime });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts an empty object and returns the customer array from Data without a runtime null
        /// check.
        /// </summary>
        public CheckInCustomer[] GetCustomers()
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<CheckInCustomer[], object>(EnviromentHelper.GetUri("esCheckIn/GetCustomers"), new { }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetCustomers.
        /// </summary>
        public async Task<CheckInCustomer[]> GetCustomersAsync()
        {
            var resultObject = await SendPostRequestAsync<CheckInCustomer[], object>(EnviromentHelper.GetUri("esCheckIn/GetCustomers"), new { });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Same empty-body pattern as GetCustomers, returning an Employee array.
        /// </summary>
        public Employee[] GetEmployees()
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<Employee[], object>(EnviromentHelper.GetUri("esCheckIn/GetEmployees"), new { }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetEmployees.
        /// </summary>
        public async Task<Employee[]> GetEmployeesAsync()
        {
            var resultObject = await SendPostRequestAsync<Employee[], object>(EnviromentHelper.GetUri("esCheckIn/GetEmployees"), new { });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts the bare customerId as the body and returns the ticket array from Data.
        /// </summary>
        public CheckInTicket[] GetTickets(int customerId)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<CheckInTicket[], object>(EnviromentHelper.GetUri("esCheckIn/GetTickets"), customerId));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetTickets.
        /// </summary>
        public async Task<CheckInTicket[]> GetTicketsAsync(int customerId)
        {
            var resultObject = await SendPostRequestAsync<CheckInTicket[], object>(EnviromentHelper.GetUri("esCheckIn/GetTickets"), customerId);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Uses the overload with no type arguments, posting employeeIds and weekDate as one
        /// object. An empty employeeIds array is still posted unchanged, and only the success check
        /// decides the outcome.
        /// </summary>
        public void LockWeekForEmployees(int[] employeeIds, DateTime weekDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/LockWeekForEmployees"), new { employeeIds, weekDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of LockWeekForEmployees.
        /// </summary>
        public async Task LockWeekForEmployeesAsync(int[] employeeIds, DateTime weekDate)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/LockWeekForEmployees"), new { employeeIds, weekDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Same body shape as LockWeekForEmployees, posted to the unlock route.
        /// </summary>
        public void UnlockWeekForEmployees(int[] employeeIds, DateTime weekDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/UnlockWeekForEmployees"), new { employeeIds, weekDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of UnlockWeekForEmployees.
        /// </summary>
        public async Task UnlockWeekForEmployeesAsync(int[] employeeIds, DateTime weekDate)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/UnlockWeekForEmployees"), new { employeeIds, weekDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Adds startOfWeekDay, a DayOfWeek enum, to the employeeIds and weekDate body. Data is
        /// returned without the null-forgiving operator even though the bool array type is
        /// non-nullable.
        /// </summary>
        public bool[] GetLockedWeekStatusForEmployees(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool[], object>(EnviromentHelper.GetUri("esCheckIn/GetLockedWeekStatusForEmployees"), new { employeeIds, weekDate, startOfWeekDay }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetLockedWeekStatusForEmployees.
        /// </summary>
        public async Task<bool[]> GetLockedWeekStatusForEmployeesAsync(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
        {
            var resultObject = await SendPostRequestAsync<bool[], object>(EnviromentHelper.GetUri("esCheckIn/GetLockedWeekStatusForEmployees"), new { employeeIds, weekDate, startOfWeekDay });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Same three-property body as GetLockedWeekStatusForEmployees, but the result is a
        /// dictionary keyed by int with a WeekApprovalInfo for each key.
        /// </summary>
        public Dictionary<int, WeekApprovalInfo> GetWeekApprovalInfoForEmployees(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<Dictionary<int, WeekApprovalInfo>, object>(EnviromentHelper.GetUri("esCheckIn/GetWeekApprovalInfoForEmployees"), new { employeeIds, weekDate, startOfWeekDay }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetWeekApprovalInfoForEmployees.
        /// </summary>
        public async Task<Dictionary<int, WeekApprovalInfo>> GetWeekApprovalInfoForEmployeesAsync(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
        {
            var resultObject = await SendPostRequestAsync<Dictionary<int, WeekApprovalInfo>, object>(EnviromentHelper.GetUri("esCheckIn/GetWeekApprovalInfoForEmployees"), new { employeeIds, weekDate, startOfWeekDay });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts the bare weekDate with no account, unlike CheckIfWeekIsUnlockedForUser, which
        /// wraps weekDate with an accountId.
        /// </summary>
        public bool CheckIfWeekIsUnlocked(DateTime weekDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/CheckIfWeekIsUnlocked"), weekDate));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of CheckIfWeekIsUnlocked.
        /// </summary>
        public async Task<bool> CheckIfWeekIsUnlockedAsync(DateTime weekDate)
        {
            var resultObject = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/CheckIfWeekIsUnlocked"), weekDate);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Wraps accountId and weekDate in one object; a null accountId is posted as a null
        /// property.
        /// </summary>
        public bool CheckIfWeekIsUnlockedForUser(int? accountId, DateTime weekDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/CheckIfWeekIsUnlockedForUser"), new { accountId, weekDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of CheckIfWeekIsUnlockedForUser.
        /// </summary>
        public async Task<bool> CheckIfWeekIsUnlockedForUserAsync(int? accountId, DateTime weekDate)
        {
            var resultObject = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/CheckIfWeekIsUnlockedForUser"), new { accountId, weekDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts the bare excludeWeekStart date and returns the int count from Data.
        /// </summary>
        public int GetPastDueUnlockedWeeksCount(DateTime excludeWeekStart)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/GetPastDueUnlockedWeeksCount"), excludeWeekStart));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetPastDueUnlockedWeeksCount.
        /// </summary>
        public async Task<int> GetPastDueUnlockedWeeksCountAsync(DateTime excludeWeekStart)
        {
            var resultObject = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esCheckIn/GetPastDueUnlockedWeeksCount"), excludeWeekStart);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Empty-body request returning an array of DateTimeOffset values from Data.
        /// </summary>
        public DateTimeOffset[] GetMissedCheckoutDates()
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<DateTimeOffset[], object>(EnviromentHelper.GetUri("esCheckIn/GetMissedCheckoutDates"), new { }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetMissedCheckoutDates.
        /// </summary>
        public async Task<DateTimeOffset[]> GetMissedCheckoutDatesAsync()
        {
            var resultObject = await SendPostRequestAsync<DateTimeOffset[], object>(EnviromentHelper.GetUri("esCheckIn/GetMissedCheckoutDates"), new { });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts the bare weekDate with no account or employee list; only the success check is
        /// applied.
        /// </summary>
        public void LockMyWeek(DateTime weekDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/LockMyWeek"), weekDate));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of LockMyWeek.
        /// </summary>
        public async Task LockMyWeekAsync(DateTime weekDate)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/LockMyWeek"), weekDate);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// The LockWeekRequest model is the whole body, unlike LockMyWeek, which posts only a date.
        /// </summary>
        public void LockMyWeekWithRequest(LockWeekRequest request)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/LockMyWeekWithRequest"), request));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of LockMyWeekWithRequest.
        /// </summary>
        public async Task LockMyWeekWithRequestAsync(LockWeekRequest request)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/LockMyWeekWithRequest"), request);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Counterpart to LockMyWeek on the unlock route, also posting the bare weekDate.
        /// </summary>
        public void UnlockMyWeek(DateTime weekDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/UnlockMyWeek"), weekDate));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of UnlockMyWeek.
        /// </summary>
        public async Task UnlockMyWeekAsync(DateTime weekDate)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/UnlockMyWeek"), weekDate);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// The DataQueryOptions model is the whole body, and the result is a PagedData wrapper
        /// around CheckInTrackingHistory items.
        /// </summary>
        public PagedData<CheckInTrackingHistory> GetCheckInTrackingHistory(DataQueryOptions queryOptions)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<PagedData<CheckInTrackingHistory>, object>(EnviromentHelper.GetUri("esCheckIn/GetCheckInTrackingHistory"), queryOptions));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetCheckInTrackingHistory.
        /// </summary>
        public async Task<PagedData<CheckInTrackingHistory>> GetCheckInTrackingHistoryAsync(DataQueryOptions queryOptions)
        {
            var resultObject = await SendPostRequestAsync<PagedData<CheckInTrackingHistory>, object>(EnviromentHelper.GetUri("esCheckIn/GetCheckInTrackingHistory"), queryOptions);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts an empty object and returns the report as a raw byte array, passed straight from
        /// Data without being parsed here.
        /// </summary>
        public byte[] GetCheckInTrackingHistoryExcelReport()
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCheckIn/GetCheckInTrackingHistoryExcelReport"), new { }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetCheckInTrackingHistoryExcelReport.
        /// </summary>
        public async Task<byte[]> GetCheckInTrackingHistoryExcelReportAsync()
        {
            var resultObject = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCheckIn/GetCheckInTrackingHistoryExcelReport"), new { });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts startDate and endDate and returns the report bytes from Data untouched.
        /// </summary>
        public byte[] GetTotalModelExcelReport(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCheckIn/GetTotalModelExcelReport"), new { startDate, endDate }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetTotalModelExcelReport.
        /// </summary>
        public async Task<byte[]> GetTotalModelExcelReportAsync(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var resultObject = await SendPostRequestAsync<byte[], object>(EnviromentHelper.GetUri("esCheckIn/GetTotalModelExcelReport"), new { startDate, endDate });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts accountId, day and excludePointId; both nullable values are sent as properties
        /// even when null. The nullable TimeEntryPoint result is returned unchanged.
        /// </summary>
        public TimeEntryPoint? GetLunch(int? accountId, DateTime day, int? excludePointId)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<TimeEntryPoint?, object>(EnviromentHelper.GetUri("esCheckIn/GetLunch"), new { accountId, day, excludePointId }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetLunch.
        /// </summary>
        public async Task<TimeEntryPoint?> GetLunchAsync(int? accountId, DateTime day, int? excludePointId)
        {
            var resultObject = await SendPostRequestAsync<TimeEntryPoint?, object>(EnviromentHelper.GetUri("esCheckIn/GetLunch"), new { accountId, day, excludePointId });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts accountId and day and returns the LunchReserve array from Data.
        /// </summary>
        public LunchReserve[] GetAvailableLunchReserves(int? accountId, DateTime day)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<LunchReserve[], object>(EnviromentHelper.GetUri("esCheckIn/GetAvailableLunchReserves"), new { accountId, day }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetAvailableLunchReserves.
        /// </summary>
        public async Task<LunchReserve[]> GetAvailableLunchReservesAsync(int? accountId, DateTime day)
        {
            var resultObject = await SendPostRequestAsync<LunchReserve[], object>(EnviromentHelper.GetUri("esCheckIn/GetAvailableLunchReserves"), new { accountId, day });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Same body as GetAvailableLunchReserves; only the route differs.
        /// </summary>
        public LunchReserve[] GetLunchReserves(int? accountId, DateTime day)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<LunchReserve[], object>(EnviromentHelper.GetUri("esCheckIn/GetLunchReserves"), new { accountId, day }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetLunchReserves.
        /// </summary>
        public async Task<LunchReserve[]> GetLunchReservesAsync(int? accountId, DateTime day)
        {
            var resultObject = await SendPostRequestAsync<LunchReserve[], object>(EnviromentHelper.GetUri("esCheckIn/GetLunchReserves"), new { accountId, day });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts accountId and lunchStart, a DateTimeOffset, and returns the LunchReserve from Data
        /// without a null check.
        /// </summary>
        public LunchReserve AddLunchReserve(int? accountId, DateTimeOffset lunchStart)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<LunchReserve, object>(EnviromentHelper.GetUri("esCheckIn/AddLunchReserve"), new { accountId, lunchStart }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of AddLunchReserve.
        /// </summary>
        public async Task<LunchReserve> AddLunchReserveAsync(int? accountId, DateTimeOffset lunchStart)
        {
            var resultObject = await SendPostRequestAsync<LunchReserve, object>(EnviromentHelper.GetUri("esCheckIn/AddLunchReserve"), new { accountId, lunchStart });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Same as AddLunchReserve plus a forceAdd flag, posted to its own AddLunchReserveForced
        /// route rather than AddLunchReserve.
        /// </summary>
        public LunchReserve AddLunchReserveForced(int? accountId, DateTimeOffset lunchStart, bool forceAdd)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<LunchReserve, object>(EnviromentHelper.GetUri("esCheckIn/AddLunchReserveForced"), new { accountId, lunchStart, forceAdd }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of AddLunchReserveForced.
        /// </summary>
        public async Task<LunchReserve> AddLunchReserveForcedAsync(int? accountId, DateTimeOffset lunchStart, bool forceAdd)
        {
            var resultObject = await SendPostRequestAsync<LunchReserve, object>(EnviromentHelper.GetUri("esCheckIn/AddLunchReserveForced"), new { accountId, lunchStart, forceAdd });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts accountId and day through the no-type-argument overload; the method only throws on
        /// failure and returns nothing.
        /// </summary>
        public void DeleteLunchReserves(int? accountId, DateTime day)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeleteLunchReserves"), new { accountId, day }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of DeleteLunchReserves.
        /// </summary>
        public async Task DeleteLunchReservesAsync(int? accountId, DateTime day)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeleteLunchReserves"), new { accountId, day });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// The ApprovalRequestFilters model is the whole body, and the result is a paged set of
        /// approval history items.
        /// </summary>
        public PagedData<CheckInApprovalHistoryItem> GetApprovalHistoryItems(ApprovalRequestFilters filters)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<PagedData<CheckInApprovalHistoryItem>, object>(EnviromentHelper.GetUri("esCheckIn/GetApprovalHistoryItems"), filters));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetApprovalHistoryItems.
        /// </summary>
        public async Task<PagedData<CheckInApprovalHistoryItem>> GetApprovalHistoryItemsAsync(ApprovalRequestFilters filters)
        {
            var resultObject = await SendPostRequestAsync<PagedData<CheckInApprovalHistoryItem>, object>(EnviromentHelper.GetUri("esCheckIn/GetApprovalHistoryItems"), filters);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Posts the bare headRequestId and returns the detail from Data without a null check.
        /// </summary>
        public CheckInApprovalRequestDetail GetApprovalRequestDetail(int headRequestId)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<CheckInApprovalRequestDetail, object>(EnviromentHelper.GetUri("esCheckIn/GetApprovalRequestDetail"), headRequestId));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of GetApprovalRequestDetail.
        /// </summary>
        public async Task<CheckInApprovalRequestDetail> GetApprovalRequestDetailAsync(int headRequestId)
        {
            var resultObject = await SendPostRequestAsync<CheckInApprovalRequestDetail, object>(EnviromentHelper.GetUri("esCheckIn/GetApprovalRequestDetail"), headRequestId);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// The requestIds array itself is the body, not wrapped in an object; only the success
        /// check is applied.
        /// </summary>
        public void ApproveTimeEntryPoint(int[] requestIds)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/ApproveTimeEntryPoint"), requestIds));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of ApproveTimeEntryPoint.
        /// </summary>
        public async Task ApproveTimeEntryPointAsync(int[] requestIds)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/ApproveTimeEntryPoint"), requestIds);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Same bare-array body as ApproveTimeEntryPoint, posted to the decline route.
        /// </summary>
        public void DeclineTimeEntryPoint(int[] requestIds)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeclineTimeEntryPoint"), requestIds));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of DeclineTimeEntryPoint.
        /// </summary>
        public async Task DeclineTimeEntryPointAsync(int[] requestIds)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeclineTimeEntryPoint"), requestIds);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Posts the single childRequestId as a bare value rather than an array, unlike
        /// ApproveTimeEntryPoint.
        /// </summary>
        public void ApproveChildRequest(int childRequestId)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/ApproveChildRequest"), childRequestId));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of ApproveChildRequest.
        /// </summary>
        public async Task ApproveChildRequestAsync(int childRequestId)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/ApproveChildRequest"), childRequestId);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Bare childRequestId body on the decline route; failure surfaces only as a thrown
        /// exception.
        /// </summary>
        public void DeclineChildRequest(int childRequestId)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeclineChildRequest"), childRequestId));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of DeclineChildRequest.
        /// </summary>
        public async Task DeclineChildRequestAsync(int childRequestId)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeclineChildRequest"), childRequestId);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// The PtoRequest model is the whole body; nothing is returned beyond the success check.
        /// </summary>
        public void CreatePtoRequest(PtoRequest request)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/CreatePtoRequest"), request));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of CreatePtoRequest.
        /// </summary>
        public async Task CreatePtoRequestAsync(PtoRequest request)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/CreatePtoRequest"), request);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// userId is optional and defaults to null; it is still posted next to queryOptions as a
        /// null property.
        /// </summary>
        public PagedData<PtoRequest> GetPtoRequests(DataQueryOptions queryOptions, int? userId = null)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<PagedData<PtoRequest>, object>(EnviromentHelper.GetUri("esCheckIn/GetPtoRequests"), new { queryOptions, userId }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetPtoRequests with the same optional userId.
        /// </summary>
        public async Task<PagedData<PtoRequest>> GetPtoRequestsAsync(DataQueryOptions queryOptions, int? userId = null)
        {
            var resultObject = await SendPostRequestAsync<PagedData<PtoRequest>, object>(EnviromentHelper.GetUri("esCheckIn/GetPtoRequests"), new { queryOptions, userId });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Two result layers meet here: the outer one is checked and throws on failure, but the
        /// ResultObject carried in Data is returned without inspection, so the caller must check
        /// that inner result itself.
        /// </summary>
        public ResultObject ApprovePtoRequests(int[] requestIds)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esCheckIn/ApprovePtoRequests"), requestIds));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of ApprovePtoRequests; the inner ResultObject is likewise left for the
        /// caller to check.
        /// </summary>
        public async Task<ResultObject> ApprovePtoRequestsAsync(int[] requestIds)
        {
            var resultObject = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esCheckIn/ApprovePtoRequests"), requestIds);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Unlike ApprovePtoRequests, no inner result is returned: the bare requestIds array is
        /// posted and only the outer success is checked.
        /// </summary>
        public void DeclinePtoRequests(int[] requestIds)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeclinePtoRequests"), requestIds));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of DeclinePtoRequests.
        /// </summary>
        public async Task DeclinePtoRequestsAsync(int[] requestIds)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/DeclinePtoRequests"), requestIds);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Posts requestIds, userId and reason together; a null userId or reason is sent as a null
        /// property.
        /// </summary>
        public void CancelPtoRequests(int[] requestIds, int? userId, string reason)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/CancelPtoRequests"), new { requestIds, userId, reason }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// Awaitable twin of CancelPtoRequests.
        /// </summary>
        public async Task CancelPtoRequestsAsync(int[] requestIds, int? userId, string reason)
        {
            var resultObject = await SendPostRequestAsync(EnviromentHelper.GetUri("esCheckIn/CancelPtoRequests"), new { requestIds, userId, reason });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
        }

        /// <summary>
        /// excludeRequestId is optional and posted as null when omitted; userId is a required int
        /// here, unlike the nullable userId elsewhere.
        /// </summary>
        public bool HasPtoDateConflict(int userId, DateTime dateFrom, DateTime dateTo, int? excludeRequestId = null)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/HasPtoDateConflict"), new { userId, dateFrom, dateTo, excludeRequestId }));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Awaitable twin of HasPtoDateConflict.
        /// </summary>
        public async Task<bool> HasPtoDateConflictAsync(int userId, DateTime dateFrom, DateTime dateTo, int? excludeRequestId = null)
        {
            var resultObject = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esCheckIn/HasPtoDateConflict"), new { userId, dateFrom, dateTo, excludeRequestId });
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data;
        }

        /// <summary>
        /// Posts the bare checkDateTime and returns the report-letter array from Data without a
        /// runtime null check.
        /// </summary>
        public UsersNotCheckedInReportLetter[] GetUsersNotCheckedIn(DateTimeOffset checkDateTime)
        {
            var resultObject = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<UsersNotCheckedInReportLetter[], object>(EnviromentHelper.GetUri("esCheckIn/GetUsersNotCheckedIn"), checkDateTime));
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }

        /// <summary>
        /// Awaitable twin of GetUsersNotCheckedIn.
        /// </summary>
        public async Task<UsersNotCheckedInReportLetter[]> GetUsersNotCheckedInAsync(DateTimeOffset checkDateTime)
        {
            var resultObject = await SendPostRequestAsync<UsersNotCheckedInReportLetter[], object>(EnviromentHelper.GetUri("esCheckIn/GetUsersNotCheckedIn"), checkDateTime);
            if (!resultObject.IsSuccess)
                throw resultObject.GetException();
            return resultObject.Data!;
        }
    }
}
