/*
 * Holds a DNS verification value and its TTL, the TTL kept as a string.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365DomainVerificationDns
    {
        public string Value { get; set; }

        public string Ttl { get; set; }
    }
}
