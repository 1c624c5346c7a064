using TalleRex.Desktop.Agent.Common.Interfaces;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Hands the user-session code the agent service, reached over its local WCF endpoint through
    /// the shared proxy (which reopens faulted channels and retries transient failures).
    /// </summary>
    public class ServiceManagerProvider : Singleton<ServiceManagerProvider>
    {
        private ServiceManagerProvider()
        {
        }

        public IServiceManager GetServiceManager()
        {
            return ServiceManagerProxy.Inst;
        }
    }
}
