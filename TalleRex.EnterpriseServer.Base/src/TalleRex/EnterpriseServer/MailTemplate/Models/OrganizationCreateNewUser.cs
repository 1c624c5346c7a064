/*
 * Reports a new user's creation in an organization: who was created, by whom, and any error text.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class OrganizationCreateNewUser : StatementModel
    {
        public string CreatedUserDisplayName { get; set; }

        public string OrganizationName { get; set; }

        public string CreatedByUserDisplayName { get; set; }

        public string ErrorsMessage { get; set; }
    }
}
