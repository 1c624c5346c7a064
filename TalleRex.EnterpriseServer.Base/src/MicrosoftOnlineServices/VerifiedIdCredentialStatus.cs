/*
 * Issuance states of a verified credential, numbered 0 to 4; the default, 0, is NotIssued, and
 * each trailing alias reuses one of these numbers.
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum VerifiedIdCredentialStatus
    {
        NotIssued = 0,
        Pending   = 1,
        Retrieved = 2,
        Issued    = 3,
        Error     = 4,
        // VerifiedIdService's names of the same states.
        None = NotIssued,
        RequestRetrieved = Retrieved,
        IssuanceSuccessful = Issued,
        IssuanceError = Error,
    }
}
