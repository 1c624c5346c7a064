/*
 * Mail model for the outcome of enabling mailbox archives. It holds the user, the organization,
 * whether an auto-expanding archive was requested, an overall result and failure reason, five
 * outcome counts and one result row per mailbox. Every member carries a template name equal to its
 * property name, and ResultItems is looped as 'ResultItems' and starts null.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EnableMailboxArchiveCompleteLetter : StatementModel
    {
        [Statement(PropertyName = "User")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "Organization")]
        public Organization Organization { get; set; }

        [Statement(PropertyName = "AutoExpandingArchiveRequested")]
        public string AutoExpandingArchiveRequested { get; set; }

        [Statement(PropertyName = "Result")]
        public string Result { get; set; }

        [Statement(PropertyName = "FailureReason")]
        public string FailureReason { get; set; }

        /// <summary>
        /// These counts are set apart from ResultItems; nothing here checks that they add up to its
        /// length.
        /// </summary>
        [Statement(PropertyName = "EnabledCount")]
        public int EnabledCount { get; set; }

        [Statement(PropertyName = "AlreadyEnabledCount")]
        public int AlreadyEnabledCount { get; set; }

        [Statement(PropertyName = "FailedCount")]
        public int FailedCount { get; set; }

        [Statement(PropertyName = "SkippedCount")]
        public int SkippedCount { get; set; }

        [Statement(PropertyName = "NotProcessedCount")]
        public int NotProcessedCount { get; set; }

        [ForeachStatement(Variable = "ResultItems")]
        public List<EnableMailboxArchiveCompleteLetterResultItem> ResultItems { get; set; }
    }

    public class EnableMailboxArchiveCompleteLetterResultItem
    {
        public string Mailbox { get; set; }
        public string Result { get; set; }
    }
}
