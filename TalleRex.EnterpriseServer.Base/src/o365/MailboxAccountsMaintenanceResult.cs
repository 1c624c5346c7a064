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

    /// <summary>
    /// One mailbox's line of the report: MailboxAccountsMaintenanceTask's letter and spreadsheet read
    /// these (the licence and opportunity columns only with licence verification on).
    /// </summary>
    public class MailboxMaintenanceReportItem
    {
        public string Organization { get; set; }
        public string Mailbox { get; set; }
        public string MailboxType { get; set; }
        public string Status { get; set; }
        public bool? IsError { get; set; }
        public string CurrentLicenses { get; set; }
        public int? OpportunityId { get; set; }
        public string OpportunityStatus { get; set; }
        public string SalesRep { get; set; }
    }
}
