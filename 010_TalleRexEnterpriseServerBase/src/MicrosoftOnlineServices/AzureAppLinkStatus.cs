namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// Also a byte, but Approved is 0, so an uninitialised value reads as Approved.
    /// </summary>
    public enum AzureAppLinkStatus : byte
    {
        Approved = 0,
        Review   = 1,
        Blocked  = 2,
    }
}
