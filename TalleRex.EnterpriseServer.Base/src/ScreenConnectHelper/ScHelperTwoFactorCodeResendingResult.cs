namespace TalleRex.EnterpriseServer.Base.ScreenConnectHelper
{
    /// <summary>
    /// Represents the outcome of resending a two-factor code.
    /// </summary>
    public enum ScHelperTwoFactorCodeResendingResult
    {
        /// <summary>
        /// The two-factor code was resent successfully.
        /// </summary>
        Success       = 0,

        /// <summary>
        /// Two-factor authentication is disabled on the ScreenConnect instance.
        /// </summary>
        MfaDisabled   = 1,

        /// <summary>
        /// The code was not sent because the participant has not verified their information.
        /// </summary>
        MfaWasNotSent = 2,

        /// <summary>
        /// The verification token has expired.
        /// </summary>
        Expired       = 3,
        // The names ScreenConnectHelperController gives the same results.
        Sent = Success,
        NoActiveCode = MfaWasNotSent,
        CodeExpired = Expired,
        ProvisionProblem = MfaDisabled,
    }
}
