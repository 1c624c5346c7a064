using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.Core
{
    /// <summary>
    /// Work that runs later, on the thread pool, while the caller goes on.
    /// </summary>
    public static class Do
    {
        public static Task Later(Action action)
        {
            return Task.Run(action);
        }

        public static Task<T> Later<T>(Func<T> function, CancellationToken cancel)
        {
            return Task.Run(function, cancel);
        }
    }
}
