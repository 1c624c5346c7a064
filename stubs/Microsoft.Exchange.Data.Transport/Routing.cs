// Stands in for the routing agent types of Exchange's transport agent API
// (Microsoft.Exchange.Data.Transport.Routing), and, in TransportHost, for the part of Exchange's transport service
// that loads an agent factory, asks it for an agent and raises the agent's OnResolvedMessage for each message.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.Data.Transport.Routing
{
    public enum DeliveryQueueDomain
    {
        UseRecipientDomain,
        UseOverrideDomain,
        UseAlternateDeliveryRoutingDomain
    }

    public class RoutingDomain
    {
        private readonly string _domain;

        public RoutingDomain(string domain)
        {
            _domain = domain;
        }

        public override string ToString()
        {
            return _domain;
        }
    }

    public class RoutingOverride
    {
        public RoutingOverride(RoutingDomain routingDomain, DeliveryQueueDomain deliveryQueueDomain)
        {
            RoutingDomain = routingDomain;
            DeliveryQueueDomain = deliveryQueueDomain;
        }

        public RoutingDomain RoutingDomain { get; private set; }

        public DeliveryQueueDomain DeliveryQueueDomain { get; private set; }
    }

    public class QueuedMessageEventArgs : EventArgs
    {
        public QueuedMessageEventArgs(MailItem mailItem)
        {
            MailItem = mailItem;
        }

        public MailItem MailItem { get; private set; }
    }

    /// <summary>What an agent may do to a resolved message: here, route recipients elsewhere.</summary>
    public class ResolvedMessageEventSource
    {
        private readonly Dictionary<EnvelopeRecipient, RoutingOverride> _overrides = new Dictionary<EnvelopeRecipient, RoutingOverride>();

        public void SetRoutingOverride(EnvelopeRecipient recipient, RoutingOverride routingOverride)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            _overrides[recipient] = routingOverride;
        }

        /// <summary>The routing override set for a recipient, or null for normal routing.</summary>
        public RoutingOverride GetRoutingOverride(EnvelopeRecipient recipient)
        {
            RoutingOverride result;
            return _overrides.TryGetValue(recipient, out result) ? result : null;
        }
    }

    public delegate void ResolvedMessageEventHandler(ResolvedMessageEventSource source, QueuedMessageEventArgs e);

    public abstract class RoutingAgent
    {
        protected event ResolvedMessageEventHandler OnResolvedMessage;

        internal void RaiseResolvedMessage(ResolvedMessageEventSource source, QueuedMessageEventArgs e)
        {
            var handler = OnResolvedMessage;
            if (handler != null)
                handler(source, e);
        }
    }

    public abstract class RoutingAgentFactory
    {
        public abstract RoutingAgent CreateAgent(SmtpServer server);
    }

    /// <summary>
    /// The transport service's side: it creates the factory named in its agent list (type name and assembly file),
    /// asks it for an agent per message, as Exchange does, and raises the OnResolvedMessage event once the message's
    /// recipients are resolved.
    /// </summary>
    public class TransportHost
    {
        private readonly RoutingAgentFactory _factory;
        private readonly SmtpServer _server;

        public TransportHost(string assemblyPath, string factoryTypeName, SmtpServer server)
        {
            var type = System.Reflection.Assembly.LoadFrom(assemblyPath).GetType(factoryTypeName, true);
            _factory = (RoutingAgentFactory)Activator.CreateInstance(type);
            _server = server;
        }

        public ResolvedMessageEventSource Submit(MailItem mailItem)
        {
            var agent = _factory.CreateAgent(_server);
            var source = new ResolvedMessageEventSource();
            agent.RaiseResolvedMessage(source, new QueuedMessageEventArgs(mailItem));
            return source;
        }
    }
}
