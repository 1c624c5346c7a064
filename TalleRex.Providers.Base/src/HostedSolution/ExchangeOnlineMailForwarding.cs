/*
 * Pairs an old address with a new user's primary address and the recipient type, as a data
 * contract for mail forwarding.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;
using System.Runtime.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineMailForwarding
    {
        [DataMember]
        public string NewUserPrimaryEmailAddress { get; set; }

        [DataMember]
        public string OldUserEmailAddress { get; set; }

        [DataMember]
        public ExchangeOnlineRecipientType RecipientType { get; set; }
    }
}
