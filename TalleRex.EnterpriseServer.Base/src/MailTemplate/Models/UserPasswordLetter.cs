/*
 * Mail template models for a password message: a reset link with a flag to show it, and O365
 * licence names with a flag for whether any exist. Each flag is set apart from the value it
 * describes. UserPasswordLetterWithLocation adds geolocation data tagged "Location".
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class UserPasswordLetter : StatementModel
    {
        [Statement(PropertyName = "passwordResetLink")]
        public string PasswordResetLink { get; set; }
        [Statement(PropertyName = "showPasswordResetLink")]
        public bool ShowPasswordResetLink { get; set; }

        [Statement(PropertyName = "o365Licenses")]
        public string[] O365Licenses { get; set; }
        [Statement(PropertyName = "o365LicensesExists")]
        public bool O365LicensesExists { get; set; }
    }

    public class UserPasswordLetterWithLocation : UserPasswordLetter
    {
        [Statement(PropertyName = "Location")]
        public IPGeolocationData Location { get; set; }
    }
}
