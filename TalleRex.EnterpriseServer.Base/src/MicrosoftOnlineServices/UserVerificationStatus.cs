namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// Pending = 0, so a new or default record reads as pending.
    /// </summary>
    public enum UserVerificationStatus
    {
        Pending  = 0,
        Accepted = 1,
        Rejected = 2,
        // The names EntraAuthenticationController and VerifiedIdService give the two outcomes.
        Succeeded = Accepted,
        Failed = Rejected,
        Allow = Accepted,
        Deny = Rejected,
    }
}
