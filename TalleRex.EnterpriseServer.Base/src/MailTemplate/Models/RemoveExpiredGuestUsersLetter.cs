/*
 * Builds a cleanup report whose overall outcome is derived from per-guest items. Each item pairs a
 * guest and its organization with an optional error message.
 */
using System.Linq;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class RemoveExpiredGuestUsersLetter : StatementModel
    {
        public RemoveExpiredGuestUsersReportItem[] LogItems { get; set; }

        /// <summary>
        /// Any item with an error makes ResultMessage "Failed". An empty LogItems array gives
        /// "Success", while an unassigned one throws.
        /// </summary>
        public bool HasError => LogItems.Any(i => i.IsError);

        public string ResultMessage => HasError ? "Failed" : "Success";
    }

    public class RemoveExpiredGuestUsersReportItem(GuestUser guestUser, string errorMessage,
        Organization organization)
    {
        public GuestUser GuestUser { get; } = guestUser;
        public Organization Organization { get; } = organization;
        public string ErrorMessage { get; } = errorMessage;
        public bool IsError => !ErrorMessage.IsNullOrEmpty();
    }
}
