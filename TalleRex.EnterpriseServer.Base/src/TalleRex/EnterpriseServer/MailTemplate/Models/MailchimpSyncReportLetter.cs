/*
 * Report model for a Mailchimp list sync. LogItems holds one entry per attempted action, and every
 * other getter re-evaluates it on each read. Those getters pick out failures, count successful
 * deletes, adds and updates, and choose the result text. Whether an entry failed is decided by
 * MailchimpSyncReportItem.IsError, which treats certain known provider messages as non-failures.
 */
using System.Linq;
using TalleRex.Base.Extensions;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class MailchimpSyncReportLetter : StatementModel
    {
        // Constants for NumberOfRemoved/ NumberOfAdded/ NumberOfUpdated reports counting
        public const string DeleteAction = "Delete";
        public const string AddAction = "Add";
        public const string UpdateAction = "Update";

        /// <summary>
        /// LogItems must be set before any derived getter is read, because LINQ over a null array
        /// throws ArgumentNullException.
        /// </summary>
        public MailchimpSyncReportItem[] LogItems { get; set; }

        /// <summary>
        /// Holds only the entries that IsError marks as failures, in log order.
        /// </summary>
        public MailchimpSyncReportItem[] ReportItems
        {
            get { return LogItems.Where(i => i.IsError).ToArray(); }
        }

        public bool HasError
        {
            get { return LogItems.Any(i => i.IsError); }
        }

        public string ResultMessage
        {
            // An empty LogItems has no failures and so gives "Success".
            get { return HasError ? "Failed" : "Success"; }
        }

        public int NumberOfRemoved
        {
            // Failed entries are left out of the count, while an entry whose message is on the
            // ignored list counts as done. Action is matched by case-sensitive equality, so
            // "delete" is not counted.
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
        public string Action { get; set; }
        public string OrganizationName { get; set; }
        public string UserPrincipalName { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Each entry is matched as a case-sensitive substring of ErrorMessage, so the provider
        /// text may surround it.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _ignoredErrorMessages = new System.Collections.Generic.List<string>
        {
            "is in a compliance state due to unsubscribe, bounce, or compliance review and cannot be subscribed",
            "This list member cannot be removed. Please contact support"
        };

        public bool IsError
        {
            get
            {
                // Contains runs only when IsNullOrEmpty returned false. For example, a message
                // containing "This list member cannot be removed. Please contact support" gives
                // false, while "Invalid email" matches no entry and gives true.
                return !ErrorMessage.IsNullOrEmpty() && _ignoredErrorMessages.All(ignored => !ErrorMessage.Contains(ignored));
            }
        }
    }
}
