/*
 * Serializable name and value pair with an integer Id, used as a transport rule property
 * parameter.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineTransportRulePropertyParameter
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

    }
}
