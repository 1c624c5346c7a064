using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer;

namespace TalleRex.CoreEnterpriseServer.Code.Background
{
    /// <summary>
    /// Runs work on the thread pool under the identity of the user who started it.
    /// </summary>
    public class BackgroundController : IBackgroundController
    {
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly IServiceScopeFactory _scopeFactory;

        public BackgroundController(Lazy<SecurityContext> securityContext, IServiceScopeFactory scopeFactory)
        {
            _securityContext = securityContext;
            _scopeFactory = scopeFactory;
        }

        public void Start<T>(Action<T> action)
        {
            // take working context
            var user = _securityContext.Value.User;

            // start process
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // Each job gets its own DI scope, so scoped services are not shared with the
                    // finished request.
                    using (var scope = _scopeFactory.CreateScope())
                    {
                        // get handler instance in another instance of container
                        var handler = scope.ServiceProvider.GetService<T>();

                        // propagate security context to another thread
                        scope.ServiceProvider.GetService<SecurityContext>().SetThreadPrincipal(user, true);

                        // Exceptions thrown here are caught on the pool thread and are not returned
                        // to the caller.
                        action(handler);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Background job failed: {0}", ex);
                }
            });
        }
    }
}
