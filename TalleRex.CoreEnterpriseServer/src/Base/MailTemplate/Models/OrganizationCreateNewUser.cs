/*
 * Template model that names the created user, the organization and the creating user, and adds an
 * errors message text.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class OrganizationCreateNewUser : StatementModel
    {
        public string CreatedUserDisplayName { get; set; }
        public string OrganizationName { get; set; }
        public string CreatedByUserDisplayName { get; set; }
        public string ErrorsMessage { get; set; }
    }
}
