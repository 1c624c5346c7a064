namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// None = 0 is the default, and the other three kinds follow as 1 to 3.
    /// </summary>
    public enum RiskDetectionType
    {
        None = 0,
        RiskDetection,
        RiskySignIn,
        RiskyUser,
        // A risk an administrator set on the account by hand (MicrosoftOnlineServicesController.RiskDetections).
        Manual,
    }
}
