namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// The values 1, 2 and 4 are powers of two, but there is no Flags attribute, so each is a
    /// separate status.
    /// </summary>
    public enum ScheduleStatus
    {
        Idle = 1,
        Running = 2,
        Stopping = 4,
        OneTime = 5, // the status TalleRex.Portal.Modules UserActions gives its one-time personal folder schedule
    }
}
