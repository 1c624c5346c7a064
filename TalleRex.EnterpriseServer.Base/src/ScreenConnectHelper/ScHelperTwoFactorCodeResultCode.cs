namespace TalleRex.EnterpriseServer.Base.ScreenConnectHelper
{
    /// <summary>
    /// Represents the validation outcome of a two-factor code submission.
    /// </summary>
    public enum ScHelperTwoFactorCodeResultCode
    {
        /// <summary>
        /// The code was accepted; the caller is now authenticated.
        /// </summary>
        Success          = 0,

        /// <summary>
        /// Two-factor authentication is not enabled on the instance.
        /// </summary>
        MfaDisabled      = 1,

        /// <summary>
        /// The maximum number of incorrect code attempts has been exceeded.
        /// </summary>
        AttemptsExhausted = 2,

        /// <summary>
        /// The submitted code did not match the expected value.
        /// </summary>
        Invalid          = 3,

        /// <summary>
        /// The two-factor challenge has expired; a new code must be requested.
        /// </summary>
        Expired          = 4,
        // The names ScreenConnectHelperController gives the same results.
        Match = Success,
        MisMatch = Invalid,
        CodeExpired = Expired,
        ProvisionProblem = MfaDisabled,
    }
}
