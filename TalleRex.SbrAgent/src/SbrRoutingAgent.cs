/*
 * Routing agent that, once a message's recipients are resolved, sends the external recipients of
 * senders with an sbr domain through that domain. The handler skips messages whose AuthAs header
 * is in the ignore list, looks up the sender's domain plus the sbr suffix in the send connector
 * list, and sets a routing override on each recipient outside the accepted domains. Both lists
 * come from the factory and are only read here. Every exception in the handler is logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Exchange.Data.Transport;
using Microsoft.Exchange.Data.Transport.Routing;
using TalleRex.SbrAgent.Config;

namespace TalleRex.SbrAgent
{
    public class SbrRoutingAgent : Microsoft.Exchange.Data.Transport.Routing.RoutingAgent
    {
        private readonly string[] _acceptedDomains;
        private readonly AgentConfig _config;
        private readonly string[] _sendConnectorDomains;

        /// <summary>
        /// The two arrays are kept by reference as the factory passed them, and the handler is
        /// attached here so the agent acts on resolved messages.
        /// </summary>
        public SbrRoutingAgent(AgentConfig config, string[] sendConnectorDomains, string[] acceptedDomains)
        {
            _config = config;
            _sendConnectorDomains = sendConnectorDomains;
            _acceptedDomains = acceptedDomains;
            LogHelper.InfoDetail(_config, $"Event logging set to level {_config.LogLevel}, RefreshInterval {_config.RefreshInterval}.");
            this.OnResolvedMessage += this.ownRoutingAgent_OnResolvedMessage;
        }

        /// <summary>
        /// Logs an object's public properties as Name:value pairs at Normal level, using the
        /// compile-time type T. A type implementing an interface whose name starts with ICollection
        /// is enumerated instead, and each element is logged by a recursive call that, through
        /// dynamic, binds T to the element's runtime type. Types with no public properties log
        /// nothing.
        /// </summary>
        public void WriteLine<T>(T obj)
        {
            var type = typeof(T);
            if (type.GetInterfaces().Any(o => o.Name.StartsWith("ICollection")))
            {

                dynamic e = type.GetMethod("GetEnumerator").Invoke(obj, null);
                while (e.MoveNext())
                {
                    WriteLine(e.Current);
                }
            }
            else if (type.GetProperties().Any())
            {
                var members = type.GetProperties();
                var sb = new StringBuilder();
                foreach (var member in members)
                {
                    sb.Append($"{member.Name}:{member.GetValue(obj)}; ");
                }
                sb.AppendLine();
                LogHelper.Info(_config, sb.ToString());
            }
        }

        private void ownRoutingAgent_OnResolvedMessage(
            ResolvedMessageEventSource source,
            QueuedMessageEventArgs e)
        {
            try
            {
                LogHelper.InfoDetail(_config, $"Entering OnResolved for message {e.MailItem}.");
                var senderEmail = e.MailItem.FromAddress.ToString().ToLower();
                var senderOnlyDomainPart = e.MailItem.FromAddress.DomainPart?.ToLower();
                var messageId = e.MailItem.Message.MessageId;
                var subject = e.MailItem.Message.Subject;
                // A missing header, part or message leaves header null, and a null value matches
                // no ignore entry, so the message is still processed.
                var header = e.MailItem.Message?.MimeDocument?.RootPart?.Headers?.FindFirst("X-MS-Exchange-Organization-AuthAs");
                WriteLine(e.MailItem);

                LogHelper.InfoDetail(_config,
                    $"Entering OnResolved for message {messageId} ('{subject}').\nSender email: {senderEmail}.");

                // Skip mail whose AuthAs header is in the ignore table
                if (AgentConfig.IGNORE_AUTHAS_HEADERS.Contains(header?.Value, StringComparer.OrdinalIgnoreCase))
                {
                    LogHelper.Info(_config,
                        $"Exiting OnResolved for message {messageId} ('{subject}'). \nX-MS-Exchange-Organization-AuthAs header '{header?.Value?.ToLower()} found in ignore table.\nSBR agent is not processing this mail.");
                    return;
                }

                var senderSbrDomain =
                    _sendConnectorDomains.FirstOrDefault(d => d == senderOnlyDomainPart + AgentConfig.DOMAIN_SUFFIX);
                if (senderSbrDomain == null)
                {
                    LogHelper.Info(_config,
                        $"Exiting OnResolved for message {messageId} ('{subject}'). \nSender email domain '{senderOnlyDomainPart}' not found in rerouting table.\nSBR agent is not processing this mail.");
                    return;
                }

                var totalRecipients = 0;
                LogHelper.Info(_config, $"Sender email domain {senderOnlyDomainPart} for message  {messageId} ('{subject}') has sbr send connector.");
                var routingDomain = new RoutingDomain(senderSbrDomain);
                // Only recipients whose domain is not in the accepted domain list are redirected;
                // internal recipients keep their normal routing. The comparison is exact, so
                // accepted domains must be lowercase, as the factory stores them.
                foreach (var r in e.MailItem.Recipients.Where(rec => !_acceptedDomains.Contains(rec.Address.DomainPart.ToLower())))
                {
                    LogHelper.Info(_config, $"Overriding recipient {r.Address} for message {messageId} ('{subject}').");
                    // Routing then selects the send connector whose address space matches the sbr
                    // domain, and UseOverrideDomain names the delivery queue after that domain
                    // too.
                    var routeOverride = new RoutingOverride(routingDomain, DeliveryQueueDomain.UseOverrideDomain);
                    source.SetRoutingOverride(r, routeOverride);

                    totalRecipients++;
                }

                LogHelper.Info(_config,
                    $"Statistics for message {messageId} ('{subject}'):\n{totalRecipients} recipients  were rerouted.");
                LogHelper.InfoDetail(_config,
                    $"Exiting OnResolved for message {messageId} ('{subject}'). Sender email: {senderEmail}.");
            }
            catch (System.Exception ex)
            {
                LogHelper.InfoError(_config, "Error OnResolvedMessage.", ex);
            }
        }
    }
}
