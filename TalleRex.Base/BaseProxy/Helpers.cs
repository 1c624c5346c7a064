using System;
using System.Threading.Tasks;

namespace TalleRex.Base.BaseProxy.Helpers
{
    /// <summary>
    /// Runs asynchronous work to completion from synchronous code. The work starts on the thread
    /// pool, so a caller holding a single-threaded synchronization context does not deadlock;
    /// exceptions come out unwrapped.
    /// </summary>
    public static class AsyncHelpers
    {
        public static void RunSync(Func<Task> task)
        {
            Task.Run(task).GetAwaiter().GetResult();
        }

        public static T RunSync<T>(Func<Task<T>> task)
        {
            return Task.Run(task).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// The root address that a proxy's operation addresses are resolved against.
    /// </summary>
    public class ApiEnviromentHelper
    {
        public ApiEnviromentHelper()
            : this("http://localhost/")
        {
        }

        public ApiEnviromentHelper(string baseUrl)
        {
            BaseUri = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
        }

        public Uri BaseUri { get; }

        /// <summary>
        /// The address of an operation, e.g. "esUsers/GetUserById", below the root address (a path
        /// in the root address is kept).
        /// </summary>
        public Uri GetUri(string relativePath)
        {
            return new Uri(BaseUri, relativePath.TrimStart('/'));
        }
    }
}
