/*
 * Holds the values for a self-signup approval letter. User is exposed as "user", UserId carries
 * IgnoreStatement, and the logo, provider title and two approval URLs have no attribute.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedApproveLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string LogoUrl { get; set; }

        public string ProviderTitle { get; set; }

        public string ApproveUrl { get; set; }
        
        public string ApproveFromLetterUrl { get; set; }
    }
}
