using System;
using System.ServiceModel;
using TalleRex.Desktop.Agent.Common.Configuration;
using TalleRex.Desktop.Agent.Common.Interfaces;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Opens WCF channels to the agent service's local endpoints (ProjectConfiguration): the named
    /// pipe on Windows, the local HTTP endpoint where named pipes are not available (Mono).
    /// </summary>
    public class AppService : Singleton<AppService>
    {
        private AppService()
        {
        }

        /// <summary>
        /// timeoutInMinutes bounds each call (send and receive) on the channel.
        /// </summary>
        public IServiceManager CreateServiceManager(int timeoutInMinutes)
        {
            var timeout = TimeSpan.FromMinutes(timeoutInMinutes);
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var pipe = new NetNamedPipeBinding
                {
                    MaxReceivedMessageSize = ProjectConfiguration.MaxMessageSize,
                    SendTimeout = timeout,
                    ReceiveTimeout = timeout
                };
                return new ChannelFactory<IServiceManager>(pipe, new EndpointAddress(ProjectConfiguration.ServiceHostPipeUrl)).CreateChannel();
            }

            var http = new BasicHttpBinding
            {
                MaxReceivedMessageSize = ProjectConfiguration.MaxMessageSize,
                SendTimeout = timeout,
                ReceiveTimeout = timeout
            };
            return new ChannelFactory<IServiceManager>(http, new EndpointAddress(ProjectConfiguration.ServiceHostUrl)).CreateChannel();
        }
    }
}
