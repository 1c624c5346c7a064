/*
 * Carries a presentation request's status, URL, base64 QR image and expiry number, plus a nullable
 * match confidence score.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
	public class VerifiedIdPresentationInfo
	{
		public VerifiedIdPresentationStatus Status { get; set; }

		public string Url { get; set; }

		public string QrCodeImageBase64 { get; set; }

		public long Expiry { get; set; }

		public double? MatchConfidenceScore { get; set; }
	}
}
