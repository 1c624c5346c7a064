/*
 * A flat, all-string row for one quarantined message in the spreadsheet. The customer and
 * organization fields are filled for every row but are written out only in the admin report. Lists
 * are joined with ", ", booleans become Yes or No, and dates use the "G" format.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport.Models
{
    public class GlobalQuarantineReportDataExcel
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }

        /// <summary>
        /// The raw received time, kept only so rows can sort newest first within each customer and
        /// organization. ReceivedTime holds the display text.
        /// </summary>
        public DateTime ReceivedTimeNotFormatted { get; set; }
        public string ReceivedTime { get; set; }
        public string MessageId { get; set; }
        public string SenderAddress { get; set; }
        public string RecipientAddress { get; set; }
        public string Subject { get; set; }
        public string Size { get; set; }
        public string Type { get; set; }
        public string PolicyType { get; set; }
        public string PolicyName { get; set; }
        public string TagName { get; set; }
        public string Released { get; set; }
        public string ReleaseStatus { get; set; }
        public string SystemReleased { get; set; }
        public string RecipientCount { get; set; }
        public string QuarantineTypes { get; set; }
        public string Expires { get; set; }
        public string DeletedForRecipients { get; set; }
        public string QuarantinedUser { get; set; }
        public string ReleasedUser { get; set; }
        public string Direction { get; set; }
        public string EntityType { get; set; }
    }
}
