/*
 * Data model deriving from StatementModel for a subscription letter that holds the user, the
 * product, the term, and whether an add-on applies along with its name.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class EcommerceSubscriptionLetter : StatementModel
	{
		[IgnoreStatement]
		public int UserId { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		public string Product { get;set; }

		public string Term { get;set; }

		public bool IsAddon { get; set; }

		/// <summary>
		/// Set independently of IsAddon, so the two can disagree unless the caller keeps them
		/// aligned.
		/// </summary>
		public string Addon { get; set; }
	}
}
