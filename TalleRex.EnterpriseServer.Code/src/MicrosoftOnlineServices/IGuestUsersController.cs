/*
 * Declares guest-user operations, nearly all keyed by an organization item id and most addressing
 * a guest by object id: paged and full listing, lookup, invitation with an expiration in days,
 * expiration changes, display-name change, removal and a byte-array report.
 */
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public interface IGuestUsersController
{
    GuestUsersPaged GetGuestUsersPaged(int itemId, TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.NoLoginFilter noLoginFilter, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    void RemoveGuestUser(int itemId, string userPrincipalName, string objectId);
    GuestUser GetGuestUser(int itemId, string objectId);
    void InviteGuestUser(int itemId, string emailAddress, string inviteMessage, int expirationTimeInDays, string redirectUrl, string displayName);
    void UpdateGuestUserExpirationTime(int itemId, string objectId, int expirationTimeInDays);
    /// <summary>
    /// Takes no item id, and the report items it returns match the sequence parameter of
    /// SendRemoveExpiredAzureGuestUsersReport, which pairs with it.
    /// </summary>
    List<RemoveExpiredGuestUsersReportItem> RemoveExpiredAzureGuestUsers();
    void SendRemoveExpiredAzureGuestUsersReport(UserInfo user, IEnumerable<RemoveExpiredGuestUsersReportItem> reportItems, string email);
    GuestUser[] GetGuestUsers(int itemId);
    Task SetGuestUserDisplayName(int itemId, string objectId, string displayName);
    byte[] GenerateGuestUsersReport(int itemId);
}
