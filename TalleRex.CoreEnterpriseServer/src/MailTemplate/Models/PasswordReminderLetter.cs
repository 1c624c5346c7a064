/*
 * Data model deriving from StatementModel for a password reminder that holds the user, the
 * reseller, a numeric restore code and an email flag.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class PasswordReminderLetter : StatementModel
	{
		[IgnoreStatement]
		public bool Email { get; set; }

		/// <summary>
		/// An int, so any leading zeros are lost when it is turned into text.
		/// </summary>
		public int RestoreCode { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfoInternal User { get;set; }

		public UserInfo Reseller { get; set; }
	}
}
