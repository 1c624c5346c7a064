/*
 * Computes the rounded hours of approved overtime for one weekly overtime approval group, where
 * the head request carries the week range and each child request points at a single time-entry
 * point. CalculateApprovedOvertimeHours first finds the account and the group's child requests. It
 * then loads that account's time entries for the week and picks one of two rules depending on
 * whether any child is still Pending. Both rules reduce to a set of point ids, which
 * CalculateHoursFromSpecificPoints turns into worked time entry by entry.
 * GetLastCheckInCheckOutIntervalPointIds groups one entry's points into check-in/check-out
 * intervals and returns the interval that holds a given point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInApprovalService : ICheckInApprovalService
    {

        /// <summary>
        /// Calcula las horas aprobadas para una semana basándose en los rangos aprobados
        /// </summary>
        private static double CalculateApprovedOvertimeHours(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest)
        {
            // Anything other than an overtime head, or a head missing either week bound, yields 0,
            // because both bounds are needed to build the date window below.
            if (headRequest.RequestType != (int)ApprovalRequestType.OvertimeApproval || 
                !headRequest.WeekRangeStart.HasValue || !headRequest.WeekRangeEnd.HasValue)
                return 0;

            // The head's own AccountId wins; otherwise the account is read through the first child
            // that is linked to a point, via that point's time entry.
            int? accountId = headRequest.AccountId ?? db.CheckInApprovalRequests
                .Include(x => x.TimeEntryPoint).ThenInclude(x => x.TimeEntry)
                .FirstOrDefault(x => x.WeeklyGroupId == headRequest.Id && x.TimeEntryPointId != null)
                ?.TimeEntryPoint?.TimeEntry?.AccountId;

            // Without an account there is nothing to query, so the result is 0.
            if (!accountId.HasValue) return 0;

            // Children are requests whose WeeklyGroupId equals the head's Id; only those tied to a
            // point take part.
            var allIndividualRequests = db.CheckInApprovalRequests
                .Include(x => x.TimeEntryPoint)
                .Where(x => x.WeeklyGroupId == headRequest.Id && x.TimeEntryPointId != null)
                .ToList();

            if (!allIndividualRequests.Any())
                return 0;

            // A single child with Status "Pending" is enough to switch to the pending rule below.
            bool hasPendingRequests = allIndividualRequests.Any(x => x.Status == "Pending");

            // Both bounds keep only their date and take the server's current local offset. The end
            // adds one day so the window is half-open: a Monday–Sunday range covers Monday 00:00
            // up to, but not including, the next Monday 00:00.
            var localOffset = DateTimeOffset.Now.Offset;
            var weekStartOffset = new DateTimeOffset(headRequest.WeekRangeStart.Value.Date, localOffset);
            
            var weekEndOffset = new DateTimeOffset(headRequest.WeekRangeEnd.Value.Date.AddDays(1), localOffset); // Exclusive end

            // Loads entries of the account that start inside the window, together with their
            // points and each point's requests, and applies FilterDeclinedTimeEntryPointsQuery
            // before materialising.
            var portalEntries = db.TimeEntries
                .Include(x => x.TimeEntryPoints)
                .ThenInclude(x => x.CheckInApprovalRequests)
                .Where(t => t.AccountId == accountId.Value && 
                           t.StartDate >= weekStartOffset && 
                           t.StartDate < weekEndOffset)
                .FilterDeclinedTimeEntryPointsQuery()
                .ToList();

            // Si hay pendientes, SOLO contar los puntos aprobados de solicitudes del mismo periodo
            if (hasPendingRequests)
            {
                // Collects approved overtime point requests for the same account from any group,
                // then keeps, in memory, only those whose head has exactly the same start and end
                // as this head. Each candidate triggers one extra lookup of its head.
                var processedRequests = db.CheckInApprovalRequests
                    .Include(x => x.TimeEntryPoint).ThenInclude(x => x.TimeEntry)
                    .Where(x => x.TimeEntryPointId != null && 
                               x.RequestType == (int)ApprovalRequestType.OvertimeApproval && 
                               x.Status == "Approved" &&
                               x.WeeklyGroupId != null &&
                               x.TimeEntryPoint.TimeEntry.AccountId == accountId.Value)
                    .ToList()
                    .Where(x => 
                    {
                        // x.WeeklyGroupId == the TOTAL request ID.
                        var totalRequest = db.CheckInApprovalRequests.FirstOrDefault(h => h.Id == x.WeeklyGroupId);
                        // Check if this total request matches our headRequest's period exactly (same start/end)
                        return totalRequest != null && 
                               totalRequest.WeekRangeStart == headRequest.WeekRangeStart && 
                               totalRequest.WeekRangeEnd == headRequest.WeekRangeEnd;
                    })
                    .ToList();

                // If no approved point from a same-period group exists, the result is 0.
                if (!processedRequests.Any())
                    return 0;

                var processedPointIds = processedRequests
                    .Select(x => x.TimeEntryPointId.Value)
                    .ToHashSet();

                // Only points that also appear in portalEntries count, so approved points outside
                // the week window add nothing.
                TimeSpan processedInterval = CalculateHoursFromSpecificPoints(portalEntries, processedPointIds);
                return Math.Round(processedInterval.TotalHours, 2);
            }
            {
                // === LÓGICA ORIGINAL: Todas las aprobaciones están resueltas ===
                // Filtrar solo los puntos que fueron aprobados (no los que no fueron aprobados)
                var allApprovedPointIds = allIndividualRequests
                    .Where(x => x.Status == "Approved" && x.TimeEntryPointId.HasValue)
                    .Select(x => x.TimeEntryPointId.Value)
                    .ToHashSet();

                // If none of the group's children is approved, the result is 0.
                if (allApprovedPointIds.Count == 0)
                    return 0;

                // Obtener todos los puntos aprobados ordenados por fecha
                var approvedPoints = portalEntries
                    .SelectMany(e => e.TimeEntryPoints)
                    .Where(p => allApprovedPointIds.Contains(p.Id))
                    .OrderBy(p => p.Date)
                    .ToList();

                // Fewer than two approved points cannot form a check-in/check-out pair.
                if (approvedPoints.Count < 2)
                    return 0;

                // === LÓGICA SIMPLE: Solo verificar que el último CheckOut tenga un CheckIn aprobado ===
                var lastCheckOut = approvedPoints.LastOrDefault(p => p.Type == 1); // 1 = CheckOut
                
                // Type 1 is treated as check-out and type 0 as check-in; with no approved
                // check-out the result is 0.
                if (lastCheckOut == null)
                    return 0;

                // This is the latest approved check-in before that check-out. Because
                // approvedPoints spans all entries, it may come from a different entry than the
                // check-out.
                var immediatePreviousCheckIn = approvedPoints
                    .Where(p => p.Type == 0 && p.Date < lastCheckOut.Date) // 0 = CheckIn
                    .OrderByDescending(p => p.Date)
                    .FirstOrDefault();
                
                if (immediatePreviousCheckIn == null)
                    return 0;

                // Example: approved points In 08:00, Out 12:00, In 13:00, Out 17:00 in one entry.
                // The 13:00/17:00 pair is removed, leaving 08:00–12:00, which gives 4.0 hours.
                var result = new HashSet<int> { immediatePreviousCheckIn.Id, lastCheckOut.Id };

                // Quitar la última pareja CheckIn-CheckOut aprobada del total.
                var includedPointIds = allApprovedPointIds.Except(result).ToHashSet();

                // If only the removed pair was approved, nothing remains and the result is 0.
                if (!includedPointIds.Any())
                    return 0;

                TimeSpan totalOvertimeApproved = CalculateHoursFromSpecificPoints(portalEntries, includedPointIds);
                return Math.Round(totalOvertimeApproved.TotalHours, 2);
            }
        }
        
        /// <summary>
        /// Calcula las horas trabajadas sumando solo los puntos específicos aprobados
        /// </summary>
        private static TimeSpan CalculateHoursFromSpecificPoints(
            List<Data.Entity.Entities.TimeEntriesEntity> portalEntries,
            HashSet<int> pointIdsToInclude)
        {
            // Points are paired only within their own entry, so a check-in in one entry never
            // closes against a check-out in another.
            TimeSpan totalWorked = TimeSpan.Zero;

            foreach (var entry in portalEntries)
            {
                var orderedPoints = entry.TimeEntryPoints
                    .Where(p => pointIdsToInclude.Contains(p.Id))
                    .OrderBy(p => p.Date)
                    .ToList();

                // An entry with fewer than two selected points contributes nothing.
                if (orderedPoints.Count >= 2)
                {
                    DateTimeOffset? checkInTime = null;

                    foreach (var point in orderedPoints)
                    {
                        // A check-in while another is still open adds the time since the earlier
                        // one and reopens from here. For example, In 08:00, In 09:00, Out 12:00
                        // gives 1h + 3h = 4h.
                        if (point.Type == 0) // CheckIn
                        {
                            if (checkInTime.HasValue)
                                totalWorked += point.Date - checkInTime.Value;

                            checkInTime = point.Date;
                        }
                        else if (point.Type == 1) // CheckOut
                        {
                            // A check-out with no open check-in is ignored. A trailing open
                            // check-in and points of any other type add nothing.
                            if (checkInTime.HasValue)
                            {
                                totalWorked += point.Date - checkInTime.Value;
                                checkInTime = null;
                            }
                        }
                    }
                }
            }

            return totalWorked;
        }

        /// <summary>
        /// Considers every point of the entry holding referencePoint, whether approved or not. It
        /// returns the ids of the interval containing that point, or an empty set if the entry or
        /// the interval is not found.
        /// </summary>
        private static HashSet<int> GetLastCheckInCheckOutIntervalPointIds(
            List<Data.Entity.Entities.TimeEntriesEntity> portalEntries,
            Data.Entity.Entities.TimeEntryPointsEntity referencePoint)
        {
            var intervalPointIds = new HashSet<int>();

            // Encontrar el TimeEntry que contiene este punto
            var timeEntry = portalEntries.FirstOrDefault(e => 
                e.TimeEntryPoints.Any(p => p.Id == referencePoint.Id));
            
            if (timeEntry == null)
            {
                return intervalPointIds;
            }

            // Ordenar todos los puntos del entry por fecha
            var allPoints = timeEntry.TimeEntryPoints
                .OrderBy(p => p.Date)
                .ToList();

            // Encontrar intervalos CheckIn-CheckOut
            var intervals = new List<List<Data.Entity.Entities.TimeEntryPointsEntity>>();
            
            // Holds the interval currently open; null means the next check-in starts a new one.
            List<Data.Entity.Entities.TimeEntryPointsEntity>? currentInterval = null;
            foreach (var point in allPoints)
            {
                if (point.Type == 0) // CheckIn
                {
                    // Consecutive check-ins join the same open interval instead of starting a new
                    // one.
                    if (currentInterval == null)
                    {
                        currentInterval = new List<Data.Entity.Entities.TimeEntryPointsEntity> { point };
                    }
                    else
                    {
                        // Múltiples CheckIns consecutivos, agregar al intervalo actual
                        // Esto maneja casos donde hay varios CheckIns antes de un CheckOut
                        currentInterval.Add(point);
                    }
                }
                else if (point.Type == 1) // CheckOut
                {
                    // A check-out that arrives with no open interval is dropped and belongs to no
                    // interval.
                    if (currentInterval != null)
                    {
                        // Completar el intervalo CheckIn-CheckOut
                        currentInterval.Add(point);
                        intervals.Add(currentInterval);
                        currentInterval = null;
                    }
                }
                else if (point.Type == 2) // DailyCheckOut (1 checkin y 1 checkout)
                {
                    // Si hay un intervalo abierto, cerrarlo con el CheckOut
                    if (currentInterval != null)
                    {
                        // Type 2 closes the open interval in the same way as a type 1 check-out.
                        currentInterval.Add(point);
                        intervals.Add(currentInterval);
                        currentInterval = null;
                    }
                }
            }
            
            // Si queda un intervalo abierto (sin CheckOut), agregarlo
            if (currentInterval != null && currentInterval.Any())
            {
                // A trailing interval with no check-out is still kept, so a final open check-in
                // can be matched as a reference.
                intervals.Add(currentInterval);
            }

            // Encontrar el intervalo que contiene el punto de referencia
            var intervalContainingReference = intervals.FirstOrDefault(interval => 
                interval.Any(p => p.Id == referencePoint.Id));

            // Each point is appended to at most one interval, so the first match is the only one.
            // For example, with In 08:00, In 09:00, Out 12:00 and reference 09:00, all three ids
            // are returned.
            if (intervalContainingReference != null)
            {
                // Agregar TODOS los puntos del intervalo (puede incluir múltiples CheckIns o CheckOuts)
                foreach (var point in intervalContainingReference)
                {
                    intervalPointIds.Add(point.Id);
                }
            }

            // Empty when the reference sits outside every interval, such as a stray check-out.
            return intervalPointIds;
        }
    }
}
