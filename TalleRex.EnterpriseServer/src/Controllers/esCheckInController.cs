/*
 * Serves the check-in, time-entry, lunch, approval and PTO endpoints as POST actions routed by
 * controller and action name, and hands each request to one of five injected services. Most
 * actions forward their arguments and return the service result unchanged. After a successful
 * check-in, check-out, time-entry point insert or approval, the controller queues follow-up work
 * through the background controller: overtime checks, ticket status changes and notification
 * messages. These jobs are started but not awaited, so the HTTP response returns without waiting
 * for them. Approval and PTO actions wrap service failures in a new exception with a fixed
 * message, except PTO approval, which reports the failure inside its ResultObject.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Authorize on the class requires an authenticated caller for every action. Each action also
    /// carries an Access attribute naming a peer permission and access type, except CanCheckIn,
    /// which uses UnrestrictedAccessForCurrentUser instead. The route template yields paths such as
    /// esCheckIn/GetTimeEntries.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esCheckInController : ControllerBase
    {
        #region Fields
        /// <summary>
        /// The check-in service handles time entries, points, week locking, reports and
        /// notifications, and it is also the type resolved by several background jobs below.
        /// </summary>
        private readonly ICheckInService _checkInService;
        /// <summary>
        /// Used by the approval-history and approval-request actions, and resolved again inside the
        /// background job that sends approval notifications.
        /// </summary>
        private readonly ICheckInApprovalService _checkInApprovalService;
        private readonly ILunchService _lunchService;
        /// <summary>
        /// Runs the queued follow-up work; each StartAsync call names the service type to resolve
        /// and the call to make on it, and the returned task is never awaited here.
        /// </summary>
        private readonly IBackgroundController _backgroundController;
        private readonly IPtoService _ptoService;
        #endregion Fields

        /// <summary>
        /// Constructed by dependency injection; the lunchInService parameter is stored as
        /// _lunchService.
        /// </summary>
        public esCheckInController(
            ICheckInService checkInService,
            ICheckInApprovalService checkInApprovalService,
            ILunchService lunchInService,
            IBackgroundController backgroundController,
            IPtoService ptoService)
        {
            _checkInService = checkInService;
            _checkInApprovalService = checkInApprovalService;
            _lunchService = lunchInService;
            _backgroundController = backgroundController;
            _ptoService = ptoService;
        }

        #region Time entries
        /// <summary>
        /// accountId is nullable and is passed through as given, including null; the service
        /// decides which account a null refers to.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<CheckInPeriod> GetTimeEntries(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return await _checkInService.GetTimeEntries(accountId, startDate, endDate);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<TimeEntry> GetDefaultTimeEntry(int? accountId, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return await _checkInService.GetDefaultTimeEntry(accountId, startDate, endDate);
        }

        /// <summary>
        /// Returns null when the service finds no entry for the id; the controller adds no
        /// not-found handling.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<TimeEntry?> GetTimeEntryById(int id)
        {
            var timeEntry = await _checkInService.GetTimeEntryById(id);

            return timeEntry;
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<CheckInPeriodTotal> GetTotalTimeEntries(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return await _checkInService.GetTotalTimeEntries(startDate, endDate);
        }

        /// <summary>
        /// Takes DateTime bounds, while the ticket variant below takes DateTimeOffset; each is
        /// forwarded unchanged to the matching service method.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<ConnectWiseApiTicketTimeEntry[]> GetPtoTimeEntriesForMember(
                                                    string identifier, DateTime startTime, DateTime endTime)
        {
            return await _checkInService.GetPtoTimeEntriesForMember(identifier, startTime, endTime);
        }

        [HttpPost]
        [AiExposed]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        public async Task<ConnectWiseApiTicketTimeEntry[]> GetTicketTimeEntriesForMember(
                                                    string identifier, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return await _checkInService.GetTicketTimeEntriesForMember(identifier, startDate, endDate);
        }
        #endregion Time entries

        #region Check-In
        /// <summary>
        /// The only action without an Access attribute, so callers can ask whether check-in is
        /// allowed even without the CHECK_IN permission.
        /// </summary>
        [HttpPost]
        [UnrestrictedAccessForCurrentUser]
        [AiExposed]
        public async Task<bool> CanCheckIn()
        {
            return await _checkInService.CanCheckIn();
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<TimeEntry?> GetCheckIn(int? accountId)
        {
            return await _checkInService.GetCheckIn(accountId);
        }

        /// <summary>
        /// Creates the check-in through the service and, only when a time entry comes back, starts
        /// three background jobs. A null result skips all follow-up work and is returned as is.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task<TimeEntry?> CheckIn(int? accountId, AddCheckIn checkIn)
        {
            var result = await _checkInService.CheckIn(accountId, checkIn);

            if (result != null)
            {
                // First throws InvalidOperationException if the returned entry has no CheckIn
                // point, so the service must always include one in a non-null result. The point's
                // id and date feed the overtime check.
                var checkInPoint = result.TimeEntryPoints.First(x => x.Type == TimeEntryPointType.CheckIn);

                // The overtime check gets the new point and the request's EditMode flag. The
                // ticket status update and the check-in notification below receive the original
                // AddCheckIn request, not the stored entry.
                _backgroundController.StartAsync<ICheckInOvertimeService>(service =>
                    service.HandleOvertimeCheckOnCheckIn(checkInPoint.Id, checkInPoint.Date, checkIn.EditMode));

                _backgroundController.StartAsync<ICheckInService>(service =>
                    service.UpdateTicketStatusToInProgress(checkIn));

                _backgroundController.StartAsync<ICheckInService>(service =>
                    service.SendCheckInNotificationMessageAsync(accountId, checkIn));
            }

            return result;
        }

        /// <summary>
        /// Returns the id the service assigns to the new entry. No background work is queued here,
        /// unlike CheckIn.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task<int> AddTimeEntry(TimeEntry timeEntry)
        {
            var timeEntryId = await _checkInService.AddTimeEntry(timeEntry);

            return timeEntryId;
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task<int> EditTimeEntry(TimeEntry timeEntry)
        {
            var timeEntryId = await _checkInService.EditTimeEntry(timeEntry);

            return timeEntryId;
        }

        /// <summary>
        /// Adds a single point and, if the service returns a non-zero id, queues overtime handling
        /// and a notification that depend on the point type. An id of 0 is treated as "nothing
        /// added": no jobs are queued and 0 is returned to the caller.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task<int> AddTimeEntryPoint(TimeEntryPoint timeEntryPoint)
        {
            var timeEntryPointId = await _checkInService.AddTimeEntryPoint(timeEntryPoint);

            if (timeEntryPointId != 0)
            {
                // The parent entry is looked up only to get its account id. If the entry is not
                // found, accountId is null and null is passed to the notification jobs.
                var timeEntry = await _checkInService.GetTimeEntryById(timeEntryPoint.TimeEntryId);
                var accountId = timeEntry?.AccountId;

                if (timeEntryPoint.Type == TimeEntryPointType.CheckIn)
                {
                    // Edit mode is derived from the point itself: a point with an EditorId counts
                    // as an edit. CheckIn, by contrast, takes the flag from the request.
                    _backgroundController.StartAsync<ICheckInOvertimeService>(service =>
                        service.HandleOvertimeCheckOnCheckIn(timeEntryPointId, timeEntryPoint.Date, timeEntryPoint.EditorId != null));
                }
                else if (timeEntryPoint.Type == TimeEntryPointType.CheckOut)
                {
                    // A check-out point triggers the pending-approval and overtime handling, keyed
                    // by the parent entry id, the new point id and the point date. Other types get
                    // no overtime job.
                    _backgroundController.StartAsync<ICheckInOvertimeService>(service =>
                        service.HandlePendingApprovalAndOvertimeRequests(timeEntryPoint.TimeEntryId, timeEntryPointId, timeEntryPoint.Date));
                }

                // Picks the notification by point type: CheckIn and CheckOut notify with the
                // account id, and LunchIn notifies with only the point id.
                switch (timeEntryPoint.Type)
                {
                    case TimeEntryPointType.CheckIn:
                        _backgroundController.StartAsync<ICheckInService>(service =>
                            service.SendCheckInNotificationMessageAsync(accountId, timeEntryPoint));
                        break;
                    case TimeEntryPointType.CheckOut:
                        _backgroundController.StartAsync<ICheckInService>(service =>
                            service.SendCheckOutNotificationMessageAsync(accountId, timeEntryPointId));
                        break;
                    case TimeEntryPointType.LunchIn:
                        _backgroundController.StartAsync<ICheckInService>(service =>
                            service.SendLunchNotificationMessageAsync(timeEntryPointId));
                        break;
                    // Any other point type throws ArgumentOutOfRangeException. By this time the
                    // service call above has already returned a non-zero id for the point, and any
                    // overtime job for it has been queued.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return timeEntryPointId;
        }

        /// <summary>
        /// Edits go straight to the service. No overtime re-check or notification is queued, unlike
        /// the add path.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task<int> EditTimeEntryPoint(TimeEntryPoint timeEntryPoint)
        {
            var timeEntryPointId = await _checkInService.EditTimeEntryPoint(timeEntryPoint);

            return timeEntryPointId;
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Delete)]
        public async Task DeleteTimeEntry(int id)
        {
            await _checkInService.DeleteTimeEntry(id);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Delete)]
        public async Task DeleteTimeEntryPoint(int id)
        {
            await _checkInService.DeleteTimeEntryPoint(id);
        }

        /// <summary>
        /// checkOutTime is optional; null is forwarded, and the service decides what time to use.
        /// As with CheckIn, background work runs only for a non-null result.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task<TimeEntry?> CheckOut(int? accountId, DateTimeOffset? checkOutTime = null)
        {
            var result = await _checkInService.CheckOut(accountId, checkOutTime);

            if (result != null)
            {
                // Sorts the points by date and takes the last CheckOut, so the latest check-out is
                // used. Example: with CheckIn 08:00, CheckOut 12:00, CheckIn 13:00 and CheckOut
                // 17:00, the 17:00 point is chosen. Last throws InvalidOperationException if the
                // result has no CheckOut point.
                var checkOutPoint = result.TimeEntryPoints
                    .OrderBy(x => x.Date)
                    .Last(x => x.Type == TimeEntryPointType.CheckOut);

                // Both jobs receive the chosen point's id. The approval and overtime handling also
                // gets the entry id and the check-out date.
                _backgroundController.StartAsync<ICheckInOvertimeService>(service =>
                    service.HandlePendingApprovalAndOvertimeRequests(result.Id, checkOutPoint.Id, checkOutPoint.Date));

                _backgroundController.StartAsync<ICheckInService>(service =>
                    service.SendCheckOutNotificationMessageAsync(accountId, checkOutPoint.Id));
            }

            return result;
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed("Check-in / time tracking — Returns the list of customers available for time entry association. Use this to populate the customer picker when creating or editing a time entry.")]
        public async Task<List<CheckInCustomer>> GetCustomers()
        {
            return await _checkInService.GetCustomers();
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<List<Employee>> GetEmployees()
        {
            return await _checkInService.GetEmployees();
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<List<CheckInTicket>> GetTickets(int customerId)
        {
            return await _checkInService.GetTicketsAsync(customerId);
        }

        /// <summary>
        /// Locks the week containing weekDate for every listed employee. Lock, unlock and the
        /// status queries below all take an array of employee ids.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task LockWeekForEmployees(int[] employeeIds, DateTime weekDate)
        {
            await _checkInService.LockWeekForEmployees(employeeIds, weekDate);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task UnlockWeekForEmployees(int[] employeeIds, DateTime weekDate)
        {
            await _checkInService.UnlockWeekForEmployees(employeeIds, weekDate);
        }

        /// <summary>
        /// Returns one flag per employee. How the flags line up with the input ids is decided by
        /// the service. startOfWeekDay tells the service where the week begins.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<bool[]> GetLockedWeekStatusForEmployees(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
        {
            return await _checkInService.GetLockedWeekStatusForEmployees(employeeIds, weekDate, startOfWeekDay);
        }

        /// <summary>
        /// The result is keyed by int. Going by the arguments, the keys are employee ids, but the
        /// service builds the dictionary.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<Dictionary<int, WeekApprovalInfo>> GetWeekApprovalInfoForEmployees(int[] employeeIds, DateTime weekDate, DayOfWeek startOfWeekDay)
        {
            return await _checkInService.GetWeekApprovalInfoForEmployees(employeeIds, weekDate, startOfWeekDay);
        }

        /// <summary>
        /// Passes only weekDate, by name, so the service's other parameters keep their defaults.
        /// The ForUser variant below supplies accountId explicitly to the same service method.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<bool> CheckIfWeekIsUnlocked(DateTime weekDate)
        {
            return await _checkInService.CheckIfWeekIsUnlocked(weekDate: weekDate);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<bool> CheckIfWeekIsUnlockedForUser(int? accountId, DateTime weekDate)
        {
            return await _checkInService.CheckIfWeekIsUnlocked(accountId, weekDate);
        }

        /// <summary>
        /// excludeWeekStart is forwarded by name. The service decides which weeks count as past
        /// due.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<int> GetPastDueUnlockedWeeksCount(DateTime excludeWeekStart)
        {
            return await _checkInService.GetPastDueUnlockedWeeksCountAsync(excludeWeekStart: excludeWeekStart);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<List<DateTimeOffset>> GetMissedCheckoutDates()
        {
            return await _checkInService.GetMissedCheckoutDates();
        }

        /// <summary>
        /// Builds a lock request with AcknowledgeLowUtilization always true, so this endpoint never
        /// lets the caller leave that flag off. Use LockMyWeekWithRequest to send a request whose
        /// fields the caller controls.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.LOCK_MY_WEEK, RoleAccessType.Visible)]
        public async Task LockMyWeek(DateTime weekDate)
        {
            var request = new LockWeekRequest
            {
                WeekDate = weekDate,
                AcknowledgeLowUtilization = true
            };
            await _checkInService.LockMyWeekAsync(request);
        }

        /// <summary>
        /// Same service call as LockMyWeek, but the whole LockWeekRequest comes from the client,
        /// including the acknowledgement flag.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.LOCK_MY_WEEK, RoleAccessType.Visible)]
        public async Task LockMyWeekWithRequest(LockWeekRequest request)
        {
            await _checkInService.LockMyWeekAsync(request);
        }

        /// <summary>
        /// Guarded by UNLOCK_MY_WEEK rather than the lock permission, so a user may be able to lock
        /// their own week without being able to unlock it.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.UNLOCK_MY_WEEK, RoleAccessType.Visible)]
        public async Task UnlockMyWeek(DateTime weekDate)
        {
            await _checkInService.UnlockMyWeekAsync(weekDate);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<PagedData<CheckInTrackingHistory>> GetCheckInTrackingHistory(DataQueryOptions queryOptions)
        {
            return await _checkInService.GetCheckInTrackingHistory(queryOptions);
        }

        /// <summary>
        /// Returns the report content as a byte array produced by the service. The action takes no
        /// filter arguments.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        public async Task<byte[]> GetCheckInTrackingHistoryExcelReport()
        {
            return await _checkInService.GetCheckInTrackingHistoryExcelReport();
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        public async Task<byte[]> GetTotalModelExcelReport(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            return await _checkInService.GetTotalModelExcelReport(startDate, endDate);
        }
        #endregion Check-In

        #region Lunch
        /// <summary>
        /// excludePointId is forwarded so the service can leave that point out of the lunch lookup
        /// for the given day.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<TimeEntryPoint?> GetLunch(int? accountId, DateTime day, int? excludePointId)
        {
            return await _lunchService.GetLunch(accountId, day, excludePointId);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<List<LunchReserve>> GetAvailableLunchReserves(int? accountId, DateTime day)
        {
            return await _lunchService.GetAvailableLunchReserves(accountId, day);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<List<LunchReserve>> GetLunchReserves(int? accountId, DateTime day)
        {
            return await _lunchService.GetLunchReserves(accountId, day);
        }

        /// <summary>
        /// Calls the service overload without the force flag. AddLunchReserveForced calls the same
        /// service method with forceAdd passed through.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task<LunchReserve> AddLunchReserve(int? accountId, DateTimeOffset lunchStart)
        {
            return await _lunchService.AddLunchReserve(accountId, lunchStart);
        }

        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task<LunchReserve> AddLunchReserveForced(int? accountId, DateTimeOffset lunchStart, bool forceAdd)
        {
            return await _lunchService.AddLunchReserve(accountId, lunchStart, forceAdd);
        }

        /// <summary>
        /// Removes all of the day's lunch reserves for the account through the service, under the
        /// CHECK_IN Insert access type.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Insert)]
        public async Task DeleteLunchReserves(int? accountId, DateTime day)
        {
            await _lunchService.DeleteLunchReserves(accountId, day);
        }
        #endregion Lunch

        #region Approval history
        /// <summary>
        /// The filters are read from the request body, unlike the other actions, which bind their
        /// parameters by default rules.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<PagedData<CheckInApprovalHistoryItem>> GetApprovalHistoryItems([FromBody] ApprovalRequestFilters filters)
        {
            return await _checkInApprovalService.GetApprovalHistoryItems(filters);
        }
        #endregion Approval history

        #region Approval request
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<CheckInApprovalRequestDetail> GetApprovalRequestDetail(int headRequestId)
        {
            return await _checkInApprovalService.GetApprovalRequestDetailAsync(headRequestId);
        }

        /// <summary>
        /// Approves the listed requests. The notification job is queued only when the service
        /// returns true, and it gets the same request ids. Any exception, including one from
        /// queuing the job, is rethrown as a plain Exception with the original kept as its inner
        /// exception.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task ApproveTimeEntryPoint(int[] requestIds)
        {
            try
            {
                var notify = await _checkInApprovalService.ApproveTimeEntryPointAsync(requestIds);

                if (notify)
                {
                    _backgroundController.StartAsync<ICheckInApprovalService>(service =>
                        service.SendApprovalNotificationMessageAsync(requestIds));
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error while approving time entry point.", e);
            }
        }

        /// <summary>
        /// Mirrors ApproveTimeEntryPoint. The service's boolean again controls the notification,
        /// and that notification goes through the same SendApprovalNotificationMessageAsync method
        /// used for approvals.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task DeclineTimeEntryPoint(int[] requestIds)
        {
            try
            {
                var notify = await _checkInApprovalService.DeclineTimeEntryPointAsync(requestIds);

                if (notify)
                {
                    _backgroundController.StartAsync<ICheckInApprovalService>(service =>
                        service.SendApprovalNotificationMessageAsync(requestIds));
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error while declining time entry point.", e);
            }
        }

        /// <summary>
        /// Approves a single child request. No notification job is queued here, and failures are
        /// wrapped the same way as the bulk actions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task ApproveChildRequest(int childRequestId)
        {
            try
            {
                await _checkInApprovalService.ApproveChildRequestAsync(childRequestId);
            }
            catch (Exception e)
            {
                throw new Exception("Error while approving individual time entry point.", e);
            }
        }

        /// <summary>
        /// Declines a single child request with the same wrapping. As with approval, nothing is
        /// sent in the background.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Update)]
        public async Task DeclineChildRequest(int childRequestId)
        {
            try
            {
                await _checkInApprovalService.DeclineChildRequestAsync(childRequestId);
            }
            catch (Exception e)
            {
                throw new Exception("Error while declining individual time entry point.", e);
            }
        }
        #endregion Approval request

        #region PTO

        /// <summary>
        /// Creating a PTO request needs the PTO_REQUESTS Update access type. Errors are not wrapped
        /// here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PTO_REQUESTS, RoleAccessType.Update)]
        public async Task CreatePtoRequest(PtoRequest request)
        {
            await _ptoService.CreatePtoRequestAsync(request);
        }

        /// <summary>
        /// userId defaults to null and is forwarded as given. Paging and filtering come from
        /// queryOptions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PTO_REQUESTS, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<PagedData<PtoRequest>> GetPtoRequests(DataQueryOptions queryOptions, int? userId = null)
        {
            return await _ptoService.GetPtoRequestsAsync(queryOptions, userId);
        }

        /// <summary>
        /// Unlike the other approval actions, this one never rethrows. On failure it returns a new
        /// ResultObject carrying the PTO_APPROVE_ERROR code and the exception, so callers must
        /// inspect the result to detect errors.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PTO_REQUESTS, RoleAccessType.Update)]
        public async Task<ResultObject> ApprovePtoRequests(int[] requestIds)
        {
            try
            {
                return await _ptoService.ApprovePtoRequestsAsync(requestIds);
            }
            catch (Exception e)
            {
                var errorResult = new ResultObject();
                errorResult.AddError("PTO_APPROVE_ERROR", e);
                return errorResult;
            }
        }

        /// <summary>
        /// Failures are rethrown wrapped, with the original exception as the inner exception.
        /// Nothing is queued in the background here.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PTO_REQUESTS, RoleAccessType.Update)]
        public async Task DeclinePtoRequests(int[] requestIds)
        {
            try
            {
                var notify = await _ptoService.DeclinePtoRequestsAsync(requestIds);
            }
            catch (Exception e)
            {
                throw new Exception("Error while declining PTO requests.", e);
            }
        }

        /// <summary>
        /// userId and reason may be null and are passed through unchanged. Any service exception is
        /// rethrown inside a new Exception with a fixed message.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PTO_REQUESTS, RoleAccessType.Update)]
        public async Task CancelPtoRequests(int[] requestIds, int? userId, string? reason)
        {
            try
            {
                await _ptoService.CancelPtoRequestsAsync(requestIds, userId, reason);
            }
            catch (Exception e)
            {
                throw new Exception("Error while cancelling PTO requests.", e);
            }
        }

        /// <summary>
        /// Forwards the user, the date range and an optional request id to leave out of the
        /// conflict search. Errors are wrapped like the other PTO actions.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.PTO_REQUESTS, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<bool> HasPtoDateConflict(int userId, DateTime dateFrom, DateTime dateTo, int? excludeRequestId = null)
        {
            try
            {
                return await _ptoService.HasPtoDateConflictAsync(userId, dateFrom, dateTo, excludeRequestId);
            }
            catch (Exception e)
            {
                throw new Exception("Error while checking PTO date conflict.", e);
            }
        }

        #endregion PTO

        #region Report
        /// <summary>
        /// Returns the service's list for the given moment; checkDateTime is forwarded unchanged.
        /// </summary>
        [HttpPost]
        [Access(PeerPerm.CHECK_IN, RoleAccessType.Visible)]
        [AiExposed]
        public async Task<List<UsersNotCheckedInReportLetter>> GetUsersNotCheckedIn(DateTimeOffset checkDateTime)
        {
            return await _checkInService.GetUsersNotCheckedIn(checkDateTime);
        }
        #endregion Report
    }
}
