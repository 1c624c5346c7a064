using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // CheckInSecurity.MakeSureCheckOutCorrect: every Check Out must close an open Check In of its time entry.
    public class CheckInCheckOutRuleTests
    {
        private static readonly DateTimeOffset Morning = new DateTimeOffset(2026, 12, 7, 8, 0, 0, TimeSpan.Zero);

        private static TimeEntryPointsEntity Point(int id, TimeEntryPointType type, int hours, string approval = null) => new TimeEntryPointsEntity
        {
            Id = id,
            Type = (int)type,
            Date = Morning.AddHours(hours),
            CheckInApprovalRequests = approval == null ? null : new CheckInApprovalRequestsEntity { Status = approval }
        };

        private static TimeEntriesEntity Entry(params TimeEntryPointsEntity[] points) => new TimeEntriesEntity { Id = 5, TimeEntryPoints = new List<TimeEntryPointsEntity>(points) };

        private static TimeEntryPoint CheckOut(int id, int hours) => new TimeEntryPoint { Id = id, Type = TimeEntryPointType.CheckOut, Date = Morning.AddHours(hours) };

        [Fact]
        public void ACheckOutNeedsAnOpenCheckInBeforeItAndDeclinedPointsDoNotCount()
        {
            var security = new CheckInSecurity(null, null, null, null, null, null, null);

            // 08:00 in, check out at 12:00: fine; the stored copy of the point being edited is not its own neighbour.
            security.MakeSureCheckOutCorrect(Entry(Point(1, TimeEntryPointType.CheckIn, 0), Point(2, TimeEntryPointType.CheckOut, 4)), CheckOut(2, 4));

            // No Check In before it.
            Assert.Throws<InvalidOperationException>(() => security.MakeSureCheckOutCorrect(Entry(Point(1, TimeEntryPointType.CheckIn, 5)), CheckOut(9, 4)));
            // The only Check In was declined.
            Assert.Throws<InvalidOperationException>(() => security.MakeSureCheckOutCorrect(Entry(Point(1, TimeEntryPointType.CheckIn, 0, "Declined")), CheckOut(9, 4)));
            // 08:00 in, 10:00 out: a second Check Out at 12:00 has nothing to close.
            Assert.Throws<InvalidOperationException>(() => security.MakeSureCheckOutCorrect(Entry(Point(1, TimeEntryPointType.CheckIn, 0), Point(2, TimeEntryPointType.CheckOut, 2)), CheckOut(9, 4)));
            // 08:00 in, 14:00 out: a Check Out at 12:00 would leave the later one without its Check In.
            Assert.Throws<InvalidOperationException>(() => security.MakeSureCheckOutCorrect(Entry(Point(1, TimeEntryPointType.CheckIn, 0), Point(2, TimeEntryPointType.CheckOut, 6)), CheckOut(9, 4)));
            // ... unless a Check In follows at 13:00.
            security.MakeSureCheckOutCorrect(Entry(Point(1, TimeEntryPointType.CheckIn, 0), Point(3, TimeEntryPointType.CheckIn, 5), Point(2, TimeEntryPointType.CheckOut, 6)), CheckOut(9, 4));
        }
    }
}
