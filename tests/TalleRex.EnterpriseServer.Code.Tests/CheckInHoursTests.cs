using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Check-in hour arithmetic; no database runs here (the query is only translated).
    public class CheckInHoursTests
    {
        private static readonly DateTimeOffset Day = new DateTimeOffset(2026, 12, 7, 0, 0, 0, TimeSpan.Zero);

        private static TimeEntryPointsEntity Point(int id, int type, double hour) =>
            new TimeEntryPointsEntity { Id = id, Type = type, Date = Day.AddHours(hour) };

        [Fact]
        public void DurationCountsClosedPairsOnlyAndAMealBreakEndsAPeriod()
        {
            var service = new CheckInHoursCalculationService();
            // 8:00 in, 12:00 meal break, 12:30 in, 17:00 out, 18:00 in (still open); given out of order.
            var points = new List<TimeEntryPointsEntity>
            {
                Point(4, 1, 17), Point(1, 0, 8), Point(5, 0, 18), Point(3, 0, 12.5), Point(2, 2, 12)
            };

            Assert.Equal(TimeSpan.FromHours(8.5), service.CalculateDuration(points));
            Assert.True(service.HasOpenCheckIn(points));
            Assert.False(service.HasOpenCheckIn(points.Where(p => p.Id != 5).ToList()));
        }

        [Fact]
        public void WeeklyEntriesQueryDropsDeclinedPointsAndReadsTheAccountFromUserId()
        {
            using var db = new EnterpriseServerContext(databaseServerFetcher: () => "Server=localhost;Database=EnterpriseServer;User ID=es;Password=es;TrustServerCertificate=true");

            string sql = db.TimeEntries.FilterDeclinedTimeEntryPointsQuery().Where(t => t.AccountId == 42).ToQueryString();

            Assert.Contains("[UserId]", sql);
            Assert.Contains("[CheckInApprovalRequests]", sql);
            Assert.Contains("N'Declined'", sql);
        }
    }
}
