/*
 * Declares hour and overtime calculations over time entry points. Most members take the caller's
 * EnterpriseServerContext together with an account and a week's bounds, so they read through the
 * context the caller holds. CalculateDuration and HasOpenCheckIn work instead on a list of points
 * already loaded.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ICheckInHoursCalculationService
    {
        (double? hoursFrom, double? hoursTo) CalculateHoursRange(
            EnterpriseServerContext db,
            CheckInApprovalRequestsEntity headRequest);

        /// <summary>
        /// Takes an in-memory list rather than a context, so the caller decides which points count.
        /// </summary>
        TimeSpan CalculateDuration(List<TimeEntryPointsEntity> points);

        (double overtimeHours, bool hasOpenCheckIn) CalculateOvertimeHours(
            EnterpriseServerContext db,
            int accountId,
            DateTime weekStart,
            DateTime weekEnd);

        /// <summary>
        /// Returns a plain double, unlike CalculateOvertimeHours, which also reports whether a
        /// check-in is still open.
        /// </summary>
        double CalculateApprovedOvertimeHours(
            EnterpriseServerContext db,
            int accountId,
            DateTime weekStart,
            DateTime weekEnd);

        bool HasOpenCheckIn(List<TimeEntryPointsEntity> points);
        
        double CalculateTotalWeeklyHours(
            EnterpriseServerContext db,
            int accountId,
            DateTime weekStart,
            DateTime weekEnd);
        
        Dictionary<DateTime, double> CalculateDailyHoursBreakdown(
            EnterpriseServerContext db,
            int accountId,
            DateTime weekStart,
            DateTime weekEnd);
    
        /// <summary>
        /// Brings the time entry's start, end and type back in line with the points it still has (CheckInApprovalService
        /// calls it after declined points are removed).
        /// </summary>
        global::System.Threading.Tasks.Task CalculateTimeEntryHoursAsync(EnterpriseServerContext db, int timeEntryId);
    }
}
