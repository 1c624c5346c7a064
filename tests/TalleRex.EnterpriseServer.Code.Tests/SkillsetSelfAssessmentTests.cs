using System;
using TalleRex.EnterpriseServer.Code.SkillsetDefinitions;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // When a tracked peer's skillset self-assessment is overdue (the overdue report and the peers' status list).
    public class SkillsetSelfAssessmentTests
    {
        private static readonly DateTime Now = new DateTime(2026, 12, 7, 12, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void APeerIsOverdueByWholeDaysPastTheWindowAndNeverWhenUntrackedOrWithoutAWindow()
        {
            int? window = SkillsetDefinitionsController.ParseReassessmentWindowDays("90");

            Assert.Equal((true, 3), SkillsetDefinitionsController.EvaluateOverdue(true, Now.AddDays(-92.5), window, Now));
            Assert.Equal((false, null), SkillsetDefinitionsController.EvaluateOverdue(true, Now.AddDays(-90), window, Now));
            // Never assessed: overdue, with no day count.
            Assert.Equal((true, null), SkillsetDefinitionsController.EvaluateOverdue(true, null, window, Now));
            Assert.Equal((false, null), SkillsetDefinitionsController.EvaluateOverdue(false, Now.AddDays(-400), window, Now));
            // A zero or unreadable window setting turns tracking off.
            Assert.Equal((false, null), SkillsetDefinitionsController.EvaluateOverdue(true, null, SkillsetDefinitionsController.ParseReassessmentWindowDays("0"), Now));
            Assert.Equal((false, null), SkillsetDefinitionsController.EvaluateOverdue(true, null, SkillsetDefinitionsController.ParseReassessmentWindowDays("soon"), Now));
        }
    }
}
