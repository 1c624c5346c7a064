/*
 * Mail model for a credit-limit notice that holds the user, the limit and the balance.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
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
        /// Limit minus balance, so it turns negative once the balance passes the limit: 500 and 650
        /// give -150.
        /// </summary>
        public decimal Overlimit => CreditLimit - Balance;
    }
}
