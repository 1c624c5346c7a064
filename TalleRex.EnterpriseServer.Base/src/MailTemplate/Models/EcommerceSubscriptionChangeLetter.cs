/*
 * Mail model for a subscription change that holds a user id marked IgnoreStatement, the user under
 * 'user', the product, and the new and old terms as text.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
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
