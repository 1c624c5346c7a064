/*
 * Holds a mailbox name with its used and limit sizes in bytes.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeMailboxUsageLimitOnly
    {
        [DataMember]
        public string MailboxName { get; set; }

        [DataMember]
        public long UsageSizeInBytes { get; set; }

        [DataMember]
        public long LimitSizeInBytes { get; set; }
    }
}
