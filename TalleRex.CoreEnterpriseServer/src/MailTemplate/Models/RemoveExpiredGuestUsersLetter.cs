/*
 * Data model deriving from StatementModel for a guest-user cleanup report. It wraps an array of
 * per-guest results, each tying a guest user and its organization to an optional error message.
 * HasError and ResultMessage rerun over LogItems on each read, so LogItems must be set before
 * either is used. Report items are read-only once constructed.
 */
using System.Linq;
using TalleRex.Core.Common.Extensions;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class RemoveExpiredGuestUsersLetter : StatementModel
    {
        public RemoveExpiredGuestUsersReportItem[] LogItems { get; set; }

        public bool HasError
        {
            get { return LogItems.Any(i => i.IsError); }
        }

        public string ResultMessage
        {
            // Any item with an error message makes the whole report "Failed".
            get { return HasError ? "Failed" : "Success"; }
        }
    }

    /// <summary>
    /// All three properties are getter-only and set once in the constructor, so an item cannot
    /// change after creation.
    /// </summary>
    public class RemoveExpiredGuestUsersReportItem
    {
        public GuestUser GuestUser { get; }

        public Organization Organization { get; }

        public string ErrorMessage { get; }

        /// <summary>
        /// Unlike MailchimpSyncReportItem, no messages are ignored, so any message for which
        /// IsNullOrEmpty reports false counts as an error.
        /// </summary>
        public bool IsError
        {
            get { return !ErrorMessage.IsNullOrEmpty(); }
        }

        /// <summary>
        /// Parameter order is guest, message, organization, which differs from the property order,
        /// so callers must pass arguments in this sequence.
        /// </summary>
        public RemoveExpiredGuestUsersReportItem(GuestUser guestUser, string errorMessage, Organization organization)
        {
            GuestUser = guestUser;
            ErrorMessage = errorMessage;
            Organization = organization;
        }
    }
}
