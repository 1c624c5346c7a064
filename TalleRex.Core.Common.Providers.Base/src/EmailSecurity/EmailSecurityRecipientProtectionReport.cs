/*
 * Settings for a recipient protection report: the domain, recipient and destination, how often it
 * is sent, its language and its format options.
 */
namespace TalleRex.Core.Common.Providers.Base.EmailSecurity
{
    public class EmailSecurityRecipientProtectionReport
    {
        /// <summary>
        /// Derived from Frequency, so there is no separate flag to keep in sync; any value other
        /// than Never counts as enabled.
        /// </summary>
        public bool IsEnabled => Frequency != EmailSecurityRecipientProtectionReportFrequencyEnum.Never;

        public string Domain { get; set; }

        public string Recipient { get; set; }

        public string Destination { get; set; }

        public EmailSecurityRecipientProtectionReportFrequencyEnum Frequency { get; set; }

        public string LanguageCode { get; set; }

        public bool IncludeExtraSpamTable { get; set; }

        public string ReportFormat { get; set; }

        public string ReportTemplate { get; set; }
    }
}
