/*
 * Holds the values for a self-signup invite letter. User is exposed as "user" and UserId is tagged
 * IgnoreStatement; LogoUrl, ProviderTitle and StartUrl carry no attribute.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedInviteLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string LogoUrl { get; set; }

        public string ProviderTitle { get; set; }

        public string StartUrl { get; set; }
    }
}
