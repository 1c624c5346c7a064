namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// The enterprise server's copy of the agent enum of the same name (TalleRex.Providers.Base's
    /// TalleRex.Providers.WinAgent.WindowsUpdateDayOfWeen), as WindowsUpdateOptions has one.
    /// EveryDay takes zero and Sunday starts at one, so these values do not line up with
    /// System.DayOfWeek, where Sunday is zero.
    /// </summary>
    public enum WindowsUpdateDayOfWeen
    {
        EveryDay = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 3,
        Wednesday = 4,
        Thursday = 5,
        Friday = 6,
        Saturday = 7
    }
}
