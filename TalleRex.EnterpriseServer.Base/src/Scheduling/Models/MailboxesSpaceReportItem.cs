/*
 * Holds one row of the mailboxes space report: organization, addresses, account type, the limit,
 * usage and archive sizes in bytes, and ticket and exclusion flags.
 * MailboxesSpaceReportItemExcelModel extends the row with display-ready strings for a spreadsheet
 * export, a numeric usage percentage and an ExcludeFromReport flag.
 */
using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class MailboxesSpaceReportItemModel
    {
        public int ExchangeAccountId { get; set; }
        public string OrganizationName { get; set; }
        public int OrgItemId { get; set; }
        public string DisplayName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public bool IsO365Account { get; set; }
        /// <summary>
        /// Sizes are whole bytes held in long, so values beyond the int range of about 2 GB still
        /// fit.
        /// </summary>
        public long LimitSizeInBytes { get; set; }
        public long UsageSizeInBytes { get; set; }
        public string ArchiveDatabase { get; set; }
        public bool EnableArchiving { get; set; }
        public bool IgnoreOversizedMailboxCondition { get; set; }
        public long ArchiveSizeInBytes { get; set; }
        public string RetentionPolicy { get; set; }
        public ExchangeAccountType AccountType { get; set; }
        /// <summary>
        /// WhenCreated may be null, while AccountCreatedAt always holds a DateTime and is
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime? WhenCreated { get; set; }
        public string MicrosoftLicense { get; set; }
        public DateTime AccountCreatedAt { get; set; }
        public bool IsOpenTicketExist { get; set; }
    }

    public class MailboxesSpaceReportItemExcelModel : MailboxesSpaceReportItemModel
    {
        public string IsO365AccountFormatted { get; set; }
        public string LimitSizeInGBFormatted { get; set; }
        public string UsageSizeInGBFormatted { get; set; }
        /// <summary>
        /// Holds the number next to UsageSizePercentageFormatted; nothing in this class computes
        /// either value from the byte sizes.
        /// </summary>
        public decimal UsageSizePercentage { get; set; }
        public string UsageSizePercentageFormatted { get; set; }
        public string EnableArchivingFormatted { get; set; }
        public string ArchiveSizeInBytesFormatted { get; set; }
        public string IgnoreOversizedMailboxConditionFormatted { get; set; }
        public string CwTicketFormatted { get; set; }
        public string CwTicketCreatedAtFormatted { get; set; }
        public string CwTicketResolvedAtFormatted { get; set; }
        public string CwTicketStatusFormatted { get; set; }
        public string AccountCreatedAtFormatted { get; set; }
        public bool ExcludeFromReport { get; set; }
    }
}
