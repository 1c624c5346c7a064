/*
 * Data model deriving from StatementModel for a suspension notice that holds the user, a credit
 * limit and a balance, with a derived overlimit value.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class EcommerceSubscriptionsSuspendLetter : StatementModel
	{
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public decimal CreditLimit { get; set; }

		public decimal Balance { get; set; }

		/// <summary>
		/// Recomputed on each read as CreditLimit minus Balance. For example, a limit of 50 and a
		/// balance of 80 yields -30.
		/// </summary>
		public decimal Overlimit { get { return CreditLimit - Balance; } }
	}
}
