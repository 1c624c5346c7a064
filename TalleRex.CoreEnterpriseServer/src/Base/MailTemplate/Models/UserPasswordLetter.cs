/*
 * Template model that exposes a password reset link with a flag to show it, and O365 license names
 * with a flag for whether any exist, each under a camel-case template name.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class UserPasswordLetter : StatementModel
    {
        [Statement(PropertyName = "passwordResetLink")]
        public string PasswordResetLink { get; set; }

        [Statement(PropertyName = "showPasswordResetLink")]
        public bool ShowPasswordResetLink { get; set; }

        [Statement(PropertyName = "o365Licenses")]
        public string[] O365Licenses { get; set; }

        /// <summary>
        /// Set independently of O365Licenses; nothing here derives this flag from the array.
        /// </summary>
        [Statement(PropertyName = "o365LicensesExists")]
        public bool O365LicensesExists { get; set; }
    }
}
