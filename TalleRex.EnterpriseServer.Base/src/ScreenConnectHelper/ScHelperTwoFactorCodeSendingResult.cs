namespace TalleRex.EnterpriseServer.Base.ScreenConnectHelper
{
    /// <summary>
    /// Represents the outcome of sending a two-factor authentication code.
    /// </summary>
    public enum ScHelperTwoFactorCodeSendingResult
    {
        /// <summary>
        /// Two-factor authentication is disabled on the ScreenConnect instance.
        /// </summary>
        MfaDisabled = 1,

        /// <summary>
        /// The two-factor code was sent successfully.
        /// </summary>
        Success     = 2,
        // The names ScreenConnectHelperController gives the same results.
        Sent = Success,
        ProvisionProblem = MfaDisabled,
    }
}
