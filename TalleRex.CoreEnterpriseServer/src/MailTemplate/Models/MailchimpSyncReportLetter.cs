/*
 * Data model deriving from StatementModel for a mailing list sync report, built from an array of
 * per-member log items. Every derived property (ReportItems, HasError, ResultMessage and the three
 * counts) reruns its query over LogItems on each read. Nothing is cached, and all of them need
 * LogItems to be non-null before they are read. Whether an item counts as an error is decided by
 * MailchimpSyncReportItem.IsError, which lets some known failure messages through as successes.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.Extensions;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class MailchimpSyncReportLetter : StatementModel
    {
        public const string DeleteAction = "Delete";
        public const string AddAction = "Add";
        public const string UpdateAction = "Update";

        public MailchimpSyncReportItem[] LogItems { get; set; }

        /// <summary>
        /// Returns a new array on each read holding only error items, in log order.
        /// </summary>
        public MailchimpSyncReportItem[] ReportItems
        {
            get
            {
                return LogItems
                    .Where(i => i.IsError)
                    .ToArray();
            }
        }

        public bool HasError
        {
            get { return LogItems.Any(i => i.IsError); }
        }

        /// <summary>
        /// Derived from HasError, so any non-ignored error anywhere turns the whole report to
        /// "Failed".
        /// </summary>
        public string ResultMessage
        {
            get { return HasError ? "Failed" : "Success"; }
        }

        /// <summary>
        /// The three counts include only non-error items whose Action equals the constant exactly.
        /// The comparison is case-sensitive, and items with an ignored message count as successes.
        /// For example, an Add with no error, an Add with an ignored compliance message, and a
        /// Delete with another error give NumberOfAdded 2, NumberOfRemoved 0 and ResultMessage
        /// "Failed".
        /// </summary>
        public int NumberOfRemoved
        {
            get { return LogItems.Count(item => !item.IsError && item.Action == DeleteAction); }
        }

        public int NumberOfAdded
        {
            get { return LogItems.Count(item => !item.IsError && item.Action == AddAction); }
        }

        public int NumberOfUpdated
        {
            get { return LogItems.Count(item => !item.IsError && item.Action == UpdateAction); }
        }

        public string ListName { get; set; }

        public string ListId { get; set; }
    }

    public class MailchimpSyncReportItem
    {
        /// <summary>
        /// Each item holds its own copy of the phrases. A message containing any of them is not
        /// treated as an error.
        /// </summary>
        private readonly List<string> _ignoredErrorMessages = new List<string>
            {
                "is in a compliance state due to unsubscribe, bounce, or compliance review and cannot be subscribed",
                "This list member cannot be removed. Please contact support"
            };

        public string Action { get; set; }

        public string OrganizationName { get; set; }

        public string UserPrincipalName { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// True only when IsNullOrEmpty reports false for ErrorMessage and the message contains
        /// none of the ignored phrases. Contains is a case-sensitive ordinal substring test.
        /// </summary>
        public bool IsError
        {
            get
            {
                return !ErrorMessage.IsNullOrEmpty() &&
                    _ignoredErrorMessages.All(ignored => !ErrorMessage.Contains(ignored));
            }
        }
    }
}
