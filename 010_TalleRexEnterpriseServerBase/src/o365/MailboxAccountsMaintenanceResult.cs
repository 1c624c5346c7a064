using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.o365
{
    /// <summary>
    /// What a mailbox accounts maintenance run did: one report item per mailbox it handled, which
    /// the task mails as its report.
    /// </summary>
    public class MailboxAccountsMaintenanceResult
    {
        public List<MailboxMaintenanceReportItem> Items { get; set; } = new List<MailboxMaintenanceReportItem>();
    }

    public class MailboxMaintenanceReportItem
    {
    }
}
