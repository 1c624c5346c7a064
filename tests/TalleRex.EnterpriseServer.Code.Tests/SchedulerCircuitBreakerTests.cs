using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Code.Scheduling;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class SchedulerCircuitBreakerTests
    {
        private static SchedulerCircuitBreaker Breaker(int threshold, int recoverySeconds)
        {
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["Scheduler:CircuitBreaker:FailureThreshold"] = threshold.ToString(),
                    ["Scheduler:CircuitBreaker:RecoveryTimeoutSeconds"] = recoverySeconds.ToString()
                })
                .Build();
            return new SchedulerCircuitBreaker(configuration);
        }

        [Fact]
        public void OpensOnlyAfterConsecutiveFailuresAndBlocksDuringCooldown()
        {
            var breaker = Breaker(3, 3600);

            breaker.RecordFailure();
            breaker.RecordFailure();
            breaker.RecordSuccess();
            breaker.RecordFailure();
            breaker.RecordFailure();
            Assert.Equal(CircuitBreakerState.Closed, breaker.State);
            Assert.True(breaker.AllowRequest());

            breaker.RecordFailure();
            Assert.True(breaker.IsOpen);
            Assert.False(breaker.AllowRequest());
        }

        [Fact]
        public void AfterCooldownOneProbeDecidesBetweenClosingAndReopening()
        {
            var breaker = Breaker(1, 0);

            breaker.RecordFailure();
            Assert.True(breaker.IsOpen);

            Assert.True(breaker.AllowRequest());
            Assert.Equal(CircuitBreakerState.HalfOpen, breaker.State);
            breaker.RecordFailure();
            Assert.Equal(CircuitBreakerState.Open, breaker.State);

            Assert.True(breaker.AllowRequest());
            breaker.RecordSuccess();
            Assert.Equal(CircuitBreakerState.Closed, breaker.State);
        }
    }
}
