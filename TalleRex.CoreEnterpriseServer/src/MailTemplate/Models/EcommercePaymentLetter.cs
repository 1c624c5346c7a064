/*
 * Data model deriving from StatementModel for a payment letter that holds the user, the amount, a
 * comment, package and product names, and a suspension text.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class EcommercePaymentLetter : StatementModel
	{
		[IgnoreStatement]
		public int UserId { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfoInternal User { get; set; }

		public decimal Amount { get; set; }

		public string Comment { get; set; }

		public string PackageName { get;set; }

		public string PackageType { get; set; }

		public string Product { get; set; }

		/// <summary>
		/// Suspended is a string, not a flag, so its wording comes from the caller.
		/// </summary>
		public string Suspended { get; set; }
	}
}
