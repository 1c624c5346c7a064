/*
 * States of a presentation request, numbered 0 to 4; the default is Created (0).
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum VerifiedIdPresentationStatus
    {
        Created   = 0,
        Retrieved = 1,
        Verified  = 2,
        Error     = 3,
        /// <summary>
        /// Expired (4) has no alias among the trailing names.
        /// </summary>
        Expired   = 4,
        // VerifiedIdService's names of the same states.
        Pending = Created,
        RequestRetrieved = Retrieved,
        VerificationSuccessful = Verified,
        VerificationFailed = Error,
    }
}
