/*
 * Data contract holding a DNS record value and its TTL, both kept as strings.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    [DataContract]
    public class O365DomainVerificationDns
    {
        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Ttl { get; set; }
    }
}
