namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    /// <summary>
    /// The suffixes give day windows of 45, 90, 180 and 365. All = 0 applies no window.
    /// </summary>
    public enum NoLoginFilter
    {
        All = 0,
        NoLogin45,
        NoLogin90,
        NoLogin180,
        NoLogin365,
    }
}
