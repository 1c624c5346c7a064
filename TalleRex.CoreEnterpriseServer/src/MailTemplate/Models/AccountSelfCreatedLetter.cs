/*
 * Base values for self-signup letters. User is exposed as "user", the Email flag and UserId are
 * tagged IgnoreStatement, and the logo and provider title carry no attribute.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedLetter : StatementModel
    {
        [IgnoreStatement]
        public bool Email { get; set; }

        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string LogoUrl { get; set; }

        public string ProviderTitle { get; set; }
    }
}
