/*
 * Base letter model for AccountSelfCreatedRejectionLetter. The Email flag and UserId are marked
 * IgnoreStatement, User carries "user", and the logo and provider title have no attribute.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedLetter : StatementModel
    {
        [IgnoreStatementAttribute]
        public bool Email { get; set; }

        [IgnoreStatementAttribute]
        public int UserId { get; set; }

        [StatementAttribute(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string LogoUrl { get; set; }

        public string ProviderTitle { get; set; }
    }
}
