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
        // GuestUsersController's names of the same periods (45, 90, 180 and 365 days without a sign-in; None: no filter).
        None = All,
        Month = NoLogin45,
        Quarter = NoLogin90,
        HalfYear = NoLogin180,
        Yearly = NoLogin365,
    }
}
