/*
 * Creates one routing agent per call and reloads the shared settings on a timer. When the stored
 * refresh time has passed, a lock and a second check let only one caller rebuild the config, the
 * accepted domain list from the server and the sbr address list from the web service, then set the
 * next refresh time. Every agent receives references to the arrays current at its creation.
 */
using TalleRex.SbrAgent.Config;
using System;
using System.Linq;
using Microsoft.Exchange.Data.Transport;
using Microsoft.Exchange.Data.Transport.Routing;

namespace TalleRex.SbrAgent
{
    public sealed class SbrRoutingAgentFactory : RoutingAgentFactory
    {
        /// <summary>
        /// DateTime ticks (100-nanosecond intervals that have elapsed since 1/1/0001)
        /// </summary>
        private long _refreshTick;
        private readonly object _lockObj = new object();
        private AgentConfig _config;

        /// <summary>
        /// Start empty so that if the first load fails, agents find no sbr domain and reroute
        /// nothing.
        /// </summary>
        private string[] _acceptedDomains = new string[] { };
        private string[] _sendConnectorDomains = new string[] { };


        public override RoutingAgent CreateAgent(SmtpServer server)
        {
            var now = DateTime.Now;
            // _refreshTick starts at 0, so the first call always loads. With RefreshInterval 5,
            // the next reload waits for the first call five or more minutes later.
            if (now.Ticks >= _refreshTick)
            {
                lock (_lockObj)
                {
                    now = DateTime.Now;
                    // Check again
                    if (now.Ticks >= _refreshTick)
                    {
                        _config = new AgentConfig();
                        LoadAcceptedDomains(server);
                        LoadSendConnectorDomains();
                        _refreshTick = DateTime.Now.AddMinutes(_config.RefreshInterval).Ticks;
                        LogHelper.Info(_config, "SBR settings is refreshed from app.config, sendconnectors is loaded.");
                    }
                }
            }

            return new SbrRoutingAgent(_config, _sendConnectorDomains, _acceptedDomains);
        }

        /// <summary>
        /// On failure the previous list is kept, since it is replaced only after the call returns.
        /// </summary>
        private void LoadSendConnectorDomains()
        {
            try
            {
                var managerExchange = new WebServiceManager(_config);
            
                _sendConnectorDomains = managerExchange.GetSendConnectorsAddresses();

                LogHelper.InfoDetail(_config, $"SendConnectorDomains: {string.Join(", ", _sendConnectorDomains)}.");
            }
            catch (Exception ex)
            {
                LogHelper.InfoError(_config, "Error LoadSendConnectors.", ex);
            }
        }

        private void LoadAcceptedDomains(SmtpServer server)
        {
            try
            {
                _acceptedDomains = server.AcceptedDomains.Select(d => d.ToString().ToLower()).ToArray();
                LogHelper.Info(_config, $"Accepted domains: {string.Join(", ", _acceptedDomains)}.");
            }
            catch (Exception ex)
            {
                LogHelper.InfoError(_config, "Error LoadAcceptedDomains.", ex);
            }
        }
    }
}
