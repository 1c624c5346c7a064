/*
 * Holds a presentation request's id, URL, QR-code data URI and an Expiry number, with no behavior
 * of its own.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.VerifiedId
{
    public class VerifiedIdPresentationResult
    {
        public string RequestId { get; set; }
        public string Url { get; set; }
        public string QrCodeDataUri { get; set; }
        public long Expiry { get; set; }
    }
}
