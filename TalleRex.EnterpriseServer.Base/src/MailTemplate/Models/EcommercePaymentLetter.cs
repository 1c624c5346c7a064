/*
 * Mail model for a payment notice: a user id marked IgnoreStatement, a UserInfoInternal under
 * 'user', the decimal amount, and text for the comment, package, product and suspension state.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EcommercePaymentLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public decimal Amount { get; set; }

        public string Comment { get; set; }

        public string PackageName { get; set; }

        public string PackageType { get; set; }

        public string Product { get; set; }

        public string Suspended { get; set; }
    }
}
