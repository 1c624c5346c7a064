using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using Xunit;

namespace TalleRex.Base.Tests
{
    public class DeferTests
    {
        private class Counter
        {
            public static int Created;
            public Counter() { Created++; }
        }

        private class NeedsCounter
        {
            public NeedsCounter(Defer<Counter> counter) { Counter = counter; }
            public Defer<Counter> Counter { get; }
        }

        [Fact]
        public void DeferResolvesTheServiceOnFirstUseOnly()
        {
            var services = new ServiceCollection();
            services.AddDeferResolution();
            services.AddTransient<Counter>();
            services.AddTransient<NeedsCounter>();
            using var provider = services.BuildServiceProvider();

            Counter.Created = 0;
            var consumer = provider.GetRequiredService<NeedsCounter>();
            Assert.Equal(0, Counter.Created);

            var first = consumer.Counter.Value;
            Assert.Same(first, consumer.Counter.Value);
            Assert.Equal(1, Counter.Created);
        }
    }
}
