namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// Off = 0 is the default, and Starting sits between Off and On.
    /// </summary>
    public enum MaintenanceMode
    {
        Off = 0,
        Starting,
        On
    }
}
