using System;
using Microsoft.Extensions.DependencyInjection;

namespace TalleRex.Base.Defer
{
    /// <summary>
    /// A dependency resolved on first use of <see cref="Value"/>, so classes that need each other can
    /// take each other in their constructors. The container builds it through the
    /// <see cref="IServiceProvider"/> constructor; code builds it from a factory.
    /// </summary>
    public class Defer<T>
    {
        private readonly Lazy<T> value;

        public Defer(Func<T> factory)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));
            value = new Lazy<T>(factory);
        }

        [ActivatorUtilitiesConstructor]
        public Defer(IServiceProvider serviceProvider)
            : this(() => serviceProvider.GetRequiredService<T>())
        {
        }

        public T Value => value.Value;
    }

    public static class DeferServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the open generic <see cref="Defer{T}"/>, so any registered T can be taken as Defer&lt;T&gt;.
        /// </summary>
        public static IServiceCollection AddDeferResolution(this IServiceCollection services)
        {
            services.AddTransient(typeof(Defer<>));
            return services;
        }
    }
}
