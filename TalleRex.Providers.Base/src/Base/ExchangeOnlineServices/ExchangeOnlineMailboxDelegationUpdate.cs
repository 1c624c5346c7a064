/*
 * Carries a delegation change for a mailbox. Each kind of grant has a pair of lists, one plain and
 * one prefixed New: send-as, send-on-behalf, full access, calendar and contacts folder access.
 * There is no constructor, so every list stays null until a caller sets it.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxDelegationUpdate
    {
        public List<ExchangeOnlineMailboxSendAsItem> SendAsUsers { get; set; }
        public List<ExchangeOnlineMailboxSendAsItem> NewSendAsUsers { get; set; }
        public List<ExchangeOnlineMailboxSendOnBehalfItem> SendOnBehalfUsers { get; set; }
        public List<ExchangeOnlineMailboxSendOnBehalfItem> NewSendOnBehalfUsers { get; set; }
        public List<ExchangeOnlineMailboxFullAccessItem> FullAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxFullAccessItem> NewFullAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxFolderAccessItem> CalendarAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxFolderAccessItem> NewCalendarAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxFolderAccessItem> ContactsAccessUsers { get; set; }
        public List<ExchangeOnlineMailboxFolderAccessItem> NewContactsAccessUsers { get; set; }
    }
}
