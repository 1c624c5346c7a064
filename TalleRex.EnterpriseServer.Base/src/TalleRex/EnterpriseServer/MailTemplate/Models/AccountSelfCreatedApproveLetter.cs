/*
 * Letter model where User carries the "user" PropertyName and UserId is marked IgnoreStatement.
 * The logo, provider title and two approve URLs are plain strings with no attribute.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedApproveLetter : StatementModel
    {
        [IgnoreStatementAttribute]
        public int UserId { get; set; }

        [StatementAttribute(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string LogoUrl { get; set; }

        public string ProviderTitle { get; set; }

        public string ApproveUrl { get; set; }

        public string ApproveFromLetterUrl { get; set; }
    }
}
