/*
 * Mail template model for a password expiry letter, built on StatementModel; its Statement
 * attributes give two properties the names "user" and "passwordExpirationTime".
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class MsolPartnerPasswordExpireLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string MsolPartnerUsername { get; set; }

        /// <summary>
        /// Held as a string, not a date type.
        /// </summary>
        [Statement(PropertyName = "passwordExpirationTime")]
        public string PasswordExpirationTime { get; set; }
    }
}
