/*
 * Extends a mailbox space report row with display text for spreadsheet export. The numeric byte
 * values from the base type stay alongside. UsageSizePercentage is the only added number, and
 * nothing here computes these values.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Scheduling.Models
{
    public class MailboxesSpaceReportItemExcelModel : MailboxesSpaceReportItemModel
    {
        public string IsO365AccountFormatted { get; set; }
        public string LimitSizeInGBFormatted { get; set; }
        public string UsageSizeInGBFormatted { get; set; }
        public decimal UsageSizePercentage { get; set; }
        public string UsageSizePercentageFormatted { get; set; }
        public string EnableArchivingFormatted { get; set; }
        public string ArchiveSizeInBytesFormatted { get; set; }
    }
}
