/*
 * Holds a mailbox's organization fields as strings, with direct reports kept as one string. It
 * also holds a list of mailbox table items stored as ManagerCandidates.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class ExchangeOnlineMailboxOrganization
    {
        public string Company { get; set; }

        public string Department { get; set; }

        public string Title { get; set; }

        public string DirectReports { get; set; }

        public string Manager { get; set; }

        public List<ExchangeOnlineMailboxTableItem> ManagerCandidates { get; set; }
    }
}
