/*
 * Sends the recipient a list of certificate renewal outcomes, each pairing a certificate with
 * success, error text and a user name.
 */
using System.Collections.Generic;
using TalleRex.Providers.Web;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
	public class LetsEncryptRenewalAdminNotificationLetter : StatementModel
	{
		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }

		[ForeachStatement(Variable = "CertificateAndStatus")]
		public IEnumerable<CertificateAndStatus> Certificates { get; set; }
	}
	
	/// <summary>
	/// Because this is a struct, each element is copied by value, and a default one has a null
	/// certificate and Success false.
	/// </summary>
	public struct CertificateAndStatus
	{
		public SSLCertificate Certificate { get; set; }

		public bool Success { get; set; }

		public string ErrorDescription { get; set; }

		public string Username { get; set; }
	}
}
