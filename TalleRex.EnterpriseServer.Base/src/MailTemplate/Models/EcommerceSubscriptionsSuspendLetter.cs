/*
 * Mail model for a suspension notice that holds the user, the credit limit and the balance.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class EcommerceSubscriptionsSuspendLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public decimal CreditLimit { get; set; }

        public decimal Balance { get; set; }

        /// <summary>
        /// Computed on each read as limit minus balance; a limit of 100 and a balance of 120 yield
        /// -20.
        /// </summary>
        public decimal Overlimit => CreditLimit - Balance;
    }
}
#pragma warning restore 1591
