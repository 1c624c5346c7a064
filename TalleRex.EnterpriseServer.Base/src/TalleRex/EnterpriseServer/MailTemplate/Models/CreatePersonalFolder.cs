/*
 * Passes customer and user account names, renamed Customer and User by the Statement attribute,
 * and a result string to a mail model.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class CreatePersonalFolder: StatementModel
	{
		[Statement(PropertyName = "Customer")]
		public string CustomerAccountNames { get; set; }

		[Statement(PropertyName = "User")]
		public string UserAccountNames { get; set; }
		public string Result { get; set; }
	}
}
