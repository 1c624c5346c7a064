using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.CheckIn;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The scheduling group's cap of lunches at one time (LunchService checks it before a lunch is reserved).
    public class CheckInLunchCapTests
    {
        private static readonly DateTimeOffset Noon = new DateTimeOffset(2026, 12, 7, 12, 0, 0, TimeSpan.Zero);

        [Fact]
        public void ALunchIsRefusedWhenOverlappingLunchesReachTheGroupCapAndAZeroCapNeverBlocks()
        {
            var taken = new List<LunchReserve>
            {
                new LunchReserve { StartDate = Noon, EndDate = Noon.AddHours(1) },
                new LunchReserve { StartDate = Noon.AddMinutes(15), EndDate = Noon.AddMinutes(75) }
            };
            var capped = new Dictionary<SchedulingGroupExt, List<LunchReserve>> { [new SchedulingGroupExt { MaxNumberOfLunchesAtOneTime = 2 }] = taken };

            Assert.False(capped.LunchCanBeReserved(Noon.AddMinutes(30), Noon.AddMinutes(90)));
            // Touching the end of the later lunch is no overlap.
            Assert.True(capped.LunchCanBeReserved(Noon.AddMinutes(75), Noon.AddMinutes(135)));

            var uncapped = new Dictionary<SchedulingGroupExt, List<LunchReserve>> { [new SchedulingGroupExt { MaxNumberOfLunchesAtOneTime = 0 }] = taken };
            Assert.True(uncapped.LunchCanBeReserved(Noon.AddMinutes(30), Noon.AddMinutes(90)));
        }
    }
}
