/*
 * A serializable id, name and value triple; Value is a string whatever the parameter's kind.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    [AutoDataContract]
    public class ExchangeOnlineTransportRulePropertyParameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
