/*
 * Carries a credential request's status together with its URL, a base64 QR image, a PIN code, an
 * expiry number and an optional issue time.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
	public class VerifiedIdCredentialInfo
	{
		public VerifiedIdCredentialStatus Status { get; set; }

		public string Url { get; set; }

		public string QrCodeImageBase64 { get; set; }

		public string PinCode { get; set; }

		public long Expiry { get; set; }

		public DateTimeOffset? IssuedOn { get; set; }
	}
}
