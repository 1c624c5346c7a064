/*
 * Summarizes the removal of expired guest users. Each report item pairs a guest user and
 * organization with an optional error message, and the letter derives an overall result from the
 * items.
 */
using System.Linq;
using TalleRex.Base.Extensions;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class RemoveExpiredGuestUsersLetter : StatementModel
    {
        public RemoveExpiredGuestUsersReportItem[] LogItems { get; set; }

        /// <summary>
        /// Computed on each read, so an empty array gives Success and a null one throws.
        /// </summary>
        public bool HasError => LogItems.Any(i => i.IsError);

        public string ResultMessage => HasError ? "Failed" : "Success";
    }

    public class RemoveExpiredGuestUsersReportItem
    {
        public GuestUser GuestUser { get; }

        public Organization Organization { get; }


        public string ErrorMessage { get; }
        public bool IsError => !ErrorMessage.IsNullOrEmpty();

        public RemoveExpiredGuestUsersReportItem(GuestUser guestUser, string errorMessage, Organization organization)
        {
            GuestUser = guestUser;
            ErrorMessage = errorMessage;
            Organization = organization;
        }
    }
}
