/*
 * Mail template model with a password reset PIN code and geolocation data, tagged
 * "passwordResetPincode" and "Location".
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserPasswordResetPincodeLetter : StatementModel
    {
        [Statement(PropertyName = "passwordResetPincode")]
        public string PasswordResetPincode { get; set; }

        [Statement(PropertyName = "Location")]
        public IPGeolocationData Location { get; set; }
    }
}
