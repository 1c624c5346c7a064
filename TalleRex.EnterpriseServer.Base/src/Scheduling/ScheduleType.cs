namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// OneTime is 0 and the default. The rest count up by one.
    /// </summary>
    public enum ScheduleType
    {
        OneTime = 0,
        Interval,
        Daily,
        Weekly,
        Monthly,
        // The name the scheduler tasks give a one-time run.
        Once = OneTime,
        ONCE = OneTime,
        BiWeekly = 5,
        // TalleRex.EnterpriseServer.Code's WindowsAgentController.BackupSync names the daily schedule Day.
        Day = Daily
    }
}
