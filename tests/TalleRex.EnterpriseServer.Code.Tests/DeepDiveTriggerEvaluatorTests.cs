using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class DeepDiveTriggerEvaluatorTests
    {
        private static readonly DateTime Now = new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc);

        private static DeepDiveTriggerInput OptedInDevice()
        {
            var policy = DeviceAutoDeepDivePolicy.Default();
            policy.Enabled = true;
            policy.CoveredServiceLevelIds = new List<int> { 3 };
            return new DeepDiveTriggerInput
            {
                NowUtc = Now,
                EnabledForDevice = true,
                OrganizationServiceLevelId = 3,
                PreviousBand = DexBand.Healthy,
                NewBand = DexBand.Degraded,
                Score = 41,
                Policy = policy
            };
        }

        [Fact]
        public void ADropIsHeldUntilItHasLastedTheHysteresisThenCollected()
        {
            var first = DeepDiveTriggerEvaluator.Evaluate(OptedInDevice());

            Assert.Equal(DeepDiveTriggerDecision.HoldForHysteresis, first.Decision);
            Assert.False(first.ShouldCollect);
            Assert.Equal(DexBand.Degraded, first.PendingBand);
            Assert.Equal(DexBand.Healthy, first.PendingFromBand);

            var later = OptedInDevice();
            later.PreviousBand = DexBand.Degraded;
            later.PendingBand = first.PendingBand;
            later.PendingFromBand = first.PendingFromBand;
            later.PendingSinceUtc = first.PendingSinceUtc;
            later.NowUtc = Now.AddMinutes(DeviceAutoDeepDivePolicy.DefaultHysteresisMinutes);

            var second = DeepDiveTriggerEvaluator.Evaluate(later);

            Assert.True(second.ShouldCollect);
            Assert.StartsWith("Health band Healthy to Degraded, score 41", second.Reason);
        }

        [Fact]
        public void AnExcludedDeviceIsRefusedBeforeAnyOtherCheck()
        {
            var input = OptedInDevice();
            input.Excluded = true;
            input.EnabledForDevice = false;
            input.OrganizationServiceLevelId = null;

            var result = DeepDiveTriggerEvaluator.Evaluate(input);

            Assert.Equal(DeepDiveTriggerDecision.Excluded, result.Decision);
            Assert.Equal("Accepted problem - excluded from automatic diagnosis.", result.Reason);
        }

        [Fact]
        public void AnOrganizationAtItsHourlyCapIsRefusedAsTheCapDecisionThatTheCapReportCounts()
        {
            var input = OptedInDevice();
            input.PendingBand = DexBand.Degraded;
            input.PendingFromBand = DexBand.Healthy;
            input.PendingSinceUtc = Now.AddHours(-1);
            input.AutomaticInLastHourForOrganization = DeviceAutoDeepDivePolicy.DefaultMaxPerHourPerOrganization;

            var result = DeepDiveTriggerEvaluator.Evaluate(input);

            Assert.False(result.ShouldCollect);
            Assert.Equal((byte)DeepDiveTriggerDecision.HoldForLimit, (byte)result.Decision);
        }
    }
}
