/*
 * Letter model like the approve letter but with a single StartUrl; UserId is marked
 * IgnoreStatement, and User carries the "user" PropertyName.
 */
using TalleRex.Templates;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedInviteLetter : StatementModel
    {
        [IgnoreStatementAttribute]
        public int UserId { get; set; }

          [StatementAttribute(PropertyName = "user")]
          public UserInfoInternal User { get; set; }

          public string LogoUrl { get; set; }

          public string ProviderTitle { get; set; }

          public string StartUrl { get; set; }
    }
}
