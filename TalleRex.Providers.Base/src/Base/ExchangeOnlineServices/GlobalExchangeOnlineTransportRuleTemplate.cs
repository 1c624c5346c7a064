/*
 * Serializable global transport rule template with name, comments, priority, enabled state and a
 * default-for-customers flag. The rule itself is held in Rule.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class GlobalExchangeOnlineTransportRuleTemplate
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Comments { get; set; }

        public int Priority { get; set; }

        public bool Enabled { get; set; }

        public bool UseAsDefaultForCustomers { get; set; }

        public ExchangeOnlineTransportRule Rule { get; set; }
    }
}
