/*
 * Template model that exposes one pincode string to the template as "passwordResetPincode".
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class UserPasswordResetPincodeLetter : StatementModel
    {
        [Statement(PropertyName = "passwordResetPincode")]
        public string PasswordResetPincode { get; set; }
    }
}
