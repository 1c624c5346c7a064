/*
 * Declares Mailchimp merge field types and subscriber statuses. It also declares a controller that
 * syncs the members of the given list ids, reads a user's O365 resource groups, and emails a sync
 * report.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.o365;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public enum MergeFieldType
    {
        Text,
        Number,
        Address,
        Phone,
        Date,
        Url,
        Imageurl,
        Radio,
        Dropdown,
        Birthday,
        Zip
    }

    public enum SubscriberStatus
    {
        Subscribed,
        Unsubscribed,
        Cleaned,
        Pending
    }

    public interface IMailchimpController : IController
    {
        /// <summary>
        /// The returned list fits SendMailchimpSyncReport's reportItems parameter.
        /// </summary>
        List<MailchimpSyncResultItem> SyncMailchimpMembers(int userId, string[] listIds);

        O365ResourceGroups[] GetUserO365ResourceGroups(int accountId, int itemId);

        void SendMailchimpSyncReport(UserInfo user, IEnumerable<MailchimpSyncResultItem> reportItems, string email, string listName, string listId);
    }
}
