/*
 * Holds one mailbox's statistics. Last logon time, item count and storage limit status carry
 * PsObjectProperty; the mailbox name, recipient type details and litigation hold flag do not. The
 * class is marked Serializable.
 */
using System;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineMailboxStatistics
    {
        [PsObjectProperty()]
        public DateTime LastLogonTime { get; set; }

        [PsObjectProperty()]
        public long ItemCount { get; set; }

        [PsObjectProperty()]
        public string StorageLimitStatus { get; set; }

        public string MailboxName { get; set; }

        public ExchangeOnlineRecipientTypeDetails TypeDetails { get; set; }

        public bool LitigationHoldEnabled { get; set; }
    }
}
