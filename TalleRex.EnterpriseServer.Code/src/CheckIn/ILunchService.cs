/*
 * Declares lunch reservation reads, adds and deletes by account and day, plus lunch rule and
 * reserve checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.CheckIn;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ILunchService
    {
        Task<List<LunchReserve>> GetLunchReserves(int? accountId, DateTime day);
        Task<List<LunchReserve>> GetAvailableLunchReserves(int? accountId, DateTime day);
        Task<LunchReserve> AddLunchReserve(int? accountId, DateTimeOffset lunchStart);
        /// <summary>
        /// Overload with forceAdd; the two-argument AddLunchReserve takes no such flag.
        /// </summary>
        Task<LunchReserve> AddLunchReserve(int? accountId, DateTimeOffset lunchStart, bool forceAdd);
        Task DeleteLunchReserves(int? accountId, DateTime day);
        Task CheckLunchRules(TimeEntryPoint point, int accountId);
        /// <summary>
        /// excludePointId is nullable, so one point can be left out of the lookup.
        /// </summary>
        Task<TimeEntryPoint> GetLunch(int? accountId, DateTime day, int? excludePointId);
        Task MakeSureLunchReserveCorrect(int accountId, DateTimeOffset? startDate, DateTimeOffset? endDate);
    }
}
