/*
 * Mail model for a new subscription: a user id marked IgnoreStatement, the user under 'user', the
 * product and term, and a flag with a name for an add-on.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EcommerceSubscriptionLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string Product { get; set; }

        public string Term { get; set; }

        public bool IsAddon { get; set; }

        public string Addon { get; set; }
    }
}
