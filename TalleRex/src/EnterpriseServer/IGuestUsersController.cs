/*
 * Declares guest-user management for an organization item: paged listing, lookup, invitation,
 * expiry updates and removal. It also removes expired guests across the system and mails a report
 * of them.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer
{
    public interface IGuestUsersController
    {
        /// <summary>
        /// Uses the same filter, sort, startRow and maximumRows paging shape as the other
        /// controllers, but returns a typed page object.
        /// </summary>
        GuestUsersPaged GetGuestUsersPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        void RemoveGuestUser(int itemId, string userPrincipalName, string objectId);
        GuestUser GetGuestUser(int itemId, string objectId);
        void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl);
        void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays);
        /// <summary>
        /// Takes no arguments. The list it returns has the element type that
        /// SendRemoveExpiredAzureGuestUsersReport accepts as an IEnumerable.
        /// </summary>
        List<RemoveExpiredGuestUsersReportItem> RemoveExpiredAzureGuestUsers();
        void SendRemoveExpiredAzureGuestUsersReport(CoreEnterpriseServer.UserInfo user, IEnumerable<RemoveExpiredGuestUsersReportItem> reportItems, string email);
    }
}
