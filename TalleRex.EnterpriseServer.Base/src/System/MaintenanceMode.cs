namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// Off = 0 is the default, and Starting sits between Off and On. Idle follows On once no task
    /// runs any more (TalleRex.EnterpriseServer.Code's Scheduler), and from Idle the scheduler switches it Off.
    /// </summary>
    public enum MaintenanceMode
    {
        Off = 0,
        Starting,
        On,
        Idle,
        // The names TalleRex.EnterpriseServer.Code's SystemController gives the same states: maintenance off, switched on while tasks still stop,
        // and fully active.
        Disabled = Off,
        MaintenancePartial = On,
        MaintenanceReady = Idle
    }
}
