/*
 * Describes an Exchange send connector: its size limit, address spaces, smart hosts with their
 * authentication mechanism, TLS requirement, credentials and port. A second type pairs a
 * journaling rule scope with an account count.
 */
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Common.LogExtension.Attributes;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.Base.HostedSolution.Journaling
{
    public class ExchangeSendConnector
    {
        [LogProperty]
        public string DisplayName { get; set; }

        [LogProperty]
        public bool Enabled { get; set; }

        [LogProperty]
        public long MaxMessageSize { get; set; }

        [LogProperty]
        public string[] AddressSpaces { get; set; }

        [LogProperty]
        public string[] SmartHosts { get; set; }

        [LogProperty]
        public AuthMechanisms SmartHostAuthMechanism { get; set; }

        [LogProperty]
        public bool RequireTLS { get; set; }

        [LogProperty]
        public string Username { get; set; }

        /// <summary>
        /// Every connector property carries LogProperty, and the password alone also carries
        /// SecretField.
        /// </summary>
        [LogProperty]
        [TalleRex.Providers.Base.Common.SecretField]
        public string Password { get; set; }

        [LogProperty]
        public long Port { get; set; }
    }

    public class JournalingEmailRule
    {
        public JournalingRuleScope Scope { get; set; }
        public int AccountsCount { get; set; }
    }
}
