/*
 * Data model deriving from StatementModel that carries a recipient user, a partner directory
 * username and a password expiration time.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class MsolPartnerPasswordExpireLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        // Recipient
        public UserInfo User { get; set; }

        // Username to access partners directory
        public string MsolPartnerUsername { get; set; }

        /// <summary>
        /// Held as a string, so the caller chooses the time format before setting it.
        /// </summary>
        [Statement(PropertyName = "passwordExpirationTime")]
        public string PasswordExpirationTime { get; set; }
    }
}
