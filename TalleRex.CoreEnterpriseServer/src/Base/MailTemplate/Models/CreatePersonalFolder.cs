/*
 * Template model that passes the customer and user account name strings to the template as
 * "Customer" and "User", along with a result text.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class CreatePersonalFolder : StatementModel
    {
        [Statement(PropertyName = "Customer")]
        public string CustomerAccountNames { get; set; }

        [Statement(PropertyName = "User")]
        public string UserAccountNames { get; set; }

        public string Result { get; set; }
    }
}
