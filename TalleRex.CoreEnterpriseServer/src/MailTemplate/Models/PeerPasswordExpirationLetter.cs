/*
 * Data model deriving from StatementModel for a password expiration notice that holds settings, a
 * priority, the user, change and expiry times, and a reset link.
 */
using System.Net.Mail;
using TalleRex.CoreTemplates.Attributes;
using System;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class PeerPasswordExpirationLetter : StatementModel
	{
		[IgnoreStatement]
		public UserSettings Settings { get; set; }

		[IgnoreStatement]
		public MailPriority Priority { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		/// <summary>
		/// Non-nullable DateTime values, so an unset time reads as DateTime.MinValue.
		/// </summary>
		public DateTime PasswordChanged { get; set; }

		public DateTime PasswordExpiration { get; set; }

		[Statement(PropertyName = "PasswordResetLink")]
		public string PasswordResetLink { get; set; }
	}
}
