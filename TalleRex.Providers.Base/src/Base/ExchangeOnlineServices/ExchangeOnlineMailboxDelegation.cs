/*
 * Holds one mailbox's delegation data in a single object: send-as, send-on-behalf and full-access
 * grants, calendar and contacts folder grants, lists of mailboxes and distribution groups, and
 * warning messages as strings. The constructor fills every list with an empty one, so a fresh
 * instance has no null list.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxDelegation
    {
        public List<ExchangeOnlineMailboxSendAsItem> SendAsUsers { get; set; }
        public List<ExchangeOnlineMailboxSendOnBehalfItem> SendOnBehalfUsers { get; set; }
        public List<ExchangeOnlineMailboxFullAccessItem> FullAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxTableItem> Mailboxes { get; set; }
        public List<ExchangeOnlineDistributionGroupTableItem> DistributionGroups { get; set; }
        public List<ExchangeOnlineMailboxFolderAccessItem> CalendarAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxFolderAccessItem> ContactsAccessUsers { get; set; }
        public List<string> Warnings { get; set; }

        /// <summary>
        /// All eight lists start empty, so callers can add to them or iterate over them without
        /// null checks. Any setter can still replace a list with null afterwards.
        /// </summary>
        public ExchangeOnlineMailboxDelegation()
        {
            SendAsUsers = new List<ExchangeOnlineMailboxSendAsItem>();
            SendOnBehalfUsers = new List<ExchangeOnlineMailboxSendOnBehalfItem>();
            FullAccessUsers = new List<ExchangeOnlineMailboxFullAccessItem>();
            Mailboxes = new List<ExchangeOnlineMailboxTableItem>();
            DistributionGroups = new List<ExchangeOnlineDistributionGroupTableItem>();
            CalendarAccessUsers = new List<ExchangeOnlineMailboxFolderAccessItem>();
            ContactsAccessUsers = new List<ExchangeOnlineMailboxFolderAccessItem>();
            Warnings = new List<string>();
        }
    }
}
