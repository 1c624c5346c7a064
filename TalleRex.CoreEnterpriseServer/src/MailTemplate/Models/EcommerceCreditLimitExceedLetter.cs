/*
 * Data model deriving from StatementModel that holds a user, with tagged attributes, plus a credit
 * limit and a balance for a limit notice.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class EcommerceCreditLimitExceedLetter : StatementModel
	{
		[IgnoreStatement]
		public int UserId { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		public decimal CreditLimit { get; set; }

		public decimal Balance { get; set; }

		/// <summary>
		/// Computed on every read as CreditLimit minus Balance. For example, a limit of 100 and a
		/// balance of 130 gives -30.
		/// </summary>
		public decimal Overlimit { get { return CreditLimit - Balance; } }
	}
}
