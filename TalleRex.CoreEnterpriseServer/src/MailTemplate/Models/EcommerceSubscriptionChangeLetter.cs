/*
 * Data model deriving from StatementModel for a subscription change letter that carries the user,
 * the product, and the new and previous term.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class EcommerceSubscriptionChangeLetter : StatementModel
	{
		[IgnoreStatement]
		public int UserId { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		public string Product { get; set; }

		public string Term { get; set; }

		public string OldTerm { get; set; }
	}
}
