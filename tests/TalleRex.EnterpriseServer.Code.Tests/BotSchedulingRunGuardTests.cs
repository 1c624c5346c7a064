using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.SchedulingInvitations;
using TalleRex.EnterpriseServer.Code.Bot;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class BotSchedulingRunGuardTests
    {
        [Fact]
        public void FindBlockingInvitation_TakesTheNewestLiveInvitationOfTheTicketWhoseTimeHasNotPassed()
        {
            var now = new DateTime(2026, 12, 13, 12, 0, 0, DateTimeKind.Utc);
            var newestLive = new SchedulingInvitation { TicketId = 7, Status = SchedulingInvitationStatus.Confirmed, ScheduledTime = now.AddHours(2), CreatedDate = now.AddDays(-1) };
            var invitations = new List<SchedulingInvitation>
            {
                new SchedulingInvitation { TicketId = 7, Status = SchedulingInvitationStatus.Pending, CreatedDate = now.AddDays(-3) },
                newestLive,
                // passed, cancelled, or another ticket: none of these blocks a new run
                new SchedulingInvitation { TicketId = 7, Status = SchedulingInvitationStatus.Confirmed, ScheduledTime = now.AddHours(-1), CreatedDate = now },
                new SchedulingInvitation { TicketId = 7, Status = SchedulingInvitationStatus.Cancelled, CreatedDate = now },
                new SchedulingInvitation { TicketId = 8, Status = SchedulingInvitationStatus.Pending, CreatedDate = now },
            };

            Assert.Same(newestLive, SchedulingRunGuard.FindBlockingInvitation(invitations, 7, now));
            Assert.Null(SchedulingRunGuard.FindBlockingInvitation(null, 7, now));
        }

        [Theory]
        [InlineData("Call back later", "Busy", "Call back later (Busy)")]
        [InlineData("Telrivan did not find a time slot: No suitable time slot found.", "No suitable time slot found", "Telrivan did not find a time slot: No suitable time slot found.")]
        [InlineData(null, "Busy", "Busy")]
        [InlineData(" ", null, "Telrivan gave no reason.")]
        public void FailureReason_AppendsTheReasonCodeOnlyWhenTheMessageDoesNotQuoteIt(string message, string code, string expected)
        {
            var result = new SchedulingResultModel { Message = message, SchedulingInfo = new SchedulingResultInfo { Result = code } };

            Assert.Equal(expected, SchedulingRunGuard.FailureReason(result));
        }
    }
}
