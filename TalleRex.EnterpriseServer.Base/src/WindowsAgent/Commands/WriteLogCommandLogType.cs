namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    /// <summary>
    /// Members after Debug are numbered implicitly 1 to 4 in declaration order, so inserting one
    /// renumbers those after it.
    /// </summary>
    public enum WriteLogCommandLogType
    {
        Debug = 0,
        Error,
        Fatal,
        Info,
        Warn,
        // TalleRex.Portal.Modules DeviceScreenConnect's entry for a session the panel started.
        System = 5,
    }
}
