/*
 * Shapes a repair report that holds an optional organization, a summary, a result and rows. Each
 * row gives a site, a library, a user, details, and a status in plain and HTML form.
 */
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class RepairOneDriveShortcutsReportLetter : StatementModel
    {
        /// <summary>
        /// Organization may be null, in which case OrganizationName yields null instead of
        /// throwing.
        /// </summary>
        public Organization? Organization { get; set; }

        public string OrganizationName => Organization?.Name;

        public string Summary { get; set; }

        [Statement(PropertyName = "Result")]
        public string Result { get; set; }

        /// <summary>
        /// Rows starts as an empty array, so code iterating it sees zero rows rather than null.
        /// </summary>
        public RepairOneDriveShortcutsReportRow[] Rows { get; set; } = new RepairOneDriveShortcutsReportRow[0];
    }

    public class RepairOneDriveShortcutsReportRow
    {
        public string Status { get; set; }

        public string StatusHtml { get; set; }

        public string SiteUrl { get; set; }

        public string Library { get; set; }

        public string LibraryLink { get; set; }

        public string User { get; set; }

        public string Details { get; set; }
    }
}
