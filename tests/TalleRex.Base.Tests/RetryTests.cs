using System;
using TalleRex.Base.Common;
using Xunit;

namespace TalleRex.Base.Tests
{
    public class RetryTests
    {
        [Fact]
        public void AFailureNamedForRetryIsRetriedUntilTheCallSucceeds()
        {
            var calls = 0;
            var result = Utils.RepeatingRunAttempts(5, 0, new[] { "try again" }, () =>
            {
                if (++calls < 3)
                    throw new InvalidOperationException("Server busy, please TRY AGAIN later");
                return calls;
            });

            Assert.Equal(3, result);
        }

        [Fact]
        public void AnyOtherFailureIsRethrownAtOnce()
        {
            var calls = 0;
            Assert.Throws<ArgumentException>(() => Utils.RepeatingRunAttempts(5, 0, "deadlock", () =>
            {
                calls++;
                throw new ArgumentException("bad name");
            }));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void TheLastFailureIsDroppedUnlessItIsRestored()
        {
            var calls = 0;
            Utils.RepeatingRunAttempts(3, 0, "not found", false, () => { calls++; throw new Exception("object not found"); });
            Assert.Equal(3, calls);

            Assert.Throws<Exception>(() => Utils.RepeatingRunAttempts(2, 0, "not found", true, () => throw new Exception("object not found")));
        }
    }
}
