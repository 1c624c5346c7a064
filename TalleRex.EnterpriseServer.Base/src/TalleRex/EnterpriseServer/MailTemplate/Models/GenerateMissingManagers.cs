/*
 * Supplies only a result string to a missing manager generation mail.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class GenerateMissingManagers : StatementModel
	{
		public string Result { get; set; }
	}
}
