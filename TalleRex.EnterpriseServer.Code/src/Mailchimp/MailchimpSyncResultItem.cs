/*
 * Holds one outcome of a list sync: the operation, the organization and user it concerned, the
 * list id and an error message, all set by the constructor and left writable afterwards.
 */
namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public class MailchimpSyncResultItem
    {
        public MailchimpSyncResultItem(string operation, string orgName, string userPrincipalName, string errorMessage, string listId)
        {
            ListId = listId;
            Operation = operation;
            OrgName = orgName;
            UserPrincipalName = userPrincipalName;
            ErrorMessage = errorMessage;
        }

        public string ListId { get; set; }

        public string Operation { get; set; }

        public string OrgName { get; set; }

        public string UserPrincipalName { get; set; }

        public string ErrorMessage { get; set;  }
    }
}
