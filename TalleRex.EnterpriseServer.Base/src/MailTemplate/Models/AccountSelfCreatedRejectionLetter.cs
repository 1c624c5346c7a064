/*
 * Adds a Reason to the self-created account letter data and inherits all of its properties and
 * their attributes.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
	public class AccountSelfCreatedRejectionLetter : AccountSelfCreatedLetter
	{
		public string Reason { get; set; }
	}
}
