using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.Bot;
using TalleRex.EnterpriseServer.Code.SchedulingInvitations;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class S15Misc2Tests
    {
        [Fact]
        public void McpIndicatorOnlyActions_AreStoredTrimmedWithoutBlanksOrDuplicates_AndReadBackAsDefaultsWhenUnreadable()
        {
            var json = McpServersController.SerializeIndicatorOnlyActions(new List<string> { " send ", "", "Send", "post" });
            Assert.Equal(new List<string> { "send", "post" }, McpServersController.ParseIndicatorOnlyActions(json));
            Assert.Throws<ArgumentException>(() => McpServersController.SerializeIndicatorOnlyActions(new List<string> { "send mail" }));
            Assert.Equal(McpIndicatorOnlyActions.Defaults(), McpServersController.ParseIndicatorOnlyActions("{not json"));
        }

        [Fact]
        public void MergedAvailability_OffersASharedSlotToTheBestScoredQualifiedCandidate()
        {
            var candidates = MergedAvailability.ParseCandidates(
                "[{\"userIdentifier\":\"amy\",\"score\":0.4},{\"UserIdentifier\":\"bob\",\"Score\":0.9},{\"UserIdentifier\":\"cal\",\"Qualified\":false}]");
            Assert.Equal(new[] { "bob", "amy" }, new[] { candidates[0].MemberId, candidates[1].MemberId });
            Assert.Equal(2, candidates.Count);

            var t = new DateTimeOffset(2026, 12, 14, 9, 0, 0, TimeSpan.Zero);
            CwScheduleEntry Slot(int h) => new CwScheduleEntry { DateStart = t.AddHours(h), DateEnd = t.AddHours(h + 1) };
            var merged = MergedAvailability.Merge(candidates, new Dictionary<string, IEnumerable<CwScheduleEntry>>
            {
                ["amy"] = new[] { Slot(0), Slot(2) },
                ["bob"] = new[] { Slot(2) },
            });
            Assert.Equal(2, merged.Count);
            Assert.Equal("bob", MergedAvailability.ResolveTechnician(merged, t.AddHours(2).DateTime));
            Assert.Equal("amy", MergedAvailability.ResolveTechnician(merged, t.DateTime));
            Assert.Null(MergedAvailability.ResolveTechnician(merged, t.AddHours(5).DateTime));
        }
    }
}
