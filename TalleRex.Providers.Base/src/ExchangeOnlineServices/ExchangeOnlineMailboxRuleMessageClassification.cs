/*
 * Data contract pairing a message classification's identity string with its display name; it has
 * no logic.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineMailboxRuleMessageClassification
    {
        [DataMember]
        public string Identity { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
    }
}
